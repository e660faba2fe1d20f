/*
 * Storage panels for a building. UIBuildingStorage shows the upgrade cost and the capacity gained
 * by the next purchase, then hands the bar to a UIResourceStorage. UIResourceStorage shows stored
 * over limit with a fill ratio, or stored over "Unlimited" with an empty bar. The crafting variant
 * also sets the resource icon.
 */
using UnityEngine;
using meldenex.control;
using UnityEngine.UI;
using meldenex.industry.buildings;
using meldenex.utils;
using TMPro;

namespace meldenex.ui.building {
	public class UIBuildingStorage : MonoBehaviour {

		public UIResourceStorage main;
		public Text labelStorageUpdate;
		public Text labelStorageGain;
		public Button buttonUpdateStorage;

		public Button buttonSellAll;

		public void TickUpdate (int lastTickProduced, Storage mainStorage) {

			labelStorageUpdate.text = mainStorage.updateCost.FormatNumber(true);
			// The gain is the limit at the level reached after buying, minus the current limit.
			// For example, 1500 against a current limit of 1000 shows "+500".
			labelStorageGain.text = "+" + (GameControl.game.values.GetStorageLimit(mainStorage.level + GameControl.game.GetBuyAmount(mainStorage.level)) - mainStorage.limit);

			main.TickUpdate(lastTickProduced, mainStorage);

		}
	}

	public class UIResourceCraftingStorage : UIResourceStorage {

		public Image icon;

		public override void TickUpdate (long requirements, Storage storage) {

			base.TickUpdate(requirements, storage);
			icon.sprite = GameControl.game.values.resourceIcons.ResolveType(storage.type);
		}
	}

	public class UIResourceStorage : MonoBehaviour {

		public TextMeshProUGUI labelStorageAmount;
		public Image fill;

		public virtual void TickUpdate (long lastTickProduced, Storage storage) {

			if (!storage.unlimited) {
				SetStorage(storage.stored, storage.limit);
			} else {
				fill.fillAmount = 0.0f;
				labelStorageAmount.text = storage.stored + "/Unlimited";
			}
		}

		public void SetStorage (float stored, float limit) {
			labelStorageAmount.text = stored.FormatNumber(true) + "/" + limit.FormatNumber(true);
			// For example, 250 stored of 1000 gives a fill of 0.25.
			fill.fillAmount = stored / limit;
		}
	}
}
