/*
 * A train row showing the train's name, position, load against its limit, upgrade cost and the
 * capacity an upgrade would add. Its update and edit buttons report this row through
 * trainSelected, which must be assigned before they are clicked. Setup fills everything at once
 * and TickUpdate refreshes the changing values.
 */
using UnityEngine;
using meldenex.control;
using meldenex.industry.transport;
using meldenex.ui.building;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UITrainControl : MonoBehaviour 
	{
		public delegate void TrainEvent(UITrainControl train, TrainEventType type);
		public TrainEvent trainSelected;

		public TMPro.TextMeshProUGUI labelTrain;
		public TMPro.TextMeshProUGUI labelCoords;
		public TMPro.TextMeshProUGUI labelUpdateCost;
		public TMPro.TextMeshProUGUI labelStorageGain;
		public UnityEngine.UI.Button buttonUpdateTrain;
		public UnityEngine.UI.Button buttonEditTrain;

		public UIResourceStorage storage;

		public Train train;
		private UIStation station;

		void Awake()
		{
			buttonUpdateTrain.onClick.AddListener (() => trainSelected.Invoke (this, TrainEventType.Update));
			buttonEditTrain.onClick.AddListener (() => trainSelected.Invoke (this, TrainEventType.Edit));
		}

		internal void Setup(UIStation station, Train train){
			this.station = station;
			this.train = train;

			labelTrain.text = train.name;
			TickUpdate ();
		}

		public void TickUpdate()
		{
			this.labelCoords.text = train.currenTile.coords.ToString ();
			storage.SetStorage (train.weight, train.weightLimit);
			labelUpdateCost.text = Formater.FormatNumber (train.updateCost);
			// The gain is the limit at the current level plus the buy amount, minus the base
			// limit; a limit of 300 there against a base of 200 shows "+" followed by 100
			// formatted.
			labelStorageGain.text = "+" + Formater.FormatNumber (GameControl.game.values.GetTrainLimit (train.level+GameControl.game.GetBuyAmount(train.level)) - train.baseWeightLimit);
			buttonUpdateTrain.interactable = train.updateCost <= GameControl.game.map.cash;
		}
	}
}
