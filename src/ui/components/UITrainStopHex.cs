/*
 * A hex marker for a train station that shows an add button, a delete button with a number, or
 * nothing, depending on the event type passed to UpdateButtons. The buttons report Create or
 * DeleteStation with this marker through stopSelected.
 */
using UnityEngine;
using meldenex.control;
using meldenex.industry;
using meldenex.utils;

namespace meldenex.ui.components
{
	public class UITrainStopHex : MonoBehaviour 
	{
		public delegate void StopSelected(TrainEventType type, UITrainStopHex stop);
		public StopSelected stopSelected;

		public GameObject NumBG;
		public UnityEngine.UI.Image warning;
		public TMPro.TextMeshProUGUI label;
		public UnityEngine.UI.Button Add;
		public UnityEngine.UI.Button Delete;

		public TrainStation station;

		void Awake()
		{
			Add.onClick.AddListener (() => stopSelected(TrainEventType.Create, this));
			Delete.onClick.AddListener (() => stopSelected (TrainEventType.DeleteStation, this));
			ShowWarning (false);
		}

		public void Setup(TrainStation station)
		{
			this.station = station;
		}

		public void UpdateButtons(string num, TrainEventType type)
		{
			// All parts are hidden first; types other than the three below leave the marker's own
			// active state unchanged.
			Add.gameObject.SetActive (false);
			Delete.gameObject.SetActive (false);
			NumBG.gameObject.SetActive (false);
			switch (type)
			{
			case TrainEventType.Create:
				gameObject.SetActive(true);
				Add.gameObject.SetActive(true);
				// The number background appears only for a non-empty label, so UpdateButtons("",
				// Create) shows Add with no number.
				NumBG.gameObject.SetActive (num != string.Empty);
				break;
			case TrainEventType.Delete:
				gameObject.SetActive(true);
				Delete.gameObject.SetActive(true);
				NumBG.gameObject.SetActive (true);
				break;
			case TrainEventType.Change:
				gameObject.SetActive(false);
				break;
			}
			label.text = num;
			ShowWarning (false);
		}

		public void Clear()
		{
			station = null;
			gameObject.SetActive(false);
		}

		public void ShowWarning(bool show){
			warning.gameObject.SetActive (show);
		}

	}
}
