/*
 * Lists resource types for one tile and applies the player's pick in one of two modes. In change
 * mode it lists the map's raw materials, and a pick stores selectedType and asks GameControl to
 * change the tile. In the other mode, for a tile holding a warehouse, it lists the unlocked
 * resources that the warehouse does not store yet, and a pick adds a slot for it. Through
 * IListItemPool the RecyclableList gets cells from this class, which reuses pooled ones, and
 * OnItemLoaded binds each cell to _types at its index. Closing clears the tile, the types and the
 * list.
 */
using System.Collections.Generic;
using RecyclableListView;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.ui.components;

namespace meldenex.ui.panels
{
    public class UIChangeResource : UIWindow, IListItemPool
    {
        public GameObject CellTemplate;
        public TextMeshProUGUI Title;
        public RecyclableList RList;
        List<UIResourceType> _pool;
        public Button Close;
        public Image Icon;
        /// <summary>
        /// Set just before GameControl.game.ChangeTileType is called in change mode.
        /// </summary>
        public ResourceType selectedType;
        public Tile tile;
        List<ResourceType> _types;
        List<UIResourceType> _items;
        /// <summary>
        /// True for change mode, false for picking a warehouse storage type.
        /// </summary>
        bool change;

        public void Awake()
        {
            Close.onClick.AddListener(CloseWindow);
            _pool = new List<UIResourceType>();
            RList.onItemLoaded += OnItemLoaded;
        }

        void OnItemLoaded(RecyclableListItemBase item)
        {
            ResourceType type = _types[item.Index];
            UIResourceType rs = item as UIResourceType;
            rs.Setup(this, type);
            // In change mode, the tile's current resource is labelled "Refill" instead of being
            // offered as a change.
            if (change && type == tile.resourceType)
            {
                rs.refill.text = "Refill";
            }
        }

        public  void Open(bool change, Tile tile)
        {
            OpenWindow();
            gameObject.SetActive(true);
            this.change = change;
            this.tile = tile;
            if (change)
            {
                // The raw materials are copied into a new list because Clear calls _types.Clear(),
                // which would otherwise empty the map's own list.
                _types = new List<ResourceType>(GameControl.game.map.mapValues.rawMaterials);
                Title.text = "Change Resource";
                Icon.sprite = GameControl.game.values.resourceIcons.ResolveType(tile.resourceType);
                Icon.gameObject.SetActive(true);
                GameControl.game.soundControl.Play(Sounds.GenericOpen);          
            }
            else
            {
                // Any other tile closes the window at once and returns before the list is created.
                if (tile.hasBuilding && tile.building.type == BuildingType.Warehouse)
                {
                    Warehouse warehouse = (Warehouse) tile.building;
                    List<ResourceType> all = GameControl.game.map.mapValues.unlockedResources;
                    _types = new List<ResourceType>();
                    int l = all.Count;
                    ResourceType type;
                    for (int i = 0; i < l; i++)
                    {
                        type = all[i];
                        // Types the warehouse already stores are skipped. For example, 5 unlocked
                        // types with 2 already stored leave 3 rows.
                        if (!warehouse.storages.ContainsKey(type))
                        {
                            _types.Add(type);
                        }
                    }
                    Title.text = "Storage Type";
                    Icon.sprite = null;
                    Icon.gameObject.SetActive(false);
                    GameControl.game.soundControl.Play(Sounds.GenericOpen);
                }
                else
                {
                    CloseWindow();
                    return;
                }
            }
            // One row per type. An empty _types gives an empty list.
            RList.Create(_types.Count, this);
        }

        public void Clear()
        {
            tile = null;
            _types?.Clear();
            RList.Clear();
        }

        public void OnResourceSelected(ResourceType type)
        {
            if (change)
            {
                selectedType = type;
                GameControl.game.ChangeTileType();
            }
            else
            {
                // The tile is checked again before adding a slot, but the warehouse slot display
                // is refreshed either way.
                if (tile.hasBuilding && tile.building.type == BuildingType.Warehouse)
                {
                    (tile.building as Warehouse).AddSlot(type);
                }
                GameControl.game.uiGame.controls.warehouse.UpdateSlots();
            }
            // This must come last, because CloseWindow calls Clear, which nulls the tile used
            // above.
            CloseWindow();
        }

        public override void CloseWindow()
        {
            gameObject.SetActive(false);
            base.CloseWindow();
            Clear();
        }

        /// <summary>
        /// Takes the first pooled cell if there is one, otherwise creates a new cell from
        /// CellTemplate.
        /// </summary>
        public RecyclableListItemBase CreateItem()
        {
            UIResourceType item = null;

            if (_pool.Count > 0)
            {
                item = _pool[0];
                _pool.RemoveAt(0);
                return item;
            }

            GameObject cell = Instantiate(CellTemplate);
            item = cell.GetComponent<UIResourceType>();
            return item;
        }

        public void StoreItem(RecyclableListItemBase item)
        {
            // The item is cleared before pooling so a reused cell carries no old data.
            item.Clear();
            _pool.Add(item as UIResourceType);
        }

    }
}
