/*
 * Rename dialog that calls its confirmed delegate when the player presses confirm. The confirm
 * button is only usable while the name field is non-empty.
 */
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data.location;

namespace meldenex.ui.panels
{
    public class UIRenameBuilding : MonoBehaviour {
		/// <summary>
		/// Must be assigned before confirm is pressed, since the listener invokes it directly. The
		/// dialog does not hide itself on confirm.
		/// </summary>
		public Confirmed confirmed;

		public InputField newName;
		public Button confirm;
		public Button close;

		// Use this for initialization
		void Awake () {
			if (confirm != null) confirm.onClick.AddListener(()=>{
				confirmed();
			});

			if (close != null) close.onClick.AddListener(()=>{
				OnClose();
			});

			newName.onValueChanged.AddListener(OnChange);
		}

		void OnChange(string arg0)
		{
			confirm.interactable = arg0.Length > 0;
		}

		public void Open(string name)
		{
			// Setting text raises onValueChanged, so OnChange also updates confirm; an empty name
			// leaves it disabled.
			newName.text = name;
		}

		void OnClose()
		{
			gameObject.SetActive(false);
		}

		public delegate void Confirmed();
	}
}
