using System.Linq;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.utils;
using meldenex.data.location;
using meldenex.ui.components;
using meldenex.ui.panels;
using meldenex.resources;
using Xunit;

namespace Tests
{
    public class BuildingTests
    {
        static GameControl NewGame()
        {
            var game = Play.Start();
            Play.SkipTutorial();
            return game;
        }

        static Building Build(Tile tile, UnityEngine.UI.Button button)
        {
            Play.Tap(tile);
            button.onClick.Invoke();
            Play.Run(0.2f);
            return tile.building;
        }

        /// <summary>A free tile with free tiles of both resources beside it.</summary>
        static (Tile at, Tile first, Tile second) FreeBeside(ResourceType first, ResourceType second)
        {
            var map = GameControl.game.map;
            bool Free(Tile t) => t != null && t.area.explored && t.hasAccess && !t.hasBuilding;
            foreach (var tile in map.idTiles.Values.Where(Free))
            {
                var around = new[] { Direction.E, Direction.NE, Direction.SE, Direction.W, Direction.SW, Direction.NW }
                    .Select(d => map.Neighboor(tile, d)).Where(Free).ToList();
                var a = around.FirstOrDefault(t => t.resourceType == first);
                var b = around.FirstOrDefault(t => t.resourceType == second && t != a);
                if (a != null && b != null) return (tile, a, b);
            }
            return default;
        }

        [Fact]
        public void SelectingATileShowsItAndOpensTheMatchingPanel()
        {
            var game = NewGame();
            var ui = game.uiGame;
            var empty = Play.FreeTile(ResourceType.Coal);
            Play.Tap(empty);
            Assert.Equal("Coal", ui.selected.ResType.text);
            Assert.True(ui.controls.create.gameObject.activeSelf);

            Play.Tap(game.map.GetArea(0, 0).metropolis.tile);
            Assert.True(ui.controls.metropolis.gameObject.activeSelf);
            Assert.False(ui.controls.create.gameObject.activeSelf);

            Play.Tap(Play.FindTile(t => t.hasBuilding && t.building is UnlockBuilding));
            Assert.True(ui.controls.unlock.gameObject.activeSelf);
        }

        [Fact]
        public void AnExtractorCostsItsBaseAndTheNextOfItsKindMore()
        {
            var game = NewGame();
            var ui = game.uiGame;
            double baseCost = game.map.mapValues.techValues.resources[ResourceType.Coal].baseCost;

            Play.Tap(Play.FreeTile(ResourceType.Coal));
            Assert.Equal(baseCost.FormatNumber(true), ui.controls.create.ExtractorLabel.text);
            double cash = game.map.cash;
            ui.controls.create.Extractor.onClick.Invoke();
            Play.Run(0.2f);
            Assert.Equal(cash - baseCost, (double)game.map.cash, 3);
            Assert.True(ui.controls.extractor.gameObject.activeSelf);
            Assert.Equal(ResourceType.Coal, ui.controls.extractor.buildingData.resource.type);

            Play.Tap(Play.FreeTile(ResourceType.Coal));
            Assert.Equal((baseCost * 1.07).FormatNumber(true), ui.controls.create.ExtractorLabel.text);

            game.map.cash = 1;
            ui.controls.create.Extractor.onClick.Invoke();
            Play.Run(0.2f);
            Assert.Single(game.map.extractorsBuildings);
            Assert.Equal(1d, (double)game.map.cash);
        }
    
        [Fact]
        public void AFactoryBesideExtractorsOfItsIngredientsReceivesThemAndCrafts()
        {
            var game = NewGame();
            var create = game.uiGame.controls.create;
            var (at, water, coal) = FreeBeside(ResourceType.Water, ResourceType.Coal);
            Build(water, create.Extractor);
            Build(coal, create.Extractor);

            double cash = game.map.cash;
            Play.Tap(at);
            create.Factory.onClick.Invoke();
            Play.Run(0.2f);
            var panel = game.uiGame.createBuilding;
            Assert.True(panel.gameObject.activeSelf);
            var carbon = panel.RList.itemsList.Cast<UICreateBuildingType>().Single(i => i.type == ResourceType.Carbon);
            carbon.clickArea.onClick.Invoke();
            Play.Run(0.2f);
            var factory = Assert.IsType<FactoryBuilding>(at.building);
            Assert.Equal(cash - carbon.baseCost, (double)game.map.cash, 3);

            Play.Run(20);
            Assert.True(factory.lastTickProduced > 0);
        }
    
