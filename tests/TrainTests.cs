using System.Linq;
using meldenex.control;
using meldenex.data;
using meldenex.industry.transport;
using meldenex.map.moving;
using meldenex.utils;
using Xunit;

namespace Tests
{
    public class TrainTests
    {
        /// <summary>A game past its tutorial with two stations joined by tracks: (3,0) - (2,1) - (1,1) - (0,1), the last next to the city.</summary>
        static GameControl StartWithLine()
        {
            var game = Play.Start();
            while (game.taskControl.currentTask != null)
            {
                game.uiGame.taskOverlays.Tutorial.Skip.onClick.Invoke();
                Play.Run(1);
            }
            Build(game, 3, 0, BuildingType.Station);
            Build(game, 2, 1, BuildingType.Tracks);
            Build(game, 1, 1, BuildingType.Tracks);
            Build(game, 0, 1, BuildingType.Station);
            return game;
        }

        static void Build(GameControl game, int row, int col, BuildingType type)
        {
            Play.Tap(game.map.GetTile(row, col));
            var create = game.uiGame.controls.create;
            (type == BuildingType.Station ? create.Station : create.Track).onClick.Invoke();
            Play.Run(0.5f);
            Assert.Equal(type, game.map.GetTile(row, col).building.type);
        }

        static Train BuyTrain(GameControl game, int row = 3, int col = 0)
        {
            Play.Tap(game.map.GetTile(row, col));
            game.uiGame.controls.station.Create.onClick.Invoke();
            Play.Run(0.5f);
            return game.map.trains.Last();
        }

        static Moving OnMap(GameControl game, Train train) =>
            game.hexMap.GetComponentsInChildren<Moving>().FirstOrDefault(m => m.isTrain && m.train == train);

        [Fact]
        public void BuyingATrainPaysItsCostOpensItAndPutsItOnTheMap()
        {
            var game = StartWithLine();
            Play.Tap(game.map.GetTile(3, 0));
            var station = game.uiGame.controls.station;
            Assert.True(station.gameObject.activeSelf);
            double cash = game.map.cash, cost = game.values.GetTrainBaseCost(0);
            Assert.Equal(cost.FormatNumber(true), station.CreateCost.text);

            station.Create.onClick.Invoke();
            Play.Run(0.5f);

            var train = Assert.Single(game.map.trains);
            Assert.Equal(cash - cost, (double)game.map.cash, 3);
            Assert.True(game.uiGame.controls.train.gameObject.activeSelf);
            Assert.Same(train, game.uiGame.controls.train.train);
            Assert.Equal(train.name, game.uiGame.controls.train.Name.text);
            Assert.Contains(train, game.map.GetTile(3, 0).building is meldenex.industry.TrainStation s ? s.trains : null);
            var moving = OnMap(game, train);
            Assert.NotNull(moving);
            Assert.True(moving.gameObject.activeSelf);
            Assert.Equal(train.name, moving.label.text);
        }
    }
}
