using System.Globalization;
using meldenex.assets.values;
using meldenex.data;
using meldenex.data.location;
using meldenex.serialize;
using meldenex.tasks.task;
using meldenex.utils;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void NewGameStartsOnEarthSavesAndLoadsAgain()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            Assert.Equal(Planet.Earth, game.map.planet);
            Assert.Equal(2000000d, (double)game.map.cash);
            Assert.True(game.map.GetArea(0, 0).hasMetropolis);
            Assert.Equal(((double)game.map.cash).FormatNumber(), game.uiGame.money.text);
            Assert.Equal(TaskType.Tutorial, game.taskControl.currentTask.type);

            Play.Run(31);
            Assert.True(ObscuredPrefs.HasKey("map0"));
            double cash = game.map.cash;
            int tiles = game.map.idTiles.Count;

            var loaded = Play.Start(folder);
            Assert.NotSame(game, loaded);
            Assert.Equal(cash, (double)loaded.map.cash);
            Assert.Equal(tiles, loaded.map.idTiles.Count);
        }

        [Fact]
        public void TheBuyAmountIsKeptWhenTheGameWasSavedBeforeTheCardsCameFromTheServer()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            Play.SkipTutorial();
            game.cards.loadedOnLine = false; // the server's card list has not come, as when playing offline
            game.uiGame.buyAmount.Choices[2].isOn = true;
            game.map.lastTimeStamp = System.DateTime.Now.AddSeconds(-31); // the autosave's half minute passes on the clock too
            Play.Run(31);

            var loaded = Play.Start(folder);
            Assert.Equal(100, loaded.gameData.buyAmount);
            Assert.True(loaded.uiGame.buyAmount.Choices[2].isOn);
        }

        /// <summary>Loads a copy of a values table, as the scene does at its start.</summary>
        static T Load<T>(System.Action<T> set) where T : MonoBehaviour
        {
            var holder = new GameObject(typeof(T).Name);
            holder.SetActive(false);
            var values = holder.AddComponent<T>();
            set(values);
            holder.SetActive(true);
            return values;
        }

        [Fact]
        public void TheTablesLoadPastACardOfAnUnknownKindAndOnADeviceWritingDecimalsWithAComma()
        {
            var game = Play.Start();
            var cards = Load<CardValues>(v => v.cardData = new TextAsset("x1,Spaceport,Production,More,25,Normal\n" + game.values.cards.cardData.text));
            Assert.Equal(game.values.cards.cardsList.Count, cards.cardsList.Count);

            var earth = game.values.earthValues.techValues;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            var tech = Load<TechTreeValues>(v => v.resourceData = earth.resourceData);
            foreach (var resource in earth.resources.Values)
            {
                Assert.Equal(resource.baseValue, tech.resources[resource.type].baseValue);
                Assert.Equal(resource.baseCostMultiplier, tech.resources[resource.type].baseCostMultiplier);
            }
        }

        [Fact]
        public void ALoadedTileHoldingTheNextFreeIdIsNotGivenThatIdAgain()
        {
            var map = Play.Start().map;
            // as the loader reads a saved tile: a blank tile, then its saved fields
            var loaded = map.CreateTile(TileType.RedCrater, new Coords(), ResourceType.NULL);
            int id = Tile.IDCOUNT;
            loaded.Deserialize(id + "|" + (int)TileType.ForestPlain + "|100|100|1|1|" + (int)ResourceType.RawWood, SerializeType.Static);
            map.SetTile(loaded);
            Assert.Equal(id, loaded.id);
            var created = map.CreateTile(TileType.ForestPlain, new Coords(101, 100));
            Assert.NotEqual(id, created.id);
            map.SetTile(created);
            Assert.Same(created, map.GetTile(101, 100));
        }
    }
}
