/*
 * Shows the ingredient storage of a factory. Setup reads whether the recipe takes two ingredients
 * and shows or hides the second panel to match. Each TickUpdate refreshes the first ingredient,
 * and the second one only when there are two. Setup must run first, because TickUpdate relies on
 * the cached doubleIngredients flag.
 */
using meldenex.industry;
using meldenex.industry.buildings;
using UnityEngine;

namespace meldenex.ui.building {
	public class UIBuildingCraftingStorage : MonoBehaviour {
		
		public UIResourceCraftingStorage crafting1;
		public UIResourceCraftingStorage crafting2;

		public RectTransform craftingPanel2;

		bool doubleIngredients;

		public void Setup (ExtractorBuilding building) {

			doubleIngredients = (building as FactoryBuilding).factoryResource.doubleIngredients;
			craftingPanel2.gameObject.SetActive(doubleIngredients);
			crafting2.gameObject.SetActive(doubleIngredients);
		}

		public void TickUpdate (FactoryBuilding cbuilding) {
			Storage storage = cbuilding.factoryStorages[cbuilding.factoryResource.ingredient1.type];
			crafting1.TickUpdate(cbuilding.craftingAmount1, storage);

			if (doubleIngredients) {
				storage = cbuilding.factoryStorages[cbuilding.factoryResource.ingredient2.type];
				crafting2.TickUpdate(cbuilding.craftingAmount2, storage);
			}

		}
	}
}
