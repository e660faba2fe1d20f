// Jobs the game's server serves: cloud save and load, daily reward, zeppelin, cards, store, ads.
using System.IO;
using System.Text.Json;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ServerTests
    {
        static string ServerFile => Path.Combine(Application.persistentDataPath, "gamesparks.json");

        static JsonElement Cloud() => JsonDocument.Parse(File.ReadAllText(ServerFile)).RootElement.GetProperty("progress");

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
    }
}
