/*
 * Runs a guided tutorial in which the player builds two train stations and two track tiles at
 * fixed map coordinates, then creates a train and adds the second station to its route. Activate
 * checks the map at those coordinates and either completes at once or resumes at the matching
 * step. Each OnStepN handler removes its own subscription, updates the overlay text and
 * highlights, and subscribes the next handler to a tile tap, a tile update, a button click or a
 * stop selection. Deactivate removes every subscription the steps may add and shows all create
 * buttons again. Skip and the final tap both end through Complete.
 */
using System;
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.ui;
using meldenex.ui.components;
using meldenex.ui.overlays;

namespace meldenex.tasks.quests
{
	public class TrainTutorial : task.TaskBase
	{
		/// <summary>
		/// Prompt and action texts in step order; TextString3 is shown for both track tiles, each
		/// time paired with its select or build action text.
		/// </summary>
		private const string TextString0				= "To transfer resources you will need a train network.";
		private const string TextString0Action			= "Tap on the tile next to the Factory";

		private const string TextString1				= "Train Stations are used to create Trains and as waypoints for your trains.";
		private const string TextString1Action			= "Tap to create your first Train Station";

		private const string TextString2				= "To create a route for your Train you will need another Train Station. Create a second " +
															"Train Station next to the City.";
		private const string TextString2Action			= "Tap on the tile next to the City";
		private const string TextString2BAction			= "Tap to create your second Train Station";

		private const string TextString3				= "Tracks connect Train Stations! Let's connect our two new Train Stations. " +
															"Don't worry about building over resources, you will have access to plenty!";
		private const string TextString3Action			= "Tap on this tile between the Train Stations";
		private const string TextString3BAction			= "Tap to build a Track";

		private const string TextString4				= "Our small train network is ready! Now let's create a shiny new Train to " +
															"transfer Wood to the City.";
		private const string TextString4Action			= "Tap on the Train Station next to the Factory";

		private const string TextString5				= "Fantastic! This Train Station will be the starting point of the Train's route.";
		private const string TextString5Action			= "Tap to create your first Train";

		private const string TextString6				= "Your Train needs one or more destinations to get it going! Let's add the Train " +
															"Station next to the City.";
		private const string TextString6Action			= "Tap on the Add Station next to the City";

		private const string TextString7				= "Stellar! You now have a Train that will transfer Wood to the City.";

		/// <summary>
		/// Cached once in the constructor and used by every step to drive the shared tutorial
		/// overlay.
		/// </summary>
		private UITaskOverlays overlays = null;
		/// <summary>
		/// Held only while OnStep11 is subscribed to it, so that OnStep11 or Deactivate can remove
		/// that subscription.
		/// </summary>
		private UITrainStopHex stopHex = null;

		public TrainTutorial(TaskControl control) : base(control)
		{
			title =  "The City is calling for help! Let's create a train system to send them some Wood.";
			type = TaskType.Tutorial;

			overlays = control.uiControl.taskOverlays;
		}

		public override void Activate()
		{
			// Because && binds tighter than ||, each pair is a single test. The tutorial completes
			// at once if tile (3,-1) is not a Factory on Wood, or if any of (3,0), (0,1), (1,1) or
			// (2,1) already holds a building other than the one this tutorial would place there.
			// For example, an Extractor on (3,0) skips the whole tutorial.
			if (GameControl.game.map.GetTile(3, -1).hasBuilding && GameControl.game.map.GetTile(3, -1).building.type != BuildingType.Factory ||
				!GameControl.game.map.GetTile(3, -1).hasBuilding || GameControl.game.map.GetTile(3, -1).resourceType != ResourceType.Wood ||
				GameControl.game.map.GetTile(3, 0).hasBuilding && GameControl.game.map.GetTile(3, 0).building.type != BuildingType.Station ||
				GameControl.game.map.GetTile(0, 1).hasBuilding && GameControl.game.map.GetTile(0, 1).building.type != BuildingType.Station || 
				GameControl.game.map.GetTile(1, 1).hasBuilding && GameControl.game.map.GetTile(1, 1).building.type != BuildingType.Tracks ||
				GameControl.game.map.GetTile(2, 1).hasBuilding && GameControl.game.map.GetTile(2, 1).building.type != BuildingType.Tracks)
			{
				Complete();
				return;
			}

			// Sets the Wood task on the metropolis of area (0,0) before any step runs, then
			// refreshes the map.
			GameControl.game.map.GetArea(0, 0).metropolis.SetTask(true, ResourceType.Wood, 100);
			GameControl.game.RefreshMap();

			// Resumes from the first missing piece. If there is no station at (3,0), it starts
			// from the beginning and waits for a tap on the factory tile.
			if (GameControl.game.map.GetTile(3, 0).hasBuilding == false)
			{
				GameControl.game.touchCamera.tileSelected += OnStep0;
				overlays.Tutorial.TrainTutorial_Start.SetActive(true);
				control.LogTaskStart("TrainTutorial");
			}
			else if (GameControl.game.map.GetTile(0, 1).hasBuilding == false)
			{
				overlays.Show(TaskOverlayType.Tutorial);
				OnStep2();
			}
			else if (GameControl.game.map.GetTile(1, 1).hasBuilding == false)
			{
				overlays.Show(TaskOverlayType.Tutorial);
				OnStep4();
			}
			else
			{
				Complete();
				return;
			}

			// Reached only on the three resume paths, so Skip is offered wherever the tutorial
			// actually runs.
			overlays.Tutorial.Skip.gameObject.SetActive(true);
			overlays.Tutorial.Skip.onClick.AddListener(OnSkip);
		}

