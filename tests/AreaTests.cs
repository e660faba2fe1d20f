using System.Linq;
using meldenex.data;
using meldenex.industry;
using Xunit;

namespace Tests
{
    public class AreaTests
    {
        [Fact]
        public void AKeyUnlocksALockedAreaAndWithoutOneNothingHappens()
        {
            var game = Play.Start();
            CityTests.SkipTutorial(game);
            var ui = game.uiGame.controls.unlock;
            var marker = Play.FindTile(t => t.building is UnlockBuilding);
            var area = marker.area;
            int areas = game.map.idAreas.Count;
            Assert.Equal(0, game.map.keys);
            Play.Tap(marker);
            Assert.True(ui.gameObject.activeInHierarchy);
            Assert.True(ui.NotEnough.activeSelf);
            Assert.False(ui.unlock.gameObject.activeSelf);
            ui.unlock.onClick.Invoke();
            Play.Run(0.5f);
            Assert.False(area.explored);

            game.AddKey();
            game.SelectNone();
            Play.Tap(marker);
            Assert.True(ui.unlock.gameObject.activeSelf);
            ui.unlock.onClick.Invoke();
            Play.Run(0.5f);
            Assert.Equal(0, game.map.keys);
            Assert.Equal("0", game.uiGame.KeysAmount.text);
            Assert.True(area.explored);
            Assert.True(area.hasMetropolis);
            Assert.Equal(BuildingType.Metropolis, area.metropolis.tile.building.type);
            Assert.Equal(169, area.tiles.Count);
            Assert.True(game.map.idAreas.Count > areas);
            var next = Play.FindTile(t => t.building is UnlockBuilding && System.Math.Abs(t.area.coords.row - area.coords.row) + System.Math.Abs(t.area.coords.col - area.coords.col) == 1);
            Assert.False(next.area.explored);
        }
    }
}
