/*
 * Shows a train in the building list: its name, level, cargo weight against its limit, the cost
 * and storage gain of an upgrade, and up to TrainStationItems.Count route stops. Setup binds the
 * train and fills the stop widgets. TickUpdate refreshes the numbers and the upgrade button's
 * state. The upgrade button, the stop widgets and a click on the row are all routed through
 * OnTrainEvent or OnStationSelected to GameControl and the camera.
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
using meldenex.industry.transport;
using DG.Tweening;
using System.Collections.Generic;
using meldenex.utils;

namespace meldenex.ui.components
{
    public class UIBuildingListTrainItem : UIBuildingListItem
    {
        [SerializeField]
        public List<UITrainStop> TrainStationItems;
        public TextMeshProUGUI labelTrain;
        public TextMeshProUGUI labelLevel;
        public TextMeshProUGUI labelUpdateCost;
        public TextMeshProUGUI labelStorageGain;
        public Button buttonUpdateTrain;
        public UIResourceStorage storage;
        public GameObject noRoute;
        public Train train;


        public override void Init()
        {
            base.Init();
            buttonUpdateTrain.onClick.AddListener(()=> OnTrainEvent(TrainEventType.Update));
           
            for (int i = 0, m = TrainStationItems.Count; i < m; i++)
            {
                // Every stop widget reports through stopSelected. Only ViewStation is acted on, by
                // centring the camera on that stop's station and playing the GoTo sound.
                TrainStationItems[i].stopSelected += OnStationSelected;
            }
        }

        private void OnStationSelected(TrainEventType type, UITrainStop stop)
        {
            switch (type)
            {
                case TrainEventType.ViewStation:
                    GameControl.game.touchCamera.MoveCameraTo(HexMap.GetPosition(stop.station.tile.coords.row, stop.station.tile.coords.col));
                    GameControl.game.soundControl.Play(Sounds.GoTo);
                    break;
            }
        }

        internal void Setup(Train train)
        {
            this.train = train;
            labelTrain.text = train.name;
            TickUpdate();



            int i = 0;
            int l = train.route.Count;
            // Route entries fill the first widgets and the rest are cleared: a route of 3 with 5
            // widgets sets up widgets 0 to 2 and clears 3 and 4.
            for (; i < l; i++)
            {
                TrainStationItems[i].Setup(train.route[i]);    
            }

            if (l < TrainStationItems.Count)
            {                
                for (i=l; i < TrainStationItems.Count; i++)
                {
                    TrainStationItems[i].Clear();
                }
            }            
        }

        public override void Clear()
        {
            base.Clear();
            for (int i = 0, m= TrainStationItems.Count; i < m; i++)
            {
                TrainStationItems[i].Clear();
            }
        }        

        public override void TickUpdate()
        {
            if(!gameObject.activeSelf)
            {
                return;
            }

            storage.SetStorage(train.weight,train.weightLimit);
            labelUpdateCost.text = Formater.FormatNumber(train.updateCost);
            // The gain is the limit at the level reached after buying, minus the current base
            // limit. At level 5 with a buy amount of 10, it shows GetTrainLimit(15) -
            // baseWeightLimit.
            labelStorageGain.text = "+" + Formater.FormatNumber(GameControl.game.values.GetTrainLimit(train.level + GameControl.game.GetBuyAmount(train.level)) - train.baseWeightLimit);
            // The upgrade button is enabled only when the cost is at most the cash on the map.
            buttonUpdateTrain.interactable = train.updateCost <= GameControl.game.map.cash;
            labelLevel.text = train.level.ToString();
            // The no-route marker shows whenever the train has no path.
            noRoute.SetActive(!train.hasPath);
        }

        protected override void OnClick()
        {
            
            // Selecting the train for editing happens first. The camera moves only if the train is
            // on a tile, since currenTile can be null.
            OnTrainEvent(TrainEventType.Edit);
            if(train.currenTile != null)
            {
                GameControl.game.touchCamera.MoveCameraTo(HexMap.GetPosition(train.currenTile.coords.row, train.currenTile.coords.col));
            }            
        }

        private void OnTrainEvent(TrainEventType type)
        {
            switch (type)
            {
                case TrainEventType.Update:
                    GameControl.game.UpdateTrain(train);
                    break;
                case TrainEventType.Edit:                   
                    GameControl.game.uiGame.SelectTrain(train);
                    break;
            }
        }        
    }    
}
