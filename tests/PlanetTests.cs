using System.Linq;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.utils;
using Xunit;

namespace Tests
{
    public class PlanetTests
    {
        /// <summary>A launch pad built through the special building panel on a free tile beside the first city.</summary>
        static LaunchPad BuildLaunchPad(GameControl game)
        {
            var city = game.map.GetArea(0, 0).metropolis;
            var tile = CityTests.Around(game, city.tile).First(t => t.building == null);
            game.map.AddCash(game.values.GetLaunchPadBaseCost(0));
            Play.Tap(tile);
            game.uiGame.controls.create.Special.onClick.Invoke();
            Play.Run(0.2f);
            game.uiGame.createBuilding.CreateLauncher.clickArea.onClick.Invoke();
            Play.Run(0.2f);
            return (LaunchPad)tile.building;
        }

        /// <summary>Rockets delivered to the pad, then Reset, its confirm and the launch's animation.</summary>
        static void Launch(GameControl game, LaunchPad pad, long rockets)
        {
            pad.AddResource(ResourceType.Rocket, rockets);
            game.SelectNone();
            Play.Tap(pad.tile);
            Play.Run(1.1f);
            var ui = game.uiGame.controls.launchPad;
            Assert.True(ui.Reset.gameObject.activeSelf);
            Assert.Equal(rockets.FormatNumber(true), ui.rocketsToLaunch.text);
            ui.Reset.onClick.Invoke();
            Assert.True(ui.resetConfirm.gameObject.activeSelf);
            ui.resetConfirm.confirm.onClick.Invoke();
            Play.Run(14);
        }

        [Fact]
        public void RocketsLaunchedOnceADayBringColonistsToANewMarsKeptAfterARestart()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            CityTests.SkipTutorial(game);
            var pad = BuildLaunchPad(game);
            Assert.NotNull(pad);
            Launch(game, pad, 10);
            double colonists = 10 * game.map.mapValues.SpecialCashPerRocket;
            var panel = game.uiGame.controls.launchPad.resetPanel;
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("Colonists: " + colonists.FormatNumber(true), panel.techpointsAmount.text);
            Assert.Equal(10L.FormatNumber(true), panel.rocketsAmount.text);
            Assert.Equal(0, pad.rockets);
            Assert.Equal(Planet.Mars, game.gameData.maxMap);
            Assert.Equal(colonists, game.maps[Planet.Mars].specialCash);

            pad.AddResource(ResourceType.Rocket, 5);
            game.SelectNone();
            Play.Tap(pad.tile);
            Play.Run(1.1f);
            Assert.False(game.uiGame.controls.launchPad.Reset.gameObject.activeSelf);
            Assert.StartsWith("Next Launch in: 23h", game.uiGame.controls.launchPad.display.text);
            game.LaunchRockets(pad);
            Assert.Equal(5, pad.rockets);
            Assert.Equal(colonists, game.maps[Planet.Mars].specialCash);

            Play.Run(31);
            var loaded = Play.Start(folder);
            Assert.Equal(Planet.Mars, loaded.gameData.maxMap);
            Assert.True(loaded.maps.ContainsKey(Planet.Mars));
            Assert.Equal(colonists, loaded.maps[Planet.Mars].specialCash);
        }
    }
}
