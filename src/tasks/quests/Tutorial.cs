/*
 * A scripted first tutorial that walks the player through building an extractor and then a wood
 * factory. It works as a chain of handlers: each step unsubscribes itself from a button click, a
 * tile selection or a tile update, and subscribes the next step. Activate hides most of the UI and
 * seeds four tiles with resources. It then starts at the first step, resumes at the factory step,
 * or skips to the end, depending on which tiles already hold buildings. It also lifts the
 * metropolis off tile (0,0), and Deactivate puts it back. Deactivate undoes the UI changes and
 * unhooks every handler.
 */
using UnityEngine.Events;
using DG.Tweening;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.map;
using meldenex.tasks.task;
using meldenex.ui;
using meldenex.ui.overlays;

namespace meldenex.tasks.quests {

	/// <summary>
	/// Step order: OnStep1, OnStep2, OnStep3, OnStep4, OnStep5, OnStep5b, OnStep6, OnStep7,
	/// OnStep8, and finally OnSkip.
	/// </summary>
	public class Tutorial : TaskBase {

		UITaskOverlays overlays;
		int _step;
		/// <summary>
		/// Holds the building taken off tile (0,0) while the tutorial runs. It is null when that
		/// building is not a Metropolis, and then Deactivate restores nothing.
		/// </summary>
		Metropolis _metropolis;

		/// <summary>
		/// Registers a single goal, so the inherited done check stays false until that entry is
		/// marked done.
		/// </summary>
		public Tutorial (TaskControl control) : base (control) {
			title = "Tutorial";
			type = TaskType.Tutorial;
			AddGoal("Build Basics");
			overlays = control.uiControl.taskOverlays;
		}

		public override void Activate () {
			overlays.Show(TaskOverlayType.Tutorial);
			control.uiControl.resume.gameObject.SetActive(false);
			control.uiControl.dailyReward.gameObject.SetActive(false);
			GameControl.game.SetBuyAmount(1);
			control.uiControl.SideBar.SetActive(false);
			control.uiControl.TasksControl.SetActive(false);
			overlays.Tutorial.Skip.gameObject.SetActive(true);
			// Deactivate clears this listener with RemoveAllListeners.
			overlays.Tutorial.Skip.onClick.AddListener(OnSkip);

			control.LogTaskStart("Tutorial");



			control.uiControl.sideButtons.gameObject.SetActive(false);
			control.uiControl.controls.create.Factory.gameObject.SetActive(false);
			control.uiControl.controls.create.Special.gameObject.SetActive(false);
			control.uiControl.controls.create.Track.gameObject.SetActive(false);
			control.uiControl.controls.create.Station.gameObject.SetActive(false);

			// Tile (3,-2) is the extractor tile that OnStep2 waits for.
			Tile tile = GameControl.game.map.GetTile(3, -2);


			// Every tile in the area loses access first. SetTile below then reopens only the wood
			// tile, because it passes level 0.
			foreach(Tile t in tile.area.tiles) {
				t.hasAccess = false;
				t.OnTileUpdate();
			}

			// An empty (3,-2) means no extractor exists yet, so the tutorial starts from the
			// beginning. An extractor with an empty (3,-1) resumes at the factory step. If both
			// tiles are built, the tutorial is skipped.
			if (!tile.hasBuilding) {


				// Level 0 gives the wood tile access. The water, coal and copper tiles get level 1
				// and no access.
				SetTile(tile, ResourceType.RawWood, 0);
				SetTile(GameControl.game.map.GetTile(2, 2), ResourceType.Water, 1);
				SetTile(GameControl.game.map.GetTile(1, 2), ResourceType.Coal, 1);
				SetTile(GameControl.game.map.GetTile(-4, -1), ResourceType.CopperOre, 1);

				overlays.Tutorial.SetTutorial (TextString1);
				overlays.Tutorial.TapClick.onClick.AddListener(OnStep1);
				overlays.Tutorial.TapClick.gameObject.SetActive(true);
				GameControl.game.touchCamera.MoveCameraTo(new UnityEngine.Vector3(-4.44f, 5.76f), false);

			} else if (!GameControl.game.map.GetTile(3, -1).hasBuilding){

				OnStep4();
				GameControl.game.touchCamera.MoveCameraTo(new UnityEngine.Vector3(-2.22f, 5.76f), false);

			} else {

				OnSkip();
				// Returns early because OnSkip has already run Deactivate; taking the metropolis
				// off below would leave it removed.
				return;
			}

			// The metropolis building is detached from (0,0) and the tile's friendliness is set to
			// 10. The hex tile is set up again after a one-second DOTween delay.
			tile = GameControl.game.map.GetTile(0, 0);
			_metropolis = tile.building as Metropolis;
			tile.building = null;
			tile.hasBuilding = false;
			tile.friendlinessLevel = 10;

			HexTile metropolisTile = GameControl.game.hexMap.GetHexTile(tile);
			if (metropolisTile != null){
				DOVirtual.DelayedCall(1.0f, () => {
					metropolisTile.Setup(tile);
				});
			}
		}

