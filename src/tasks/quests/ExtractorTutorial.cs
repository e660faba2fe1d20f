/*
 * Guides the player through the extractor panel for the building on tile (3,-2). Tapping that tile
 * starts a series of pointer overlays covering level, the sell/store slider, upgrades, boosts and
 * purchase multipliers. Steps chain through taps on TapClick and clicks on the extractor panel's
 * upgrade and produce buttons. ClickTimes and overlayText are shared by the two counting steps.
 * Deactivate removes these listeners and kills any pending DOTween call tagged with this task.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.tasks.task;
using meldenex.ui;
using meldenex.ui.overlays;

namespace meldenex.tasks.quests
{
    public class ExtractorTutorial : TaskBase
    {
        /// <summary>
        /// Texts for SetTutorial; each Action string is the instruction shown beside the
        /// explanation with the same number.
        /// </summary>
        const string TextString1 = "Extractors level affects how many resources can be extracted per second.";
        const string TextString2 = "This Slider controls if the produced resources are going to be sold or stored. You can also turn the building off!";
        const string TextString3 = "You can upgrade the level to extract more resources each second.";
        const string TextString3Action = "Upgrade your extractor 10 times";

        const string TextString4 = "If you need to give a temporary boost you can tap the Boost Button repeatedly. Each tap makes the extractor produce extra resources.";
        const string TextString4Action = "Boost extractor 10 times";
        const string TextString6 = "Finally, if you want to purchase multiple upgrades, use the purchase multiplier toggles.";
       
        UITaskOverlays overlays;
        /// <summary>
        /// Clicks still required in the current counting step. OnStep2 sets it to 10 for upgrades,
        /// and OnStep3 sets it to 10 again for boosts.
        /// </summary>
        int ClickTimes;
        /// <summary>
        /// Counter label inside whichever pointer overlay is active, found with
        /// GetComponentInChildren when each counting step starts.
        /// </summary>
        TextMeshProUGUI overlayText;

        public ExtractorTutorial(TaskControl control) : base(control)
        {
            title = "The Raw Wood Extractor needs upgrading!";
            type = TaskType.Tutorial;
            overlays = control.uiControl.taskOverlays;
        }

        /// <summary>
        /// Without a building on (3,-2) there is nothing to demonstrate, so the task completes.
        /// Otherwise it shows the start marker and waits for that tile to be tapped.
        /// </summary>
        public override void Activate()
        {
            if (!GameControl.game.map.GetTile(3,-2).hasBuilding)
            {
                Complete();
                return;
            }
            GameControl.game.touchCamera.tileSelected += OnStep0;
            overlays.Tutorial.Tutorial_ExtractorStart.SetActive(true);
            control.LogTaskStart("ExtractorTutorial1");
        }

        public override void Deactivate()
        {
            overlays.Show(TaskOverlayType.None);

            overlays.Tutorial.MapBlock.gameObject.SetActive(false);
            overlays.Tutorial.TapClick.gameObject.SetActive(false);
            overlays.Tutorial.TapClick.onClick.RemoveAllListeners();

            overlays.Tutorial.Tutorial_ExtractorStart.SetActive(false);
            overlays.Tutorial.Tutorial_ExtractorLevel.SetActive(false);
            overlays.Tutorial.Tutorial_ExtractorSlider.SetActive(false);
            overlays.Tutorial.Tutorial_ExtractorUpgrade.SetActive(false);
            overlays.Tutorial.Tutorial_ExtractorBoost.SetActive(false);
            overlays.Tutorial.Tutorial_ExtractorMultiplier.SetActive(false);

            GameControl.game.touchCamera.tileSelected -= OnStep0;
            control.uiControl.controls.extractor.buttonUpdate.onClick.RemoveListener(OnStep3);
            control.uiControl.controls.extractor.buttonProduce.onClick.RemoveListener(OnStep4);
            overlays.Tutorial.Skip.onClick.RemoveAllListeners();
            DOTween.Kill(this);
        }

        void OnSkip()
        {
            Complete();
        }

        /// <summary>
        /// Reacts only to a tap on (3,-2). It shows the overlay, turns on Skip and MapBlock, and
        /// hands further progress to TapClick.
        /// </summary>
        void OnStep0(Tile tile)
        {
            if (tile.coords.row != 3 || tile.coords.col != -2)
                return;
            GameControl.game.touchCamera.tileSelected -= OnStep0;


            overlays.Show(TaskOverlayType.Tutorial);
            overlays.Tutorial.Tutorial_ExtractorStart.SetActive(false);
            overlays.Tutorial.Tutorial_ExtractorLevel.SetActive(true);
            overlays.Tutorial.Skip.gameObject.SetActive(true);
            overlays.Tutorial.Skip.onClick.AddListener(OnSkip);
            overlays.Tutorial.SetTutorial(TextString1);
            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            overlays.Tutorial.TapClick.gameObject.SetActive(true);
            overlays.Tutorial.TapClick.onClick.AddListener(OnStep1);
        }

        /// <summary>
        /// Each TapClick handler removes itself before adding the next one, so a single tap
        /// advances exactly one step.
        /// </summary>
        void OnStep1()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep1);

            overlays.Tutorial.Tutorial_ExtractorLevel.SetActive(false);
            overlays.Tutorial.Tutorial_ExtractorSlider.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString2);
            overlays.Tutorial.TapClick.onClick.AddListener(OnStep2);
        }
        void OnStep2()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep2);
            overlays.Tutorial.TapClick.gameObject.SetActive(false);

            overlays.Tutorial.Tutorial_ExtractorSlider.SetActive(false);
            overlays.Tutorial.Tutorial_ExtractorUpgrade.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString3, TextString3Action);
            overlayText = overlays.Tutorial.Tutorial_ExtractorUpgrade.GetComponentInChildren<TextMeshProUGUI>();
            overlayText.text = "10";
            ClickTimes = 10;
            control.uiControl.controls.extractor.buttonUpdate.onClick.AddListener(OnStep3);
        }
        /// <summary>
        /// Pre-decrement counting: starting at 10, the first click shows 9, and the tenth click
        /// reaches 0 and switches to the boost step. Exactly ten upgrade clicks are needed.
        /// </summary>
        void OnStep3()
        {
            if ((--ClickTimes) > 0)
            {
                overlayText.text = ClickTimes.ToString();
            }
            else
            {
                control.uiControl.controls.extractor.buttonUpdate.onClick.RemoveListener(OnStep3);
                overlays.Tutorial.Tutorial_ExtractorUpgrade.SetActive(false);
                overlays.Tutorial.Tutorial_ExtractorBoost.SetActive(true);
                overlays.Tutorial.SetTutorial(TextString4, TextString4Action);
                overlayText = overlays.Tutorial.Tutorial_ExtractorBoost.GetComponentInChildren<TextMeshProUGUI>();
                overlayText.text = "10";
                ClickTimes = 10;
                control.uiControl.controls.extractor.buttonProduce.onClick.AddListener(OnStep4);
            }
        }
        /// <summary>
        /// Same countdown as OnStep3, this time on the produce (boost) button; reaching 0 moves on
        /// to the multiplier explanation.
        /// </summary>
        void OnStep4()
        {
            if ((--ClickTimes) > 0)
            {
                overlayText.text = ClickTimes.ToString();
            }
            else
            {
                control.uiControl.controls.extractor.buttonProduce.onClick.RemoveListener(OnStep4);
                overlays.Tutorial.Tutorial_ExtractorBoost.SetActive(false);
                overlays.Tutorial.Tutorial_ExtractorMultiplier.SetActive(true);
                overlays.Tutorial.SetTutorial(TextString6);
                // The tap catcher appears only after two seconds. SetId(this) tags the call so
                // that DOTween.Kill(this) in Deactivate cancels it if the task ends first.
                DOVirtual.DelayedCall(2, () => { 
                    overlays.Tutorial.TapClick.gameObject.SetActive(true);
                    overlays.Tutorial.TapClick.onClick.AddListener(OnStep5);
                }).SetId(this); 

            }
        }
        /// <summary>
        /// Last tap: hides the multiplier pointer, pans the camera and completes the task.
        /// </summary>
        void OnStep5()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep5);
            overlays.Tutorial.Tutorial_ExtractorMultiplier.SetActive(false);
            GameControl.game.touchCamera.MoveCameraTo(new Vector3(-2.22f, 5.76f));
            Complete();
        }
    }
}
