/*
 * Lists the player's buildings by category and lets the player raise every extractor or factory of
 * one resource to a chosen level in a single purchase. A row of category entries is built from the
 * unlocked resources, and picking one calls ChangeType, which fills the shared buildings list and
 * rebuilds the main list with that category's item pool. OnItemLoaded then binds each visible row
 * to the building at the same index. For extractor and factory categories the bulk-upgrade panel
 * is shown, its target level is derived from the listed buildings, and its cost is recomputed each
 * time the target changes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using RecyclableListView;
using TMPro;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.industry.transport;
using meldenex.ui.components;
using meldenex.utils;

namespace meldenex.ui.panels {

	public class UIBuildingList : UIVisible {

		public GameObject TypeTemplate;
		public GameObject CityTemplate;
		public GameObject ExtractorTemplate;
		public GameObject FacrtoryTemplate;
		public GameObject StationTemplate;
		public GameObject TrainTemplate;
		public RecyclableList RList;
		public RecyclableList TList;

		public GameObject UpdateAll;
		public TMP_InputField UpdateTarget;
		public Button AllR;
		public Button AllP1;
		public Button AllP10;
		public Button AllP250;
		public Button AllP1000;
		public TextMeshProUGUI labelUpdateCost;
		public TextMeshProUGUI labelLevel;
		public Button buttonUpdate;
		public Button Close;

		/// <summary>
		/// Buildings of the selected category, in the same order as the rows of RList, so a row's
		/// Index is also its index here.
		/// </summary>
		private List<ITickable> buildings;
		/// <summary>
		/// Category entries backing TList; an entry's position matches the type row's Index.
		/// </summary>
		private List<BuildingResourceType> brTypes;
		private struct BuildingResourceType {
			public BuildingType buildingType;
			public ResourceType resourceType;

			public BuildingResourceType(BuildingType buildingType, ResourceType resourceType) {
				this.buildingType = buildingType;
				this.resourceType = resourceType;
			}
		}
		private BuildingResourceType CitiesItem;
		private BuildingResourceType StationsItem;
		private BuildingResourceType TrainsItem;
		/// <summary>
		/// Selected category; Awake starts it as cities, so the first Open shows cities.
		/// </summary>
		private BuildingResourceType Current;
		private BuildingResourceTypePool typePool;

		/// <summary>
		/// One pool per row template, so recycled rows of one kind are never handed to a list built
		/// for another kind.
		/// </summary>
		private BuildingResourceTypePool poolE;
		private BuildingResourceTypePool poolF;
		private BuildingResourceTypePool poolC;
		private BuildingResourceTypePool poolS;
		private BuildingResourceTypePool poolT;

		/// <summary>
		/// Target level for the bulk upgrade, kept between minLevel and 100000 by SetTargetLevel.
		/// </summary>
		private int currentTargetLevel;
		/// <summary>
		/// Lowest base level among the listed buildings, used as the floor for the target so it
		/// never drops below a level that is already built.
		/// </summary>
		private int minLevel;
		private double updateCost;


		public void Awake() {

			poolE = new BuildingResourceTypePool(ExtractorTemplate);
			poolF = new BuildingResourceTypePool(FacrtoryTemplate);
			poolC = new BuildingResourceTypePool(CityTemplate);
			poolS = new BuildingResourceTypePool(StationTemplate);
			poolT = new BuildingResourceTypePool(TrainTemplate);

			RList.onItemLoaded += OnItemLoaded;
			TList.onItemLoaded += OnTypeLoaded;

			typePool = new BuildingResourceTypePool(TypeTemplate);

			Current = new BuildingResourceType(BuildingType.Metropolis, ResourceType.NULL);
			
			buildings = new List<ITickable>();

			Close.onClick.AddListener(CloseWindow);
			AllR.onClick.AddListener(ResetLevel);
			// Each step button adds to the current target, e.g. a target of 30 plus "+1000" gives
			// 1030, which is then clamped.
			AllP1.onClick.AddListener(delegate { SetTargetLevel(currentTargetLevel + 1); });
			AllP10.onClick.AddListener(delegate { SetTargetLevel(currentTargetLevel + 10); });
			AllP250.onClick.AddListener(delegate { SetTargetLevel(currentTargetLevel + 250); });
			AllP1000.onClick.AddListener(delegate { SetTargetLevel(currentTargetLevel + 1000); });
			buttonUpdate.onClick.AddListener(OnUpdateAll);
			UpdateTarget.onSubmit.AddListener(OnCustomLevel);
		}

		/// <summary>
		/// Text that is not an integer, or is too large for int, makes Convert throw, and the
		/// target falls back to the value ResetLevel computes.
		/// </summary>
		private void OnCustomLevel(string arg0) {
			try {
				SetTargetLevel(System.Convert.ToInt32(arg0));
			} catch (System.Exception) {
				ResetLevel();
			}

		}

		/// <summary>
		/// Must be called before Open, because Open sizes TList from brTypes. The three fixed
		/// entries are created once and reused, and the list is rebuilt from scratch on every call.
		/// </summary>
		public void UpdateBuildingResourceType(List<ResourceType> unlockedResources, List<ResourceType> rawMaterials) {
			if(brTypes == null) {
				brTypes = new List<BuildingResourceType>();
				CitiesItem = new BuildingResourceType(BuildingType.Metropolis, ResourceType.NULL);
				StationsItem = new BuildingResourceType(BuildingType.Station, ResourceType.NULL);
				TrainsItem = new BuildingResourceType(BuildingType.Train, ResourceType.NULL);
			}

			// Fixed order is cities, trains, stations, then one entry for each unlocked resource
			// in the given order.
			brTypes.Clear();
			brTypes.Add(CitiesItem);
			brTypes.Add(TrainsItem);
			brTypes.Add(StationsItem);

			var r = unlockedResources.Count;
			ResourceType resourceType;
			for (int i = 0; i < r; i++) {
				resourceType = unlockedResources[i];
				// A resource listed as raw material is produced by extractors, and any other
				// resource by factories.
				if (rawMaterials.Contains(resourceType)) {
					brTypes.Add(new BuildingResourceType(BuildingType.Extractor, resourceType));
				} else {
					brTypes.Add(new BuildingResourceType(BuildingType.Factory, resourceType));
				}
			}
		}

		private void OnTypeLoaded(RecyclableListItemBase item) {
			var type = brTypes[item.Index];
			(item as UIBuildingListType).Setup(this, type.buildingType, type.resourceType);
		}

		/// <summary>
		/// Setting the target to 0 first only disables the upgrade button and skips the cost loop,
		/// so it is harmless while the old building list is still present.
		/// </summary>
		public void ChangeType(BuildingType buildingType, ResourceType resource) {
			Current.buildingType = buildingType;
			Current.resourceType = resource;

			minLevel = 0;
			SetTargetLevel(0);
			buildings.Clear();
			int i, c;
			switch (Current.buildingType) {
				case BuildingType.Metropolis:
					UpdateAll.SetActive(false);
					c = GameControl.game.map.metropolisBuildings.Count;
					for (i = 0; i < c; i++) {
						buildings.Add(GameControl.game.map.metropolisBuildings[i]);
					}
					RList.Create(buildings.Count, poolC);
					break;
				case BuildingType.Extractor:
					c = GameControl.game.map.extractorsBuildings.Count;
					for (i = 0; i < c; i++) {
						// Only buildings that produce the chosen resource are listed.
						if (GameControl.game.map.extractorsBuildings[i].GetProductionType() == resource)
						{
							buildings.Add(GameControl.game.map.extractorsBuildings[i]);
						}
					}
					RList.Create(buildings.Count, poolE);
						// After the list is built, this shows the bulk-upgrade panel and derives
						// its starting target from these buildings.
						StartUpdateAll();
					break;
				case BuildingType.Factory:
					c = GameControl.game.map.factoryBuildings.Count;
					for (i = 0; i < c; i++) {
						if (GameControl.game.map.factoryBuildings[i].GetProductionType() == resource)
							{
							buildings.Add(GameControl.game.map.factoryBuildings[i]);
						}
					}
					RList.Create(buildings.Count, poolF);
						StartUpdateAll();
					break;
				case BuildingType.Station:
					UpdateAll.SetActive(false);
					c = GameControl.game.map.trainStations.Count;
					for (i = 0; i < c; i++) {
						buildings.Add(GameControl.game.map.trainStations[i]);
					}
					RList.Create(buildings.Count, poolS);
					break;
				case BuildingType.Train:
					UpdateAll.SetActive(false);
					c = GameControl.game.map.trains.Count;
					for (i = 0; i < c; i++) {
						buildings.Add(GameControl.game.map.trains[i]);
					}
					RList.Create(buildings.Count, poolT);
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// The cast target follows Current.buildingType, which is valid because RList was created
		/// with the pool that matches the same category.
		/// </summary>
		private void OnItemLoaded(RecyclableListItemBase item) {
			var li = item as UIBuildingListItem;
			switch (Current.buildingType) {
				case BuildingType.Metropolis:
					(li as UIBuildingListCity).Setup(buildings[item.Index] as Metropolis);
					break;
				case BuildingType.Extractor:
					(li as UIBuildingListExtractorItem).Setup(buildings[item.Index] as ExtractorBuilding);
					break;
				case BuildingType.Factory:
					(li as UIBuildingListFactoryItem).Setup(buildings[item.Index] as FactoryBuilding);
					break;
				case BuildingType.Station:
					(li as UIBuildingListStation).Setup(buildings[item.Index] as TrainStation);
					break;
				case BuildingType.Train:
					(li as UIBuildingListTrainItem).Setup(buildings[item.Index] as Train);
					break;
				default:
					break;
			}
		}

		private void StartUpdateAll(){
			UpdateAll.SetActive(true);
			ResetLevel();
		}

		/// <summary>
		/// Sets minLevel to the lowest base level and the target to the mean level rounded to the
		/// nearest ten. Example: levels 12, 30 and 41 give a sum of 83, an integer mean of 27, and
		/// 2.7 rounds to 3, so the target is 30 with minLevel 12. An empty list gives 0 for both.
		/// </summary>
		private void ResetLevel(){
			minLevel = int.MaxValue;
			int l = 0;
			int c = buildings.Count;
			int pl, i;
			if (c > 0) {
				for (i = 0; i < c; i++) {
					pl = (buildings[i] as ExtractorBuilding).baseLevel;
					l += pl;
					if (pl < minLevel) minLevel = pl;
				}
				l /= c;

				l = Mathf.RoundToInt(l / 10f) * 10;
			} else {
				minLevel = 0;
			}
			SetTargetLevel(l);
		}

		private void SetTargetLevel(int targetLevel) {
			// Clamping uses minLevel, so the floor depends on the last ResetLevel or ChangeType
			// call.
			currentTargetLevel = Mathf.Clamp(targetLevel, minLevel, 100000);
			UpdateTarget.text = currentTargetLevel.ToString();
			labelLevel.text = currentTargetLevel.ToString();

			if (targetLevel > 0) {
				CalculateUpdateCost();
			} else {
				buttonUpdate.interactable = false;
			}
		}

		/// <summary>
		/// Sums the bulk price of raising each building below the target, and counts the total
		/// levels to add in units. Example: a target of 30 with levels 12, 30 and 41 charges only
		/// the first building, for 18 levels.
		/// </summary>
		private void CalculateUpdateCost() {
			int i;
			int c = buildings.Count;
			int p, bl;
			int units = 0;

			updateCost = 0;

			for (i = 0; i < c; i++) {
				ExtractorBuilding b = buildings[i] as ExtractorBuilding;
				bl = b.baseLevel;
				if (bl < currentTargetLevel) {
					p = currentTargetLevel - bl;
					units += p;
					updateCost += assets.Values.CalculateValueBulk(b.resource.baseCost, b.resource.baseCostMultiplier, p, b.baseLevel);
				}
			}
			labelUpdateCost.text = meldenex.utils.Formater.FormatNumber(updateCost, true);

			Map map = GameControl.game.map;
			// The button needs enough cash and a cost above zero, so nothing is offered when every
			// building already meets the target.
			bool buttonEnabled = map.cash >= updateCost && updateCost > 0;

			// On Mars the added levels also spend specialCash one per level, so the unit total
			// must fit in it as well.
			if (buttonEnabled && map.planet == Planet.Mars) {
				buttonEnabled = buttonEnabled && units <= map.specialCash;
			}
			buttonUpdate.interactable = buttonEnabled;
		}

		/// <summary>
		/// Upgrades buildings in list order, paying for each one separately. The loop stops at the
		/// first building that cash (or specialCash on Mars) cannot cover, so the buildings before
		/// it stay upgraded and the later ones do not.
		/// </summary>
		private void OnUpdateAll() {
			buttonUpdate.interactable = false;
			int i;
			int c = buildings.Count;
			if (c > 0) {
				int p, bl;
				Map map = GameControl.game.map;
				updateCost = 0;

				for (i = 0; i < c; i++) {
					ExtractorBuilding b = buildings[i] as ExtractorBuilding;
					bl = b.baseLevel;
					if (bl < currentTargetLevel) {
						p = currentTargetLevel - bl;
						updateCost = assets.Values.CalculateValueBulk(b.resource.baseCost, b.resource.baseCostMultiplier, p, b.baseLevel);
						bool buttonEnabled = map.cash >= updateCost;

						if (buttonEnabled && map.planet == Planet.Mars) {
							buttonEnabled = buttonEnabled && p <= map.specialCash;
						}
						if (buttonEnabled) {
							map.cash -= updateCost;
							if(map.planet == Planet.Mars) {
								map.specialCash -= p;
							}
							b.IncreaseLevel(p);
							continue;
						}
						break;
					}
				}
				// Afterwards the game is saved and production for this resource is refreshed, then
				// the target is recomputed from the new levels.
				GameControl.game.Save(false);
				GameControl.game.soundControl.Play(Sounds.Upgrade);
				GameControl.game.production.UpdateType(map, (buildings[0] as ExtractorBuilding).GetProductionType());
			}
			ResetLevel();
		}

		/// <summary>
		/// Forwards the per-tick refresh to every row currently held by either list.
		/// </summary>
		public void TickUpdate() {
			for(int i = RList.itemsList.Count - 1; i >= 0; i--) {
				(RList.itemsList[i] as UIBuildingListItem).TickUpdate();
			}
			for (int i = TList.itemsList.Count - 1; i >= 0; i--) {
				(TList.itemsList[i] as UIBuildingListType).TickUpdate();
			}
		}

		public void Open() {
			OpenWindow();
			this.gameObject.SetActive(true);

			TList.Create(brTypes.Count, typePool);

			// Reapplies the last selected category, so the content is rebuilt from the current map
			// each time the panel opens.
			ChangeType(Current.buildingType, Current.resourceType);
			GameControl.game.soundControl.Play(Sounds.OpenBuildingList);

		}

		/// <summary>
		/// Both lists are cleared before the panel is hidden, and the building list is emptied so
		/// it holds no references while closed.
		/// </summary>
		public override void CloseWindow() {
			RList.Clear();
			TList.Clear();

			base.CloseWindow();
			this.gameObject.SetActive(false);
			buildings.Clear();
		}

		/// <summary>
		/// Simple pool of list rows for one template: it reuses stored rows first-in, first-out,
		/// and instantiates a new copy of the template only when the pool is empty.
		/// </summary>
		private class BuildingResourceTypePool : IListItemPool {
			private List<object> _poolTP;
			private GameObject TypeTemplate;

			public BuildingResourceTypePool(GameObject TypeTemplate) {
				_poolTP = new List<object>();
				this.TypeTemplate = TypeTemplate;
			}

			public RecyclableListItemBase CreateItem() {
				RecyclableListItemBase result = null;
				if (_poolTP.Count > 0) {
					result = _poolTP[0] as RecyclableListItemBase;
					_poolTP.RemoveAt(0);
				} else {
					GameObject obj = Object.Instantiate(TypeTemplate);
					result = obj.GetComponent<RecyclableListItemBase>();
				}
				return result;
			}

			public void StoreItem(RecyclableListItemBase item) {
				// The row is cleared before it is stored, so a reused row carries no old binding.
				item.Clear();
				_poolTP.Add(item);
			}
		}

	}
}
