/*
 * Story-mode task provider that tracks a numbered step and builds the tutorial task for it. index
 * starts at 1. NextTask and SetTaskIndex change it and rebuild current, GetCurrentTask builds the
 * task lazily, and only index is saved and restored. EndTutorial sets up the first area's city and
 * nearby tiles, saves, and moves on to step 2.
 */
using System;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using meldenex.control;
using meldenex.data.location;
using meldenex.serialize;
using meldenex.tasks.task;
using meldenex.tasks.quests;
using meldenex.ui.components;
using meldenex.data;

namespace meldenex.tasks.mode
{
    public class StoryMode : ITaskProvider, ISerializable {

        public int index;
        public TaskBase current;

        private TaskControl control;

        public StoryMode(TaskControl control) {
            this.control = control;
            index = 1;
        }

        private Map map {
            get { return GameControl.game.map; }
        }

        public void NextTask() {
            index++;
            LoadCurrentTask();
        }

        public void SetTaskIndex(int index) {
            this.index = index;
            LoadCurrentTask();
        }

        /// <summary>
        /// Past step 9 current stays null, so every call re-runs LoadCurrentTask and returns null.
        /// </summary>
        public TaskBase GetCurrentTask() {
            if (current == null)
                LoadCurrentTask();
            return current;
        }

        /// <summary>
        /// Steps 1 to 9 each map to one tutorial, and any other index clears current. Step 1 also
        /// resets the TechTree pref to false. The start is logged as the index followed by " - "
        /// and the task title.
        /// </summary>
        public void LoadCurrentTask() {
            switch (index) {
                case 1:
                    ObscuredPrefs.SetBool(Fields.TechTree, false);
                    current = new Tutorial(control);
                    break;
                case 2:
                    current = new CityTutorial(control);
                    break;
                case 3:
                    current = new TrainTutorial(control);
                    break;
                case 4:
                    current = new ExtractorTutorial(control);
                    break;
                case 5:
                    current = new FactoryTutorial(control);
                    break;
                case 6:
                    current = new TechTutorial(control);
                    break;
                case 7:
                    current = new SmarteXTutorial(control);
                    break;
                case 8:
                    current = new CarbonTutorial(control);
                    break;
                case 9:
                    current = new CopperTrainTutorial(control);
                    break;
                default:
                    current = null;
                    break;
            }
            if (current != null)
                control.LogTaskStart(index + " - " + current.title);
        }

        /// <summary>
        /// Runs once on the first selected city tile: it starts a city tutorial, sets the
        /// Metropolis pref, and then removes itself from tileSelected.
        /// </summary>
        private void OnTileSelected(Tile tile) {
            if (tile.hasBuilding && tile.building.type == BuildingType.Metropolis) {
                new CityTutorial(control).Activate();
                ObscuredPrefs.SetBool(Fields.Metropolis, true);
                GameControl.game.touchCamera.tileSelected -= OnTileSelected;
            }
        }

        /// <summary>
        /// Gives the city in area (0, 0) a task built from the resource type on tile (2, -1) with
        /// the value 100, and raises its friendliness to 2. It then sets tiles (2, 1), (1, 1) and
        /// (0, 1) to friendliness level 1, each followed by OnTileUpdate so the tile refreshes.
        /// game.Save runs before index is set to 2, and current is cleared so the game reloads the
        /// task for step 2.
        /// </summary>
        public void EndTutorial(bool exloreArea = true) {
            Area area = map.GetArea(0, 0);
            area.metropolis.SetTask(true, GameControl.game.map.GetTile(2, -1).resource.type, 100);
            area.metropolis.friendliness = 2;
            area.FriendlinessChanged();
            GameControl.game.map.GetTile(2, 1).friendlinessLevel = 1;
            GameControl.game.map.GetTile(2, 1).OnTileUpdate();
            GameControl.game.map.GetTile(1, 1).friendlinessLevel = 1;
            GameControl.game.map.GetTile(1, 1).OnTileUpdate();
            GameControl.game.map.GetTile(0, 1).friendlinessLevel = 1;
            GameControl.game.map.GetTile(0, 1).OnTileUpdate();
            GameControl.game.RefreshMap();

            GameControl.game.Save();

            index = 2;
            current = null;
            GameControl.game.LoadCurrentTask();
        }

        private MapTask CreateAreaTask(MapTaskType mapTaskType) {
            return new MapTask(mapTaskType, control);
        }

        /// <summary>
        /// Only the step index is written. The current task is rebuilt from it after loading.
        /// </summary>
        public Dictionary<string, object> Serialize() {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add(Fields.Level, index);
            return dict;
        }

        /// <summary>
        /// If the Level key is missing, index keeps its value. Convert.ToInt32 accepts any numeric
        /// type the JSON parser produced.
        /// </summary>
        public void Deserialize(Dictionary<string, object> data) {
            object o = null;
            if (data.TryGetValue(Fields.Level, out o))
                index = Convert.ToInt32(o);
        }
    }

}
