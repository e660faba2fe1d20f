/*
 * Lists a train station's trains as a vertical stack of UITrainControl rows, reusing hidden rows
 * from a pool instead of destroying them. Setup sends every current row back to the pool, then
 * draws one row per train. Each row's trainSelected is subscribed so selections are relayed
 * through this panel's own trainSelected event. The Create button relays a Create event with no
 * row, and the train cost and the button state are refreshed whenever rows are added.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.industry;
using meldenex.industry.transport;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui
{
    public class UIStation : MonoBehaviour, ITickable
    {
        public UITrainControl.TrainEvent trainSelected;

        public GameObject TrainControl;
        public Button Create;
        public TextMeshProUGUI CreateCost;
        public ScrollRect ItemsScroll;
        public VerticalLayoutGroup VList;

        private List<UITrainControl> _pool;
        private List<UITrainControl> _trains;

        public TrainStation trainStation;

        public TextMeshProUGUI Name;

        private void Awake()
        {
            _pool = new List<UITrainControl>();
            _trains = new List<UITrainControl>();
            // No row exists for a train that is not yet created, so null is passed along with the
            // Create event type.
            Create.onClick.AddListener(delegate ()
            {
                OnTrainSelected(null, TrainEventType.Create);
            });
        }

        public void Setup(TrainStation trainStation)
        {
            Clear();
            this.trainStation = trainStation;

            UITrainControl train;
            // Rows are filled for the first numTrains entries of trainStation.trains.
            for (int i = 0; i < trainStation.numTrains; i++)
            {
                train = GetSlot();
                train.Setup(this, trainStation.trains[i]);
                train.trainSelected += OnTrainSelected;
                _trains.Add(train);
            }
            VList.CalculateLayoutInputVertical();
            UpdateCreate();
        }

        private void UpdateCreate()
        {
            // Cost depends on how many trains the whole map already has, not on this station's
            // count. The button is enabled when cash equals or exceeds it.
            double cost = GameControl.game.values.GetTrainBaseCost(GameControl.game.map.trains.Count);
            CreateCost.text = Formater.FormatNumber(cost, true);
            Create.interactable = cost <= GameControl.game.map.cash;
        }

        public void AddTrain(Train train)
        {
            UITrainControl slot = GetSlot();
            slot.Setup(this, train);
            slot.trainSelected += OnTrainSelected;
            _trains.Add(slot);

            VList.CalculateLayoutInputVertical();
            UpdateCreate();
        }

        private void OnTrainSelected(UITrainControl train, TrainEventType type)
        {
            // With no subscriber the event is dropped.
            if (trainSelected != null)
            {
                trainSelected(train, type);
            }
        }

        public void TickUpdate()
        {
            // An exception from any row is logged with its stack trace, and the lower-indexed rows
            // not yet ticked in this pass are skipped.
            try { 
                for (int i = _trains.Count - 1; i >= 0; i--)
                {
                    _trains[i].TickUpdate();
                }
            }
            catch(System.Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        public void Clear()
        {
            // The null check lets Clear run before Awake has created the lists.
            if (_trains != null)
            {
                int count = _trains.Count;
                for (int i = 0; i < count; i++)
                {
                    ReturnSlot(_trains[i]);
                }
                _trains.Clear();
            }
        }

        private UITrainControl GetSlot()
        {
            UITrainControl item = null;

            // Pooled rows are reparented under the list and reactivated. Otherwise a new row is
            // instantiated from the TrainControl prefab, which must carry a UITrainControl
            // component.
            if (_pool.Count > 0)
            {
                item = _pool[0];
                _pool.RemoveAt(0);
                item.gameObject.transform.SetParent(VList.transform, false);
                item.gameObject.SetActive(true);
                return item;
            }

            GameObject element = Instantiate(TrainControl);
            element.transform.SetParent(VList.transform, false);
            return element.GetComponent<UITrainControl>();
        }

        private void ReturnSlot(UITrainControl item)
        {
            // Unsubscribing here stops a reused row from invoking OnTrainSelected twice after the
            // next Setup or AddTrain subscribes it again.
            item.trainSelected -= OnTrainSelected;
            item.gameObject.SetActive(false);
            _pool.Add(item);
        }
    }
}
