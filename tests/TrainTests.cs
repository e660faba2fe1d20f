using System.Linq;
using meldenex.control;
using meldenex.data;
using meldenex.industry.transport;
using meldenex.map.moving;
using meldenex.utils;
using meldenex.industry;
using meldenex.ui.components;
using meldenex.ui.panels;
using UnityEngine.UI;
using Xunit;
using Drop = UnityEngine.UI.Extensions.ReorderableList.ReorderableListEventStruct;

namespace Tests
{
    public class TrainTests
    {
        /// <summary>A game past its tutorial with two stations joined by tracks: (3,0) - (2,1) - (1,1) - (0,1), the last next to the city.</summary>
        static GameControl StartWithLine(string card = null)
        {
            var game = card == null ? Play.Start() : CityTests.StartWithCards(card);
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

            game.map.cash = cost - 1;
            Play.Tap(game.map.GetTile(0, 1));
            Play.Tap(game.map.GetTile(3, 0));
            Assert.False(station.Create.interactable);
            station.Create.onClick.Invoke();
            Play.Run(0.5f);
            Assert.Empty(game.map.trains);
            Assert.False(game.uiGame.controls.train.gameObject.activeSelf);

            game.map.cash = cash;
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
    
        static TrainStation StationAt(GameControl game, int row, int col) => (TrainStation)game.map.GetTile(row, col).building;

        [Fact]
        public void ARouteIsBuiltReorderedAndCutThroughTheMapStops()
        {
            var game = StartWithLine();
            Build(game, 0, 2, BuildingType.Station);
            var train = BuyTrain(game);
            var ui = game.uiGame.controls.train;
            TrainStation a = StationAt(game, 3, 0), b = StationAt(game, 0, 1), c = StationAt(game, 0, 2);

            var hexB = ui.GetTrainStopHex(b);
            Assert.True(hexB.gameObject.activeSelf && hexB.Add.gameObject.activeSelf);
            hexB.Add.onClick.Invoke();
            Play.Run(0.2f);
            Assert.Equal(new[] { a, b }, train.route);
            Assert.True(train.hasPath);
            Assert.Equal("Stations 2 / 5", ui.Stations.text);
            Assert.Equal(train.pathL, ui.trainLine.GetComponentsInChildren<Image>().Length);
            Assert.True(hexB.Delete.gameObject.activeSelf);
            hexB.Delete.onClick.Invoke();
            Play.Run(0.2f);
            Assert.Equal(new[] { a }, train.route);
            hexB.Add.onClick.Invoke();
            Play.Run(0.2f);

            foreach (var s in new[] { c, b, c }) ui.GetTrainStopHex(s).Add.onClick.Invoke();
            Play.Run(0.2f);
            Assert.Equal(new[] { a, b, c, b, c }, train.route);
            var hexA = ui.GetTrainStopHex(a);
            Assert.True(hexA.gameObject.activeSelf && hexA.Delete.gameObject.activeSelf);

            hexA.Delete.onClick.Invoke();
            Play.Run(0.2f);
            Assert.Equal(new[] { b, c, b, c }, train.route);
            Assert.Same(b, train.station);

            ui.StationsList.OnElementDropped.Invoke(new Drop { FromIndex = 3, ToIndex = 0 });
            Play.Run(0.2f);
            Assert.Equal(new[] { c, b, c, b }, train.route);
            Assert.Same(c, ui.TrainStationItems[0].station);

            ui.CloseWindow();
            Assert.Empty(ui.trainLine.GetComponentsInChildren<Image>());
        }
    
        [Fact]
        public void TheStationListShowsTheTrainsOfAStationInEachNewGame()
        {
            for (int run = 0; run < 2; run++)
            {
                var game = StartWithLine();
                var train = BuyTrain(game);
                game.uiGame.openControl.onClick.Invoke();
                Play.Run(0.2f);
                var list = game.uiGame.buildingList;
                list.TList.itemsList.Cast<UIBuildingListType>().Single(t => t.buildingType == BuildingType.Station).select.onClick.Invoke();
                var cell = list.RList.itemsList.Cast<UIBuildingListStation>().Single(s => s.title.text == StationAt(game, 3, 0).name);
                Assert.Equal(new[] { train.name }, cell.HList.GetComponentsInChildren<UIBuildingListStationItem>().Select(i => i.title.text));
                list.Close.onClick.Invoke();
            }
        }

        /// <summary>The most a value reaches over the given seconds of play.</summary>
        static long MaxOver(float seconds, System.Func<long> value)
        {
            long max = value();
            for (float t = 0; t < seconds; t += 0.5f)
            {
                Play.Run(0.5f);
                max = System.Math.Max(max, value());
            }
            return max;
        }

        [Fact]
        public void ATrainCarriesGoodsFromAnExtractorToAFactoryUntilItsStopsAreTurnedOff()
        {
            var game = StartWithLine();
            Play.Tap(game.map.GetTile(2, 2));
            game.uiGame.controls.create.Extractor.onClick.Invoke();
            Play.Tap(game.map.GetTile(3, -1));
            game.Create(BuildingType.Factory, ResourceType.Hydrogen);
            var extractor = (ExtractorBuilding)game.map.GetTile(2, 2).building;
            var factory = (FactoryBuilding)game.map.GetTile(3, -1).building;
            var train = BuyTrain(game, 0, 1);
            var ui = game.uiGame.controls.train;
            ui.GetTrainStopHex(StationAt(game, 3, 0)).Add.onClick.Invoke();
            Play.Run(1);

            var stop = (UICargoStop)Assert.Single(ui.RList.itemsList);
            Assert.Equal(extractor.name, stop.source.text);
            Assert.Equal(factory.name, stop.target.text);
            Assert.True(stop.checkMark.activeSelf);
            Assert.True(MaxOver(10, () => train.weight) > 0);
            Assert.True(MaxOver(10, () => factory.factoryStorages[ResourceType.Water].stored) > 0);
            Assert.Equal(stop.trainStop.amount.ToString(), stop.warning.text);

            ui.toggleOff.onClick.Invoke();
            Play.Run(5);
            Assert.False(ui.AutoAdd.isOn);
            Assert.True(stop.off.activeSelf && !stop.checkMark.activeSelf);
            Assert.Equal(0, MaxOver(10, () => train.weight));
            Assert.Equal(UITrain.DisabledStop, stop.warning.text);

            ui.toggleOn.onClick.Invoke();
            Assert.True(ui.AutoAdd.isOn);
            Assert.True(MaxOver(10, () => train.weight) > 0);

            stop.clickArea.onClick.Invoke();
            Play.Run(5);
            Assert.False(ui.AutoAdd.isOn);
            Assert.Equal(0, MaxOver(10, () => train.weight));

            ui.AutoAdd.isOn = true;
            Play.Run(1);
            Assert.True(stop.checkMark.activeSelf);
            Assert.True(MaxOver(10, () => train.weight) > 0);
        }
    
        [Fact]
        public void ATrainFeedsTheCityItsOrderFromAFactoryUntilTheOrderIsMet()
        {
            var game = StartWithLine();
            Play.Tap(game.map.GetTile(3, -2));
            game.uiGame.controls.create.Extractor.onClick.Invoke();
            Play.Tap(game.map.GetTile(3, -1));
            game.Create(BuildingType.Factory, ResourceType.Wood);
            var factory = game.map.GetTile(3, -1).building;
            var city = game.map.GetArea(0, 0).metropolis;
            var order = city.factoryResource.ingredient1;
            Assert.Equal(ResourceType.Wood, order.type);
            long wanted = order.quantity;
            var train = BuyTrain(game);
            var ui = game.uiGame.controls.train;
            ui.GetTrainStopHex(StationAt(game, 0, 1)).Add.onClick.Invoke();
            Play.Run(1);

            var stop = (UICargoStop)Assert.Single(ui.RList.itemsList);
            Assert.Equal(factory.name, stop.source.text);
            Assert.Equal(city.name, stop.target.text);
            Play.Run(10);
            Assert.InRange(order.quantity, 1, wanted - 1);
            Play.Run(30);
            Assert.NotEqual(ResourceType.Wood, city.factoryResource.ingredient1.type);
            Assert.Empty(train.transfers);
        }

        [Fact]
        public void UpgradingATrainPaysItsCostAndGrowsItsCapacityOnlyWithCashEnough()
        {
            var game = StartWithLine();
            var train = BuyTrain(game);
            var ui = game.uiGame.controls.train;
            double cash = game.map.cash, cost = train.updateCost;
            long limit = train.weightLimit;
            Assert.Equal(cost.FormatNumber(true), ui.labelUpdateCost.text);

            ui.buttonUpdateTrain.onClick.Invoke();
            Assert.Equal(2, train.level);
            Assert.Equal(cash - cost, (double)game.map.cash, 3);
            Assert.Equal(game.values.GetTrainLimit(2), train.weightLimit);
            Assert.True(train.weightLimit > limit);
            Assert.Equal(train.updateCost.FormatNumber(true), ui.labelUpdateCost.text);

            game.map.cash = train.updateCost - 1;
            Play.Run(1);
            Assert.False(ui.buttonUpdateTrain.interactable);
            ui.buttonUpdateTrain.onClick.Invoke();
            Assert.Equal(2, train.level);
            Assert.Equal(train.updateCost - 1, (double)game.map.cash, 3);
        }

        [Fact]
        public void RenamingATrainShowsItsNewNameInItsPanelAndOnTheMap()
        {
            var game = StartWithLine();
            var train = BuyTrain(game);
            var edit = game.uiGame.controls.train.GetComponentInChildren<UIEditName>();

            edit.Edit.onClick.Invoke();
            Assert.True(edit.EditName.activeSelf);
            Assert.Equal(train.name, edit.NewName.text);
            edit.NewName.text = "Express";
            edit.NewName.onEndEdit.Invoke("Express");

            Assert.False(edit.EditName.activeSelf);
            Assert.Equal("Express", train.name);
            Assert.Equal("Express", game.uiGame.controls.train.Name.text);
            Assert.Equal("Express", OnMap(game, train).label.text);
        }

        [Fact]
        public void DeletingATrainTakesItOffTheMapAndItsStationOnceConfirmed()
        {
            var game = StartWithLine();
            var train = BuyTrain(game);
            var ui = game.uiGame.controls.train;
            ui.GetTrainStopHex(StationAt(game, 0, 1)).Add.onClick.Invoke();
            Play.Run(1);
            var confirm = game.uiGame.deleteTrain;

            ui.deleteTrain.onClick.Invoke();
            Assert.True(confirm.gameObject.activeSelf);
            confirm.close.onClick.Invoke();
            Assert.False(confirm.gameObject.activeSelf);
            Assert.Contains(train, game.map.trains);

            ui.deleteTrain.onClick.Invoke();
            confirm.confirm.onClick.Invoke();
            Play.Run(2);
            Assert.False(confirm.gameObject.activeSelf);
            Assert.False(ui.gameObject.activeSelf);
            Assert.Empty(game.map.trains);
            Assert.Null(OnMap(game, train));
            Assert.Empty(StationAt(game, 3, 0).trains);
            Assert.Equal(0, StationAt(game, 3, 0).numTrains);
        }

        [Fact]
        public void ATeleportCardTakenOffATrainPutsItBackOnItsTracks()
        {
            var game = StartWithLine("580gb92xvf4f4zd1budev7oc"); // the train jumps straight to its stops
            var train = BuyTrain(game);
            var ui = game.uiGame.controls.train;
            ui.GetTrainStopHex(StationAt(game, 0, 1)).Add.onClick.Invoke();
            Play.Run(1);
            int tracks = train.pathL;

            CityTests.PlaceCard(ui.buttonCards);
            Assert.True(train.hasCard);
            Assert.Equal(train.route.Count, train.pathL);
            Assert.True(train.pathL < tracks);

            game.map.techPoints = 1e6;
            game.uiGame.cardsSelect.RemoveCard.onClick.Invoke();
            Play.Run(1);
            Assert.False(train.hasCard);
            Assert.Equal(tracks, train.pathL);
        }

        [Fact]
        public void GoodsOnATrainGoBackToTheirWarehouseWhenTheCityNoLongerWantsThem()
        {
            var game = StartWithLine();
            var city = game.map.GetArea(0, 0).metropolis;
            var type = city.factoryResource.ingredient1.type;
            Play.Tap(game.map.GetTile(3, -1));
            game.uiGame.controls.create.Special.onClick.Invoke();
            game.uiGame.createBuilding.CreateWarehouse.clickArea.onClick.Invoke();
            Play.Run(0.2f);
            var warehouse = Assert.IsType<Warehouse>(game.map.GetTile(3, -1).building);
            game.uiGame.controls.warehouse.Create.onClick.Invoke();
            game.uiGame.changeResource.RList.itemsList.Cast<UIResourceType>().Single(i => i.type == type).select.onClick.Invoke();
            warehouse.AddAmount(type, 1000);
            var storage = warehouse.storages[type];

            var train = BuyTrain(game);
            game.uiGame.controls.train.GetTrainStopHex(StationAt(game, 0, 1)).Add.onClick.Invoke();
            for (int i = 0; i < 40 && train.weight == 0; i++) Play.Run(0.5f);
            Assert.True(train.weight > 0);
            Assert.Equal(1000 - train.weight, storage.stored);

            city.AddResource(type, city.factoryResource.ingredient1.quantity); // met by other means
            Assert.Equal(1000, storage.stored);
        }

        [Fact]
        public void GoodsAFullWarehouseTurnsAwayGoBackToTheirExtractorOnce()
        {
            var game = StartWithLine();
            Play.Tap(game.map.GetTile(2, 2));
            game.uiGame.controls.create.Extractor.onClick.Invoke();
            Play.Run(0.2f);
            var extractor = (ExtractorBuilding)game.map.GetTile(2, 2).building;
            var mode = game.uiGame.controls.extractor.buildingModeSlider;
            mode.value = (float)BuildingMode.Store;
            Play.Tap(game.map.GetTile(3, -1));
            game.uiGame.controls.create.Special.onClick.Invoke();
            game.uiGame.createBuilding.CreateWarehouse.clickArea.onClick.Invoke();
            Play.Run(0.2f);
            var warehouse = (Warehouse)game.map.GetTile(3, -1).building;
            game.uiGame.controls.warehouse.Create.onClick.Invoke();
            game.uiGame.changeResource.RList.itemsList.Cast<UIResourceType>().Single(i => i.type == extractor.resource.type).select.onClick.Invoke();
            var train = BuyTrain(game, 0, 1);
            game.uiGame.controls.train.GetTrainStopHex(StationAt(game, 3, 0)).Add.onClick.Invoke();
            for (int i = 0; i < 40 && train.weight == 0; i++) Play.Run(0.2f);
            long carried = train.weight;
            Assert.True(carried > 0);

            Play.Tap(extractor.tile);
            mode.value = (float)BuildingMode.Off;
            long left = extractor.storage.stored;
            var slot = warehouse.storages[extractor.resource.type];
            warehouse.AddAmount(slot.type, slot.limit); // filled meanwhile from elsewhere
            Play.Run(30);
            Assert.Equal(left + carried, extractor.storage.stored);
        }
    }
}