		/// <summary>
		/// Access is granted only at level 0. For example, SetTile(t, Water, 1) gives hasAccess
		/// false and friendlinessLevel 1. OnTileUpdate runs last, so it sees both the new level and
		/// the new resource.
		/// </summary>
		void SetTile(Tile tile, ResourceType type, int level) {
			tile.hasAccess = level == 0;
			tile.friendlinessLevel = level;
			tile.SetBaseResourceType(type);
			tile.OnTileUpdate();

		}

		/// <summary>
		/// OnSkip can reach this from any step, so it removes every handler that any step could
		/// have added. Removing a delegate or listener that was never added has no effect.
		/// </summary>
		public override void Deactivate ()
		{
			overlays.Tutorial.TapClick.gameObject.SetActive(false);
			overlays.Tutorial.TapClick.onClick.RemoveAllListeners();


			control.uiControl.SideBar.SetActive(true);
			control.uiControl.controls.create.Extractor.gameObject.SetActive(true);
			control.uiControl.controls.create.Factory.gameObject.SetActive(true);
			control.uiControl.controls.create.Special.gameObject.SetActive(true);
			control.uiControl.controls.create.Track.gameObject.SetActive(true);
			control.uiControl.controls.create.Station.gameObject.SetActive(true);
			control.uiControl.sideButtons.gameObject.SetActive(true);

			overlays.Show(TaskOverlayType.None);

			// Reopens the extractor tile and resets its friendliness to 0, whatever step the
			// tutorial stopped at.
			GameControl.game.map.GetTile(3, -2).hasAccess = true;
			GameControl.game.map.GetTile(3, -2).friendlinessLevel = 0;
			GameControl.game.map.GetTile(3, -2).OnTileUpdate();


			overlays.Tutorial.Skip.onClick.RemoveAllListeners();
			// Puts the detached metropolis back on (0,0) and resets friendliness to 0. The hex
			// tile is refreshed after the same one-second delay that Activate uses.
			if (_metropolis != null) {
				Tile tile = GameControl.game.map.GetTile(0, 0);
				tile.building = _metropolis;
				tile.hasBuilding = true;
				tile.friendlinessLevel = 0;

				HexTile metropolisTile = GameControl.game.hexMap.GetHexTile(tile);
				if (metropolisTile != null){
					DOVirtual.DelayedCall(1.0f, () => {
						metropolisTile.Setup(tile);
					});
				}
			}

			overlays.Tutorial.MapBlock.gameObject.SetActive(false);
			overlays.Tutorial.Tutorial_SelectTileExtractor.SetActive(false);
			overlays.Tutorial.Tutorial_SelectExtractor.SetActive(false);
			overlays.Tutorial.Tutorial_SelectTileFactory.SetActive(false);
			overlays.Tutorial.Tutorial_SelectFactory.SetActive(false);
			overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(false);
			GameControl.game.uiGame.createBuilding.Close.gameObject.SetActive(true);
			overlays.Tutorial.Tutorial_Help.SetActive(false);

			GameControl.game.touchCamera.tileSelected -= OnStep2;
			GameControl.game.touchCamera.tileSelected -= OnStep5;

			GameControl.game.uiGame.controls.create.Factory.onClick.RemoveListener(OnStep5b);
			// The check is needed because no tile may be selected at this point.
			if (GameControl.game.currentTile != null) {
				GameControl.game.currentTile.tileUpdated -= OnStep3;
				GameControl.game.currentTile.tileUpdated -= OnStep6;
			}
		}

