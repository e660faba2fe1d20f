/*
 * Runs a guided tutorial in which the player builds a water extractor, then a coal extractor, then
 * a carbon factory on fixed map tiles, and ends with two tap-through explanation screens. Activate
 * first checks the existing station and track layout. It then resumes at whichever build step the
 * current map state says comes next. Each step handler unsubscribes itself and subscribes the next
 * one to a tile-selection event, a tile-update event or a button click, so control passes down the
 * chain. Deactivate removes every subscription and overlay that any step may have left active.
 */
using System;
using System.Collections.Generic;
using meldenex.control;
using UnityEngine;
using UnityEngine.UI;
using meldenex.data.location;
using meldenex.data;
using meldenex.industry;
using meldenex.tasks.task;
using meldenex.ui.components;
using DG.Tweening;

namespace meldenex.tasks.quests
{
    /// <summary>
    /// Tutorial task whose steps are chained through event subscriptions. The tiles it drives are
    /// (2,2) for water, (1,2) for coal and (1,0) for the carbon factory.
    /// </summary>
    public class CarbonTutorial : TaskBase
    {
        private ui.overlays.UITaskOverlays overlays;
        private int _step;
        private Metropolis _metropolis;

        private const string TextString1 = "To unlock the Carbon Factory we need a Water " +
                                     "and a Coal Extractor. First let's create the Water extractor.";
        private const string TextString1Action = "Tap on this tile!";
        private const string TextString1BAction = "Tap to build a Water Extractor!";

        private const string TextString2 = "We also need to create a Coal Extractor.";
        private const string TextString2Action = "Tap on this tile!";
        private const string TextString2BAction = "Tap to build a Coal Extractor!";

        private const string TextString3 = "Now let's build our Carbon Factory.";
        private const string TextString3Action = "Tap on this tile!";
        private const string TextString3BAction = "Tap on Factory!";
        private const string TextString3CAction = "Tap on Carbon Factory!";

        private const string TextString4 = "The nearby train will pickup and dropoff any materials " +
                                     "in it's route. Shortly the Carbon Factory will have materials.";

        private const string TextString5 = "Upgrade the Water Extractor and Coal Extractor to provide more " +
                                           "raw materials to the Carbon Factory.";

        public CarbonTutorial(TaskControl control) : base(control)
        {
            this.title = "Carbon Tutorial";
            this.type = TaskType.Tutorial;
            AddGoal("Carbon Factory");

            overlays = control.uiControl.taskOverlays;
        }

        public override void Activate()
        {
            control.LogTaskStart("CarbonTutorial");

            // The tutorial needs stations at (3,0) and (0,1) joined by tracks at (1,1) and (2,1).
            // If any of these four tiles is empty or holds another building type, the task
            // completes immediately, before any overlay is shown.
            if (!GameControl.game.map.GetTile(3, 0).hasBuilding ||
                GameControl.game.map.GetTile(3, 0).building.type != BuildingType.Station)
            {
                Complete();
                return;
            }
            if (!GameControl.game.map.GetTile(0, 1).hasBuilding ||
                GameControl.game.map.GetTile(0, 1).building.type != BuildingType.Station)
            {
                Complete();
                return;
            }
            if (!GameControl.game.map.GetTile(1, 1).hasBuilding ||
                GameControl.game.map.GetTile(1, 1).building.type != BuildingType.Tracks)
            {
                Complete();
                return;
            }
            if (!GameControl.game.map.GetTile(2, 1).hasBuilding ||
                GameControl.game.map.GetTile(2, 1).building.type != BuildingType.Tracks)
            {
                Complete();
                return;
            }

            overlays.Tutorial.Skip.gameObject.SetActive(true);
            overlays.Tutorial.Skip.onClick.AddListener(OnSkip);
            // Sets a Carbon task of 20 on the area (0,0) metropolis on every activation, including
            // ones that resume partway through.
            GameControl.game.map.GetArea(0, 0).metropolis.SetTask(true, ResourceType.Carbon, 20);

            GameControl.game.RefreshMap();

            // check the state of the map and continue
            if (!GameControl.game.map.GetTile(2, 2).hasBuilding)
            {
                // Fresh start, with no water extractor yet. Wait for a tap on tile (0,0); OnStep0
                // ignores taps on any other tile.
                GameControl.game.touchCamera.tileSelected += OnStep0;
                overlays.Tutorial.Tutorial_CarbonStart.SetActive(true);
                return;
            }

            // The water extractor exists but the coal extractor does not. OnStep2 re-checks (2,2)
            // and completes the task if it does not produce Water; otherwise it shows the coal
            // prompt. The camera move repeats the one OnStep2 already made.
            if (!GameControl.game.map.GetTile(1, 2).hasBuilding)
            {
                overlays.Show(ui.TaskOverlayType.Tutorial);
                OnStep2();
                GameControl.game.touchCamera.MoveCameraTo(new Vector3(4.44f, 1.92f), false);
                return;
            }
            // Both extractors exist. OnStep4 checks that (1,2) produces Coal and then prompts for
            // the carbon factory at (1,0).
            if (!GameControl.game.map.GetTile(1, 0).hasBuilding)
            {
                overlays.Show(ui.TaskOverlayType.Tutorial);
                OnStep4();
                GameControl.game.touchCamera.MoveCameraTo(new Vector3(0, 1.92f), false);
                return;
            }

            OnSkip();          // all tiles completed - end task
        }

