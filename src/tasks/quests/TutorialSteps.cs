/*
 * Maps a tutorial step index to a newly built task. Index 1 is the scripted Tutorial, 2 to 9 are
 * the follow-up tutorials, and any other index gives null. Each load logs the task start, writes
 * the index to game data and marks static data as changed. EndTutorial finishes step 1 by setting
 * up the starting metropolis area, saving, and resetting to index 2.
 */
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.tasks.task;

namespace meldenex.tasks.quests {
	public class TutorialSteps {

		public int index;
		public TaskBase current;

		TaskControl control;

		public TutorialSteps (TaskControl control) {
			this.control = control;
			// Starts at 1, the scripted Tutorial.
			index = 1;
		}

		Map map {
			get {
				return GameControl.game.map;
			}
		}

		public void NextTask () {
			index++;
			LoadCurrentTask();
		}

		public void SetTaskIndex (int index) {
			this.index = index;
			LoadCurrentTask();
		}

		/// <summary>
		/// Builds the task lazily, only when none is held. NextTask and SetTaskIndex build it
		/// straight away.
		/// </summary>
		public TaskBase GetCurrentTask() {
			if (current == null) { LoadCurrentTask(); }
			return current;
		}

		public void LoadCurrentTask () {
			switch(index) {
				case 1: current = new Tutorial(control); break;
				case 2: current = new CityTutorial(control); break;
				case 3: current = new TrainTutorial(control); break;
				case 4: current = new ExtractorTutorial(control); break;
				case 5: current = new FactoryTutorial(control); break;
				case 6: current = new TechTutorial(control); break;
				case 7: current = new SmarteXTutorial(control); break;
				case 8: current = new CarbonTutorial(control); break;
				case 9: current = new CopperTrainTutorial(control); break;
					default: current = null; break;
			}
			if (current != null) {
				// For example, index 3 logs "3 - " followed by the title of the TrainTutorial.
				control.LogTaskStart(index + " - " + current.title);
			}
			// The index is stored even when no task matches it.
			GameControl.game.gameData.tutorialStep = index;
			GameControl.game.gameData.DataChanged(SerializeType.Static);
		}

		public void EndTutorial (bool exloreArea = true) {
			Area area = map.GetArea(0, 0);
			area.metropolis.SetTask (true, GameControl.game.map.GetTile(2, -1).resourceType, 100);
			area.metropolis.friendliness = 2;
			area.FriendlinessChanged();

			// Raises three tiles to friendliness 1 and refreshes each one so the map shows the
			// change.
			GameControl.game.map.GetTile(2, 1).friendlinessLevel = 1;
			GameControl.game.map.GetTile(2, 1).OnTileUpdate();
			GameControl.game.map.GetTile(1, 1).friendlinessLevel = 1;
			GameControl.game.map.GetTile(1, 1).OnTileUpdate();
			GameControl.game.map.GetTile(0, 1).friendlinessLevel = 1;
			GameControl.game.map.GetTile(0, 1).OnTileUpdate();

			GameControl.game.RefreshMap();

			GameControl.game.Save(true);
			// The index is set directly, without the logging and the data write of
			// LoadCurrentTask. Clearing current makes the next GetCurrentTask build the task for
			// index 2.
			index = 2; current = null;
			GameControl.game.LoadCurrentTask();
		}

		private MapTask CreateAreaTask (MapTaskType mapTaskType) {
			return new MapTask(mapTaskType, control);

		}
	}

}