		public override void Deactivate()
		{
			overlays.Show(TaskOverlayType.None);
			overlays.Tutorial.MapBlock.gameObject.SetActive(false);
			overlays.Tutorial.TapClick.gameObject.SetActive(false);
			overlays.Tutorial.TapClick.onClick.RemoveAllListeners();

			overlays.Tutorial.TrainTutorial_Start.SetActive(false);
			overlays.Tutorial.TrainTutorial_Station1TileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_Station2TileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_CreateStation.SetActive(false);
			overlays.Tutorial.TrainTutorial_TracksTileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_Tracks2TileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_Tracks.SetActive(false);
			overlays.Tutorial.TrainTutorial_CreateTrain.SetActive(false);

			control.uiControl.controls.create.Extractor.gameObject.SetActive(true);
			control.uiControl.controls.create.Factory.gameObject.SetActive(true);
			control.uiControl.controls.create.Special.gameObject.SetActive(true);
			control.uiControl.controls.create.Track.gameObject.SetActive(true);
			control.uiControl.controls.create.Station.gameObject.SetActive(true);
			control.uiControl.controls.create.Access.gameObject.SetActive(true);

			// Removing a delegate that was never added is a no-op for C# events, so every step
			// handler can be removed no matter which step was active.
			GameControl.game.touchCamera.tileSelected -= OnStep0;
			GameControl.game.touchCamera.tileSelected -= OnStep1;
			GameControl.game.touchCamera.tileSelected -= OnStep3;
			GameControl.game.touchCamera.tileSelected -= OnStep5;
			GameControl.game.touchCamera.tileSelected -= OnStep7;
			GameControl.game.touchCamera.tileSelected -= OnStep9;
			if (stopHex != null)
			{
				stopHex.stopSelected -= OnStep11;
				stopHex = null;
			}
			control.uiControl.controls.station.Create.onClick.RemoveListener(OnStep10);
			// Tile update events belong to each tile, so each handler is removed from the same
			// tile it was attached to.
			GameControl.game.map.GetTile(3, 0).tileUpdated -= OnStep2;
			GameControl.game.map.GetTile(0, 1).tileUpdated -= OnStep4;
			GameControl.game.map.GetTile(2, 1).tileUpdated -= OnStep6;
			GameControl.game.map.GetTile(1, 1).tileUpdated -= OnStep8;
			overlays.Tutorial.Skip.onClick.RemoveAllListeners();
		}

		private void OnSkip()
		{
			Complete();
		}

		private void OnStep0(Tile tile)
		{
			// Taps on other tiles are ignored, and the handler stays subscribed until the factory
			// tile (3,-1) is tapped.
			if (tile.coords.row != 3 || tile.coords.col != -1) return;

			GameControl.game.touchCamera.tileSelected -= OnStep0;

			overlays.Show(TaskOverlayType.Tutorial);
			overlays.Tutorial.TrainTutorial_Start.SetActive(false);
			overlays.Tutorial.TrainTutorial_Station1TileSelect.SetActive(true);
			overlays.Tutorial.Skip.gameObject.SetActive(true);
			overlays.Tutorial.SetTutorial(TextString0, TextString0Action);
			
			GameControl.game.touchCamera.tileSelected += OnStep1;
			GameControl.game.touchCamera.MoveCameraTo(new Vector3(0, 5.76f));
		}

