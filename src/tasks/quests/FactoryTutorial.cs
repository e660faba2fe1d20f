/*
 * Runs the factory tutorial as a chain of event handlers: each step removes its own listener and
 * adds the next one, so only one step reacts at a time. Activation first checks that the tile at
 * row 3, column -1 holds a factory, and completes the task at once if it does not. After that the
 * player selects that tile and taps through two panels. They then press the factory upgrade button
 * ten times, wait two seconds and tap once more. Deactivate hides the panels and detaches the
 * listeners whatever step the chain reached, and it kills the delayed call tagged with this task.
 */
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.ui;
using meldenex.ui.overlays;
using DG.Tweening;
using TMPro;

namespace meldenex.tasks.quests
{
  public class FactoryTutorial : task.TaskBase
  {

    protected UITaskOverlays overlays;
    /// <summary>
    /// Upgrade presses still needed. OnStep2 sets it to 10 and OnStep3 counts it down.
    /// </summary>
    int ClickTimes;
    /// <summary>
    /// Counter label inside the extractor-upgrade panel, found in OnStep2 and rewritten on each
    /// press in OnStep3.
    /// </summary>
    TextMeshProUGUI overlayText;

    public FactoryTutorial(TaskControl control) : base(control)
    {
      title = "The Wood Factory needs upgrading!";
      type = TaskType.Tutorial;
      overlays = control.uiControl.taskOverlays;
    }

    public override void Activate()
    {
      // Both parts must hold: the tile has a building and that building is a factory. If either
      // fails, nothing is subscribed and the task finishes.
      if (!(GameControl.game.map.GetTile(3, -1).hasBuilding && GameControl.game.map.GetTile(3, -1).building.type == BuildingType.Factory))
      {
        Complete();
        return;
      }
      // The tutorial waits here until the player selects a tile. Skip is wired right away, so it
      // can end the task before any step runs.
      GameControl.game.touchCamera.tileSelected += OnStep0;
      overlays.Tutorial.Skip.gameObject.SetActive(true);
      overlays.Tutorial.Skip.onClick.AddListener(OnSkip);
      overlays.Tutorial.Tutorial_FactoryStart.SetActive(true);
      control.LogTaskStart("FactoryTutorial1");

    }

    public override void Deactivate()
    {
      overlays.Show(TaskOverlayType.None);
      overlays.Tutorial.MapBlock.gameObject.SetActive(false);

      overlays.Tutorial.TapClick.gameObject.SetActive(false);
      overlays.Tutorial.TapClick.onClick.RemoveAllListeners();

      overlays.Tutorial.Tutorial_FactoryCraftStorage.SetActive(false);
      overlays.Tutorial.Tutorial_FactoryStart.SetActive(false);

      overlays.Tutorial.Tutorial_ExtractorUpgrade.SetActive(false);

      // A handler that never ran is still removed here, so teardown is the same at every step.
      GameControl.game.touchCamera.tileSelected -= OnStep0;
      control.uiControl.controls.factory.buttonUpdate.onClick.RemoveListener(OnStep3);
      overlays.Tutorial.Skip.onClick.RemoveAllListeners();
      // Cancels the delayed call that OnStep3 tagged with SetId(this). Without this, a Deactivate
      // inside the two seconds would let TapClick reappear with OnStep4 attached after teardown.
      DOTween.Kill(this);
    }

    private void OnSkip()
    {
      Complete();
    }

    void OnStep0(Tile tile)
    {
      // Selecting any other tile is ignored, and the handler stays subscribed until the factory
      // tile is chosen.
      if (tile.coords.row != 3 || tile.coords.col != -1)
        return;

      // Unsubscribed first, so selecting the tile again does not show the overlay a second time.
      GameControl.game.touchCamera.tileSelected -= OnStep0;

      overlays.Show(TaskOverlayType.Tutorial);
      overlays.Tutorial.Tutorial_FactoryStart.SetActive(false);
      overlays.Tutorial.Skip.gameObject.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString1);
      overlays.Tutorial.MapBlock.gameObject.SetActive(true);
      overlays.Tutorial.TapClick.gameObject.SetActive(true);
      overlays.Tutorial.TapClick.onClick.AddListener(OnStep1);

    }

    void OnStep1()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep1);
      overlays.Tutorial.Tutorial_FactoryCraftStorage.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString2);

      overlays.Tutorial.TapClick.onClick.AddListener(OnStep2);
    }

    void OnStep2()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep2);
      overlays.Tutorial.TapClick.gameObject.SetActive(false);
      overlays.Tutorial.Tutorial_FactoryCraftStorage.SetActive(false);

      overlays.Tutorial.Tutorial_ExtractorUpgrade.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString3, TextString3Action);

      // Takes the first TextMeshProUGUI under the panel; the counter assumes that is the number
      // label.
      overlayText = overlays.Tutorial.Tutorial_ExtractorUpgrade.GetComponentInChildren<TextMeshProUGUI>();
      overlayText.text = "10";
      ClickTimes = 10;

      control.uiControl.controls.factory.buttonUpdate.onClick.AddListener(OnStep3);
    }

    void OnStep3()
    {
      // The decrement happens before the compare. Starting from 10, the first press shows 9 and
      // the ninth shows 1. The tenth brings it to 0 and takes the else branch, so exactly ten
      // presses finish the step.
      if (--ClickTimes > 0)
      {
        overlayText.text = ClickTimes.ToString();
      }
      else
      {
        control.uiControl.controls.factory.buttonUpdate.onClick.RemoveListener(OnStep3);
        overlays.Tutorial.Tutorial_ExtractorUpgrade.SetActive(false);

        overlays.Tutorial.Tutorial_FactoryCraftStorage.SetActive(true);
        overlays.Tutorial.SetTutorial(TextString4);

        // For two seconds no tap can advance the tutorial. The id ties this call to the
        // DOTween.Kill in Deactivate.
        DOVirtual.DelayedCall(2f, () =>
        {
          overlays.Tutorial.TapClick.gameObject.SetActive(true);
          overlays.Tutorial.TapClick.onClick.AddListener(OnStep4);
        }).SetId(this);

      }
    }

    void OnStep4()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep4);
      overlays.Tutorial.Tutorial_FactoryCraftStorage.SetActive(false);
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep4);

      // Complete ends the task; the chain has no further step.
      Complete();
    }

    const string TextString1 = "Factories produce based on how many resources they have stored and their level.";
    const string TextString2 = "The production storage holds raw wood resources that are ready to be processed by the Wood Factory.";
    const string TextString3 = "When you increase the Factory level, the required resources are also increased!";
    const string TextString3Action = "Upgrade your Factory 10 times";
    const string TextString4 = "The required resources have been increased.";

  }
}