        [Fact]
        public void SpecialBuildingsStationsAndTracksAreBoughtAtTheirCost()
        {
            var game = NewGame();
            var create = game.uiGame.controls.create;
            var panel = game.uiGame.createBuilding;
            double cash = game.map.cash;
            Play.Tap(Play.FindTile(t => t.area.explored && t.hasAccess && !t.hasBuilding));
            create.Special.onClick.Invoke();
            Play.Run(0.2f);
            double warehouseCost = panel.CreateWarehouse.baseCost;
            Assert.Equal(warehouseCost.FormatNumber(), panel.CreateWarehouse.cost.text);
            panel.CreateWarehouse.clickArea.onClick.Invoke();
            Play.Run(0.2f);
            Assert.IsType<Warehouse>(game.currentTile.building);
            Assert.Equal(cash - warehouseCost, (double)game.map.cash, 3);

            game.map.cash = 1e12;
            Play.Tap(Play.FindTile(t => t.area.explored && t.hasAccess && !t.hasBuilding));
            create.Special.onClick.Invoke();
            panel.CreateLauncher.clickArea.onClick.Invoke();
            Play.Run(0.2f);
            Assert.IsType<LaunchPad>(game.currentTile.building);

            var station = Build(Play.FindTile(t => t.area.explored && t.hasAccess && !t.hasBuilding), create.Station);
            Assert.IsType<TrainStation>(station);
            var next = game.map.Neighboor(station.tile, Direction.E);
            Assert.IsType<TrainTracks>(Build(next, create.Track));
            Assert.Equal(1e12 - game.values.GetLaunchPadBaseCost(0) - game.values.GetStationBaseCost(0) - game.values.GetTracksBaseCost(0), (double)game.map.cash, 0);
        }

        [Fact]
        public void UpgradesFollowEveryBuyAmount()
        {
            var game = NewGame();
            var ui = game.uiGame;
            var panel = ui.controls.extractor;
            var extractor = (ExtractorBuilding)Build(Play.FreeTile(ResourceType.Coal), ui.controls.create.Extractor);
            var resource = extractor.resource;
            double Bulk(int amount, int level) => Enumerable.Range(level, amount).Sum(l => resource.baseCost * System.Math.Pow(resource.baseCostMultiplier, l));

            void Upgrade(int levels)
            {
                double cost = extractor.updateCost, cash = game.map.cash;
                int level = extractor.level;
                Assert.Equal(Bulk(levels, extractor.baseLevel), cost, 3);
                Assert.Equal(cost.FormatNumber(true), panel.labelUpdateCost.text);
                Assert.Equal("+" + ((double)levels).FormatNumber(true), panel.labelUpdateProduction.text);
                panel.buttonUpdate.onClick.Invoke();
                Play.Run(0.2f);
                Assert.Equal(level + levels, extractor.level);
                Assert.Equal(cash - cost, (double)game.map.cash, 3);
                Assert.Equal(((double)extractor.level).FormatNumber(true), panel.Level.text);
            }

            Upgrade(1);
            ui.buyAmount.Choices[1].isOn = true;
            Upgrade(10);
            ui.buyAmount.ChangeMode.onClick.Invoke();
            ui.buyAmount.Choices[1].isOn = false;
            ui.buyAmount.Choices[1].isOn = true;
            Upgrade(extractor.level);

            game.map.cash = 0;
            int before = extractor.level;
            panel.buttonUpdate.onClick.Invoke();
            Assert.Equal(before, extractor.level);
        }

