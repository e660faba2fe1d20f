/*
 * Shows a train station row whose horizontal strip holds one name cell per train at that station.
 * The cells come from a private pool. ClearTrains deactivates them back into the pool, and GetSlot
 * reactivates them or instantiates a new cell from the TrainCell prefab. A click selects the
 * station tile and moves the camera there.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using meldenex.data;
using meldenex.ui.building;
using meldenex.control;
using meldenex.map;
using meldenex.industry;
using RecyclableListView;
using System.Collections.Generic;
using meldenex.industry.transport;

namespace meldenex.ui.components
{
    public class UIBuildingListStation : UIBuildingListItem
    {
        public GameObject TrainCell;
        public TextMeshProUGUI title;
        public HorizontalLayoutGroup HList;
        /// <summary>
        /// _pool holds hidden cells ready for reuse, and _trains holds the cells this row is
        /// showing now. A cell is in only one of the two at a time.
        /// </summary>
        List<UIBuildingListStationItem> _pool = new List<UIBuildingListStationItem>();
        private TrainStation trainStation;
        private List<UIBuildingListStationItem> _trains;

        public override void Init()
        {
            base.Init();
            // _trains exists only after Init. ClearTrains checks for null, so a Clear before Init
            // skips the train cells.
            _trains = new List<UIBuildingListStationItem>();
        }

        public override void Clear()
        {
            base.Clear();
            // Cells go back to the pool before the station reference is dropped, so a recycled row
            // starts with an empty strip.
            ClearTrains();
            trainStation = null;
        }

        public void Setup(TrainStation trainStation)
        {
            this.trainStation = trainStation;
            title.text = trainStation.name;
            UIBuildingListStationItem train;
            // Loops numTrains times and indexes trains, so the trains list must hold at least
            // numTrains entries.
            for (int i = 0, m = trainStation.numTrains; i < m; i++)
            {
                train = GetSlot();
                train.Setup(trainStation.trains[i].name);
                // Passing false keeps the cell's local scale and position instead of keeping its
                // world placement, which the layout group needs.
                train.transform.SetParent(HList.transform,false);
                _trains.Add(train);
            }

            // Asks the layout group to measure the newly added cells for its horizontal layout.
            HList.CalculateLayoutInputHorizontal();
        }

        public void ClearTrains()
        {
            if (_trains!=null)
            {
                for (int i = 0, m = _trains.Count; i < m; i++)
                {
                    ReturnSlot(_trains[i]);
                }
                _trains.Clear();
            }            
        }

        protected override void OnClick()
        {
            GameControl.game.OnSelectTile(trainStation.tile);
            GameControl.game.touchCamera.MoveCameraTo(HexMap.GetPosition(trainStation.tile.coords.row, trainStation.tile.coords.col));
        }
        internal UIBuildingListStationItem GetSlot()
        {
            UIBuildingListStationItem item = null;            
            // Reuses the first pooled cell and reactivates it. A new instance is parented only
            // later, in Setup.
            if (_pool.Count > 0)
            {
                item = _pool[0];
                _pool.RemoveAt(0);
                item.gameObject.SetActive(true);
                return item;
            }

            GameObject go = Instantiate(TrainCell);
            return go.GetComponent<UIBuildingListStationItem>();
        }

        internal void ReturnSlot(UIBuildingListStationItem item)
        {
            // A returned cell is hidden but stays under HList, so it does not show while it waits
            // in the pool.
            item.gameObject.SetActive(false);
            _pool.Add(item);
        }
    }
}
