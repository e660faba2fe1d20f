/*
 * Runs the SmarteX tutorial as a chain of handlers on several UI buttons and on the camera's tile
 * selection. The chain starts on the card screen, taps through two panels, opens the library,
 * closes it, selects the tile at row 0, column 0 and presses the metropolis cards button. Each
 * step removes its own listener before adding the next, and Deactivate detaches every listener it
 * knows of and hides each panel. The last stage is a coroutine that polls once a second until the
 * metropolis of area 0,0 has a card. A final tap then clears the selection, moves the camera and
 * completes the task.
 */
using System.Collections;
using System.Collections.Generic;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.ui;
using meldenex.ui.overlays;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace meldenex.tasks.quests
{
  public class SmarteXTutorial : task.TaskBase
  {

    protected UITaskOverlays overlays;
    int ClickTimes;
    TextMeshProUGUI overlayText;
    /// <summary>
    /// One WaitForSeconds(1) built in the constructor, reused by every yield in OnStep8.
    /// </summary>
    WaitForSeconds wait;

    public SmarteXTutorial(TaskControl control) : base(control)
    {
      title = "The Raw Wood Extractor needs upgrading!";
      type = TaskType.Tutorial;
      wait = new WaitForSeconds(1);
      overlays = control.uiControl.taskOverlays;
    }

    public override void Activate()
    {

      overlays.Tutorial.SmarteX_Start.SetActive(true);
      control.LogTaskStart("SmarteXTutorial");
      overlays.Tutorial.Skip.gameObject.SetActive(true);
      overlays.Tutorial.Skip.onClick.AddListener(OnSkip);
      // The tutorial stays idle until the cards screen is opened. Skip already works before that.
      control.uiControl.openCards.onClick.AddListener(OnStep0);
    }

    public override void Deactivate()
    {
      overlays.Show(TaskOverlayType.None);
      overlays.Tutorial.MapBlock.gameObject.SetActive(false);

      overlays.Tutorial.TapClick.gameObject.SetActive(false);
      overlays.Tutorial.TapClick.onClick.RemoveAllListeners();

      overlays.Tutorial.Skip.onClick.RemoveAllListeners();
      overlays.Tutorial.Skip.gameObject.SetActive(false);

      overlays.Tutorial.SmarteX_Start.SetActive(false);
      overlays.Tutorial.SmarteX_Packs.SetActive(false);
      overlays.Tutorial.SmarteX_Library.SetActive(false);
      overlays.Tutorial.SmarteX_Close.SetActive(false);
      overlays.Tutorial.SmarteX_City.SetActive(false);
      overlays.Tutorial.SmarteX_CityCards.SetActive(false);
      overlays.Tutorial.SmarteX_Card.SetActive(false);

      // Each step's listener is removed here from the button it was put on. A step that was never
      // reached is removed harmlessly.
      control.uiControl.openCards.onClick.RemoveListener(OnStep0);
      control.uiControl.cards.MyCards.onClick.RemoveListener(OnStep3);
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep4);
      control.uiControl.cards.Close.onClick.RemoveListener(OnStep5);

      // Detaches the tile handler in case Deactivate comes while OnStep6 is still waiting for the
      // city tile.
      GameControl.game.touchCamera.tileSelected -= OnStep6;

      GameControl.game.uiGame.controls.metropolis.buttonCards.onClick.RemoveListener(OnStep7);
    }

    private void OnSkip()
    {
      Complete();
    }

    void OnStep0() {

      control.uiControl.openCards.onClick.RemoveListener(OnStep0);

      overlays.Show(TaskOverlayType.Tutorial);
      overlays.Tutorial.SmarteX_Start.SetActive(false);
      overlays.Tutorial.Skip.gameObject.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString1);
      overlays.Tutorial.TapClick.gameObject.SetActive(true);
      overlays.Tutorial.TapClick.onClick.AddListener(OnStep1);
    }

    void OnStep1()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep1);
      overlays.Tutorial.SmarteX_Packs.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString2);

      overlays.Tutorial.TapClick.onClick.AddListener(OnStep2);
    }

    void OnStep2()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep2);
      overlays.Tutorial.SmarteX_Packs.SetActive(false);
      overlays.Tutorial.SmarteX_Library.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString3, TextString3Action);
      // TapClick is hidden, so tapping the overlay does nothing; only the MyCards button advances
      // to OnStep3.
      overlays.Tutorial.TapClick.gameObject.SetActive(false);

      control.uiControl.cards.MyCards.onClick.AddListener(OnStep3);
    }

    void OnStep3()
    {
      control.uiControl.cards.MyCards.onClick.RemoveListener(OnStep3);

      overlays.Tutorial.SmarteX_Library.SetActive(false);

      overlays.Tutorial.SetTutorial(TextString4);

      overlays.Tutorial.TapClick.gameObject.SetActive(true);
      overlays.Tutorial.TapClick.onClick.AddListener(OnStep4);
    }

    void OnStep4()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep4);

      overlays.Tutorial.SmarteX_Close.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString5, TextString5Action);
      overlays.Tutorial.TapClick.gameObject.SetActive(false);

      // Tapping the overlay cannot advance here either; the cards screen's Close button is the
      // trigger.
      control.uiControl.cards.Close.onClick.AddListener(OnStep5);
    }

    void OnStep5()
    {
      control.uiControl.cards.Close.onClick.RemoveListener(OnStep5);
      overlays.Tutorial.SmarteX_Close.SetActive(false);

      overlays.Tutorial.SetTutorial(TextString5, TextString5BAction);

      // Moves the camera to the origin before waiting for the tile at row 0, column 0 in OnStep6.
      GameControl.game.touchCamera.MoveCameraTo(new Vector3(0, 0));
      overlays.Tutorial.SmarteX_City.SetActive(true);
      GameControl.game.touchCamera.tileSelected += OnStep6;
    }

    void OnStep6(Tile tile)
    {
      // Other tiles are ignored, and the handler stays attached until that tile is selected.
      if (tile.coords.row != 0 || tile.coords.col != 0)
        return;

      overlays.Tutorial.MapBlock.gameObject.SetActive(true);

      GameControl.game.touchCamera.tileSelected -= OnStep6;

      overlays.Tutorial.SetTutorial(TextString5, TextString5CAction);
      overlays.Tutorial.SmarteX_City.SetActive(false);

      // The card is added only when GetMaxUsages returns 0 for that id; any other value leaves the
      // player's cards as they are. This gives OnStep7 a card to place.
      if (GameControl.game.cards.GetMaxUsages("zmq392okljndhmyggrkmgxh3") == 0)
        GameControl.game.cards.AddCard("zmq392okljndhmyggrkmgxh3");

      overlays.Tutorial.SmarteX_CityCards.SetActive(true);

      // Pressing the metropolis cards button advances to OnStep7.
      GameControl.game.uiGame.controls.metropolis.buttonCards.onClick.AddListener(OnStep7);
    }

    void OnStep7()
    {
      GameControl.game.uiGame.controls.metropolis.buttonCards.onClick.RemoveListener(OnStep7);
      overlays.Tutorial.MapBlock.gameObject.SetActive(false);

      overlays.Tutorial.SmarteX_CityCards.SetActive(false);
      overlays.Tutorial.SetTutorial(TextString6, TextString6Action);
      overlays.Tutorial.SmarteX_Card.SetActive(true);

      // The coroutine runs on GameControl.game, not on this task. Deactivate does not stop it, so
      // it ends itself through the checks in OnStep8.
      GameControl.game.StartCoroutine(OnStep8());
    }

    /// <summary>
    /// Each pass waits a second before checking, so a card placed at once is noticed only after
    /// that second. The loop leaves either when the overlay goes inactive or when the metropolis
    /// has a card.
    /// </summary>
    IEnumerator OnStep8()
    {
      while (true) {

        yield return wait;

        // If the tutorial overlay is no longer active in the hierarchy, the loop stops without
        // wiring OnStep9.
        if (!overlays.Tutorial.gameObject.activeInHierarchy)
          break;

        // wait for card to be placed on Metropolis
        if (GameControl.game.map.GetArea(0, 0).metropolis.hasCard) {
          if (overlays.Tutorial.gameObject.activeInHierarchy) {
            overlays.Tutorial.SmarteX_Card.SetActive(false);
            overlays.Tutorial.SetTutorial(TextString7);
            overlays.Tutorial.TapClick.gameObject.SetActive(true);
            // TapClick now leads to OnStep9. Deactivate clears it through RemoveAllListeners.
            overlays.Tutorial.TapClick.onClick.AddListener(OnStep9);
          }
          break;
        }
      }
      yield return wait;
    }

    void OnStep9()
    {
      GameControl.game.SelectNone();
      GameControl.game.touchCamera.MoveCameraTo(new Vector3(0, 0));
      // Completion goes through OnSkip, which calls Complete.
      OnSkip();
    }


    const string TextString1 = "SmarteX technology enhances your cities, buildings and trains. Some SmarteX can even completely change how things work!";
    const string TextString2 = "The SmarteX packs that you have available are stored here. Drag and drop them in the test tube to reveal their content.";
    const string TextString3 = "The SmarteX library, with all available SmarteX is here.";
    const string TextString3Action = "Tap on Library";
    const string TextString4 = "Here you can see all SmarteX currently available and how many you own.";
    const string TextString5 = "Let's place a SmarteX on our City.";
    const string TextString5Action = "Tap on Close";
    const string TextString5BAction = "Tap on the City";
    const string TextString5CAction = "Tap on the SmarteX Button";
    const string TextString6 = "Here you can see all combatible SmarteX that you own and are available.";
    const string TextString6Action = "Tap on SmarteX";
    const string TextString7 = "This SmarteX will now work with this City until you remove it or reset the map.";

  }
}