        [Fact]
        public void ModeTapAndSuperchargeChangeWhatAnExtractorMakes()
        {
            var game = NewGame();
            var panel = game.uiGame.controls.extractor;
            var extractor = (ExtractorBuilding)Build(Play.FreeTile(ResourceType.Coal), game.uiGame.controls.create.Extractor);

            panel.buildingModeSlider.value = (float)BuildingMode.Off;
            Assert.Equal(BuildingMode.Off, extractor.mode);
            Assert.True(panel.offIcon.activeSelf);
            long stored = extractor.storage.stored;
            Play.Run(3);
            Assert.Equal(stored, extractor.storage.stored);

            panel.buildingModeSlider.value = (float)BuildingMode.Store;
            Play.Run(3);
            Assert.True(extractor.storage.stored > stored);

            panel.buildingModeSlider.value = (float)BuildingMode.Sell;
            double cash = game.map.cash;
            Play.Run(3);
            Assert.True(game.map.cash > cash);

            long produced = extractor.produced;
            panel.buttonProduce.onClick.Invoke();
            Assert.True(extractor.produced > produced);

            game.gameData.crystals = 1;
            panel.buttonSuper.onClick.Invoke();
            Assert.True(extractor.superCharge);
            Assert.Equal(0, (int)game.gameData.crystals);
        }
    
        [Fact]
        public void ProductionReachesTheHudAndTheConsoleRaisesEveryBuildingOfAType()
        {
            var game = NewGame();
            var ui = game.uiGame;
            var first = (ExtractorBuilding)Build(Play.FreeTile(ResourceType.Coal), ui.controls.create.Extractor);
            var second = (ExtractorBuilding)Build(Play.FreeTile(ResourceType.Coal), ui.controls.create.Extractor);
            ui.controls.extractor.buildingModeSlider.value = (float)BuildingMode.Sell;
            double cash = game.map.cash;
            Play.Run(2.5f);
            Assert.True(game.map.moneyPS > 0);
            Assert.True(game.map.cash > cash);
            Assert.Equal(((double)game.map.cash).FormatNumber(), ui.money.text);

            ui.openControl.onClick.Invoke();
            Play.Run(0.2f);
            var list = ui.buildingList;
            Assert.True(list.gameObject.activeSelf);
            var coal = list.TList.itemsList.Cast<UIBuildingListType>().Single(t => t.resource == ResourceType.Coal);
            Assert.Equal(BuildingType.Extractor, coal.buildingType);
            coal.select.onClick.Invoke();
            Assert.Equal(2, list.RList.itemsList.Count);

            game.map.cash = 1e12;
            list.AllP10.onClick.Invoke();
            int target = int.Parse(list.labelLevel.text);
            list.buttonUpdate.onClick.Invoke();
            Assert.Equal(target, first.baseLevel);
            Assert.Equal(target, second.baseLevel);
        }
    
        [Fact]
        public void AWarehouseSlotStoresIsUpgradedSoldAndDeleted()
        {
            var game = NewGame();
            var ui = game.uiGame;
            var (at, coal, _) = FreeBeside(ResourceType.Coal, ResourceType.Water);
            var extractor = (ExtractorBuilding)Build(coal, ui.controls.create.Extractor);
            ui.controls.extractor.buildingModeSlider.value = (float)BuildingMode.Store;
            Play.Tap(at);
            ui.controls.create.Special.onClick.Invoke();
            ui.createBuilding.CreateWarehouse.clickArea.onClick.Invoke();
            Play.Run(0.2f);
            var warehouse = Assert.IsType<Warehouse>(at.building);
            var panel = ui.controls.warehouse;
            Assert.True(panel.gameObject.activeSelf);

            panel.Create.onClick.Invoke();
            Assert.True(ui.changeResource.gameObject.activeSelf);
            ui.changeResource.RList.itemsList.Cast<UIResourceType>().Single(i => i.type == ResourceType.Coal).select.onClick.Invoke();
            Assert.False(ui.changeResource.gameObject.activeSelf);
            var slot = Assert.Single(panel.RList.itemsList.Cast<UIWarehouseSlot>());
            var storage = warehouse.storages[ResourceType.Coal];

            Play.Run(10);
            Assert.True(storage.stored > 0);

            long limit = storage.limit;
            double cash = game.map.cash, cost = storage.updateCost;
            slot.buttonUpdateStorage.onClick.Invoke();
            Assert.True(storage.limit > limit);
            Assert.Equal(cash - cost, (double)game.map.cash, 3);

            cash = game.map.cash;
            slot.buttonSellAll.onClick.Invoke();
            Assert.Equal(0, storage.stored);
            Assert.True(game.map.cash > cash);

            panel.Request.isOn = true;
            Assert.True(warehouse.main);

            slot.buttonDelete.onClick.Invoke();
            Assert.True(ui.deleteSlotConfirm.gameObject.activeSelf);
            ui.deleteSlotConfirm.confirm.onClick.Invoke();
            Assert.Empty(warehouse.storageTypes);
            Assert.Empty(panel.RList.itemsList);
        }
    
