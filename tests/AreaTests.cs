using System.Linq;
using meldenex.control;
using meldenex.data;
using meldenex.utils;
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
            Play.SkipTutorial();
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
    
        [Fact]
        public void AnOpenedAreasCityTechBoostLeavesTheLocksOfTheAreasBeyondItShown()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            var marker = Play.FindTile(t => t.building is UnlockBuilding);
            game.AddKey();
            Play.Tap(marker);
            Play.Click(game.uiGame.controls.unlock.unlock);
            var hexArea = game.hexMap.hexArea.transform;
            System.Func<int> locks = () => Enumerable.Range(0, hexArea.childCount).Select(hexArea.GetChild)
                .Count(c => c.gameObject.activeSelf && c.name == "Locked(Clone)");
            int shown = locks();
            Assert.Equal(121 * game.map.idAreas.Values.Count(a => !a.explored), shown);

            var city = marker.area.metropolis;
            game.map.techPoints = game.values.GetTechCost(game.GetBuyAmount(city.techBoost), city.techBoost);
            Play.Tap(city.tile);
            Play.Click(game.uiGame.controls.metropolis.Boost);
            Assert.True(city.techBoost > 0);
            Assert.Equal(shown, locks());
        }
    
        [Fact]
        public void PrestigeGivesTechPointsOnAFreshMapKeepingResetsBoostsAndColonists()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            var city = game.map.GetArea(0, 0).metropolis;
            CityTests.Build(game, CityTests.Around(game, city.tile)[0]);
            var old = game.map;
            old.boostLevels = 3;
            old.specialCash = 1234;
            old.AddCash(old.lastSpecialLimit);
            double points = System.Math.Ceiling(old.cashSession / old.mapValues.TechGoldCost);
            var ui = game.uiGame.specialTech;
            game.uiGame.buyAmount.Choices[1].isOn = true;
            game.uiGame.openSpecial.onClick.Invoke();
            Play.Run(0.5f);
            Assert.True(ui.gameObject.activeSelf);
            Assert.Equal(points.FormatNumber(true), ui.earned.text);
            Assert.True(ui.reset.interactable);
            ui.reset.onClick.Invoke();
            Assert.True(ui.resetConfirm.gameObject.activeSelf);
            ui.resetConfirm.confirm.onClick.Invoke();
            Play.Run(2);

            var map = game.map;
            Assert.NotSame(old, map);
            Assert.Equal(points, (double)map.techPoints);
            Assert.True(game.uiGame.techReward.gameObject.activeSelf);
            Assert.Equal(points.FormatNumber(), game.uiGame.techReward.Reward1.label.text);
            Assert.Empty(map.extractorsBuildings);
            Assert.Equal(1, map.resets);
            Assert.Equal(3, map.boostLevels);
            Assert.Equal(1234d, map.specialCash);
            Assert.False(ui.gameObject.activeSelf);
            Assert.True(game.uiGame.buyAmount.Choices[0].isOn);
            Assert.Equal(1, game.gameData.buyAmount);
        }

        [Fact]
        public void TheSpecialTechVideoPaysItsPartOfThePrestigeThenWaits()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            var map = game.map;
            var ui = game.uiGame.specialTech;
            game.uiGame.openSpecial.onClick.Invoke();
            Play.Run(1.1f);
            Assert.True(ui.watchVideo.interactable);
            Assert.Equal("Get 5%\nTech Points", ui.prestigeLabel.text);
            double points = map.techPoints + System.Math.Ceiling(map.cashSession / map.mapValues.TechGoldCost * 0.05);
            ui.watchVideo.onClick.Invoke();
            Assert.Equal(points, (double)map.techPoints);
            Assert.True(game.uiGame.techReward.gameObject.activeSelf);
            Play.Run(1.1f);
            Assert.False(ui.watchVideo.interactable);
            Assert.StartsWith("Available in\n", ui.prestigeLabel.text);
        }

        [Fact]
        public void SpecialTechPurchasesSpendPointsAndAreRefusedBelowTheirCost()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            var map = game.map;
            var ui = game.uiGame.specialTech;
            game.uiGame.openSpecial.onClick.Invoke();
            var values = game.values;
            Buy(ui.boost, values.GetTechGoldExchange(1, map.boostLevels), () => map.boostLevels);
            Buy(ui.gold, values.TechBuyGoldExhange, () => map.cash);
            Buy(ui.key, values.GetKeyBaseCost(map.unlockedAreas + map.keys), () => map.keys);
            Buy(ui.colonists, values.TechColonistsCost, () => map.specialCash);
            Assert.Equal("1", game.uiGame.KeysAmount.text);
        }

        static void Buy(UnityEngine.UI.Button button, double cost, System.Func<double> state)
        {
            var map = GameControl.game.map;
            map.techPoints = cost - 1;
            double before = state();
            Play.Run(1.1f);
            Assert.False(button.interactable);
            button.onClick.Invoke();
            Assert.Equal(before, state());
            Assert.Equal(cost - 1, (double)map.techPoints);
            map.techPoints = cost;
            Play.Run(1.1f);
            Assert.True(button.interactable);
            button.onClick.Invoke();
            Assert.True(state() > before);
            Assert.Equal(0d, (double)map.techPoints);
        }
    }
}