		private void OnStep1(Tile tile)
		{
			// Only (3,0), the tile next to the factory, advances to the first station build.
			if (tile.coords.row != 3 || tile.coords.col != 0) return;

			GameControl.game.touchCamera.tileSelected -= OnStep1;

			// MapBlock stays shown while the create menu is in use. Every create button except
			// Station is hidden, so only a station can be built here.
			overlays.Tutorial.MapBlock.gameObject.SetActive(true);
			overlays.Tutorial.TrainTutorial_Station1TileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_CreateStation.SetActive(true);
			control.uiControl.controls.create.Extractor.gameObject.SetActive(false);
			control.uiControl.controls.create.Factory.gameObject.SetActive(false);
			control.uiControl.controls.create.Special.gameObject.SetActive(false);
			control.uiControl.controls.create.Track.gameObject.SetActive(false);
			control.uiControl.controls.create.Station.gameObject.SetActive(true);
			control.uiControl.controls.create.Access.gameObject.SetActive(false);

			// Any update on (3,0) calls OnStep2, which ignores updates that leave the tile empty.
			GameControl.game.map.GetTile(3, 0).tileUpdated += OnStep2;
			overlays.Tutorial.SetTutorial(TextString1, TextString1Action);
		}

		private void OnStep2()
		{
			if (GameControl.game.map.GetTile(3, 0).hasBuilding == true)
			{
				GameControl.game.map.GetTile(3, 0).tileUpdated -= OnStep2;

				overlays.Tutorial.TrainTutorial_CreateStation.SetActive(false);
				overlays.Tutorial.TrainTutorial_Station2TileSelect.SetActive(true);
				overlays.Tutorial.SetTutorial(TextString2, TextString2Action);
				overlays.Tutorial.MapBlock.gameObject.SetActive(false);

				GameControl.game.touchCamera.tileSelected += OnStep3;
				GameControl.game.touchCamera.MoveCameraTo(new Vector3(2.22f, 0));
			}
		}

		private void OnStep3(Tile tile)
		{
			// The second station must go on (0,1), next to the City.
			if (tile.coords.row != 0 || tile.coords.col != 1) return;

			GameControl.game.touchCamera.tileSelected -= OnStep3;

			overlays.Tutorial.MapBlock.gameObject.SetActive(true);
			overlays.Tutorial.TrainTutorial_Station2TileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_CreateStation.SetActive(true);
			// Only Extractor and Access are hidden here. The other create buttons keep whatever
			// state they already had, which after OnStep1 leaves Station as the only other visible
			// choice.
			control.uiControl.controls.create.Extractor.gameObject.SetActive(false);
			control.uiControl.controls.create.Access.gameObject.SetActive(false);
			overlays.Tutorial.SetTutorial(TextString2, TextString2BAction);
			GameControl.game.map.GetTile(0, 1).tileUpdated += OnStep4;
		}

		private void OnStep4()
		{
			// Waits for a building on (0,1), then moves on to the tracks and unsubscribes itself
			// from that tile.
			if (GameControl.game.map.GetTile(0, 1).hasBuilding == true)
			{
				overlays.Tutorial.TrainTutorial_CreateStation.SetActive(false);
				overlays.Tutorial.TrainTutorial_TracksTileSelect.SetActive(true);
				overlays.Tutorial.MapBlock.gameObject.SetActive(false);
				GameControl.game.map.GetTile(0, 1).tileUpdated -= OnStep4;
				overlays.Tutorial.SetTutorial(TextString3, TextString3Action);

				GameControl.game.touchCamera.tileSelected += OnStep5;
				GameControl.game.touchCamera.MoveCameraTo(new Vector3(2.22f, 3.84f));
			}
		}

		private void OnStep5(Tile tile)
		{
			// The two tracks are placed in order: first (2,1) here, then (1,1) in OnStep7.
			if (tile.coords.row != 2 || tile.coords.col != 1) return;

			GameControl.game.touchCamera.tileSelected -= OnStep5;

			overlays.Tutorial.MapBlock.gameObject.SetActive(true);
			overlays.Tutorial.TrainTutorial_TracksTileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_Tracks.SetActive(true);
			control.uiControl.controls.create.Extractor.gameObject.SetActive(false);
			control.uiControl.controls.create.Access.gameObject.SetActive(false);
			// Track is shown and Station hidden, because the next build on this tile is a track.
			control.uiControl.controls.create.Track.gameObject.SetActive(true);
			control.uiControl.controls.create.Station.gameObject.SetActive(false);
			overlays.Tutorial.SetTutorial(TextString3, TextString3BAction);
			GameControl.game.map.GetTile(2, 1).tileUpdated += OnStep6;
		}

		private void OnStep6()
		{
			// Waits for a building on (2,1), then asks for the second track tile and moves the
			// camera there.
			if (GameControl.game.map.GetTile(2, 1).hasBuilding == true)
			{
				overlays.Tutorial.TrainTutorial_Tracks.SetActive(false);
				overlays.Tutorial.TrainTutorial_Tracks2TileSelect.SetActive(true);
				overlays.Tutorial.MapBlock.gameObject.SetActive(false);
				GameControl.game.map.GetTile(2, 1).tileUpdated -= OnStep6;
				overlays.Tutorial.SetTutorial(TextString3, TextString3Action);

				GameControl.game.touchCamera.tileSelected += OnStep7;
				GameControl.game.touchCamera.MoveCameraTo(new Vector3(2.22f, 1.92f));
			}
		}