        [Fact]
        public void BuildingsAreDeletedOneByOneOrBulldozed()
        {
            var game = NewGame();
            var ui = game.uiGame;
            var (at, water, coal) = FreeBeside(ResourceType.Water, ResourceType.Coal);
            Build(water, ui.controls.create.Extractor);
            Build(coal, ui.controls.create.Extractor);
            Play.Tap(at);
            Play.Click(ui.controls.create.Factory);
            Play.Click(ui.createBuilding.RList.itemsList.Cast<UICreateBuildingType>().First(c => c.type == ResourceType.Carbon).clickArea);
            Assert.Equal(BuildingType.Factory, at.building.type);
            Play.Click(ui.controls.factory.transform.Find("Delete").GetComponent<UnityEngine.UI.Button>());
            Assert.True(ui.deleteConfirm.gameObject.activeInHierarchy);
            Play.Click(ui.deleteConfirm.confirm);
            Assert.False(at.hasBuilding);
            Assert.True(ui.controls.create.gameObject.activeInHierarchy);

            Play.Tap(coal);
            Play.Click(ui.controls.extractor.transform.Find("Delete").GetComponent<UnityEngine.UI.Button>());
            Play.Click(ui.deleteConfirm.confirm);
            Assert.False(coal.hasBuilding);
            Assert.Equal(new[] { water.building }, game.map.extractorsBuildings);

            var second = Build(Play.FreeTile(ResourceType.Coal), ui.controls.create.Extractor).tile;
            var third = Build(Play.FreeTile(ResourceType.Water), ui.controls.create.Extractor).tile;
            ui.openMassDelete.onClick.Invoke();
            game.touchCamera.tileSelected(second);
            Assert.True(ui.massDelete.deleteConfirm.gameObject.activeSelf);
            ui.massDelete.deleteConfirm.confirm.onClick.Invoke();
            ui.massDelete.AutoDelete.isOn = true;
            game.touchCamera.tileSelected(third);
            game.touchCamera.tileSelected(game.map.GetArea(0, 0).metropolis.tile);
            Assert.False(second.hasBuilding);
            Assert.False(third.hasBuilding);
            Assert.True(game.map.GetArea(0, 0).metropolis.tile.hasBuilding);
        }

        [Fact]
        public void ABuildingIsRenamedAndAnEmptyTileLeadsToItsCity()
        {
            var game = NewGame();
            var ui = game.uiGame;
            var extractor = Build(Play.FreeTile(ResourceType.Coal), ui.controls.create.Extractor);
            var rename = ui.controls.extractor.GetComponentInChildren<UIEditName>();
            rename.Edit.onClick.Invoke();
            Assert.Equal(extractor.name, rename.NewName.text);
            rename.NewName.onEndEdit.Invoke("Pit");
            Assert.Equal("Pit", extractor.name);
            Assert.Equal("Pit", ui.controls.extractor.Name.text);

            var empty = Play.FindTile(t => t.area.explored && t.hasAccess && !t.hasBuilding);
            Play.Tap(empty);
            ui.controls.create.ViewMetropolis.onClick.Invoke();
            Assert.Same(empty.area.metropolis.tile, game.currentTile);
            Assert.True(ui.controls.metropolis.gameObject.activeSelf);
        }
    
