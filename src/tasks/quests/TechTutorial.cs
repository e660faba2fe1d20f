/*
 * Runs the tech tree tutorial as a chain of handlers that starts when the tech screen is opened.
 * Five tap-to-continue panels each call SetTutorial, then remove their TapClick listener and add
 * the next one. After those, TapClick is hidden and the chain waits for the Wood entry to be
 * pressed. One more tap completes the task. Deactivate hides every Tech panel and the input
 * overlays, and removes the listeners the chain may have left.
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
  public class TechTutorial : task.TaskBase
  {

    protected UITaskOverlays overlays;
    int ClickTimes;
    TextMeshProUGUI overlayText;

    public TechTutorial(TaskControl control) : base(control)
    {
      title = "The Raw Wood Extractor needs upgrading!";
      type = TaskType.Tutorial;
      overlays = control.uiControl.taskOverlays;
    }

    public override void Activate()
    {
      overlays.Tutorial.Tech_Start.SetActive(true);
      control.LogTaskStart("TechTutorial");
      overlays.Tutorial.Skip.gameObject.SetActive(true);
      // Skip is live from activation, so the task can complete before the tech screen is ever
      // opened.
      overlays.Tutorial.Skip.onClick.AddListener(OnSkip);
      overlays.Tutorial.Tech_Start.SetActive(true);

      // The chain begins only when openTech is clicked. Until then, only the start panel shows.
      control.uiControl.openTech.onClick.AddListener(OnStep0);
    }

    public override void Deactivate()
    {
      overlays.Show(TaskOverlayType.None);
      overlays.Tutorial.MapBlock.gameObject.SetActive(false);
      overlays.Tutorial.TapClick.gameObject.SetActive(false);
      // Clears whichever TapClick step is pending, so no handler has to be named.
      overlays.Tutorial.TapClick.onClick.RemoveAllListeners();
      overlays.Tutorial.Tech_Carbon.SetActive(false);
      overlays.Tutorial.Tech_CoalWater.SetActive(false);
      overlays.Tutorial.Tech_New.SetActive(false);
      overlays.Tutorial.Tech_Start.SetActive(false);
      overlays.Tutorial.Tech_Wood.SetActive(false);
      overlays.Tutorial.Tech_Unlocked.SetActive(false);

      control.uiControl.openTech.onClick.RemoveListener(OnStep0);
      // Needed if Deactivate comes during the Wood step, where UITech_Wood is listening and
      // TapClick is not.
      overlays.Tutorial.UITech_Wood.onClick.RemoveListener(OnStep6);
      overlays.Tutorial.Skip.onClick.RemoveAllListeners();
    }

    private void OnSkip()
    {
      Complete();
    }

    void OnStep0()
    {

      control.uiControl.openTech.onClick.RemoveListener(OnStep0);

      overlays.Show(TaskOverlayType.Tutorial);
      overlays.Tutorial.Tech_Start.SetActive(false);
      overlays.Tutorial.Skip.gameObject.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString1);
      // MapBlock stays on until Deactivate hides it, across all later steps.
      overlays.Tutorial.MapBlock.gameObject.SetActive(true);
      overlays.Tutorial.TapClick.gameObject.SetActive(true);
      overlays.Tutorial.TapClick.onClick.AddListener(OnStep1);
    }

    void OnStep1()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep1);
      overlays.Tutorial.Tech_Unlocked.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString2);

      overlays.Tutorial.TapClick.onClick.AddListener(OnStep2);
    }

    void OnStep2()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep2);
      overlays.Tutorial.Tech_Unlocked.SetActive(false);
      overlays.Tutorial.Tech_New.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString3);

      overlays.Tutorial.TapClick.onClick.AddListener(OnStep3);
    }

    void OnStep3()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep3);
      overlays.Tutorial.Tech_New.SetActive(false);
      overlays.Tutorial.Tech_Carbon.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString4);

      overlays.Tutorial.TapClick.onClick.AddListener(OnStep4);
    }

    void OnStep4()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep4);
      overlays.Tutorial.Tech_Carbon.SetActive(false);
      overlays.Tutorial.Tech_CoalWater.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString5);

      overlays.Tutorial.TapClick.onClick.AddListener(OnStep5);
    }

    void OnStep5()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep5);
      // TapClick is hidden here, so pressing UITech_Wood is the only way forward.
      overlays.Tutorial.TapClick.gameObject.SetActive(false);
      overlays.Tutorial.Tech_CoalWater.SetActive(false);
      overlays.Tutorial.Tech_Wood.SetActive(true);
      overlays.Tutorial.SetTutorial(TextString6, TextString6Action);

      // UITech_Wood is a button inside the overlay itself, not on the tech screen.
      overlays.Tutorial.UITech_Wood.onClick.AddListener(OnStep6);
    }

    void OnStep6()
    {
      overlays.Tutorial.UITech_Wood.onClick.RemoveListener(OnStep6);

      overlays.Tutorial.Tech_Wood.SetActive(false);
      overlays.Tutorial.SetTutorial(TextString7);

      // TapClick is shown again for the last tap-to-continue step, which completes the task.
      overlays.Tutorial.TapClick.gameObject.SetActive(true);
      overlays.Tutorial.TapClick.onClick.AddListener(OnStep7);
    }

    void OnStep7()
    {
      overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep7);

      // The listener is removed before Complete, so a second tap cannot call Complete again.
      Complete();
    }

    const string TextString1 = "Study the Tech Tree carefully - it will show you in which order you'll need to gather, process and combine your materials.";
    const string TextString2 = "Technologies that have been unlocked have their resource icon.";
    const string TextString3 = "Newly unlocked technologies are indicated by a (!) icon.";
    const string TextString4 = "To unlock a technology you need to produce all its required resources.";
    const string TextString5 = "For example, to unlock the Carbon Factory, you will need to have a Water Extractor and a Coal Extractor.";
    const string TextString6 = "You can also get more info about resources.";
    const string TextString6Action = "Tap on Wood to continue";
    const string TextString7 = "In this panel you can see how much the Wood Factory costs, the required resources to produce and the sell value of created products.";
  }
}
