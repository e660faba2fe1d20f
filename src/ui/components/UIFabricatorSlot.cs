/*
 * A selection slot for one resource type set in the Inspector. Awake fills in the title, resource
 * icon and drill sprite from that type. The optional Select button raises drillSelected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UIFabricatorSlot : MonoBehaviour {

		public DrillSelected drillSelected;
		public ResourceType type;

		public TextMeshProUGUI Title;
		public Image Icon;
		public Image DrillIcon;
		public Button Select;

		void Awake() {
			Title.text = TypeUtil.GetTypeString(type.ToString());
			Icon.sprite = GameControl.game.values.resourceIcons.ResolveType(type);
			DrillIcon.sprite = GameControl.game.values.graphicAssets.GetDrill(type);

			// Slots without a Select button are display-only.
			if(Select != null) {
				Select.onClick.AddListener(OnSelect);
			}
		}

		private void OnSelect() {
			if(drillSelected != null) {
				drillSelected(type);
			}
		}

		public delegate void DrillSelected(ResourceType type);
	}
}
