using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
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
        public void ATimeCardOnALaunchPadMakesTheNextLaunchComeSooner()
        {
            var game = CityTests.StartWithCards("578y0ezc6mdbqr9dwnlps3zv"); // launch again 6 hours sooner
            var pad = BuildLaunchPad(game);
            CityTests.PlaceCard(game.uiGame.controls.launchPad.buttonCards);
            Assert.True(pad.hasCard);
            game.uiGame.cardsSelect.Close.onClick.Invoke();
            Launch(game, pad, 10);
            game.SelectNone();
            Play.Tap(pad.tile);
            Play.Run(1.1f);
            Assert.StartsWith("Next Launch in: 17h", game.uiGame.controls.launchPad.display.text);
        }

        [Fact]
        public void RocketsLaunchedOnceADayBringColonistsToANewMarsKeptAfterARestartAndInTheCloud()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            Play.SkipTutorial();
            var pad = BuildLaunchPad(game);
            Assert.NotNull(pad);
            Launch(game, pad, 10);
            double colonists = 10 * game.map.mapValues.SpecialCashPerRocket;
            var panel = game.uiGame.controls.launchPad.resetPanel;
            Assert.True(panel.gameObject.activeInHierarchy);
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
            // a day on, the same rockets wait on the pad and its launch is offered again
            pad.lastLaunch -= System.TimeSpan.FromDays(1);
            Play.Run(1.1f);
            Assert.True(game.uiGame.controls.launchPad.Reset.gameObject.activeSelf);
            Assert.Equal("Press to Launch Rockets!", game.uiGame.controls.launchPad.display.text);

            Play.Run(31);
            var loaded = Play.Start(folder);
            Assert.Equal(Planet.Mars, loaded.gameData.maxMap);
            Assert.True(loaded.maps.ContainsKey(Planet.Mars));
            Assert.Equal(colonists, loaded.maps[Planet.Mars].specialCash);

            // a day later the load sends every planet to the cloud, and a new device loads them all from it
            UnityEngine.PlayerPrefs.DeleteKey("FullSave");
            Play.Start(folder);
            Play.Run(16);
            var device = Play.NewFolder();
            Directory.CreateDirectory(device);
            var server = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "gamesparks.json")));
            server["progress"]["sts"] = 4000;
            File.WriteAllText(Path.Combine(device, "gamesparks.json"), server.ToJsonString());
            loaded = Play.Start(device);
            Assert.Equal(Planet.Mars, loaded.gameData.maxMap);
            Assert.Equal(colonists, loaded.maps[Planet.Mars].specialCash);
        }
    
        /// <summary>The space map's planet button, then the welcome screen's wait.</summary>
        static void Travel(GameControl game, System.Func<meldenex.ui.panels.UISpaceMap, meldenex.ui.components.UITapButton> planet)
        {
            game.uiGame.openSpaceMap.onClick.Invoke();
            Play.Run(0.2f);
            Assert.True(game.uiGame.spaceMap.gameObject.activeSelf);
            Assert.True(planet(game.uiGame.spaceMap).interactable);
            planet(game.uiGame.spaceMap).onClick.Invoke();
            Assert.True(game.uiGame.welcome.gameObject.activeSelf);
            Play.Run(7);
            Assert.False(game.uiGame.welcome.gameObject.activeSelf);
        }

        [Fact]
        public void EachPlanetShowsItsOwnMapAndKeepsItWhenThePlayerComesBack()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            Launch(game, BuildLaunchPad(game), 10);
            var earth = game.map;
            int earthTiles = earth.idTiles.Count;
            game.uiGame.openSpaceMap.onClick.Invoke();
            Play.Run(0.2f);
            Assert.False(game.uiGame.spaceMap.asteroids.interactable);
            game.uiGame.spaceMap.close.onClick.Invoke();

            Travel(game, s => s.mars);
            var mars = game.map;
            Assert.Equal(Planet.Mars, mars.planet);
            Assert.Same(game.values.marsValues, mars.mapValues);
            Assert.Equal(((double)mars.cash).FormatNumber(), game.uiGame.money.text);
            Assert.Equal(mars.specialCash.FormatNumber(), game.uiGame.SpecialCash.text);
            Assert.True(game.uiGame.SpecialCashContainer.activeSelf);
            Assert.Empty(mars.launchBuildings);
            CityTests.Build(game, CityTests.Around(game, mars.GetArea(0, 0).metropolis.tile)[0]);
            Assert.Single(mars.extractorsBuildings);
            double marsCash = mars.cash;

            Travel(game, s => s.earth);
            Assert.Same(earth, game.map);
            Assert.Single(game.map.launchBuildings);
            Assert.Equal(earthTiles, game.map.idTiles.Count);
            Assert.False(game.uiGame.SpecialCashContainer.activeSelf);

            Travel(game, s => s.mars);
            Assert.Same(mars, game.map);
            Assert.Single(game.map.extractorsBuildings);
            Assert.True(game.map.cash >= marsCash);
        }
    
        [Fact]
        public void MarsUpgradesCostColonistsCitiesAddThemAndAsteroidsNeedSpaceFramesAndRaiseCitiesOnTheirCentralVoid()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            Launch(game, BuildLaunchPad(game), 10);
            Travel(game, s => s.mars);
            var mars = game.map;
            double colonists = mars.specialCash;
            Play.Run(5);
            Assert.InRange(mars.specialCash, colonists + 4, colonists + 6);

            var tile = CityTests.Around(game, mars.GetArea(0, 0).metropolis.tile).First(t => t.building == null);
            CityTests.Build(game, tile);
            var extractor = tile.building;
            var upgrade = game.uiGame.controls.extractor.buttonUpdate;
            int level = extractor.level;
            mars.specialCash = 0;
            upgrade.onClick.Invoke();
            Assert.Equal(level, extractor.level);
            mars.specialCash = 10;
            upgrade.onClick.Invoke();
            Assert.True(extractor.level > level);
            Assert.Equal(10d - game.gameData.buyAmount, mars.specialCash);

            Launch(game, BuildLaunchPad(game), 10);
            Travel(game, s => s.asteroids);
            var asteroids = (AsteroidMap)game.map;
            var frame = (AsteroidTile)Play.FindTile(t => t is AsteroidTile a && a.type == TileType.AsteroidVoid && a.canScafold && a.area.explored);
            Play.Tap(frame);
            var create = (meldenex.ui.components.UICreateAsteroid)game.uiGame.controls.createAsteroid;
            Assert.True(create.SpaceFrame.gameObject.activeSelf);
            Assert.False(create.Factory.gameObject.activeSelf);
            double bots = asteroids.specialCash;
            double cost = game.values.GetBuildBotsBaseCost(asteroids.spaceFrames + 1);
            asteroids.specialCash = cost - 1;
            create.SpaceFrame.onClick.Invoke();
            Assert.False(frame.hasScafolding);
            asteroids.specialCash = bots;
            create.SpaceFrame.onClick.Invoke();
            Play.Run(0.2f);
            Assert.True(frame.hasScafolding);
            Assert.Equal(bots - cost, asteroids.specialCash, 0);
            Assert.True(create.Factory.gameObject.activeSelf);

            // keys open the fields around, and each city rises on the void nearest its field's centre
            foreach (var marker in game.map.idTiles.Values.Where(t => t.building is UnlockBuilding).ToList())
            {
                game.AddKey();
                game.SelectNone();
                Play.Tap(marker);
                Play.Click(game.uiGame.controls.unlock.unlock);
                var area = marker.area;
                var city = area.metropolis.tile;
                System.Func<Tile, int> ring = t => System.Math.Max(System.Math.Abs(t.coords.row - area.coords.row * 29), System.Math.Abs(t.coords.col - area.coords.col * 29));
                Assert.True(area.explored);
                Assert.Same(area, city.area);
                Assert.Equal(TileType.AsteroidVoid, city.type);
                Assert.True(((AsteroidTile)city).hasScafolding);
                Assert.DoesNotContain(area.tiles, t => t.type == TileType.AsteroidVoid && ring(t) < ring(city));
            }
        }
    }
}
