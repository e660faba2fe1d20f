/*
 * Walks the player through the city screen as a linear tutorial. After tile (0,0) is tapped, it
 * shows five explanation texts, each with its own pointer overlay, and completes after the last
 * tap. Most steps advance on the shared TapClick button, while one waits for the city info button.
 * Every step before the last removes its own listener before adding the next. Skip completes the
 * task at any point, and Deactivate clears the listeners and pointers a step could have left.
 */
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.tasks.task;
using UnityEngine;
using DG.Tweening;
using meldenex.ui.components;

namespace meldenex.tasks.quests
{
    public class CityTutorial : TaskBase
    {
        private const string TextString1 = "Welcome to our City! Life here can be very eventful, so we will be needing your help!";
        private const string TextString2 = "We will request resources and in exchange we will reward you with Coins and city XP.";
        private const string TextString3 = "When you have enough XP you can upgrade the City, which in turn will boost the whole Area coin production!";
        private const string TextString3Action = "Tap on City Info";
        private const string TextString4 = "Also when you complete a City request, the Friendship level increases, unlocking new resources in the Area.";
        private const string TextString5 = "This is the total coin boost of the current Area. Upgrade the City or use TechPoints to increase your earnings.";

        private meldenex.ui.overlays.UITaskOverlays overlays;

        public CityTutorial(TaskControl control) : base(control)
        {
            this.title = "Cities can help you earn Coins faster. Select the City to continue!";
            this.type = TaskType.Tutorial;
            this.overlays = control.uiControl.taskOverlays;
        }

        public override void Activate()
        {
            control.LogTaskStart("City");

            overlays.Tutorial.CityTutorial_Select.SetActive(true);

            // Sets a Wood task of 100 on the area (0,0) metropolis before the player selects the
            // city.
            GameControl.game.map.GetArea(0, 0).metropolis.SetTask(true, ResourceType.Wood, 100);
            GameControl.game.RefreshMap();

            overlays.Tutorial.Skip.gameObject.SetActive(true);
            overlays.Tutorial.Skip.onClick.AddListener(OnSkip);

            // Only tile selection is hooked at this point; OnStep1 ignores every tile except
            // (0,0).
            GameControl.game.touchCamera.tileSelected += OnStep1;
        }

        /// <summary>
        /// Resets the overlays to their default state, whichever step was reached.
        /// RemoveAllListeners on TapClick also clears the OnStep6 listener, which OnStep6 itself
        /// never removes.
        /// </summary>
        public override void Deactivate()
        {
            // reset Buddy head
            overlays.Tutorial.Buddy.gameObject.SetActive(true);
            overlays.Tutorial.Rubby.gameObject.SetActive(false);

            overlays.Tutorial.Skip.onClick.RemoveAllListeners();
            overlays.Show(ui.TaskOverlayType.None);
            overlays.Tutorial.TapClick.onClick.RemoveAllListeners();
            overlays.Tutorial.Skip.onClick.RemoveAllListeners();
            GameControl.game.uiGame.controls.metropolis.cityInfo.onClick.RemoveListener(OnStep4);
            
            GameControl.game.touchCamera.tileSelected -= OnStep1;
            
            overlays.Tutorial.TapClick.gameObject.SetActive(false);
            overlays.Tutorial.CityTutorial_Request.SetActive(false);
            overlays.Tutorial.CityTutorial_Select.SetActive(false);
            overlays.Tutorial.CityTutorial_CityInfo.SetActive(false);
            overlays.Tutorial.CityTutorial_Friendship.SetActive(false);
            overlays.Tutorial.CityTutorial_Boost.SetActive(false);
            overlays.Tutorial.MapBlock.gameObject.SetActive(false);
            
        }

        private void OnSkip()
        {
            this.Complete();
        }

        /// <summary>
        /// Runs on tileSelected. Once tile (0,0) is chosen, it unsubscribes, moves the camera to
        /// the origin, turns on MapBlock and hands further progress to TapClick.
        /// </summary>
        private void OnStep1(Tile tile)
        {
            if (tile.coords.row != 0 || tile.coords.col != 0)
                return;

            overlays.Show(meldenex.ui.TaskOverlayType.Tutorial);
            GameControl.game.touchCamera.MoveCameraTo(new Vector3(0, 0), false);

            overlays.Tutorial.Skip.gameObject.SetActive(true);
            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            GameControl.game.touchCamera.tileSelected -= OnStep1;

            // switch Buddy head to Rubby head
            overlays.Tutorial.Buddy.gameObject.SetActive(false);
            overlays.Tutorial.Rubby.gameObject.SetActive(true);

            overlays.Tutorial.SetTutorial(TextString1);
            overlays.Tutorial.CityTutorial_Select.SetActive(false);
            overlays.Tutorial.TapClick.onClick.AddListener(OnStep2);
            overlays.Tutorial.TapClick.gameObject.SetActive(true);
        }

        private void OnStep2()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep2);

            overlays.Tutorial.SetTutorial(TextString2);
            overlays.Tutorial.CityTutorial_Request.SetActive(true);

            overlays.Tutorial.TapClick.onClick.AddListener(OnStep3);
        }

        /// <summary>
        /// TapClick is hidden here so the only way forward is the city info button, which OnStep4
        /// handles.
        /// </summary>
        private void OnStep3()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep3);
            overlays.Tutorial.TapClick.gameObject.SetActive(false);

            overlays.Tutorial.CityTutorial_Request.SetActive(false);
            overlays.Tutorial.CityTutorial_CityInfo.SetActive(true);

            overlays.Tutorial.SetTutorial(TextString3, TextString3Action);
            GameControl.game.uiGame.controls.metropolis.cityInfo.onClick.AddListener(OnStep4);
        }

        /// <summary>
        /// Removes its listener first so further city info clicks cannot run this step again. It
        /// then brings TapClick back for the remaining texts.
        /// </summary>
        private void OnStep4()
        {
            GameControl.game.uiGame.controls.metropolis.cityInfo.onClick.RemoveListener(OnStep4);
            overlays.Tutorial.CityTutorial_CityInfo.SetActive(false);
            overlays.Tutorial.CityTutorial_Friendship.SetActive(true);

            overlays.Tutorial.SetTutorial(TextString4);
            overlays.Tutorial.TapClick.gameObject.SetActive(true);
            overlays.Tutorial.TapClick.onClick.AddListener(OnStep5);
        }

        private void OnStep5()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep5);

            overlays.Tutorial.CityTutorial_Friendship.SetActive(false);
            overlays.Tutorial.CityTutorial_Boost.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString5);

            overlays.Tutorial.TapClick.onClick.AddListener(OnStep6);
        }

        /// <summary>
        /// Moves the camera to a fixed position and completes the task. Its own TapClick listener
        /// is left for Deactivate to remove.
        /// </summary>
        private void OnStep6()
        {
            GameControl.game.touchCamera.MoveCameraTo(new Vector3(-2.22f, 5.76f), false);
            Complete();
        }
    }
}
