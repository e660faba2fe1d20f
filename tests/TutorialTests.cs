using System.Linq;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.tasks.quests;
using meldenex.ui.components;
using meldenex.ui.overlays;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class TutorialTests
    {
        static GameControl Game => GameControl.game;
        static UITutorial Overlay => Game.uiGame.taskOverlays.Tutorial;

        /// <summary>A tap on the map as TouchCamera hands it on: to everyone listening for a selected tile.</summary>
        static void TapMap(int row, int col)
        {
            Game.touchCamera.tileSelected(Game.map.GetTile(row, col));
            Play.Run(0.2f);
        }

        static void Click(Button button)
        {
            Assert.True(button.gameObject.activeInHierarchy, button.name + " is not shown");
            button.onClick.Invoke();
            Play.Run(0.2f);
        }

        static void AssertStep(int step, string text)
        {
            Assert.Equal(step, Game.gameData.tutorialStep);
            Assert.True(Overlay.gameObject.activeInHierarchy);
            Assert.StartsWith(text, Overlay.TutorialText.text);
            Assert.All(Pointers().Where(p => p.activeSelf), p => Assert.True(p.activeInHierarchy, p.name + " is set but not seen"));
        }

        static GameObject[] Pointers() =>
            typeof(UITutorial).GetFields().Where(f => f.FieldType == typeof(GameObject)).Select(f => (GameObject)f.GetValue(Overlay)).ToArray();

        static void AssertPointer(GameObject pointer) =>
            Assert.Equal(new[] { pointer }, Pointers().Where(p => p.activeInHierarchy));

        /// <summary>Stations by the factory and the city, joined by two tracks, built as a player builds them.</summary>
        static void BuildTrainNetwork()
        {
            foreach (var (row, col, button) in new[] { (3, 0, Game.uiGame.controls.create.Station), (0, 1, Game.uiGame.controls.create.Station),
                (2, 1, Game.uiGame.controls.create.Track), (1, 1, Game.uiGame.controls.create.Track) })
            {
                TapMap(row, col);
                Click(button);
            }
        }

        /// <summary>Skips the tutorial's steps up to the given one.</summary>
        static void SkipTo(int step)
        {
            while (Game.gameData.tutorialStep < step)
            {
                Overlay.Skip.onClick.Invoke();
                Play.Run(0.5f);
            }
        }

        [Fact]
        public void TrainTutorialThatFindsItsNetworkBuiltLeavesSkipToTheNextStep()
        {
            var game = Play.Start();
            Click(Overlay.Skip);
            TapMap(3, -2);
            Click(game.uiGame.controls.create.Extractor);
            TapMap(3, -1);
            Click(game.uiGame.controls.create.Factory);
            Click(game.uiGame.createBuilding.RList.itemsList.Cast<UICreateBuildingType>().First(c => c.type == ResourceType.Wood).clickArea);
            BuildTrainNetwork();
            TapMap(0, 0);
            Click(Overlay.Skip);
            Assert.IsType<ExtractorTutorial>(game.taskControl.currentTask); // the train step passes on by itself
            TapMap(3, -2);
            AssertStep(4, "Extractors level affects how many resources");
            Click(Overlay.Skip);
            Assert.Equal(5, game.gameData.tutorialStep);
            Assert.IsType<FactoryTutorial>(game.taskControl.currentTask);
        }

        [Fact]
        public void CarbonTutorialResumesAtTheCoalExtractorAndItsSkipEndsItsBuildSteps()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            Click(Overlay.Skip);
            BuildTrainNetwork();
            SkipTo(8);
            TapMap(0, 0);
            TapMap(2, 2);
            Click(game.uiGame.controls.create.Extractor);
            AssertStep(8, "We also need to create a Coal Extractor.");
            game.Save(true); // as the game saves on its own every half minute; then it starts again

            var loaded = Play.Start(folder);
            Assert.IsType<CarbonTutorial>(loaded.taskControl.currentTask);
            AssertStep(8, "We also need to create a Coal Extractor.");
            AssertPointer(Overlay.Tutorial_SelectTileCoalExtractor);
            TapMap(1, 2);
            Click(Overlay.Skip);
            Assert.Equal(9, loaded.gameData.tutorialStep);
            Click(loaded.uiGame.controls.create.Factory);
            Click(loaded.uiGame.createBuilding.CreateWarehouse.clickArea);
            Assert.Equal(BuildingType.Warehouse, loaded.map.GetTile(1, 2).building.type);
            Assert.Equal(9, loaded.gameData.tutorialStep);
            Assert.IsType<CopperTrainTutorial>(loaded.taskControl.currentTask);
        }

        [Fact]
        public void SkipEndsOneStepOnly()
        {
            var game = Play.Start();
            Click(Overlay.Skip);
            Assert.Equal(2, game.gameData.tutorialStep);
            TapMap(0, 0);
            AssertStep(2, "Welcome to our City!");
            Click(Overlay.Skip);
            Assert.Equal(6, game.gameData.tutorialStep); // the train, extractor and factory steps pass on without their buildings
            Click(game.uiGame.openTech);
            AssertStep(6, "Study the Tech Tree carefully");
            Click(Overlay.Skip);
            Assert.Equal(7, game.gameData.tutorialStep);
            Assert.IsType<SmarteXTutorial>(game.taskControl.currentTask);
            Assert.False(Overlay.gameObject.activeInHierarchy);
        }

        [Fact]
        public void TutorialStepsPlayThroughWithTheGamesButtonsAndSurviveARestart()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            AssertStep(1, "Hello, boss!");
            Assert.DoesNotContain(Pointers(), p => p.activeInHierarchy);
            Click(Overlay.TapClick);
            AssertPointer(Overlay.Tutorial_SelectTileExtractor);
            TapMap(3, -2);
            AssertStep(1, "First thing on our list is to build an Extractor!");
            Click(game.uiGame.controls.create.Extractor);
            Assert.Equal(BuildingType.Extractor, game.map.GetTile(3, -2).building.type);
            Click(Overlay.TapClick);
            TapMap(3, -1);
            Click(game.uiGame.controls.create.Factory);
            AssertStep(1, "Select the Wood Factory");
            Click(game.uiGame.createBuilding.RList.itemsList.Cast<UICreateBuildingType>().First(c => c.type == ResourceType.Wood).clickArea);
            Assert.Equal(BuildingType.Factory, game.map.GetTile(3, -1).building.type);
            AssertStep(1, "The Wood Factory automatically takes Raw Wood");
            Click(Overlay.TapClick);
            Click(Overlay.TapClick);

            Assert.IsType<CityTutorial>(game.taskControl.currentTask);
            Assert.Equal(2, game.gameData.tutorialStep);
            Assert.True(game.uiGame.tasks.gameObject.activeSelf);
            Assert.Equal(game.taskControl.currentTask.title, game.uiGame.tasks.Description.text);
            TapMap(0, 0);
            AssertStep(2, "Welcome to our City!");
            Click(Overlay.TapClick);
            Click(Overlay.TapClick);
            Click(game.uiGame.controls.metropolis.cityInfo);
            AssertStep(2, "Also when you complete a City request");
            Click(Overlay.TapClick);
            Click(Overlay.TapClick);

            Assert.IsType<TrainTutorial>(game.taskControl.currentTask);
            TapMap(3, -1);
            AssertStep(3, "To transfer resources you will need a train network.");
            TapMap(3, 0);
            Click(game.uiGame.controls.create.Station);
            TapMap(0, 1);
            Click(game.uiGame.controls.create.Station);
            TapMap(2, 1);
            Click(game.uiGame.controls.create.Track);
            TapMap(1, 1);
            Click(game.uiGame.controls.create.Track);
            AssertStep(3, "Our small train network is ready!");
            TapMap(3, 0);
            Click(game.uiGame.controls.station.Create);
            Assert.Single(game.map.trains);
            AssertStep(3, "Your Train needs one or more destinations");
            Click(game.uiGame.controls.train.GetTrainStopHex(game.map.GetTile(0, 1).building as TrainStation).Add);
            AssertStep(3, "Stellar!");
            Click(Overlay.TapClick);

            Assert.IsType<ExtractorTutorial>(game.taskControl.currentTask);
            Assert.Equal(4, game.gameData.tutorialStep);
            Assert.Equal(game.taskControl.currentTask.title, game.uiGame.tasks.Description.text);

            System.Threading.Thread.Sleep(6100); // the game saves when over five whole seconds of wall time have passed since its last save
            Play.Run(31);
            var loaded = Play.Start(folder);
            Assert.IsType<ExtractorTutorial>(loaded.taskControl.currentTask);
            TapMap(3, -2);
            AssertStep(4, "Extractors level affects how many resources");
            Click(Overlay.TapClick);
            Click(Overlay.TapClick);
            var extractor = loaded.uiGame.controls.extractor;
            int level = loaded.map.GetTile(3, -2).building.level;
            for (int i = 0; i < 10; i++) Click(extractor.buttonUpdate);
            Assert.Equal(level + 10, loaded.map.GetTile(3, -2).building.level);
            AssertStep(4, "If you need to give a temporary boost");
            for (int i = 0; i < 10; i++) Click(extractor.buttonProduce);
            Play.Run(2);
            Click(Overlay.TapClick);

            TapMap(3, -1);
            AssertStep(5, "Factories produce based on");
            Click(Overlay.TapClick);
            Click(Overlay.TapClick);
            level = loaded.map.GetTile(3, -1).building.level;
            for (int i = 0; i < 10; i++) Click(loaded.uiGame.controls.factory.buttonUpdate);
            Assert.Equal(level + 10, loaded.map.GetTile(3, -1).building.level);
            AssertStep(5, "The required resources have been increased.");
            Play.Run(2);
            Click(Overlay.TapClick);

            Assert.False(Overlay.gameObject.activeInHierarchy);
            AssertPointer(Overlay.Tech_Start);
            Click(loaded.uiGame.openTech);
            Assert.True(loaded.uiGame.techTree.gameObject.activeSelf);
            AssertStep(6, "Study the Tech Tree carefully");
            for (int i = 0; i < 5; i++) Click(Overlay.TapClick);
            Click(Overlay.UITech_Wood);
            AssertStep(6, "In this panel you can see how much the Wood Factory costs");
            Click(Overlay.TapClick);

            Click(loaded.uiGame.openCards);
            AssertStep(7, "SmarteX technology enhances");
            Click(Overlay.TapClick);
            Click(Overlay.TapClick);
            Click(loaded.uiGame.cards.MyCards);
            Click(Overlay.TapClick);
            Click(loaded.uiGame.cards.Close);
            TapMap(0, 0);
            Click(loaded.uiGame.controls.metropolis.buttonCards);
            AssertStep(7, "Here you can see all combatible SmarteX");
            var row = (UICardRow)loaded.uiGame.cardsSelect.cardList.itemsList[0];
            Click(row.cards[0].select);
            Assert.True(loaded.map.GetArea(0, 0).metropolis.hasCard);
            Play.Run(2);
            AssertStep(7, "This SmarteX will now work with this City");
            Click(Overlay.TapClick);

            Assert.Equal(loaded.taskControl.currentTask.title, loaded.uiGame.tasks.Description.text);
            TapMap(0, 0);
            AssertStep(8, "");
            TapMap(2, 2);
            Click(loaded.uiGame.controls.create.Extractor);
            Assert.Equal(ResourceType.Water, loaded.map.GetTile(2, 2).building.GetProductionType());
            TapMap(1, 2);
            Click(loaded.uiGame.controls.create.Extractor);
            Assert.Equal(ResourceType.Coal, loaded.map.GetTile(1, 2).building.GetProductionType());
            TapMap(1, 0);
            Click(loaded.uiGame.controls.create.Factory);
            Click(loaded.uiGame.createBuilding.RList.itemsList.Cast<UICreateBuildingType>().First(c => c.type == ResourceType.Carbon).clickArea);
            Assert.Equal(ResourceType.Carbon, loaded.map.GetTile(1, 0).building.GetProductionType());
            Click(Overlay.TapClick);
            Click(Overlay.TapClick);
            Assert.Equal(9, loaded.gameData.tutorialStep);
            Assert.IsType<CopperTrainTutorial>(loaded.taskControl.currentTask);
            Assert.Equal(loaded.taskControl.currentTask.title, loaded.uiGame.tasks.Description.text);
        }
    }
}
