/*
 * Panel for choosing what to build. In factory mode it shows a recyclable list with one cell per
 * available resource. Otherwise it shows a fixed vertical list of special buildings, with costs
 * based on how many of each already exist. TickUpdate must be called from outside with the current
 * cash to refresh the visible entries. Picking a special building closes the panel and calls
 * GameControl.Create. Picking a factory resource hides the panel and forwards the type through the
 * resourceSelected delegate. Pooled cells are kept under a hidden PoolStorage child.
 */
using System.Collections.Generic;
using RecyclableListView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels
{
    public class UICreateBuildingPanel : UIVisible, IListItemPool
    {
        public TextMeshProUGUI Title;
        /// <summary>
        /// Called with the resource picked in factory mode.
        /// </summary>
        public UICreateBuildingType.ResourceSelected resourceSelected;
        public GameObject CellTemplate;
        public VerticalLayoutGroup VList;
        public UICreateBuildingType CreateWarehouse;
        public UICreateBuildingType CreateFabricator;
        public UICreateBuildingType CreateLauncher;
        public RecyclableList RList;
        public Button Close;

        List<UICreateBuildingType> _pool;
        /// <summary>
        /// An inactive child object. Pooled cells are moved under it so they stay hidden.
        /// </summary>
        Transform _poolStorage;

        int i;

        /// <summary>
        /// The mode from the last Open, which decides what TickUpdate refreshes and what
        /// CloseWindow clears.
        /// </summary>
        BuildingType type;

        public void Awake()
        {
            _pool = new List<UICreateBuildingType>();
            _poolStorage = new GameObject("PoolStorage").transform;
            _poolStorage.SetParent(transform, false);
            _poolStorage.gameObject.SetActive(false);

            CreateWarehouse.resourceSelected += OnCreateWarehouse;
            CreateWarehouse.type = ResourceType.NULL;


            // The fabricator entry is hidden and gets no handler, though TickUpdate still updates
            // it.
            CreateFabricator.gameObject.SetActive(false);

            CreateLauncher.resourceSelected += OnCreateLauncher;
            CreateLauncher.type = ResourceType.NULL;

            Close.onClick.AddListener(CloseWindow);

            RList.onItemLoaded += OnItemLoaded;
        }

        /// <summary>
        /// The item index selects from resourcesAvailable, the same list whose count sizes the list
        /// in Open.
        /// </summary>
        void OnItemLoaded(RecyclableListItemBase item)
        {
            (item as UICreateBuildingType).Setup(GameControl.game.map.mapValues.resourcesAvailable[item.Index]);
        }

        public void Open(BuildingType type)
        {
            OpenWindow();
            gameObject.SetActive(true);
            this.type = type;
            if (type == BuildingType.Factory)
            {
                Title.text = "Factory Type";
                VList.gameObject.SetActive(false);
                RList.gameObject.SetActive(true);
                RList.Create(GameControl.game.map.mapValues.resourcesAvailable.Count, this);
                // Marks the layout for rebuild because the two lists were just swapped in and out.
                LayoutRebuilder.MarkLayoutForRebuild(RList.transform as RectTransform);
            }
            else
            {
                Title.text = "Special Type";
                RList.gameObject.SetActive(false);
                VList.gameObject.SetActive(true);
                // Costs depend on how many warehouses and launch pads already exist on the map.
                CreateWarehouse.baseCost = GameControl.game.values.GetWarehouseBaseCost(GameControl.game.map.warehouseBuildings.Count);
                CreateWarehouse.cost.text = Formater.FormatNumber(CreateWarehouse.baseCost);
                CreateLauncher.baseCost = GameControl.game.values.GetLaunchPadBaseCost(GameControl.game.map.launchBuildings.Count);
                CreateLauncher.cost.text = Formater.FormatNumber(CreateLauncher.baseCost);
                LayoutRebuilder.MarkLayoutForRebuild(VList.transform as RectTransform);
            }
        }

        public override void CloseWindow()
        {
            gameObject.SetActive(false);
            // Only factory mode uses the recyclable list, so only that mode clears it.
            if (type == BuildingType.Factory)
            {
                RList.Clear();
            }
            base.CloseWindow();
        }

        public void TickUpdate()
        {
            double cash = GameControl.game.map.cash;
            if (type == BuildingType.Factory)
            {
                // Goes only through the cells the list currently holds.
                for (i = RList.itemsList.Count - 1; i >= 0; i--)
                {
                    (RList.itemsList[i] as UICreateBuildingType).TickUpdate(cash);
                }
            }
            else
            {
                CreateWarehouse.TickUpdate(cash);
                CreateFabricator.TickUpdate(cash);
                CreateLauncher.TickUpdate(cash);
            }
        }

        void OnCreateWarehouse(ResourceType type)
        {
            // The panel closes before the building is created.
            CloseWindow();
            GameControl.game.Create(BuildingType.Warehouse, ResourceType.NULL);
        }

        void OnCreateFabricator(ResourceType type)
        {
            CloseWindow();
            GameControl.game.Create(BuildingType.Fabricator, ResourceType.NULL);
        }

        void OnCreateLauncher(ResourceType type)
        {
            CloseWindow();
            GameControl.game.Create(BuildingType.LaunchPad, ResourceType.NULL);
        }

        void OnResourceSelected(ResourceType type)
        {
            if (resourceSelected != null)
            {
                // Only deactivates the panel. Unlike CloseWindow, it leaves the list and the base
                // window state unchanged.
                gameObject.SetActive(false);
                resourceSelected(type);
            }
        }

        public RecyclableListItemBase CreateItem()
        {
            UICreateBuildingType item = null;

            if (_pool.Count > 0)
            {
                item = _pool[0];
                _pool.RemoveAt(0);
                return item;
            }

            GameObject cell = Instantiate(CellTemplate);
            item = cell.GetComponent<UICreateBuildingType>();
            // The handler is attached only when a cell is created. Pooled cells keep it, so
            // reusing a cell does not add a second subscription.
            item.resourceSelected += OnResourceSelected;

            return item;
        }

        public void StoreItem(RecyclableListItemBase item)
        {
            // The cell is moved under the hidden storage object and is not cleared here.
            item.transform.SetParent(_poolStorage, false);
            _pool.Add(item as UICreateBuildingType);
        }
    }
}
