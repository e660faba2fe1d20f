/*
 * Shows a warehouse's storages in a recyclable list, one slot per entry of warehouse.storageTypes.
 * The list draws slot components from a pool through CreateItem and returns them through
 * StoreItem. UpdateSlots rebuilds the list and ticks it, and OnItemLoaded binds each loaded item
 * to the storage for its index. Deletion takes two steps: DeleteSlotStart remembers the type and
 * opens a confirmation, and DeleteSlot then removes it and rebuilds the list.
 */
using RecyclableListView;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.industry;
using meldenex.industry.buildings;
using meldenex.ui.components;

namespace meldenex.ui
{
    public class UIWarehouse : MonoBehaviour, ITickable, IListItemPool
    {
        public Button buttonCards;
        public GameObject WarehouseCell;
        public TextMeshProUGUI Name;
        public Button Create;
        public RecyclableList RList;
        public Toggle Request;

        public Warehouse warehouse;

        private List<UIWarehouseSlot> _pool;

        /// <summary>
        /// Holds the type between DeleteSlotStart and the confirmed DeleteSlot; a second
        /// DeleteSlotStart before confirming replaces it.
        /// </summary>
        private ResourceType deleteType;

        private void Awake()
        {
            _pool = new List<UIWarehouseSlot>();
            buttonCards.onClick.AddListener(delegate ()
            {
                GameControl.game.OpenCards(warehouse);
            });
            RList.onItemLoaded += OnItemLoaded;
            Create.onClick.AddListener(OnCreate);
            Request.onValueChanged.AddListener(OnToggleRequest);
        }

        private void OnToggleRequest(bool value)
        {
            // Setting Request.isOn in Setup also triggers this handler when the value differs,
            // which is why Setup assigns warehouse first.
            warehouse.main = value;
            warehouse.DataChanged(SerializeType.Static);
        }

        private void OnItemLoaded(RecyclableListView.RecyclableListItemBase item)
        {
            // The item index maps through storageTypes to the storage key, so the order of
            // storageTypes sets the display order.
            Storage storage = warehouse.storages[warehouse.storageTypes[item.Index]];
            UIWarehouseSlot slot = item as UIWarehouseSlot;
            slot.Setup(this, storage);
        }

        private void OnCreate()
        {
            GameControl.game.uiGame.changeResource.Open(false, warehouse.tile);
        }

        public void DeleteSlotStart(ResourceType type)
        {
            deleteType = type;
            GameControl.game.uiGame.OpenDeleteSlotConfirm();
        }

        public void DeleteSlot()
        {
            warehouse.RemoveSlot(deleteType);
            UpdateSlots();
        }

        public void Setup(Warehouse warehouse)
        {
            Clear();
            this.warehouse = warehouse;
            Request.isOn = warehouse.main;
            UpdateSlots();
        }

        public void UpdateSlots()
        {
            Clear();
            // Creates one item per storage type, then marks the layout for rebuild so it resizes
            // to the new count.
            RList.Create(warehouse.storageTypes.Count, this);

            LayoutRebuilder.MarkLayoutForRebuild(RList.transform as RectTransform);

            TickUpdate();
        }

        public void TickUpdate()
        {
            for (int i = RList.itemsList.Count - 1; i >= 0; i--)
            {
                (RList.itemsList[i] as UIBuildingListItem).TickUpdate();
            }
        }

        public void Clear()
        {
            RList.Clear();
        }

        public RecyclableListItemBase CreateItem()
        {
            UIWarehouseSlot item = null;
            // Pooled slots are returned as they are. Otherwise a new one is instantiated from
            // WarehouseCell, which must carry a UIWarehouseSlot component.
            if (_pool.Count > 0)
            {
                item = _pool[0];
                _pool.RemoveAt(0);
                return item;
            }

            GameObject element = Instantiate(WarehouseCell);
            return element.GetComponent<UIWarehouseSlot>();
        }

        public void StoreItem(RecyclableListItemBase item)
        {
            // Cleared before pooling; OnItemLoaded binds the item again when it is reused.
            item.Clear();
            _pool.Add(item as UIWarehouseSlot);
        }
    }
}
