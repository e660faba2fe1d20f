// Jobs the game's server serves: cloud save and load, daily reward, zeppelin, cards, store, ads.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using CodeStage.AntiCheat.ObscuredTypes;
using Host;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.ui.components;
using meldenex.utils;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Tests
{
    public class ServerTests
    {
        static string ServerFile => Path.Combine(Application.persistentDataPath, "gamesparks.json");

        static JsonElement Cloud() => JsonDocument.Parse(File.ReadAllText(ServerFile)).RootElement.GetProperty("progress");

        /// <summary>Sets a value in the stand-in server's state file of the given data folder.</summary>
        static void SetServer(string folder, Action<JsonNode> change)
        {
            var file = Path.Combine(folder, "gamesparks.json");
            var state = JsonNode.Parse(File.ReadAllText(file));
            change(state);
            File.WriteAllText(file, state.ToJsonString());
        }

        /// <summary>Builds the scene on a data folder without waiting for a map (the start may wait for the player).</summary>
        static GameControl Open(string folder)
        {
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
            var game = SceneBuilder.Build();
            Play.Run(2);
            return game;
        }

        /// <summary>A new game (saved locally at its start) past its first tutorial step saved to the cloud from its options; returns its data folder.</summary>
        static string SavedToCloud()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            game.uiGame.taskOverlays.Tutorial.Skip.onClick.Invoke();
            Play.Run(1);
            game.uiGame.openOptions.onClick.Invoke();
            game.uiGame.options.SaveGame.onClick.Invoke();
            Play.Run(1);
            return folder;
        }

        [Fact]
        public void SaveGameAndEveryTenMinutesSendTheGameToTheCloud()
        {
            var game = Play.Start();
            var options = game.uiGame.options;
            game.uiGame.openOptions.onClick.Invoke();
            options.SaveGame.onClick.Invoke();
            Play.Run(1);
            Assert.StartsWith("Last Save: ", options.LastSaveLabel.text);
            Assert.True(Cloud().TryGetProperty("gmd", out _));
            Assert.True(Cloud().GetProperty("0").TryGetProperty("ars", out _));

            long sts = Cloud().GetProperty("sts").GetInt64();
            options.LastSaveLabel.text = "";
            Play.Run(600, 1);
            Assert.StartsWith("Last Save: ", options.LastSaveLabel.text);
            Assert.True(Cloud().GetProperty("sts").GetInt64() >= sts);
        }
    
        [Fact]
        public void WithoutALocalSaveTheStartLoadsTheCloudGame()
        {
            var cloud = SavedToCloud();
            var folder = Play.NewFolder();
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(cloud, "gamesparks.json"), Path.Combine(folder, "gamesparks.json"));
            SetServer(folder, s => s["progress"]["sts"] = 4000);

            var game = Play.Start(folder);
            Assert.Equal(2, game.gameData.tutorialStep);

            // the day's first load sends the whole game again, every planet in its own document
            Play.Run(11);
            Assert.NotEqual(4000, Cloud().GetProperty("sts").GetInt64());
            Assert.True(Cloud().GetProperty("0").TryGetProperty("ars", out _));
        }

        [Fact]
        public void WhenTheCloudIsAheadTheWelcomeScreenOffersBoth()
        {
            var folder = SavedToCloud();
            SetServer(folder, s => s["progress"]["sts"] = 4000);

            var game = Open(folder);
            var welcome = game.uiGame.welcome;
            Assert.True(welcome.Conflict.activeSelf);
            Assert.Equal("1h 06m", welcome.RemoteTime.text);
            welcome.Remote.onClick.Invoke();
            Play.Run(2);
            Assert.False(welcome.Conflict.activeSelf);
            Assert.Equal(2, game.gameData.tutorialStep);

            game = Open(folder);
            Assert.True(game.uiGame.welcome.Conflict.activeSelf);
            game.uiGame.welcome.Local.onClick.Invoke();
            Play.Run(2);
            Assert.Equal(1, game.gameData.tutorialStep);
        }

        [Fact]
        public void ACloudSaveInTheOldFormatLoadsThroughItsLoader()
        {
            const string save = "{\"progress\": {\"lvr\": 0.56, \"sts\": 4000," +
                " \"sms\": {\"cry\": 7}, \"tsm\": {\"lvl\": 10}, \"earth\": {\"cash\": 12345," +
                " \"ars\": [{\"art\": 0, \"row\": 0, \"col\": 0, \"id\": 0, \"val\": true}]}}}";
            var folder = Play.NewFolder();
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "gamesparks.json"), save);

            var game = Play.Start(folder);
            Assert.Equal(12345d, (double)game.map.cash);
            Assert.Equal(7, (int)game.gameData.crystals);
            Assert.True(ObscuredPrefs.HasKey("map0"));

            // on a device whose locale writes decimals with a comma too
            folder = Play.NewFolder();
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "gamesparks.json"), save);
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", folder);
            game = SceneBuilder.Build();
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            Play.Run(2);
            Assert.NotNull(game.map);
            Assert.Equal(12345d, (double)game.map.cash);
            Assert.Equal(7, (int)game.gameData.crystals);
        }

        [Fact]
        public void TheDailyRewardShowsTheDaysInARowAndCollectGrantsItOncePerDay()
        {
            var cloud = Play.NewFolder();
            Play.Start(cloud);
            Play.SkipTutorial();
            GameControl.game.uiGame.openOptions.onClick.Invoke();
            GameControl.game.uiGame.options.SaveGame.onClick.Invoke();
            Play.Run(1);
            var folder = Play.NewFolder();
            Directory.CreateDirectory(folder);
            File.Copy(Path.Combine(cloud, "gamesparks.json"), Path.Combine(folder, "gamesparks.json"));
            long yesterday = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 86400;
            SetServer(folder, s => { s["progress"]["sts"] = 4000; s["lastDaily"] = yesterday; s["daysInARow"] = 2; });

            var game = Play.Start(folder);
            var daily = game.uiGame.dailyReward;
            Assert.True(daily.gameObject.activeSelf);
            Assert.Equal("Collected!", daily.rewards[1].labelAmount.text);
            Assert.Equal("Day 3", daily.rewards[2].labelDay.text);
            Assert.Equal("x 1", daily.rewards[2].labelAmount.text);
            Assert.Equal("10", daily.rewards[7].labelAmount.text);
            int crystals = game.gameData.crystals;
            daily.Collect.onClick.Invoke();
            Play.Run(11);
            Assert.False(daily.gameObject.activeSelf);
            Assert.Equal(crystals + 1, (int)game.gameData.crystals);

            game = Play.Start(folder);
            Assert.False(game.uiGame.dailyReward.gameObject.activeSelf);
        }

        [Fact]
        public void TheZeppelinCrossesEveryMinuteAndItsCratePaysAndSpinsTheWheel()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            Play.Run(61);
            Assert.True(game.hexMap.zeppelin.isActive);
            double cash = game.map.cash, pay = game.map.cashSession * 0.04f;

            game.DropCrate();
            Assert.False(game.hexMap.zeppelin.gameObject.activeSelf);
            Assert.True(game.uiGame.taskOverlays.ZeppelinCrate.gameObject.activeSelf);
            Play.Run(2);
            var reward = game.uiGame.zeppelinReward;
            Assert.True(reward.gameObject.activeSelf);
            Assert.Equal(cash + pay, (double)game.map.cash);
            Assert.Equal(pay.FormatNumber(true), reward.Reward1.label.text);
            Assert.Equal("Watch Video\nTo Spin", reward.WatchAdLabel.text);

            reward.WatchAd.onClick.Invoke();
            Play.Run(7);
            Assert.True(reward.Reward2.gameObject.activeSelf);
            Assert.Equal("+10", reward.Reward2.label.text);
            Assert.Equal(10, game.gameData.cola);
            reward.Close.onClick.Invoke();

            // the wheel waits for its cool-down (the server's clock is real: the spin was 100 s ago);
            // the next zeppelin comes three minutes later
            SetServer(Application.persistentDataPath, s => s["lastZeppelin"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 100);
            Play.Run(180);
            Assert.True(game.hexMap.zeppelin.isActive);
            game.DropCrate();
            Play.Run(2);
            Assert.Equal("Next Spin\nin 6m", reward.WatchAdLabel.text);
            Assert.False(reward.WatchAd.interactable);
        }

        [Fact]
        public void TheFreePackComesOnItsCoolDownAndOpensOnTheDropTargetIntoTheCardsOwned()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            var cards = game.uiGame.cards;
            game.uiGame.openCards.onClick.Invoke();
            Play.Run(1);
            Assert.True(cards.gameObject.activeSelf);
            Assert.Equal("Watch Video\nGet Free Pack", cards.WatchAdLabel.text);
            cards.WatchAd.onClick.Invoke();
            Play.Run(1);
            var pack = cards.CardPacks[0];
            Assert.True(pack.gameObject.activeSelf);
            Assert.Equal("1", cards.CardPacksNums[0].text);

            var drag = new PointerEventData(EventSystem.current) { position = cards.DropTarget.transform.position };
            // dragged over the drop target and away again, the pack is not opened
            var away = new PointerEventData(EventSystem.current) { position = new Vector2(-10000, -10000) };
            pack.OnBeginDrag(drag);
            pack.OnDrag(drag);
            pack.OnDrag(away);
            pack.OnEndDrag(away);
            Play.Run(2);
            Assert.Equal("1", cards.CardPacksNums[0].text);
            Assert.Equal(1, game.gameData.CardPackNum(pack.type));

            pack.OnBeginDrag(drag);
            pack.OnDrag(drag);
            pack.OnEndDrag(drag);
            Play.Run(2);
            Assert.True(cards.RevealedCards.activeSelf);
            Assert.Equal(3, game.cards.myCards.Count);
            Assert.All(cards.RevealCards, card => Assert.True(card.gameObject.activeSelf));
            Assert.Equal("0", cards.CardPacksNums[0].text);

            // the cards page shows each card with the number owned
            Play.Run(1);
            cards.MyCards.onClick.Invoke();
            Play.Run(1);
            var shown = cards.cardList.itemsList.Cast<UICardRow>().SelectMany(row => row.cards).Where(card => card.gameObject.activeSelf).ToList();
            Assert.Equal(game.values.cards.cardsList.Count, shown.Count);
            var drawn = shown.First(card => card.cardData.cardID == game.cards.myCards[0]);
            Assert.Equal(game.cards.myCards.Count(id => id == game.cards.myCards[0]).ToString(), drawn.labelNum.text);
            Assert.False(drawn.NoCard.gameObject.activeSelf);
            Assert.Contains(shown, card => card.NoCard.gameObject.activeSelf);

            // the next free pack waits for its cool-down (the server's clock is real: the last was 790 s ago)
            SetServer(Application.persistentDataPath, s => s["lastFreePack"] = DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 790);
            cards.Close.onClick.Invoke();
            game.uiGame.openCards.onClick.Invoke();
            Play.Run(1);
            Assert.StartsWith("Next Pack\nin 7h", cards.WatchAdLabel.text);
            Assert.False(cards.WatchAd.interactable);
        }

        [Fact]
        public void ACardOnABuildingChangesItAndRemovingItCostsTechPoints()
        {
            var folder = Play.NewFolder();
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "gamesparks.json"), "{\"cards\": [\"95okl9xa8ris5vqbk7puvczp\"]}");
            var game = Play.Start(folder);
            Play.SkipTutorial();
            var city = game.map.GetArea(0, 0).metropolis;
            Play.Tap(city.tile);
            game.uiGame.controls.metropolis.buttonCards.onClick.Invoke();
            Play.Run(1);
            var select = game.uiGame.cardsSelect;
            Assert.True(select.gameObject.activeSelf);
            Assert.Equal(0d, (double)game.map.techPoints);

            // the owned card, a city's tech earner, placed on the city makes it earn a tech point a second
            ((UICardRow)select.cardList.itemsList[0]).cards[0].select.onClick.Invoke();
            Play.Run(20);
            Assert.True(city.hasCard);
            Assert.True(select.PlacedCard.gameObject.activeSelf);
            Assert.Equal("30", select.labelRemoveCost.text.Trim());
            double points = game.map.techPoints;
            Assert.InRange(points, 19, 21);

            select.RemoveCard.onClick.Invoke();
            Assert.True(city.hasCard);
            Play.Run(15);
            points = game.map.techPoints;
            select.RemoveCard.onClick.Invoke();
            Assert.False(city.hasCard);
            Assert.Equal(points - 30, (double)game.map.techPoints);
            Assert.False(select.PlacedCard.gameObject.activeSelf);
        }

        /// <summary>A saved game loaded again, its player holding the given Rocket Cola on the server.</summary>
        static GameControl StartWithCola(long cola)
        {
            var folder = Play.NewFolder();
            Play.Start(folder);
            SetServer(folder, s => s["currencies"]["RC"] = cola);
            var game = Play.Start(folder);
            Play.SkipTutorial();
            return game;
        }

        [Fact]
        public void ABoosterBoughtWithColaTakesItAndGivesItsEffect()
        {
            var game = StartWithCola(15);
            Assert.Equal(15, game.gameData.cola);
            var store = game.uiGame.store;
            game.uiGame.openShop.onClick.Invoke();
            Play.Run(1);
            Assert.Equal("15", store.colaAmount.text);
            int crystals = game.gameData.crystals;
            store.BuyCrystals2.onClick.Invoke();
            Play.Run(1);
            Assert.Equal(crystals + 2, (int)game.gameData.crystals);
            Assert.Equal(5, game.gameData.cola);
            Assert.True(game.uiGame.succesfulPurchase.gameObject.activeSelf);

            // with too little cola the confirm leads to the cola section
            game.uiGame.openShop.onClick.Invoke();
            store.BuyCrystals2.onClick.Invoke();
            Play.Run(1);
            Assert.Equal(crystals + 2, (int)game.gameData.crystals);
            var confirm = game.uiGame.notEnoughCola;
            Assert.True(confirm.gameObject.activeSelf);
            confirm.confirm.onClick.Invoke();
            Play.Run(1);
            Assert.False(confirm.gameObject.activeSelf);
            Assert.True(store.gameObject.activeSelf);
        }

        [Fact]
        public void TheColaShownIsRefreshedAfterTheLoginDroppedWhileTheAccountWasAsked()
        {
            var game = StartWithCola(30);
            var store = game.uiGame.store;
            int crystals = game.gameData.crystals;
            game.uiGame.openShop.onClick.Invoke();
            store.BuyCrystals2.onClick.Invoke();
            // the login drops while the account details asked for after the purchase are on their way, then comes back
            for (int i = 0; i < 20 && game.gameData.crystals == crystals; i++) Engine.RunFrame(0.1f);
            game.gameSparks.FinishLoginFail();
            Play.Run(2);
            game.gameSparks.FinishLoginSuccess();
            Play.Run(2);

            game.uiGame.openShop.onClick.Invoke();
            store.BuyCrystals2.onClick.Invoke();
            Play.Run(2);
            Assert.Equal(crystals + 4, (int)game.gameData.crystals);
            game.uiGame.openShop.onClick.Invoke();
            Play.Run(1);
            Assert.Equal("10", store.colaAmount.text);
        }

        [Fact]
        public void TheOtherBoostersDoubleProductionPayCoinsAndResetForTechPoints()
        {
            var game = StartWithCola(160);
            var store = game.uiGame.store;
            var purchase = game.uiGame.succesfulPurchase;
            void Buy(UnityEngine.UI.Button booster)
            {
                game.uiGame.openShop.onClick.Invoke();
                booster.onClick.Invoke();
                Play.Run(1);
            }

            Buy(store.BuyBoost);
            Assert.Equal(2, game.gameData.boostMultiplier);
            Assert.True(purchase.PB.activeSelf);

            double cash = game.map.cash, coins = game.map.cashSession * 50;
            Buy(store.coin1);
            Assert.Equal(cash + coins, (double)game.map.cash);
            Assert.Equal(coins.FormatNumber(true) + " Coins!", purchase.Gold1Amount.text);

            double points = game.map.techPoints + Math.Ceiling(game.map.cash / game.map.mapValues.TechGoldCost);
            int resets = game.map.resets;
            Buy(store.BuyReset);
            Assert.Equal(points, (double)game.map.techPoints);
            Assert.Equal(resets + 1, game.map.resets);
            Assert.True(purchase.RK.activeSelf);
            Assert.Equal(0, game.gameData.cola);
        }

        [Fact]
        public void ChangeTileTurnsTheTappedTileIntoTheChosenResource()
        {
            var game = StartWithCola(5);
            game.uiGame.openShop.onClick.Invoke();
            game.uiGame.store.BuyChangeTile.onClick.Invoke();
            Play.Run(1);
            var help = game.uiGame.changeResourceHelp;
            Assert.True(help.gameObject.activeSelf);

            var tile = Play.FreeTile(ResourceType.RawWood);
            game.touchCamera.tileSelected(tile);
            Play.Run(0.2f);
            Assert.False(help.gameObject.activeSelf);
            var change = game.uiGame.changeResource;
            Assert.True(change.gameObject.activeSelf);
            var items = change.RList.itemsList.Cast<UIResourceType>().ToList();
            Assert.Equal("Refill", items.Single(i => i.type == ResourceType.RawWood).refill.text);
            var coal = items.Single(i => i.type == ResourceType.Coal);
            coal.select.onClick.Invoke();
            Play.Run(1);
            Assert.Equal(ResourceType.Coal, tile.resourceType);
            Assert.True(game.uiGame.succesfulPurchase.CR.activeSelf);
            Assert.Equal(0, game.gameData.cola);
        }

        [Fact]
        public void ColaIsPricedByTheStoreAndBoughtWithRealMoneyIsRefusedAndThePlayerIsTold()
        {
            var game = StartWithCola(5);
            game.uiGame.buyCola.onClick.Invoke();
            var store = game.uiGame.store;
            var prices = AndroidControl.android.products.Select(p => p.metadata.localizedPriceString);
            Assert.Equal(prices.Take(5), new[] { store.cola1Cost, store.cola2Cost, store.cola3Cost, store.cola4Cost, store.cola5Cost }.Select(cost => cost.text));
            store.cola1.onClick.Invoke();
            Play.Run(2);
            Assert.Equal(5, game.gameData.cola);
            Assert.True(game.uiGame.alert.gameObject.activeSelf);
            Assert.Equal("Purchase failed!", game.uiGame.alert.label.text);
        }

        [Fact]
        public void TheTVBoostDoublesProductionForItsTimeAndCountsDownOnTheHud()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            var hud = game.uiGame.tvBoost;
            hud.OpenTV.onClick.Invoke();
            var tv = game.uiGame.tvPanel;
            Assert.True(tv.gameObject.activeSelf);
            tv.WatchAd.onClick.Invoke();
            Play.Run(120, 1);
            Assert.Equal(2, game.gameData.boostGoldMultiplier);
            Assert.True(hud.Time.gameObject.activeSelf);
            Assert.False(hud.Play.activeSelf);
            Assert.Equal("58m", hud.Time.text);

            Play.Run(3500, 1);
            Assert.False(game.gameData.tvBoost);
            Assert.Equal(1, game.gameData.boostGoldMultiplier);
            Assert.True(hud.Play.activeSelf);
        }
    }
}