        /// <summary>
        /// Undoes whatever any step set up, whichever step the task stopped at. Removing a delegate
        /// that was never added is a no-op in C#, so every step handler can be unsubscribed
        /// unconditionally.
        /// </summary>
        public override void Deactivate()
        {
            try
            {
                overlays.Tutorial.TapClick.gameObject.SetActive(false);
                overlays.Tutorial.TapClick.onClick.RemoveAllListeners();
                overlays.Show(ui.TaskOverlayType.None);
                overlays.Tutorial.Skip.onClick.RemoveAllListeners();
                overlays.Tutorial.MapBlock.gameObject.SetActive(false);
                overlays.Tutorial.Skip.onClick.RemoveAllListeners();
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                GameControl.game.touchCamera.tileSelected -= OnStep0;
                GameControl.game.touchCamera.tileSelected -= OnStep1;
                GameControl.game.touchCamera.tileSelected -= OnStep3;
                GameControl.game.touchCamera.tileSelected -= OnStep5;
                GameControl.game.map.GetTile(2, 2).tileUpdated -= OnStep2;
                GameControl.game.map.GetTile(1, 2).tileUpdated -= OnStep4;
                GameControl.game.map.GetTile(1, 0).tileUpdated -= OnStep6;

            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                overlays.Tutorial.Tutorial_SelectExtractor.SetActive(false);
                overlays.Tutorial.Tutorial_CarbonStart.SetActive(false);
                overlays.Tutorial.Tutorial_SelectTileWaterExtractor.SetActive(false);
                overlays.Tutorial.Tutorial_SelectTileCoalExtractor.SetActive(false);
                overlays.Tutorial.Tutorial_SelectTileCarbon.SetActive(false);
                // OnStep5 hides the build menu's Close button. It is restored here in case the
                // task ends before OnStep5b or OnStep6 turns it back on.
                GameControl.game.uiGame.createBuilding.Close.gameObject.SetActive(true);
                GameControl.game.uiGame.controls.create.Factory.onClick.RemoveListener(OnStep5b);
                overlays.Tutorial.Tutorial_SelectFactory.SetActive(false);
                overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(false);

            }
            catch (Exception)
            {
                throw;
            }
        }

        private void OnSkip()
        {
            Complete();
        }

        /// <summary>
        /// Reacts only to tile (0,0); taps on any other tile are ignored and the handler stays
        /// subscribed. Once tile (0,0) is tapped, it swaps itself for OnStep1 and points at the
        /// water-extractor tile.
        /// </summary>
        private void OnStep0(Tile tile)
        {
            if (tile.coords.row != 0 || tile.coords.col != 0)
                return;

            overlays.Show(ui.TaskOverlayType.Tutorial);

            overlays.Tutorial.Skip.gameObject.SetActive(true);

            GameControl.game.touchCamera.tileSelected -= OnStep0;
            overlays.Tutorial.Tutorial_CarbonStart.SetActive(false);

            GameControl.game.touchCamera.MoveCameraTo(new Vector3(4.44f, 3.84f), false);
            overlays.Tutorial.Tutorial_SelectTileWaterExtractor.SetActive(true);

            overlays.Tutorial.SetTutorial(TextString1, TextString1Action);

            GameControl.game.touchCamera.tileSelected += OnStep1;
        }

