using System;
using meldenex.control;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class FirstRunTests
    {
        [Fact]
        public void AgreementShowsUntilAcceptedThenNotAgain()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            var agreement = game.uiGame.agreement;
            Assert.True(agreement.gameObject.activeSelf);
            Assert.False(agreement.Play.interactable);
            Play.Click(agreement.Play);
            Assert.True(agreement.gameObject.activeSelf);

            agreement.Agree.isOn = true;
            Assert.True(agreement.Play.interactable);
            Play.Click(agreement.Play);
            Assert.False(agreement.gameObject.activeSelf);

            Assert.False(Play.Start(folder).uiGame.agreement.gameObject.activeSelf);
        }

        [Fact]
        public void RateUsAsksOnceItsTimeHasCome()
        {
            var game = Play.Start();
            var rateUs = game.uiGame.rateUs;
            Play.Run(601);
            Assert.False(rateUs.gameObject.activeSelf);

            PlayerPrefs.SetString("rateTime", DateTime.Now.AddDays(-1).Ticks.ToString()); // the five days have passed
            Play.Run(600);
            Assert.True(rateUs.gameObject.activeSelf);
            Play.Click(rateUs.ButtonLater);
            Assert.False(rateUs.gameObject.activeSelf);
            Play.Run(600);
            Assert.False(rateUs.gameObject.activeSelf);

            PlayerPrefs.SetString("rateTime", DateTime.Now.AddDays(-1).Ticks.ToString());
            Play.Run(600);
            Assert.True(rateUs.gameObject.activeSelf);
            Play.Click(rateUs.ButtonNo);
            PlayerPrefs.SetString("rateTime", DateTime.Now.AddDays(-1).Ticks.ToString());
            Play.Run(600);
            Assert.False(rateUs.gameObject.activeSelf);
        }

        [Fact]
        public void BackKeyClosesTheLastOpenWindow()
        {
            var game = Play.Start();
            Play.Click(game.uiGame.taskOverlays.Tutorial.Skip);
            game.uiGame.tasks.CloseWindow();
            Play.Click(game.uiGame.openOptions);
            Play.Click(game.uiGame.openHelp);
            Assert.True(game.uiGame.options.gameObject.activeSelf);
            Assert.True(game.uiGame.help.gameObject.activeSelf);

            game.CloseLastOpenWindow(); // what the Escape key does in GameControl.Update
            Assert.False(game.uiGame.help.gameObject.activeSelf);
            Assert.True(game.uiGame.options.gameObject.activeSelf);
            game.CloseLastOpenWindow();
            Assert.False(game.uiGame.options.gameObject.activeSelf);
        }
    }
}