		/// <summary>
		/// Deactivate runs first, so overlays and handlers are cleared before EndTutorial sets up
		/// the metropolis area and moves the steps to index 2.
		/// </summary>
		void OnSkip () {
			Deactivate();
			control.tutorialSteps.EndTutorial();
		}


		/// <summary>
		/// Runs when the intro text is tapped. It swaps the tap prompt for waiting on a tile
		/// selection.
		/// </summary>
		void OnStep1 () {
			overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep1);
			overlays.Tutorial.TapClick.gameObject.SetActive(false);

			overlays.Tutorial.Tutorial_SelectTileExtractor.SetActive(true);
			overlays.Tutorial.SetTutorial (TextString2, TextString2Action);
			GameControl.game.touchCamera.tileSelected += OnStep2;
		}

		void OnStep2 (Tile tile) {
			// Any selected tile other than (3,-2) is ignored, and the handler stays subscribed.
			if (tile.coords.row != 3 || tile.coords.col != -2) { return; }

			overlays.Tutorial.MapBlock.gameObject.SetActive(true);
			GameControl.game.touchCamera.tileSelected -= OnStep2;
			overlays.Tutorial.SetTutorial (TextString3, TextString3Action);
			overlays.Tutorial.Tutorial_SelectTileExtractor.SetActive(false);
			// Leaves only the Extractor create button visible, so the player can build nothing
			// else.
			control.uiControl.controls.create.Extractor.gameObject.SetActive(true);
			control.uiControl.controls.create.Factory.gameObject.SetActive(false);
			control.uiControl.controls.create.Track.gameObject.SetActive(false);
			control.uiControl.controls.create.Station.gameObject.SetActive(false);
			GameControl.game.currentTile.tileUpdated += OnStep3;
			overlays.Tutorial.Tutorial_SelectExtractor.SetActive(true);
		}

		/// <summary>
		/// tileUpdated can fire for other changes, so the tutorial advances only once the current
		/// tile has a building.
		/// </summary>
		void OnStep3 () {
			if (GameControl.game.currentTile.hasBuilding) {
				GameControl.game.currentTile.tileUpdated -= OnStep3;
				overlays.Tutorial.MapBlock.gameObject.SetActive(false);
				overlays.Tutorial.TapClick.gameObject.SetActive(true);
				overlays.Tutorial.TapClick.onClick.AddListener(OnStep4);
				overlays.Tutorial.SetTutorial (TextString4);
				overlays.Tutorial.Tutorial_SelectExtractor.SetActive(false);
			}
		}

		/// <summary>
		/// Also the entry point when Activate resumes with the extractor already built. In that
		/// case there is no TapClick listener to remove.
		/// </summary>
		void OnStep4 () {
			overlays.Tutorial.TapClick.gameObject.SetActive(false);
			overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep4);