        /// <summary>Builds what makes a resource, and first what makes its ingredients.</summary>
        static void Own(ResourceType type)
        {
            var game = GameControl.game;
            if (game.map.mapValues.HasBuilding(type)) return;
            var ui = game.uiGame;
            if (game.map.mapValues.techValues.resources[type] is FactoryResource recipe)
            {
                Own(recipe.ingredient1.type);
                if (recipe.doubleIngredients) Own(recipe.ingredient2.type);
                Play.Tap(Play.FindTile(t => t.area.explored && t.hasAccess && !t.hasBuilding));
                ui.controls.create.Factory.onClick.Invoke();
                ui.createBuilding.RList.itemsList.Cast<UICreateBuildingType>().Single(i => i.type == type).clickArea.onClick.Invoke();
                Play.Run(0.2f);
            }
            else Build(Play.FreeTile(type), ui.controls.create.Extractor);
        }

        [Fact]
        public void TheTabsProductRaisesTheTechLevelAndUnlocksTheNextTab()
        {
            var game = NewGame();
            var ui = game.uiGame;
            int level = game.map.techLevel;
            var tabs = game.map.mapValues.techTreeTabs;
            var product = tabs[level - 1];

            game.map.cash = 1e12;
            Own(product);
            Assert.Equal(level + 1, game.map.techLevel);
            Assert.True(ui.techLevelUp.gameObject.activeSelf);

            ui.openTech.onClick.Invoke();
            Play.Run(0.2f);
            Assert.True(ui.techTree.gameObject.activeSelf);
            var next = ui.techTree.Tabs.GetComponentsInChildren<UITechItemTab>(true).Single(t => t.TechType == tabs[level]);
            Assert.True(next.tabButton.interactable);
            var item = ui.techTree.Pages.GetComponentsInChildren<UITechItem>(true).First(i => game.map.mapValues.TechTreeResources(level).Contains(i.TechType));
            item.ClickArea.onClick.Invoke();
            Assert.True(ui.techTree.tectItemInfo.gameObject.activeSelf);
            Assert.Equal(TypeUtil.GetTypeString(item.TechType.ToString()), ui.techTree.tectItemInfo.title.text);
        }

        [Fact]
        public void AMaterialsCardMakesAFactoryUseLessOfItsIngredient()
        {
            var game = CityTests.StartWithCards("q22sasv7i2saj9lx0p00qdlp"); // factory needs 20% less materials
            var panel = game.uiGame.controls.factory;
            var raw = Play.FreeTile(ResourceType.RawWood);
            var at = CityTests.Around(game, raw).First(t => t.hasAccess && !t.hasBuilding);
            CityTests.Build(game, raw);
            CityTests.Build(game, at, ResourceType.Wood);
            var factory = Assert.IsType<FactoryBuilding>(at.building);
            var stock = factory.factoryStorages[ResourceType.RawWood];
            long needs = factory.craftingAmount1;
            panel.buildingModeSlider.value = (float)BuildingMode.Off; // the extractor stocks up, then feeds it more than it uses
            Play.Run(10);
            panel.buildingModeSlider.value = (float)BuildingMode.Sell;
            Play.Run(4);

            CityTests.PlaceCard(panel.buttonCards);
            Assert.True(factory.hasCard);
            Assert.Equal(needs * 8 / 10, factory.craftingAmount1);
            Assert.Equal(factory.craftingAmount1.FormatNumber(true), panel.MaterialAmount1.text);
            long before = stock.stored;
            Assert.True(before >= needs);
            panel.buttonProduce.onClick.Invoke();
            Assert.Equal(before - factory.craftingAmount1, stock.stored);
        }
    }
}