		private void OnStep7(Tile tile)
		{
			// Only (1,1) advances. OnStep7 leaves Track and Station as OnStep5 set them, so Track
			// stays the build option.
			if (tile.coords.row != 1 || tile.coords.col != 1) return;

			GameControl.game.touchCamera.tileSelected -= OnStep7;

			overlays.Tutorial.MapBlock.gameObject.SetActive(true);
			overlays.Tutorial.TrainTutorial_Tracks2TileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_Tracks.SetActive(true);
			control.uiControl.controls.create.Extractor.gameObject.SetActive(false);
			control.uiControl.controls.create.Access.gameObject.SetActive(false);
			overlays.Tutorial.SetTutorial(TextString3, TextString3BAction);
			GameControl.game.map.GetTile(1, 1).tileUpdated += OnStep8;
		}

		private void OnStep8()
		{
			// With (1,1) built, the network is complete and the tutorial turns to creating a
			// train.
			if (GameControl.game.map.GetTile(1, 1).hasBuilding == true)
			{
				overlays.Tutorial.TrainTutorial_Tracks.SetActive(false);
				overlays.Tutorial.TrainTutorial_Station1TileSelect.SetActive(true);
				overlays.Tutorial.MapBlock.gameObject.SetActive(false);
				GameControl.game.map.GetTile(1, 1).tileUpdated -= OnStep8;
				overlays.Tutorial.SetTutorial(TextString4, TextString4Action);

				GameControl.game.touchCamera.tileSelected += OnStep9;
				GameControl.game.touchCamera.MoveCameraTo(new Vector3(0, 5.76f));
			}
		}

		private void OnStep9(Tile tile)
		{
			// The station at (3,0) is tapped again, this time to open its controls rather than to
			// build.
			if (tile.coords.row != 3 || tile.coords.col != 0) return;

			GameControl.game.touchCamera.tileSelected -= OnStep9;

			overlays.Tutorial.MapBlock.gameObject.SetActive(true);
			control.uiControl.controls.create.Extractor.gameObject.SetActive(false);
			overlays.Tutorial.TrainTutorial_Station1TileSelect.SetActive(false);
			overlays.Tutorial.TrainTutorial_CreateTrain.SetActive(true);
			overlays.Tutorial.SetTutorial(TextString5, TextString5Action);
			// The next step is driven by the station panel's Create button instead of a map event.
			control.uiControl.controls.station.Create.onClick.AddListener(OnStep10);
		}

		private void OnStep10()
		{
			// Every click of the Create button advances. The listener is removed first, so later
			// clicks do not repeat this step.
			control.uiControl.controls.station.Create.onClick.RemoveListener(OnStep10);

			overlays.Tutorial.MapBlock.gameObject.SetActive(false);
			overlays.Tutorial.TrainTutorial_CreateTrain.SetActive(false);
			overlays.Tutorial.TrainTutorial_Station2TileSelect.SetActive(true);
			overlays.Tutorial.SetTutorial(TextString6, TextString6Action);
			GameControl.game.touchCamera.MoveCameraTo(new Vector3(2.22f, 0));

			// Looks up the stop hex for the station on (0,1). The as cast yields null if that
			// building is not a TrainStation. Any exception thrown during the lookup ends the
			// tutorial through Complete.
			try
			{	
				stopHex = GameControl.game.uiGame.controls.train.GetTrainStopHex(GameControl.game.map.GetTile(0, 1).building as TrainStation);
				if (stopHex != null) stopHex.stopSelected += OnStep11;
			}
			catch (Exception)
			{
				Complete();
			}
		}

		private void OnStep11(TrainEventType type, UITrainStopHex stop)
		{
			// The event arguments are not checked, so any selection on this stop hex finishes the
			// route step. Clearing stopHex keeps Deactivate from removing the handler a second
			// time.
			stopHex.stopSelected -= OnStep11;
			stopHex = null;
			overlays.Tutorial.TrainTutorial_Station2TileSelect.SetActive(false);
			// TapClick now waits for a tap anywhere to close the final message, which is shown
			// without an action text.
			overlays.Tutorial.TapClick.onClick.AddListener(OnStep12);
			overlays.Tutorial.TapClick.gameObject.SetActive(true);
			overlays.Tutorial.SetTutorial(TextString7);
			GameControl.game.SelectNone();
		}

		private void OnStep12()
		{
			// Removes the listener and hides TapClick, then moves the camera and completes the
			// task.
			overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep12);
			overlays.Tutorial.TapClick.gameObject.SetActive(false);
			GameControl.game.touchCamera.MoveCameraTo(new Vector3(-4.44f, 5.76f));
			Complete();
		}
	}
}