			overlays.Tutorial.SetTutorial (TextString5, TextString5Action);
			overlays.Tutorial.Tutorial_SelectTileFactory.SetActive(true);
			control.uiControl.controls.create.Extractor.gameObject.SetActive(false);
			control.uiControl.controls.create.Factory.gameObject.SetActive(true);
			control.uiControl.controls.create.Track.gameObject.SetActive(false);
			control.uiControl.controls.create.Station.gameObject.SetActive(false);
			GameControl.game.touchCamera.MoveCameraTo(new UnityEngine.Vector3(-2.22f, 5.76f), false);
			GameControl.game.touchCamera.tileSelected += OnStep5;
		}

		void OnStep5 (Tile tile) {
			// Only (3,-1), the tile next to the extractor, moves the tutorial on.
			if (tile.coords.row != 3 || tile.coords.col != -1) { return; }

			overlays.Tutorial.MapBlock.gameObject.SetActive(true);
			overlays.Tutorial.Tutorial_SelectTileFactory.SetActive(false);
			GameControl.game.touchCamera.tileSelected -= OnStep5;
			// The Close button of the create panel stays hidden until OnStep5b shows it again.
			GameControl.game.uiGame.createBuilding.Close.gameObject.SetActive(false);
			GameControl.game.uiGame.controls.create.Factory.onClick.AddListener(OnStep5b);
			overlays.Tutorial.Tutorial_SelectFactory.SetActive(true);
			overlays.Tutorial.SetTutorial (TextString6, TextString6Action);
		}

		/// <summary>
		/// Runs when the Factory create button is clicked after OnStep5.
		/// </summary>
		void OnStep5b () {
			overlays.Tutorial.Tutorial_SelectFactory.SetActive(false);
			overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(true);
			GameControl.game.uiGame.createBuilding.Close.gameObject.SetActive(true);
			GameControl.game.uiGame.controls.create.Factory.onClick.RemoveListener(OnStep5b);
			overlays.Tutorial.SetTutorial (TextString6B, TextString6BAction);
			// OnStep6 fires on the next update of the current tile. Unlike OnStep3, it does not
			// check for a building.
			GameControl.game.currentTile.tileUpdated += OnStep6;
		}

		/// <summary>
		/// Restores all four create buttons and then waits for a tap on the summary text.
		/// </summary>
		void OnStep6 () {
			overlays.Tutorial.MapBlock.gameObject.SetActive(false);
			control.uiControl.controls.create.Extractor.gameObject.SetActive(true);
			control.uiControl.controls.create.Factory.gameObject.SetActive(true);
			control.uiControl.controls.create.Track.gameObject.SetActive(true);
			control.uiControl.controls.create.Station.gameObject.SetActive(true);
			GameControl.game.uiGame.createBuilding.Close.gameObject.SetActive(true);
			GameControl.game.currentTile.tileUpdated -= OnStep6;
			overlays.Tutorial.Tutorial_SelectFactoryType.SetActive(false);

			overlays.Tutorial.TapClick.gameObject.SetActive(true);
			overlays.Tutorial.TapClick.onClick.AddListener(OnStep7);
			overlays.Tutorial.SetTutorial (TextString7);
		}

		/// <summary>
		/// TapClick stays visible; the step only swaps its listener and its text.
		/// </summary>
		void OnStep7 () {
			overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep7);
			overlays.Tutorial.SetTutorial (TextString8);
			overlays.Tutorial.TapClick.onClick.AddListener(OnStep8);
		}

		/// <summary>
		/// The last step. It hides the tap prompt, moves the camera to the origin, and ends the
		/// tutorial through OnSkip.
		/// </summary>
		void OnStep8 () {
			overlays.Tutorial.TapClick.onClick.RemoveListener(OnStep8);
			overlays.Tutorial.TapClick.gameObject.SetActive(false);
			overlays.Tutorial.Tutorial_Help.SetActive(false);
			GameControl.game.touchCamera.MoveCameraTo(new UnityEngine.Vector3(0.0f, 0.0f), false);
			OnSkip();
		}

		/// <summary>
		/// Dialogue shown in step order through SetTutorial. Each Action string is passed as a
		/// second argument next to its text.
		/// </summary>
		const string TextString1 = "Hello, boss! I'm Buddy Bigwig, at your service. Welcome to Rocket Valley, the valley of the space age!";
		const string TextString2 = "I'm here to help you start your rocket business, achieve fantabulous profits and send people to colonize space in your own, amazing ROCKETS!";
		const string TextString2Action = "Let's get started by tapping on this tile!";
		const string TextString3 = "First thing on our list is to build an Extractor! The tile you selected shows which raw material will be extracted, in this case Raw Wood.";
		const string TextString3Action = "Tap to build your first Extractor!";
		const string TextString4 = "You are now extracting Raw Wood. By building Extractors, you are able to gather raw materials, which are the basis for making top - notch Rockets!";
		const string TextString5 = "By default extracted materials are stored and are ready to be transfered. Let's create a Factory now!";
		const string TextString5Action = "Tap on the tile next to the Extractor!";
		const string TextString6 = "Factories transform materials into new components. Let's create a Factory to process the Raw Wood!";
		const string TextString6Action = "Tap on Factory!";
		const string TextString6B = "Select the Wood Factory to process the Raw Wood. Later more factories will become available.";
		const string TextString6BAction = "Tap on Wood Factory!";
		const string TextString7 = "The Wood Factory automatically takes Raw Wood from the neighboring extractor and produces Wood.";
		const string TextString8 = "That's the basics! Extractors gather Raw Materials from the tile under them and Factories take materials and create components!";
	}
}
