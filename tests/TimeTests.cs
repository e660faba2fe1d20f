using System;
using meldenex.control;
using meldenex.data;
using meldenex.serialize;
using meldenex.utils;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class TimeTests
    {
        /// <summary>A new game past its tutorial with a raw wood extractor whose full store sells what it makes.</summary>
        static GameControl GameWithExtractor(string folder = null)
        {
            var game = Play.Start(folder);
            Play.SkipTutorial();
            Play.Tap(Play.FreeTile(ResourceType.RawWood));
            game.uiGame.controls.create.Extractor.onClick.Invoke();
            Play.Run(30);
            return game;
        }

        /// <summary>Cash the running game earns in a second.</summary>
        static double EarnedPerSecond(GameControl game)
        {
            double cash = game.map.cash;
            Play.Run(10);
            return (game.map.cash - cash) / 10;
        }

        /// <summary>Saves the map as last saved the given seconds ago.</summary>
        static void SavedSecondsAgo(GameControl game, int seconds)
        {
            game.map.lastTimeStamp = DateTime.Now.AddSeconds(-seconds);
            game.map.staticChanged = true;
            game.map.DataChanged(SerializeType.Static);
            SaveDataManager.SaveMap();
        }

        /// <summary>Runs frames until the time-travel screen, opened a second after the load, has closed again.</summary>
        static void RunWhileTravelling(GameControl game)
        {
            Play.Run(1);
            for (int i = 0; i < 60 && game.uiGame.timeTravel.gameObject.activeSelf; i++) Play.Run(1);
        }

        /// <summary>Asserts the resume window shows the time away and the earnings added to the cash.</summary>
        static void AssertResumed(GameControl game, double cashBefore, string away, double expected)
        {
            var resume = game.uiGame.resume;
            Assert.False(game.uiGame.timeTravel.gameObject.activeSelf);
            Assert.True(resume.gameObject.activeSelf);
            Assert.Equal(away, resume.TimeLabel.text);
            Assert.InRange(resume.amount, expected * 0.9, expected * 1.1);
            Assert.Equal(resume.amount.FormatNumber(false), resume.EarningLabel.text);
            Assert.InRange((double)game.map.cash - cashBefore, resume.amount, resume.amount + 1000);
            double cash = game.map.cash;
            Play.Run(3);
            Assert.True(game.map.cash > cash);
        }

        [Fact]
        public void LoadingAfterHoursAwayTravelsThatTimeAndShowsTheEarningsThatAVideoDoubles()
        {
            var folder = Play.NewFolder();
            var game = GameWithExtractor(folder);
            double perSecond = EarnedPerSecond(game);
            Assert.True(perSecond > 0);
            SavedSecondsAgo(game, 2 * 3600);
            double cash = game.map.cash;

            var loaded = Play.Start(folder);
            Play.Run(2);
            Assert.True(loaded.uiGame.timeTravel.gameObject.activeSelf);
            Assert.EndsWith("%", loaded.uiGame.timeTravel.progress.text);
            RunWhileTravelling(loaded);
            AssertResumed(loaded, cash, "You were away for 120 minutes", perSecond * 2 * 3600);

            // the video pays the earnings a second time
            var resume = loaded.uiGame.resume;
            cash = loaded.map.cash;
            resume.watchAd.onClick.Invoke();
            Assert.Equal(cash + resume.amount, (double)loaded.map.cash);
            Assert.Equal((resume.amount * 2).FormatNumber(false), resume.EarningLabel.text);
            Assert.False(resume.watchAd.interactable);
        }

        [Fact]
        public void AbsencesAreCappedAtTwelveHoursAndShortOnesAreNotTravelled()
        {
            var folder = Play.NewFolder();
            var game = GameWithExtractor(folder);
            SavedSecondsAgo(game, 20 * 60);
            var loaded = Play.Start(folder);
            Play.Run(3);
            Assert.False(loaded.uiGame.timeTravel.gameObject.activeSelf);
            Assert.False(loaded.uiGame.resume.gameObject.activeSelf);

            double perSecond = EarnedPerSecond(loaded);
            SavedSecondsAgo(loaded, 30 * 3600);
            double cash = loaded.map.cash;
            loaded = Play.Start(folder);
            RunWhileTravelling(loaded);
            AssertResumed(loaded, cash, "You were away for 720 minutes", perSecond * 12 * 3600);
        }

        [Fact]
        public void ResumingAfterAnHourPausedTravelsThatHour()
        {
            var game = GameWithExtractor();
            double perSecond = EarnedPerSecond(game);
            Engine.Broadcast("OnApplicationPause", true);
            game.gameData.lastPauseTime = game.gameData.lastPauseTime.AddMinutes(-10);
            Engine.Broadcast("OnApplicationPause", false);
            Play.Run(2);
            Assert.False(game.uiGame.timeTravel.gameObject.activeSelf);
            Assert.False(game.uiGame.resume.gameObject.activeSelf);

            double cash = game.map.cash;
            Engine.Broadcast("OnApplicationPause", true);
            game.gameData.lastPauseTime = game.gameData.lastPauseTime.AddHours(-1);
            Engine.Broadcast("OnApplicationPause", false);
            Assert.True(game.uiGame.timeTravel.gameObject.activeSelf);
            RunWhileTravelling(game);
            AssertResumed(game, cash, "You were away for 60 minutes", perSecond * 3600);
        }

        /// <summary>A tap on a button, which reaches it only while it is interactable.</summary>
        static void Tap(UnityEngine.UI.Button button)
        {
            if (button.interactable) button.onClick.Invoke();
            Play.Run(0.2f);
        }

        [Fact]
        public void TheTimeMachineSpendsCrystalsToTravelTheChosenHours()
        {
            var game = GameWithExtractor();
            game.map.cash = 20000000d;
            Play.Tap(Play.FreeTile(ResourceType.Coal));
            game.uiGame.controls.create.Special.onClick.Invoke();
            Tap(game.uiGame.createBuilding.CreateLauncher.clickArea);
            var pad = Assert.Single(game.map.launchBuildings);
            var launch = pad.lastLaunch;
            double perSecond = EarnedPerSecond(game);
            var machine = game.uiGame.timeMachine;
            game.gameData.crystals = 3;
            Tap(game.uiGame.openTimeMachine);
            Assert.True(machine.gameObject.activeSelf);
            Assert.Equal("0/3", machine.crystals.text);
            machine.timeAmount.value = 2;
            Assert.Equal("2/3", machine.crystals.text);
            Assert.Equal("2", machine.time.text);

            var prestige = game.map.lastPrestige;
            double cash = game.map.cash;
            Tap(machine.confirm);
            Assert.False(machine.gameObject.activeSelf);
            Assert.True(game.uiGame.timeTravel.gameObject.activeSelf);
            Assert.Equal(1, (int)game.gameData.crystals);
            Assert.Equal(prestige.AddHours(-2), game.map.lastPrestige);
            Assert.Equal(launch.AddHours(-2), pad.lastLaunch);
            RunWhileTravelling(game);
            AssertResumed(game, cash, "You were away for 120 minutes", perSecond * 2 * 3600);
        }

        [Fact]
        public void WithTooFewCrystalsTheConfirmDoesNothingAndBuyOpensTheStore()
        {
            var game = GameWithExtractor();
            var machine = game.uiGame.timeMachine;
            game.gameData.crystals = 1;
            Tap(game.uiGame.openTimeMachine);
            machine.timeAmount.value = 2;
            Assert.False(machine.confirm.interactable);
            Assert.False(machine.warning.gameObject.activeSelf);
            Tap(machine.confirm);
            Assert.True(machine.gameObject.activeSelf);
            Assert.False(game.uiGame.timeTravel.gameObject.activeSelf);
            Assert.Equal(1, (int)game.gameData.crystals);

            game.gameData.crystals = 0;
            machine.timeAmount.value = 1;
            Assert.False(machine.confirm.interactable);
            Assert.True(machine.warning.gameObject.activeSelf);
            Tap(machine.buy);
            Assert.False(machine.gameObject.activeSelf);
            Assert.True(game.uiGame.store.gameObject.activeSelf);
        }

        [Fact]
        public void AJumpTheFramesAlreadyCoverEndsTheTravel()
        {
            var game = GameWithExtractor();
            double perSecond = EarnedPerSecond(game);
            double cash = game.map.cash;
            Engine.Broadcast("OnApplicationPause", true);
            game.gameData.lastPauseTime = game.gameData.lastPauseTime.AddSeconds(-1560);
            Engine.Broadcast("OnApplicationPause", false);
            Play.Run(5, 1 / 60f);
            AssertResumed(game, cash, "You were away for 26 minutes", perSecond * 1560);
        }
    }
}
