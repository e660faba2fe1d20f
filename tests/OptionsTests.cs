using System;
using System.IO;
using meldenex.control;
using meldenex.data;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class OptionsTests
    {
        /// <summary>What the game logs while the action runs.</summary>
        static string Logged(Action action)
        {
            var before = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try { action(); } finally { Console.SetOut(before); }
            return log.ToString();
        }

        [Fact]
        public void OptionsMuteShowLinksSignInAndNewGame()
        {
            var folder = Play.NewFolder();
            var game = Play.Start(folder);
            Play.Click(game.uiGame.taskOverlays.Tutorial.Skip);
            var options = game.uiGame.options;
            Play.Click(game.uiGame.openOptions);
            Assert.True(options.gameObject.activeSelf);
            Assert.Equal("Disconnected", options.GPStatus.text);

            Play.Click(options.toggleSFXOn);
            Play.Click(options.toggleMusicOn);
            Assert.True(game.soundControl.mutedSound);
            Assert.True(game.soundControl.music.mute);
            Assert.True(options.toggleMusicOff.gameObject.activeSelf);
            options.showIcons.isOn = false;
            options.showNumbers.isOn = false;
            Assert.False(game.gameData.showIcons);
            Assert.False(game.gameData.showNumbers);

            string links = Logged(() =>
            {
                options.RateUS.OnPress.Invoke();
                options.Contact.OnPress.Invoke();
                options.Twitter.OnPress.Invoke();
                options.FB.OnPress.Invoke();
            });
            Assert.Contains("OpenURL: market://", links);
            Assert.Contains("OpenURL: mailto:", links);
            Assert.Contains("OpenURL: https://twitter.com/", links);
            Assert.Contains("OpenURL: https://www.facebook.com/", links);

            Play.Click(options.GPConnect);
            Assert.False(Social.localUser.authenticated);
            Assert.Equal("Disconnected", options.GPStatus.text);
            Assert.True(options.GPConnect.gameObject.activeSelf);

            Play.Click(options.SaveGame);
            Play.Run(2);
            Assert.StartsWith("Last Save: ", options.LastSaveLabel.text);

            game.map.cash = 5;
            Play.Run(10); // a new game can start ten seconds after the last one
            Play.Click(options.NewGame);
            Assert.True(options.newGameConfirm.gameObject.activeSelf);
            Assert.Equal(5d, (double)game.map.cash);
            Play.Click(options.newGameConfirm.confirm);
            Assert.False(options.gameObject.activeSelf);
            Assert.Equal(2000000d, (double)game.map.cash);
            Assert.Equal(1, game.gameData.tutorialStep);

            var loaded = Play.Start(folder);
            Assert.True(loaded.soundControl.mutedSound);
            Assert.True(loaded.soundControl.mutedMusic);
            Assert.True(loaded.soundControl.music.mute);
            Play.Click(loaded.uiGame.openOptions);
            Assert.True(loaded.uiGame.options.toggleSFXOff.gameObject.activeSelf);
        }
    }
}