        /// <summary>
        /// Accepts only tile (2,2). MapBlock stays on while the extractor menu is shown. From here
        /// the step waits for tile (2,2) to report an update rather than for another tap.
        /// </summary>
        private void OnStep1(Tile tile)
        {
            if (tile.coords.row != 2 || tile.coords.col != 2)
                return;

            overlays.Tutorial.Tutorial_SelectTileWaterExtractor.SetActive(false);

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);
            GameControl.game.touchCamera.tileSelected -= OnStep1;
            overlays.Tutorial.Tutorial_SelectExtractor.SetActive(true);

            overlays.Tutorial.SetTutorial(TextString1, TextString1BAction);

            GameControl.game.map.GetTile(2, 2).tileUpdated += OnStep2;
        }

        /// <summary>
        /// Runs on each tileUpdated of (2,2), and also directly from Activate. If the tile has no
        /// building, or its building produces anything other than Water, the tutorial completes.
        /// Only a Water producer advances to the coal step.
        /// </summary>
        private void OnStep2()
        {
            if (GameControl.game.map.GetTile(2, 2).hasBuilding)
            {
                if (GameControl.game.map.GetTile(2, 2).building.GetProductionType() != ResourceType.Water)
                {
                    OnSkip();
                    return;
                }

                // Unsubscribing here means a later update of (2,2) cannot run this step again
                // after OnStep3 is armed.
                GameControl.game.map.GetTile(2, 2).tileUpdated -= OnStep2;
                overlays.Tutorial.Tutorial_SelectExtractor.SetActive(false);
                overlays.Tutorial.MapBlock.gameObject.SetActive(false);

                overlays.Tutorial.Tutorial_SelectTileCoalExtractor.SetActive(true);
                overlays.Tutorial.SetTutorial(TextString2, TextString2Action);
                GameControl.game.touchCamera.MoveCameraTo(new Vector3(4.44f, 1.92f), false);

                GameControl.game.touchCamera.tileSelected += OnStep3;
                return;
            }
            OnSkip();
        }

        /// <summary>
        /// Mirrors OnStep1 for the coal extractor. It accepts only tile (1,2) and then waits on
        /// that tile's tileUpdated.
        /// </summary>
        private void OnStep3(Tile tile)
        {
            if (tile.coords.row != 1 || tile.coords.col != 2)
                return;

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);

            overlays.Tutorial.Tutorial_SelectTileCoalExtractor.SetActive(false);
            GameControl.game.touchCamera.tileSelected -= OnStep3;
            overlays.Tutorial.Tutorial_SelectExtractor.SetActive(true);

            overlays.Tutorial.SetTutorial(TextString2, TextString2BAction);

