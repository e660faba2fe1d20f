using System.Linq;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.utils;
using Xunit;

namespace Tests
{
    public class BuildingTests
    {
        static GameControl NewGame()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            return game;
        }

        [Fact]
        public void SelectingATileShowsItAndOpensTheMatchingPanel()
        {
            var game = NewGame();
            var ui = game.uiGame;
            var empty = Play.FreeTile(ResourceType.Coal);
            Play.Tap(empty);
            Assert.Equal("Coal", ui.selected.ResType.text);
            Assert.True(ui.controls.create.gameObject.activeSelf);

            Play.Tap(game.map.GetArea(0, 0).metropolis.tile);
            Assert.True(ui.controls.metropolis.gameObject.activeSelf);
            Assert.False(ui.controls.create.gameObject.activeSelf);

            Play.Tap(Play.FindTile(t => t.hasBuilding && t.building is UnlockBuilding));
            Assert.True(ui.controls.unlock.gameObject.activeSelf);
        }

        [Fact]
        public void AnExtractorCostsItsBaseAndTheNextOfItsKindMore()
        {
            var game = NewGame();
            var ui = game.uiGame;
            double baseCost = game.map.mapValues.techValues.resources[ResourceType.Coal].baseCost;

            Play.Tap(Play.FreeTile(ResourceType.Coal));
            Assert.Equal(baseCost.FormatNumber(true), ui.controls.create.ExtractorLabel.text);
            double cash = game.map.cash;
            ui.controls.create.Extractor.onClick.Invoke();
            Play.Run(0.2f);
            Assert.Equal(cash - baseCost, (double)game.map.cash, 3);
            Assert.True(ui.controls.extractor.gameObject.activeSelf);
            Assert.Equal(ResourceType.Coal, ui.controls.extractor.buildingData.resource.type);

            Play.Tap(Play.FreeTile(ResourceType.Coal));
            Assert.Equal((baseCost * 1.07).FormatNumber(true), ui.controls.create.ExtractorLabel.text);

            game.map.cash = 1;
            ui.controls.create.Extractor.onClick.Invoke();
            Play.Run(0.2f);
            Assert.Single(game.map.extractorsBuildings);
            Assert.Equal(1d, (double)game.map.cash);
        }
    }
}
