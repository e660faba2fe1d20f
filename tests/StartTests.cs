using meldenex.data;
using meldenex.tasks.task;
using meldenex.utils;
using CodeStage.AntiCheat.ObscuredTypes;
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
    }
}
