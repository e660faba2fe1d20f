/*
 * Shows one train cargo entry: the resource icon, the formatted amount and the target's name. The
 * values come from the transfer that the cargo's transferID points to. Inactive objects are
 * skipped, and an unknown transfer leaves the labels unchanged.
 */
using UnityEngine;
using meldenex.industry.transport;
using UnityEngine.UI;
using meldenex.control;
using TMPro;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UICargo : MonoBehaviour {

		public Image Icon;
		public TextMeshProUGUI labelAmount;
		public TextMeshProUGUI labelTarget;

		internal void Setup(TrainCargo cargoItem) {
			if(!gameObject.activeSelf) {
				return;
			}

			if (GameControl.game.map.transfer.transfers.TryGetValue(cargoItem.transferID, out var transfer)) {
                Icon.sprite = GameControl.game.values.resourceIcons.ResolveType(transfer.type);
                labelAmount.text = Formater.FormatNumber(cargoItem.amount, true);
                labelTarget.text = transfer.target.name;
            }
		}
	}
}
