/*
 * Walks the player through building a copper supply line as a chain of event-driven steps. The
 * layout is an extractor on tile (-4,-1), a station at (-3,-1), tracks at (-2,0) and (-1,0), a
 * train routed to the station on (0,1), and a factory at (-1,1). Each handler checks that the
 * event concerns its expected tile, unsubscribes itself, swaps the visible pointer overlay and
 * text, and subscribes the next handler to a tile tap, a tile update or a UI button. Activate can
 * resume partway by looking at which tiles are already built. Deactivate unsubscribes the step
 * handlers and hides the overlays whichever step is current.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.tasks.task;
using meldenex.ui;
using meldenex.ui.components;
using meldenex.ui.overlays;

namespace meldenex.tasks.quests
{
    public class CopperTrainTutorial : TaskBase
    {
        /// <summary>
        /// Texts for SetTutorial: the plain string is the explanation and the matching Action
        /// string is the instruction shown with it. Some Action strings are reused by later steps;
        /// for example, TextString0Action also appears in OnStep2 and OnStep12.
        /// </summary>
        const string TextString0 = "The City needs Copper Ore. Let's create a Copper Ore Extractor and extend our train network to provide more materials to the City.";
        const string TextString0Action = "Tap on this tile";
        const string TextString0BAction = "Tap on the Copper Ore Extractor";
        const string TextString1 = "You are now extracting Copper Ore. Let's create a station and a train to transport the extracted ore!";
        const string TextString1Action = "Tap to create a Train Station";
        const string TextString2 = "Let's connect our new Train Station to the Station next to the City!";
        const string TextString2Action = "Tap on this tile between the Train Stations";
        const string TextString2BAction = "Tap to build a Track";
        const string TextString3 = "Now let's create a new Train to transfer Copper Ore!";
        const string TextString3Action = "Tap on the Train Station";
        const string TextString3BAction = "Tap to create a Train";

        const string TextString4 = "Your Train needs one or more destinations to get it going! Let's add the Train Station next to the City.";
        const string TextString4Action = "Tap on the Add Station next to the City";

        const string TextString5 = "Fantastic! You now have a Train that will transfer Copper Ore.";

        const string TextString6 = "Let's also add a Copper Plates Factory to receive all this Copper Ore.";
        const string TextString6Action = "Tap on Factory!";
        const string TextString6BAction = "Tap on Copper Plates Factory!";

        const string TextString7 = "Excellent! Check the manual for more info, keep consulting the Tech Tree to see what to build next and have fun!";

        /// <summary>
        /// Overlay set taken from the UI control in the constructor; every step toggles its markers
        /// and text through it.
        /// </summary>
        private UITaskOverlays overlays;
        /// <summary>
        /// Stop widget for the station on (0,1), set only between OnStep10 and OnStep11, so that
        /// OnStep11 or Deactivate can remove its stopSelected subscription.
        /// </summary>
        private UITrainStopHex stopHex;
        /// <summary>
        /// One-second yield reused by the OnStep0 coroutine on every polling pass, so no new
        /// WaitForSeconds is allocated per loop.
        /// </summary>
        private WaitForSeconds wait;

        public CopperTrainTutorial(TaskControl control) : base(control)
        {
            title = "The City is calling for help! Let's create a train system to send them some Copper.";
            type = TaskType.Tutorial;
            wait = new WaitForSeconds(1);
            overlays = control.uiControl.taskOverlays;
        }

        /// <summary>
        /// Completes at once if any tutorial tile already holds a building of a type other than the
        /// one checked for it, because the steps below assume that exact layout. Otherwise it
        /// resumes at the first tile that is still empty.
        /// </summary>
        public override void Activate()
        {
            if(GameControl.game.map.GetTile(-4,-1).hasBuilding && GameControl.game.map.GetTile(-4,-1).building.type != BuildingType.Extractor)
            {
                Complete();
                return;
            }
            if (GameControl.game.map.GetTile(-3, -1).hasBuilding &&GameControl.game.map.GetTile(-3, -1).building.type != BuildingType.Station)
            {
                Complete();
                return;
            }
            if (GameControl.game.map.GetTile(-2, 0).hasBuilding && GameControl.game.map.GetTile(-2, 0).building.type != BuildingType.Tracks)
            {
                Complete();
                return;
            }
            if (GameControl.game.map.GetTile(-1, 0).hasBuilding && GameControl.game.map.GetTile(-1, 0).building.type != BuildingType.Tracks)
            {
                Complete();
                return;
            }
            if (GameControl.game.map.GetTile(-1, 1).hasBuilding && GameControl.game.map.GetTile(-1, 1).building.type != BuildingType.Tracks)
            {
                Complete();
                return;
            }

            // Resumes by calling the handler that normally fires after the previous tile was
            // built. For example, with the extractor and station built but (-2,0) empty, OnStep4
            // sees the station on (-3,-1) and moves straight to the track prompt. Only a fresh
            // start goes through the polling coroutine.
            if (!GameControl.game.map.GetTile(-4, -1).hasBuilding)
            {
                GameControl.game.StartCoroutine(OnStep0());
            }
            else if(!GameControl.game.map.GetTile(-3,-1).hasBuilding) {
                // The overlay is shown here because the resumed path skips OnStep0(Tile), which
                // normally shows it.
                overlays.Show(TaskOverlayType.Tutorial);
                OnStep2();
            }
            else if (!GameControl.game.map.GetTile(-2, 0).hasBuilding)
            {
                overlays.Show(TaskOverlayType.Tutorial);
                OnStep4();
            }
            else if (!GameControl.game.map.GetTile(-1,0).hasBuilding)
            {
                overlays.Show(TaskOverlayType.Tutorial);
                OnStep6();
            }
            else if (!GameControl.game.map.GetTile(-1,1).hasBuilding)
            {
                overlays.Show(TaskOverlayType.Tutorial);
                OnStep8();
            }
            else
            {
                // Every tutorial tile is already built, so there is nothing left to guide and Skip
                // is never set up.
                Complete();
                return;
            }

            // Reached on both fresh and resumed starts; the early returns above are the only paths
            // that skip this.
            overlays.Tutorial.Skip.gameObject.SetActive(true);
            overlays.Tutorial.Skip.onClick.AddListener(OnSkip);
        }

        /// <summary>
        /// Removing a delegate that was never added does nothing, both for C# events and for
        /// UnityEvent.RemoveListener. That lets this method detach every step handler without
        /// tracking which step was active.
        /// </summary>
        public override void Deactivate()
        {
            overlays.Show(TaskOverlayType.None);

            overlays.Tutorial.MapBlock.gameObject.SetActive(false);
            overlays.Tutorial.TapClick.gameObject.SetActive(false);
            overlays.Tutorial.TapClick.onClick.RemoveAllListeners();
            overlays.Tutorial.Skip.onClick.RemoveAllListeners();

            overlays.Tutorial.CopperTutorial_Start.SetActive(false);
            overlays.Tutorial.CopperTutorial_Tile.SetActive(false);
            overlays.Tutorial.CopperTutorial_StationTile.SetActive(false);
            overlays.Tutorial.CopperTutorial_TracksTileSelect.SetActive(false);
            overlays.Tutorial.CopperTutorial_Tracks2TileSelect.SetActive(false);
            overlays.Tutorial.CopperTutorial_Plates.SetActive(false);
            overlays.Tutorial.Tutorial_SelectExtractor.SetActive(false);
            overlays.Tutorial.TrainTutorial_CreateStation.SetActive(false);
            overlays.Tutorial.TrainTutorial_Tracks.SetActive(false);
            overlays.Tutorial.TrainTutorial_CreateTrain.SetActive(false);
            overlays.Tutorial.TrainTutorial_Station2TileSelect.SetActive(false);
            overlays.Tutorial.Tutorial_SelectFactory.SetActive(false);
            overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(false);

            GameControl.game.touchCamera.tileSelected -= OnStep0;
            GameControl.game.touchCamera.tileSelected -= OnStep1;
            GameControl.game.touchCamera.tileSelected -= OnStep3;
            GameControl.game.touchCamera.tileSelected -= OnStep5;
            GameControl.game.touchCamera.tileSelected -= OnStep7;
            GameControl.game.touchCamera.tileSelected -= OnStep9;
            GameControl.game.touchCamera.tileSelected -= OnStep13;
            GameControl.game.map.GetTile(-4, -1).tileUpdated -= OnStep2;
            GameControl.game.map.GetTile(-3, -1).tileUpdated -= OnStep4;
            GameControl.game.map.GetTile(-2, 0).tileUpdated -= OnStep6;
            GameControl.game.map.GetTile(-1, 0).tileUpdated -= OnStep8;
            GameControl.game.map.GetTile(-1, 1).tileUpdated -= OnStep15;
            control.uiControl.controls.station.Create.onClick.RemoveListener(OnStep10);
            GameControl.game.uiGame.controls.create.Factory.onClick.RemoveListener(OnStep14);
            // stopHex is only non-null between OnStep10 and OnStep11, hence the check before
            // unsubscribing.
            if (stopHex != null)
            {
                stopHex.stopSelected -= OnStep11;
            }
            stopHex = null;
        }

        void OnSkip()
        {
            Complete();
        }


        /// <summary>
        /// Polls once per second until the metropolis in area (0,0) has a task whose resource is
        /// CopperOre. It then arms the first tap handler, shows the start marker and logs the
        /// start. The loop has no other exit, so the tutorial stays dormant until that request
        /// appears.
        /// </summary>
        IEnumerator OnStep0()
        {
            do
            {
                yield return wait;
                if (GameControl.game.map.GetArea(0,0).metropolis.task != null && GameControl.game.map.GetArea(0, 0).metropolis.task.resourceType == ResourceType.CopperOre)
                {
                    GameControl.game.touchCamera.tileSelected += OnStep0;
                    overlays.Tutorial.CopperTutorial_Start.SetActive(true);
                    control.LogTaskStart("CopperTutorial");
                    break;
                }
            }while(true);

            yield return wait;
        }

        /// <summary>
        /// Waits for a tap on tile (0,0). Taps elsewhere return without unsubscribing, so the
        /// handler keeps listening; later tap steps follow the same pattern with their own tiles.
        /// The full tutorial overlay is shown only from here on in a fresh start.
        /// </summary>
        void OnStep0(Tile tile)
        {
            if (tile.coords.row != 0 || tile.coords.col != 0)
                return;
            GameControl.game.touchCamera.tileSelected -= OnStep0;

            overlays.Show(TaskOverlayType.Tutorial);
            overlays.Tutorial.CopperTutorial_Start.SetActive(false);
            overlays.Tutorial.CopperTutorial_Tile.SetActive(true);
            overlays.Tutorial.Skip.gameObject.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString0, TextString0Action);

            GameControl.game.touchCamera.tileSelected += OnStep1;
            // Pans toward the extractor tile that the next prompt points at.
            GameControl.game.touchCamera.MoveCameraTo(new Vector3(-2.22f, -7.68f));
        }
        /// <summary>
        /// On a tap on (-4,-1), turns on MapBlock, points at the Extractor choice and waits for
        /// that tile to change.
        /// </summary>
        void OnStep1(Tile tile)
        {
            if (tile.coords.row != -4 || tile.coords.col != -1)
                return;
            GameControl.game.touchCamera.tileSelected -= OnStep1;

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            overlays.Tutorial.CopperTutorial_Tile.SetActive(false);
            overlays.Tutorial.Tutorial_SelectExtractor.SetActive(true);

            // tileUpdated can fire for any change to the tile, so OnStep2 re-checks hasBuilding
            // before advancing.
            GameControl.game.map.GetTile(-4, -1).tileUpdated += OnStep2;

            overlays.Tutorial.SetTutorial(TextString0, TextString0BAction);
        }
        /// <summary>
        /// Also called directly by Activate when resuming. The tile is then already built, so it
        /// advances at once, and the -= is harmless because nothing was subscribed.
        /// </summary>
        void OnStep2()
        {
            if (GameControl.game.map.GetTile(-4, -1).hasBuilding)
            {
                GameControl.game.map.GetTile(-4, -1).tileUpdated -= OnStep2;
                overlays.Tutorial.Tutorial_SelectExtractor.SetActive(false);
                overlays.Tutorial.CopperTutorial_StationTile.SetActive(true);
                overlays.Tutorial.SetTutorial(TextString1, TextString0Action);
                overlays.Tutorial.MapBlock.gameObject.SetActive(false);
                GameControl.game.touchCamera.tileSelected += OnStep3;
                GameControl.game.touchCamera.MoveCameraTo(new Vector3(-2.22f, -5.76f));
            }
        }
        /// <summary>
        /// Station tile (-3,-1), with the same tap-then-tileUpdated pattern used for the extractor.
        /// </summary>
        void OnStep3(Tile tile)
        {
            if (tile.coords.row != -3 || tile.coords.col != -1)
                return;
            GameControl.game.touchCamera.tileSelected -= OnStep3;

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            overlays.Tutorial.CopperTutorial_StationTile.SetActive(false);
            overlays.Tutorial.TrainTutorial_CreateStation.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString1, TextString1Action);

            GameControl.game.map.GetTile(-3, -1).tileUpdated += OnStep4;
        }
        /// <summary>
        /// Runs from the station tile's update, or directly from Activate on resume; it advances
        /// only once a building stands on (-3,-1).
        /// </summary>
        void OnStep4()
        {
            if(GameControl.game.map.GetTile(-3,-1).hasBuilding)
            {
                overlays.Tutorial.TrainTutorial_CreateStation.SetActive(false);
                overlays.Tutorial.CopperTutorial_TracksTileSelect.SetActive(true);
                overlays.Tutorial.MapBlock.gameObject.SetActive(false);
                GameControl.game.map.GetTile(-3, -1).tileUpdated -= OnStep4;
                overlays.Tutorial.SetTutorial(TextString2, TextString2Action);
                GameControl.game.touchCamera.tileSelected += OnStep5;
                GameControl.game.touchCamera.MoveCameraTo(new Vector3(0f, -3.84f));
            }
        }
        /// <summary>
        /// First track tile, (-2,0), which sits between the two stations.
        /// </summary>
        void OnStep5(Tile tile)
        {
            if (tile.coords.row != -2 || tile.coords.col != 0)
                return;
            GameControl.game.touchCamera.tileSelected -= OnStep5;

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            overlays.Tutorial.CopperTutorial_TracksTileSelect.SetActive(false);
            overlays.Tutorial.TrainTutorial_Tracks.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString2, TextString2BAction);

            GameControl.game.map.GetTile(-2, 0).tileUpdated += OnStep6;
        }
        /// <summary>
        /// Advances once the first track is built, then prompts for the second track tile with the
        /// same texts.
        /// </summary>
        void OnStep6()
        {
            if (GameControl.game.map.GetTile(-2, 0).hasBuilding)
            {
                overlays.Tutorial.TrainTutorial_Tracks.SetActive(false);
                overlays.Tutorial.CopperTutorial_Tracks2TileSelect.SetActive(true);
                overlays.Tutorial.MapBlock.gameObject.SetActive(false);
                GameControl.game.map.GetTile(-2, 0).tileUpdated -= OnStep6;
                overlays.Tutorial.SetTutorial(TextString2, TextString2Action);
                GameControl.game.touchCamera.tileSelected += OnStep7;
                GameControl.game.touchCamera.MoveCameraTo(new Vector3(0f,-1.92f));
            }
        }
        /// <summary>
        /// Second track tile, (-1,0); it reuses the Tracks pointer from the first track.
        /// </summary>
        void OnStep7(Tile tile)
        {
            if (tile.coords.row != -1 || tile.coords.col != 0)
                return;
            GameControl.game.touchCamera.tileSelected -= OnStep7;

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            overlays.Tutorial.CopperTutorial_Tracks2TileSelect.SetActive(false);
            overlays.Tutorial.TrainTutorial_Tracks.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString2, TextString2BAction);

            GameControl.game.map.GetTile(-1, 0).tileUpdated += OnStep8;
        }
        /// <summary>
        /// Once the second track is built, reuses the station-tile marker to point back at (-3,-1).
        /// This time the player opens the station to create a train rather than to build.
        /// </summary>
        void OnStep8()
        {
            if (GameControl.game.map.GetTile(-1, 0).hasBuilding)
            {
                overlays.Tutorial.TrainTutorial_Tracks.SetActive(false);
                overlays.Tutorial.CopperTutorial_StationTile.SetActive(true);
                overlays.Tutorial.MapBlock.gameObject.SetActive(false);
                GameControl.game.map.GetTile(-1, 0).tileUpdated -= OnStep8;
                overlays.Tutorial.SetTutorial(TextString3, TextString3Action);
                GameControl.game.touchCamera.tileSelected += OnStep9;
                GameControl.game.touchCamera.MoveCameraTo(new Vector3(-2.22f, -5.76f));
            }
        }
        /// <summary>
        /// Second tap on the station tile. This step advances on the station panel's Create button
        /// instead of a tile update.
        /// </summary>
        void OnStep9(Tile tile)
        {
            if (tile.coords.row != -3 || tile.coords.col != -1)
                return;
            GameControl.game.touchCamera.tileSelected -= OnStep9;

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            overlays.Tutorial.CopperTutorial_StationTile.SetActive(false);
            overlays.Tutorial.TrainTutorial_CreateTrain.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString3, TextString3BAction);

            control.uiControl.controls.station.Create.onClick.AddListener(OnStep10);
        }

        /// <summary>
        /// After Create, fetches the train stop widget for the building on tile (0,1). The as cast
        /// gives null if that building is not a TrainStation, and then no stopSelected subscription
        /// is made. Any exception thrown during the lookup ends the tutorial through Complete.
        /// </summary>
        void OnStep10()
        {
            control.uiControl.controls.station.Create.onClick.RemoveListener(OnStep10);
            overlays.Tutorial.MapBlock.gameObject.SetActive(false);
            overlays.Tutorial.TrainTutorial_CreateTrain.SetActive(false);
            overlays.Tutorial.TrainTutorial_Station2TileSelect.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString4, TextString4Action);
            GameControl.game.touchCamera.MoveCameraTo(new Vector3(2.22f, 0f));
            try
            {
                stopHex = GameControl.game.uiGame.controls.train.GetTrainStopHex(GameControl.game.map.GetTile(0,1).building as TrainStation);
                if (stopHex != null)
                {
                    stopHex.stopSelected += OnStep11;
                }
            }
            catch (Exception)
            {
                Complete();
            }

        }
        /// <summary>
        /// Advances on any stop selection; neither the event type nor the stop argument is checked.
        /// It then clears the game's selection and waits for a tap on TapClick.
        /// </summary>
        void OnStep11(TrainEventType type, UITrainStopHex stop)
        {

            if (stopHex != null)
            {
                stopHex.stopSelected -= OnStep11;
            }
            stopHex = null;
            overlays.Tutorial.TrainTutorial_Station2TileSelect.SetActive(false);
            overlays.Tutorial.TapClick.onClick.AddListener(OnStep12);
            overlays.Tutorial.TapClick.gameObject.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString5);
            GameControl.game.SelectNone();
        }
        /// <summary>
        /// A tap anywhere on TapClick moves on to the factory part, which starts with a tap on tile
        /// (-1,1).
        /// </summary>
        void OnStep12()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep12);
            overlays.Tutorial.TapClick.gameObject.SetActive(false);
            overlays.Tutorial.CopperTutorial_Plates.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString6, TextString0Action);
            GameControl.game.touchCamera.tileSelected += OnStep13;
            GameControl.game.touchCamera.MoveCameraTo(new Vector3(2.22f, -1.92f));
        }
        /// <summary>
        /// On a tap on (-1,1), grants cash equal to the CopperPlates base cost from the map's tech
        /// values before the factory is chosen. It then waits for the Factory button in the create
        /// menu.
        /// </summary>
        void OnStep13(Tile tile)
        {
            if (tile.coords.row != -1 || tile.coords.col != 1)
                return;
            GameControl.game.touchCamera.tileSelected -= OnStep13;

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            overlays.Tutorial.CopperTutorial_Plates.SetActive(false);
            overlays.Tutorial.Tutorial_SelectFactory.SetActive(true);
            GameControl.game.map.AddCash(GameControl.game.map.mapValues.techValues.resources[ResourceType.CopperPlates].baseCost);
            overlays.Tutorial.SetTutorial(TextString6, TextString6Action);
            GameControl.game.uiGame.controls.create.Factory.onClick.AddListener(OnStep14);

        }
        /// <summary>
        /// Finds the first create-menu item whose type is CopperPlates and aligns the type pointer
        /// vertically with it. If no item matches, the pointer keeps its existing position.
        /// </summary>
        void OnStep14()
        {
            overlays.Tutorial.MapBlock.gameObject.SetActive(false);
            GameControl.game.uiGame.controls.create.Factory.onClick.RemoveListener(OnStep14);
            overlays.Tutorial.Tutorial_SelectFactory.SetActive(false);
            overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(true);
            overlays.Tutorial.SetTutorial(TextString6, TextString6BAction);

            UICreateBuildingType copperPlatesBtn = null;
            var items = GameControl.game.uiGame.createBuilding.RList.itemsList;
            for (int i = 0, j = items.Count; i < j; i++)
            {
                if((items[i] as UICreateBuildingType).type == ResourceType.CopperPlates)
                {
                    copperPlatesBtn = (items[i] as UICreateBuildingType);
                    break;
                }
            }
            if(copperPlatesBtn != null)
            {
                // transform.position returns a Vector3 copy, so the edited copy must be assigned
                // back for the move to take effect. x and z stay as they were.
                var newPos = overlays.Tutorial.Tutorial_SelectFactoryType.transform.position;
                newPos.Set(newPos.x, copperPlatesBtn.transform.position.y, newPos.z);

                overlays.Tutorial.Tutorial_SelectFactoryType.transform.position = newPos;
            }

            // Subscribed only after the factory menu is open, so building on (-1,1) is what ends
            // this step, in OnStep15.
            GameControl.game.map.GetTile(-1, 1).tileUpdated += OnStep15;

        }


        /// <summary>
        /// Ignores tile updates until a building exists on (-1,1), then shows the closing text and
        /// waits for a final tap.
        /// </summary>
        void OnStep15()
        {
            if(GameControl.game.map.GetTile(-1,1).hasBuilding)
            {
                overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(false);
                GameControl.game.map.GetTile(-1, 1).tileUpdated -= OnStep15;
                overlays.Tutorial.SetTutorial(TextString7);
                overlays.Tutorial.TapClick.onClick.AddListener(OnStep16);
                overlays.Tutorial.TapClick.gameObject.SetActive(true);
            }
        }
        /// <summary>
        /// The final tap removes its own listener, hides the tap catcher and completes the task.
        /// </summary>
        void OnStep16()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep16);
            overlays.Tutorial.TapClick.gameObject.SetActive(false);
            Complete();
        }
    }
}
