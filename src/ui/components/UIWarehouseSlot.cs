/*
 * Shows one storage entry of a warehouse as a list row. Setup binds the owning UIWarehouse and a
 * Storage record, sets the resource icon and redraws the row, so it must run before TickUpdate,
 * which reads storageData. TickUpdate draws the fill bar, the capacity an upgrade would add, the
 * upgrade cost and whether that cost is affordable. Init wires the buttons. Upgrading goes through
 * GameControl, while selling and deleting are handed to the warehouse.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using meldenex.control;
using meldenex.industry.buildings;
using meldenex.utils;
using meldenex.ui.building;
using DG.Tweening;


namespace meldenex.ui.components
{
    /**
     * Warehouse data slot UI control
     */
    public class UIWarehouseSlot : UIBuildingListItem
    {
        public Image storageIcon;
        public TextMeshProUGUI labelUpdateCost;
        public TextMeshProUGUI labelStorageGain;
        public Button buttonUpdateStorage;
        public Button buttonSellAll;
        public Button buttonDelete;
        public UIResourceStorage storage;

        public UIWarehouse warehouseControl;
        public Storage storageData;


        /**
         * Init
         */
        public override void Init()
        {
            base.Init();
            buttonUpdateStorage.onClick.AddListener(OnUpdateStorage);
            buttonSellAll.onClick.AddListener(OnSellAll);
            buttonDelete.onClick.AddListener(OnbuttonDelete);
        }

        private void OnbuttonDelete()
        {
            // The warehouse is given the storage's resource type rather than this slot, so the
            // delete flow finds the entry by type.
            warehouseControl.DeleteSlotStart(storageData.type);
        }

        /**
         * Setup state
         */
        internal void Setup(UIWarehouse warehouse, Storage storageData)
        {
            this.warehouseControl = warehouse;
            this.storageData = storageData;
            storageIcon.sprite = GameControl.game.values.resourceIcons.ResolveType(storageData.type);
            TickUpdate();
        }

        /**
         * Clear
         */
        public override void Clear()
        {
            base.Clear();
            this.warehouseControl = null;
            this.storageData = null;
        }

        public override void TickUpdate()
        {
            // Hidden rows skip the refresh.
            if (!gameObject.activeSelf) return;

            storage.SetStorage(storageData.stored, storageData.limit);
            // The gain is the limit at the level reached after buying, minus the base limit. For
            // example, level 3 with a buy amount of 2 gives the limit for level 5 minus baselimit,
            // shown with a leading plus.
            labelStorageGain.text = "+" + Formater.FormatNumber(GameControl.game.values.GetStorageLimit(storageData.level + GameControl.game.GetBuyAmount(storageData.level)) - storageData.baselimit, true);
            labelUpdateCost.text = Formater.FormatNumber(storageData.updateCost, true);
            // The upgrade button is enabled only while the cost is at most the current map cash,
            // and it is re-checked on each tick.
            buttonUpdateStorage.interactable = storageData.updateCost <= GameControl.game.map.cash;
        }

        /**
         * On update storage
         */
        protected void OnUpdateStorage()
        {
            // UpdateStorage returns whether the upgrade happened, and the warehouse recomputes its
            // values only when it did.
            if (GameControl.game.UpdateStorage(storageData))
            {
                warehouseControl.warehouse.UpdateStorageValues(storageData);
            }
        }

        /**
         * On sell all
         */
        protected void OnSellAll()
        {
            warehouseControl.warehouse.SellStorage(storageData);
        }
    }
}
