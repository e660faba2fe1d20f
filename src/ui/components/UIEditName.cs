/*
 * A rename popup for the current building. Edit opens the panel, fills it with the current name
 * and focuses the input field. Ending the edit or pressing Close both store the field's text with
 * SetBuildingName and hide the panel.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;

namespace meldenex.ui.components {
	public class UIEditName : MonoBehaviour {

		public GameObject EditName;
		public Button Edit;
		public Button Close;
		public TMP_InputField NewName;

    	void Awake() {
			// onEndEdit also fires when the field loses focus, so clicking away saves the text as
			// well.
			NewName.onEndEdit.AddListener(OnSubmit);
			Close.onClick.AddListener(OnClose);
			Edit.onClick.AddListener(OnEdit);

			EditName.SetActive(false);
        }

		private void OnSubmit(string arg0) {
			GameControl.game.SetBuildingName(arg0);
			EditName.SetActive(false);
		}

		private void OnEdit() {
			EditName.SetActive(true);
			NewName.text = GameControl.game.GetBuildingName();
			// Selecting the field and activating it lets the player type at once.
			UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(NewName.gameObject, null);
			NewName.ActivateInputField();
			GameControl.game.soundControl.Play(Sounds.RenameBuilding);
		}

		private void OnClose() {
			GameControl.game.SetBuildingName(NewName.text);
			EditName.SetActive(false);
		}

    }
}
