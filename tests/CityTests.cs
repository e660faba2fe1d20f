using System.IO;
using System.Linq;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.tasks.task;
using meldenex.ui.components;
using meldenex.utils;
using Xunit;

namespace Tests
{
    public class CityTests
    {
        /// <summary>Builds on a tile through the create panel: an extractor, or a factory of the given type.</summary>
        internal static void Build(GameControl game, Tile tile, ResourceType factory = ResourceType.NULL)
        {
            Play.Tap(tile);
            if (factory == ResourceType.NULL) { game.uiGame.controls.create.Extractor.onClick.Invoke(); Play.Run(0.2f); return; }
            game.uiGame.controls.create.Factory.onClick.Invoke();
            Play.Run(0.2f);
            var cell = game.uiGame.createBuilding.RList.GetComponentsInChildren<UICreateBuildingType>().First(c => c.type == factory);
            cell.clickArea.onClick.Invoke();
            Play.Run(0.2f);
        }

        /// <summary>A game past its tutorial whose player owns the given cards on the server.</summary>
        internal static GameControl StartWithCards(params string[] cards)
        {
            var folder = Play.NewFolder();
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "gamesparks.json"), "{\"cards\": [\"" + string.Join("\", \"", cards) + "\"]}");
            var game = Play.Start(folder);
            Play.SkipTutorial();
            return game;
        }

        /// <summary>A panel's cards button, then the first card it offers.</summary>
        internal static void PlaceCard(UnityEngine.UI.Button cards)
        {
            Play.Click(cards);
            ((UICardRow)GameControl.game.uiGame.cardsSelect.cardList.itemsList[0]).cards[0].select.onClick.Invoke();
            Play.Run(0.2f);
        }

        /// <summary>A tile's neighbours in explored areas.</summary>
        internal static Tile[] Around(GameControl game, Tile tile) =>
            Enumerable.Range(0, 6).Select(d => game.map.Neighboor(tile, (Direction)d)).Where(t => t != null && t.area.explored).ToArray();

        [Fact]
        public void GoodsFromANeighbourFinishTheCityQuestWhoseRewardAVideoDoublesAndKeyLevelsGiveKeys()
        {
            UnityEngine.Random.InitState(12345);
            var game = Play.Start();
            Play.SkipTutorial();
            var city = game.map.GetArea(0, 0).metropolis;
            var ui = game.uiGame.controls.metropolis;
            Assert.Equal(ResourceType.Wood, city.factoryResource.ingredient1.type);
            var factory = Around(game, city.tile).First(t => Around(game, t).Any(n => n.resourceType == ResourceType.RawWood && n.building == null));
            Build(game, Around(game, factory).First(n => n.resourceType == ResourceType.RawWood && n.building == null));
            Build(game, factory, ResourceType.Wood);
            Play.Tap(city.tile);
            Assert.True(ui.gameObject.activeInHierarchy);
            long left = city.factoryResource.ingredient1.quantity;
            Play.Run(2);
            Assert.True(city.factoryResource.ingredient1.quantity < left);
            Assert.Equal((city.factoryResource.ingredient1.quantityTotal - city.factoryResource.ingredient1.quantity).FormatNumber(true) + "/ "
                + city.factoryResource.ingredient1.quantityTotal.FormatNumber(true), ui.amount1.text);

            double cash = game.map.cash;
            int friendliness = city.friendliness;
            Play.Run(30);
            Assert.Equal(1, city.level);
            Assert.True(game.map.cash > cash + 100000);
            Assert.True(city.xp > 0);
            Assert.Equal(friendliness + 1, city.friendliness);
            Assert.NotEqual(ResourceType.Wood, city.factoryResource.ingredient1.type);
            Assert.True(game.uiGame.cityReward.gameObject.activeSelf);
            Assert.Equal(city.name, game.uiGame.cityReward.cityName.text);
            cash = game.map.cash;
            game.uiGame.cityReward.Double.onClick.Invoke();
            Assert.Equal(cash + game.uiGame.cityReward.earned, (double)game.map.cash);
            Assert.Equal((game.uiGame.cityReward.earned * 2).FormatNumber(false), game.uiGame.cityReward.cash.text);

            int keys = game.map.keys;
            city.level = Metropolis.KeyLevel1 - 1;
            city.AddResource(city.factoryResource.ingredient1.type, city.factoryResource.ingredient1.quantity);
            Play.Run(0.5f);
            Assert.Equal(keys + 1, game.map.keys);
            Assert.Equal((keys + 1).ToString(), game.uiGame.KeysAmount.text);
            Assert.True(game.uiGame.keyReward.gameObject.activeSelf);
            Play.Run(3);
            Assert.False(game.uiGame.keyReward.gameObject.activeSelf);
            city.AddResource(city.factoryResource.ingredient1.type, city.factoryResource.ingredient1.quantity);
            Assert.Equal(keys + 1, game.map.keys);
        }
    
        [Fact]
        public void CityUpgradeRunsItsTimerOrEndsWithAVideoAndTechBoostSpendsPoints()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            var city = game.map.GetArea(0, 0).metropolis;
            var ui = game.uiGame.controls.metropolis;
            Play.Tap(city.tile);
            Play.Run(1);
            Assert.False(ui.upgrade.gameObject.activeSelf);
            city.AddXP(city.requieredXp);
            Play.Run(1);
            Assert.True(ui.upgrade.gameObject.activeSelf);
            ui.upgrade.onClick.Invoke();
            Play.Run(1.5f);
            Assert.True(city.upgrading);
            Assert.True(ui.upgradingLabel.gameObject.activeSelf);
            int time = city.upgradeTime;
            Assert.Equal(((long)time).FormatTime(), ui.upgradeTime.text);
            Play.Run(time + 2);
            Assert.False(city.upgrading);
            Assert.Equal(2, city.baseLevel);
            Assert.Equal("2", ui.levelLabel.text);

            // a video ends the next upgrade at once
            city.AddXP(city.requieredXp);
            Play.Run(1);
            ui.upgrade.onClick.Invoke();
            Play.Run(1.5f);
            Assert.True(city.upgrading);
            ui.upgradeAds.onClick.Invoke();
            Play.Run(1.5f);
            Assert.False(city.upgrading);
            Assert.Equal(3, city.baseLevel);

            var area = city.tile.area;
            double cost = game.values.GetTechCost(game.GetBuyAmount(city.techBoost), city.techBoost);
            game.map.techPoints = cost - 1;
            ui.Boost.onClick.Invoke();
            Assert.Equal(0, city.techBoost);
            game.map.techPoints = cost;
            float boost = area.boost;
            ui.Boost.onClick.Invoke();
            Play.Run(1);
            Assert.Equal(0d, (double)game.map.techPoints);
            Assert.True(city.techBoost > 0);
            Assert.True(area.boost > boost);
            Assert.Equal((area.techBoost * 100f).FormatNumber(true) + "%", ui.TechBoostAmount.text);
        }

        [Fact]
        public void AQuestCardMakesTheCitysNextQuestAskLess()
        {
            var game = StartWithCards("6epyt4vlfyfx5fxy6le4u5dd"); // city quests ask for 20% less
            var city = game.map.GetArea(0, 0).metropolis;
            var ui = game.uiGame.controls.metropolis;
            Play.Tap(city.tile);
            PlaceCard(ui.buttonCards);
            Assert.True(city.hasCard);
            city.AddResource(city.factoryResource.ingredient1.type, city.factoryResource.ingredient1.quantity);
            Play.Run(1);

            // a quest asks for 2 to 99 tens of a good: 20% less is 16 to 792, in steps of 8
            long total = city.factoryResource.ingredient1.quantityTotal;
            Assert.InRange(total, 16, 792);
            Assert.Equal(0, total % 8);
            Assert.Equal(city.factoryResource.ingredient1.quantity, total);
            Assert.Equal(0L.FormatNumber(true) + "/ " + total.FormatNumber(true), ui.amount1.text);
        }

        [Fact]
        public void AQuestOfMoreThanTwoBillionGoodsIsKeptThroughARestart()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            Play.SkipTutorial();
            var city = game.map.GetArea(0, 0).metropolis;
            city.level = 2000; // a city far along its quests asks for billions
            city.AddResource(city.factoryResource.ingredient1.type, city.factoryResource.ingredient1.quantity);
            var order = city.factoryResource.ingredient1;
            city.AddResource(order.type, 1000);
            var (type, left, total) = (order.type, order.quantity, order.quantityTotal);
            Assert.True(left > int.MaxValue);
            game.Save(true); // the autosave, without waiting its five seconds of real time

            var loaded = Play.Start(folder);
            var again = loaded.map.GetArea(0, 0).metropolis.factoryResource.ingredient1;
            Assert.Equal(type, again.type);
            Assert.Equal(left, again.quantity);
            Assert.Equal(total, again.quantityTotal);
        }
    }
}