            GameControl.game.map.GetTile(1, 2).tileUpdated += OnStep4;
        }

        /// <summary>
        /// Same checks as OnStep2, but for (1,2) and Coal. An empty tile or a non-Coal producer
        /// completes the tutorial; a Coal producer moves on to tile (1,0).
        /// </summary>
        private void OnStep4()
        {
            if (GameControl.game.map.GetTile(1, 2).hasBuilding)
            {
                if (GameControl.game.map.GetTile(1, 2).building.GetProductionType() != ResourceType.Coal)
                {
                    OnSkip();
                    return;
                }

                GameControl.game.map.GetTile(1, 2).tileUpdated -= OnStep4;
                overlays.Tutorial.Tutorial_SelectExtractor.SetActive(false);
                overlays.Tutorial.MapBlock.gameObject.SetActive(false);

                overlays.Tutorial.Tutorial_SelectTileCarbon.SetActive(true);
                overlays.Tutorial.SetTutorial(TextString3, TextString3Action);
                GameControl.game.touchCamera.MoveCameraTo(new Vector3(0, 1.92f), false);
                GameControl.game.touchCamera.tileSelected += OnStep5;
                return;
            }
            OnSkip();
        }

        /// <summary>
        /// Accepts only tile (1,0). It hides the build menu's Close button so the menu cannot be
        /// dismissed, and hooks OnStep5b to the Factory button's click.
        /// </summary>
        private void OnStep5(Tile tile)
        {
            if (tile.coords.row != 1 || tile.coords.col != 0)
                return;

            overlays.Tutorial.MapBlock.gameObject.SetActive(true);

            overlays.Tutorial.Tutorial_SelectTileCarbon.SetActive(false);
            GameControl.game.touchCamera.tileSelected -= OnStep5;
            overlays.Tutorial.Tutorial_SelectFactory.SetActive(true);

            overlays.Tutorial.SetTutorial(TextString3, TextString3BAction);
            GameControl.game.uiGame.createBuilding.Close.gameObject.SetActive(false);
            GameControl.game.uiGame.controls.create.Factory.onClick.AddListener(OnStep5b);
            overlays.Tutorial.Tutorial_SelectFactory.SetActive(true);

            overlays.Tutorial.SetTutorial(TextString3, TextString3BAction);
        }

        /// <summary>
        /// Runs once, from the Factory button. It finds the first create-building list entry whose
        /// type is Carbon and moves the SelectFactoryType pointer to that entry's y position,
        /// keeping the pointer's x and z. If no Carbon entry is found, the pointer stays where it
        /// was.
        /// </summary>
        private void OnStep5b()
        {
            overlays.Tutorial.Tutorial_SelectFactory.SetActive(false);
            overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(true);

            UICreateBuildingType carbonBtn = null;

            // Each list item is cast to UICreateBuildingType. The loop stops at the first Carbon
            // match, so if there are several Carbon entries only the first is used.
            List<RecyclableListView.RecyclableListItemBase> l = GameControl.game.uiGame.createBuilding.RList.itemsList;
            for (var i = 0; i < l.Count; i++)
            {
                if ((l[i] as UICreateBuildingType).type == ResourceType.Carbon)
                {
                    carbonBtn = l[i] as UICreateBuildingType;
                    break;
                }
            }

            if (carbonBtn != null)
            {
                Vector3 temp = overlays.Tutorial.Tutorial_SelectFactoryType.transform.position;
                temp.Set(temp.x, carbonBtn.transform.position.y, temp.z);
                overlays.Tutorial.Tutorial_SelectFactoryType.transform.position = temp;
            }


            // Close is re-enabled and this listener removed, so from here progress depends only on
            // tile (1,0) being updated.
            GameControl.game.uiGame.createBuilding.Close.gameObject.SetActive(true);
            GameControl.game.uiGame.controls.create.Factory.onClick.RemoveListener(OnStep5b);
            overlays.Tutorial.SetTutorial(TextString3, TextString3CAction);

            GameControl.game.map.GetTile(1, 0).tileUpdated += OnStep6;
        }

        /// <summary>
        /// Unlike OnStep2 and OnStep4, an update that leaves (1,0) empty does nothing, and the
        /// handler stays subscribed. Only a building producing something other than Carbon ends the
        /// task early. A Carbon producer switches the tutorial to tap-to-continue text.
        /// </summary>
        private void OnStep6()
        {
            if (GameControl.game.map.GetTile(1, 0).hasBuilding)
            {
                if (GameControl.game.map.GetTile(1, 0).building.GetProductionType() != ResourceType.Carbon)
                {
                    OnSkip();
                    return;
                }

                overlays.Tutorial.MapBlock.gameObject.SetActive(false);
                GameControl.game.uiGame.createBuilding.Close.gameObject.SetActive(true);
                GameControl.game.map.GetTile(1, 0).tileUpdated -= OnStep6;
                overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(false);
                overlays.Tutorial.TapClick.gameObject.SetActive(true);
                overlays.Tutorial.TapClick.onClick.AddListener(OnStep7);
                // Shown without an action line; the next TapClick press runs OnStep7.
                overlays.Tutorial.SetTutorial(TextString4);
            }
        }

        /// <summary>
        /// Swaps the TapClick listener from itself to OnStep8 and shows the upgrade text. TapClick
        /// stays visible from OnStep6.
        /// </summary>
        private void OnStep7()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep7);
            overlays.Tutorial.SetTutorial(TextString5);

            overlays.Tutorial.TapClick.onClick.AddListener(OnStep8);

        }

        /// <summary>
        /// Final tap: hides TapClick, clears the selection, moves the camera to the origin and
        /// completes the task.
        /// </summary>
        private void OnStep8()
        {
            overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep8);

            overlays.Tutorial.TapClick.gameObject.SetActive(false);
            GameControl.game.SelectNone();
            GameControl.game.touchCamera.MoveCameraTo(new Vector3(0, 0), false);
            OnSkip();

        }
    }
}
