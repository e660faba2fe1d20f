/*
 * A recycled list item for one resource type. Setup fills in the icon, title and base cost from
 * the map's tech values, plus the ingredient icons and quantities when the resource is crafted.
 * TickUpdate checks affordability against the cash it is given: the cost turns red and the main
 * click area is disabled when the player cannot afford it. Either click area raises
 * resourceSelected with the type.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.resources;
using meldenex.ui.panels;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UICreateBuildingType : RecyclableListView.RecyclableListItemBase {

		public ResourceSelected resourceSelected;

		public Image icon;
		public TextMeshProUGUI title;
		public TextMeshProUGUI cost;
		public Button clickArea;
		public Button clickArea2;
		[HideInInspector]
		public ResourceType type;
		[HideInInspector]
		public double baseCost;

		public Image Material1;
		public Image Material2;
		public TextMeshProUGUI MaterialAmount1;
		public TextMeshProUGUI MaterialAmount2;

		private Resource value;
		private bool canAfford;

		void Awake() {
			clickArea.onClick.AddListener(OnSelect);
			clickArea2.onClick.AddListener(OnSelect);
		}

		private void OnSelect() {
			if(resourceSelected != null) {
				resourceSelected(type);
			}
		}

		public void TickUpdate(double cash) {
			// Cash equal to the base cost counts as affordable.
			canAfford = cash >= baseCost;
			clickArea.interactable = this.canAfford;
			cost.color = this.canAfford ? Color.white : Color.red;

		}

		public void Setup(ResourceType type) {
			icon.sprite = GameControl.game.values.resourceIcons.ResolveType(type);
			this.type = type;
			value = GameControl.game.map.mapValues.techValues.resources[type];
			baseCost = value.baseCost;
			title.text = TypeUtil.GetTypeString(value.type.ToString());
			cost.text = Formater.FormatNumber(baseCost, true);
			canAfford = GameControl.game.map.cash >= baseCost;
			clickArea.interactable = canAfford;
			cost.color = canAfford ? Color.white : Color.red;

			if (value.crafted) {
				// A crafted resource is read as a FactoryResource to get its ingredients.
				FactoryResource factoryResource = (value as FactoryResource);
				Material1.gameObject.SetActive(true);
				MaterialAmount1.gameObject.SetActive(true);
				Material1.sprite = GameControl.game.values.resourceIcons.ResolveType(factoryResource.ingredient1.type);
				MaterialAmount1.text = factoryResource.ingredient1.quantity.ToString();

				// The second ingredient slots are shown only for two-ingredient recipes. Hiding
				// them otherwise stops a recycled item from showing an earlier ingredient.
				if (factoryResource.doubleIngredients) {
					Material2.gameObject.SetActive(true);
					MaterialAmount2.gameObject.SetActive(true);
					Material2.sprite = GameControl.game.values.resourceIcons.ResolveType(factoryResource.ingredient2.type);
					MaterialAmount2.text = factoryResource.ingredient2.quantity.ToString();
				}
				else {
					Material2.gameObject.SetActive(false);
					MaterialAmount2.gameObject.SetActive(false);
				}
			}
			else {
				// Resources that are not crafted show no ingredient slots.
				Material1.gameObject.SetActive(false);
				MaterialAmount1.gameObject.SetActive(false);
				Material2.gameObject.SetActive(false);
				MaterialAmount2.gameObject.SetActive(false);
			}
		}

		public delegate void ResourceSelected(ResourceType type);
	}
}
