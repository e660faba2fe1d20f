// The game's scene, built in code as Unity would load it: the objects the scripts reference, the
// data the inspector held (src/assets/data), prefabs kept under an inactive holder, and the
// windows that start closed. The engine stand-in's scene fill gives every other field its object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using meldenex.assets;
using meldenex.assets.values;
using meldenex.control;
using meldenex.control.platforms;
using meldenex.data;
using meldenex.map;
using meldenex.map.moving;
using meldenex.ui;
using meldenex.ui.components;
using meldenex.ui.overlays;
using meldenex.ui.panels;

namespace Host
{
    public static class SceneBuilder
    {
        public static string DataPath => Path.Combine(AppContext.BaseDirectory, "data");

        static GameObject prefabs;

        /// <summary>Ends any scene before, then builds and starts the game's scene.</summary>
        public static GameControl Build()
        {
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Engine.Reset();
            GameControl.game = null;
            GameSparks.Core.LocalServer.cardDataPath = Path.Combine(DataPath, "cards.csv");

            var scene = new GameObject("Scene");
            scene.SetActive(false);
            prefabs = Child(scene, "Prefabs");
            prefabs.SetActive(false);
            Camera.main = Child(scene, "Main Camera").AddComponent<Camera>();
            Child(scene, "EventSystem").AddComponent<EventSystem>();
            var game = Child(scene, "GameControl").AddComponent<GameControl>();
            Engine.Load(scene);

            SetValues(game.values);
            game.gameSparks.platformGO.AddComponent<AndroidControl>();
            SetMap(game.hexMap);
            SetUI(game.uiGame);
            foreach (var planet in new MapValues[] { game.values.earthValues, game.values.marsValues, game.values.asteroidValues })
                SetTechTree(game.uiGame.techTree, planet);
            Engine.Load(scene);
            var amounts = game.uiGame.buyAmount.gameObject.AddComponent<ToggleGroup>();
            foreach (var choice in game.uiGame.buyAmount.Choices) choice.group = amounts;
            game.uiGame.buyAmount.Choices[0].isOn = true;
            foreach (var window in scene.GetComponentsInChildren<UIWindow>(true)) window.gameObject.SetActive(false);
            foreach (var window in new MonoBehaviour[] { game.uiGame.agreement, game.uiGame.welcome, game.uiGame.timeTravel, game.uiGame.keyReward, game.uiGame.rateUs, game.uiGame.changeResourceHelp, game.uiGame.controls.fabricator })
                window.gameObject.SetActive(false);
            game.uiGame.taskOverlays.Tutorial.gameObject.SetActive(false);
            SetPointers(game.uiGame.taskOverlays.Tutorial);
            var controls = game.uiGame.controls;
            foreach (var panel in new Component[] { controls.extractor, controls.factory, controls.station, controls.warehouse, controls.launchPad })
                Child(panel.gameObject, "Delete").AddComponent<Button>().onClick.AddListener(game.ConfirmDeleteBuilding);
            controls.launchPad.resetPanel.transform.SetParent(controls.transform);
            controls.launchPad.resetPanel.gameObject.SetActive(false);
            var help = game.uiGame.help;
            var tabs = help.gameObject.AddComponent<ToggleGroup>();
            foreach (var tab in new[] { help.HowToPlay, help.Hints, help.MainScreen, help.Create, help.Extractor, help.Factory, help.Transportation, help.Cities, help.Warehouse, help.Progress }) tab.group = tabs;
            foreach (var page in new[] { help.PageHowToPlay, help.PageHints, help.PageMainScreen, help.PageCreate, help.PageExtractor, help.PageFactory, help.PageTransportation, help.PageCities, help.PageWarehouse, help.PageProgress }) page.SetActive(false);
            game.uiGame.tvBoost.gameObject.SetActive(true);

            scene.SetActive(true);
            return game;
        }

        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform);
            return go;
        }

        /// <summary>A prefab: an object under the inactive holder that the game only instantiates.</summary>
        static GameObject Prefab<T>(string name) where T : Component
        {
            var go = Child(prefabs, name);
            go.AddComponent<T>();
            return go;
        }

        static TextAsset Data(string file) => new TextAsset(File.ReadAllText(Path.Combine(DataPath, file))) { name = file };

        /// <summary>Sets the fields a data file names, as the inspector held them.</summary>
        static void Apply(object target, string file)
        {
            using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(DataPath, file)));
            foreach (var p in doc.RootElement.EnumerateObject())
            {
                var f = target.GetType().GetField(p.Name, BindingFlags.Instance | BindingFlags.Public);
                f.SetValue(target, Convert.ChangeType(p.Value.GetDouble(), f.FieldType, CultureInfo.InvariantCulture));
            }
        }

        static void Length(object target, string field, int n)
        {
            var f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var list = f.FieldType.IsArray ? Array.CreateInstance(f.FieldType.GetElementType(), n) : (IList)Activator.CreateInstance(f.FieldType);
            while (list.Count < n) list.Add(null);
            f.SetValue(target, list);
        }

        static void SetValues(Values values)
        {
            Apply(values, "values.json");
            values.cards.cardData = Data("cards.csv");
            SetPlanet(values.earthValues, "earth", "earth");
            SetPlanet(values.marsValues, "mars", "mars");
            SetPlanet(values.asteroidValues, "asteroid", "asteroids");
        }

        static void SetPlanet(MapValues planet, string prefix, string tuning)
        {
            Apply(planet, tuning + ".json");
            planet.techValues.resourceData = Data(prefix + "-resources.csv");
            planet.questValues.questData = Data(prefix + "-quests.csv");
            planet.questValues.questOrderData = Data(prefix + "-quest-order.csv");
            planet.drillValues.drillData = Data(prefix + "-drills.csv");
            planet.mapTiles.TileSource = Prefab<HexTile>("Tile");
        }

        static void SetMap(HexMap hexMap)
        {
            hexMap.MovingSource = Prefab<Moving>("Moving");
            hexMap.CloudSource = Prefab<Cloud>("Cloud");
            hexMap.CloudSource.AddComponent<SpriteRenderer>();
            hexMap.hexArea.BorderSource = Prefab<HexBorder>("Border");
            Engine.Load(hexMap.hexArea.BorderSource);
            hexMap.hexArea.BorderSource.GetComponent<HexBorder>().unlock.gameObject.AddComponent<Animator>();
            hexMap.hexArea.LockedSource = Prefab<SpriteRenderer>("Locked");
        }

        static void SetUI(UIGameControl ui)
        {
            var controls = ui.controls;
            foreach (var panel in new Component[] { controls.extractor, controls.factory, controls.station, controls.warehouse, controls.train })
                Child(panel.gameObject, "EditName").AddComponent<UIEditName>();
            controls.create = controls.createEarth;
            UnityEngine.Object.Destroy(controls.createAsteroid.gameObject);
            controls.createAsteroid = Child(controls.gameObject, "createAsteroid").AddComponent<UICreateAsteroid>();
            controls.station.TrainControl = Prefab<UITrainControl>("TrainControl");
            controls.warehouse.WarehouseCell = Prefab<UIWarehouseSlot>("WarehouseCell");
            controls.train.CellTrackTemplate = Prefab<UICargoStop>("CellTrack");
            controls.train.StopHexTemplate = Prefab<UITrainStopHex>("StopHex");
            controls.train.CargoHexTemplate = Prefab<UITrainCargoHex>("CargoHex");
            controls.train.StationsList.ContentLayout = controls.train.StationsList.gameObject.AddComponent<VerticalLayoutGroup>();
            Length(controls.train, "TrainStationItems", 5);
            Length(controls.metropolis, "relations", 5);
            ui.changeResource.CellTemplate = Prefab<UIResourceType>("ResourceCell");
            ui.createBuilding.CellTemplate = Prefab<UICreateBuildingType>("BuildingCell");
            var cardRow = Prefab<UICardRow>("CardRow");
            Length(cardRow.GetComponent<UICardRow>(), "cards", 4);
            ui.cards.CardTemplate = cardRow;
            ui.cardsSelect.CardTemplate = cardRow;
            Length(ui.cards, "CardPacks", 4);
            for (int i = 0; i < 4; i++) (ui.cards.CardPacks[i] = Child(ui.cards.CardPacksPage, "Pack" + i).AddComponent<UICardPack>()).type = (CardPackType)i;
            ui.cards.DropTarget.gameObject.AddComponent<Image>();
            ui.gameObject.AddComponent<Canvas>();
            Length(ui.cards, "CardPacksNums", 4);
            Length(ui.cards, "RevealCards", 3);
            Child(ui.store.mScrollRect.gameObject, "Viewport").AddComponent<Mask>();
            Length(ui.dailyReward, "rewards", 8);
            var days = Child(ui.dailyReward.gameObject, "Days");
            for (int i = 0; i < 8; i++) ui.dailyReward.rewards[i] = Child(days, "Day" + (i + 1)).AddComponent<UIDailyRewardSlot>();
            Length(ui.buyAmount, "Choices", 5);
            Length(ui.buyAmount, "ChoicesLabels", 5);
            Length(ui.buyAmount, "ChoicesSelected", 5);
            foreach (var line in ui.GetComponentsInChildren<UIProductionLine>(true))
            {
                Length(line, "batch1", 5);
                Length(line, "batch2", 5);
            }
            foreach (var pointer in new[] { ui.taskOverlays.Tutorial.Tutorial_ExtractorUpgrade, ui.taskOverlays.Tutorial.Tutorial_ExtractorBoost })
                Child(pointer, "Count").AddComponent<TMPro.TextMeshProUGUI>();
            var list = ui.buildingList;
            list.TypeTemplate = Prefab<UIBuildingListType>("TypeItem");
            list.TypeTemplate.GetComponent<UIBuildingListType>().select = list.TypeTemplate.AddComponent<UITapButton>();
            list.CityTemplate = Prefab<UIBuildingListCity>("CityItem");
            list.ExtractorTemplate = Prefab<UIBuildingListExtractorItem>("ExtractorItem");
            list.FacrtoryTemplate = Prefab<UIBuildingListFactoryItem>("FactoryItem");
            list.StationTemplate = Prefab<UIBuildingListStation>("StationItem");
            list.StationTemplate.GetComponent<UIBuildingListStation>().TrainCell = Prefab<UIBuildingListStationItem>("StationTrainCell");
            list.TrainTemplate = Prefab<UIBuildingListTrainItem>("TrainItem");
            Length(list.TrainTemplate.GetComponent<UIBuildingListTrainItem>(), "TrainStationItems", 5);
        }

        /// <summary>The tutorial's pointers start hidden; those a step shows while the overlay is hidden sit beside it.</summary>
        static void SetPointers(UITutorial tutorial)
        {
            foreach (var f in typeof(UITutorial).GetFields().Where(f => f.FieldType == typeof(GameObject)))
                ((GameObject)f.GetValue(tutorial)).SetActive(false);
            foreach (var pointer in new[] { tutorial.TrainTutorial_Start, tutorial.CityTutorial_Select, tutorial.Tutorial_ExtractorStart, tutorial.Tutorial_FactoryStart, tutorial.Tech_Start, tutorial.SmarteX_Start, tutorial.Tutorial_CarbonStart, tutorial.CopperTutorial_Start })
                pointer.transform.SetParent(tutorial.transform.parent);
        }

        /// <summary>A planet's tabs in the tech tree, one a tier, and a page of its items for each.</summary>
        static void SetTechTree(UITechTree techTree, MapValues planet)
        {
            if (techTree.pagesTypes == null) techTree.pagesTypes = new List<UITechTree.PageType>();
            planet.techTabs = Child(techTree.Tabs, planet.name);
            for (int t = 0; t < planet.TechLevelMax; t++)
            {
                var resources = planet.TechTreeResources(t);
                var tier = resources[resources.Count - 1];
                var tab = Child(planet.techTabs, tier.ToString());
                tab.AddComponent<Button>();
                tab.AddComponent<UITechItemTab>().TechType = tier;
                var page = Child(techTree.Pages, tier.ToString());
                foreach (var type in resources) Child(page, type.ToString()).AddComponent<UITechItem>().TechType = type;
                techTree.pagesTypes.Add(new UITechTree.PageType(page, tier));
            }
        }
    }
}
