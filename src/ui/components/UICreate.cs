/*
 * The build menu for the currently selected tile. Each button raises buildingTypeSelected with a
 * building type. Open chooses between an extractor button, priced for the tile's resource, and an
 * access panel that shows the tile's friendliness. TickUpdate re-prices the extractor, station and
 * track buttons against the map's cash and enables only the ones the player can afford. Open and
 * TickUpdate are virtual, so subclasses can replace the layout.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.map;
using meldenex.resources;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UICreate : UIVisible {

		public  delegate void                       BuildingTypeSelected(BuildingType type);
		/// <summary>
		/// The button handlers call this without a null check, so it has to be assigned before any
		/// button is clicked.
		/// </summary>
		public  BuildingTypeSelected                buildingTypeSelected;
		public Image ExtractorIcon;
		public Button Extractor;
		public TextMeshProUGUI ExtractorTitleLabel;
		public TextMeshProUGUI ExtractorLabel;
		public Button Factory;
		public Button Special;
		public Button Station;
		public TextMeshProUGUI StationLabel;
		public Button Track;
		public TextMeshProUGUI TrackLabel;
		public Button ViewMetropolis;
		public GameObject Access;
		public TextMeshProUGUI Friendliness;
		public double extractorCost;
		public bool updateExtractor;


		protected void Awake() {
			Extractor.onClick.AddListener(() => {
				buildingTypeSelected(BuildingType.Extractor);
			});
			Factory.onClick.AddListener(() => {
				buildingTypeSelected(BuildingType.Factory);
			});
			Special.onClick.AddListener(() => {
				// The Special button selects the Warehouse type.
				buildingTypeSelected(BuildingType.Warehouse);
			});
			Station.onClick.AddListener(() => {
				buildingTypeSelected(BuildingType.Station);
			});
			Track.onClick.AddListener(() => {
				buildingTypeSelected(BuildingType.Tracks);
			});
			ViewMetropolis.onClick.AddListener(OnViewMetropolis);
		}

		protected void OnViewMetropolis() {
			Tile currentTile = GameControl.game.currentTile;
			// The button only acts when the tile's area has a metropolis. It then moves the camera
			// to it, selects its tile and plays a sound.
			if(currentTile.area.hasMetropolis) {
				GameControl.game.touchCamera.MoveCameraTo(HexMap.GetPosition(currentTile.area.metropolis.tile.coords.row, currentTile.area.metropolis.tile.coords.col), false);
				GameControl.game.OnSelectTile(currentTile.area.metropolis.tile);
				GameControl.game.soundControl.Play(Sounds.GoTo);
			}
		}

		public virtual void Open() {
			Tile tile = GameControl.game.currentTile;
			if(tile.hasAccess) {
				Extractor.gameObject.SetActive(true);
				Access.gameObject.SetActive(false);
				int amount = 0;
				// Counts the extractors that already mine this tile's resource. The cost is then
				// asked for count + 1, which is the price of the next extractor: with two iron
				// extractors, the price of the third.
				for (int i = GameControl.game.map.extractorsBuildings.Count - 1; i >= 0; i--) {
					if (GameControl.game.map.extractorsBuildings[i].resource.type == tile.resourceType) {
						amount++;
					}
				}

				extractorCost = GameControl.game.values.GetExtractorBaseCost(GameControl.game.map.mapValues.techValues.resources[tile.resourceType].baseCost, amount + 1);
				ExtractorTitleLabel.text = TypeUtil.GetTypeString(tile.resourceType.ToString());
				// This flag lets TickUpdate update the extractor label only while the extractor
				// button is shown.
				updateExtractor = true;
			}
			else {
				Extractor.gameObject.SetActive(false);
				Access.gameObject.SetActive(true);
				updateExtractor = false;
				Friendliness.text = tile.friendlinessLevel.ToString();
			}

			gameObject.SetActive(true);

		}

		public virtual void TickUpdate() {
			if (updateExtractor) {
				ExtractorLabel.text = Formater.FormatNumber(extractorCost, true);
				// A cost equal to the cash is affordable.
				Extractor.interactable = extractorCost <= GameControl.game.map.cash;
			}

			// The station price depends on the number of existing stations. The same variable is
			// then reused for the track price, which depends on the number of existing tracks.
			double stationCost = GameControl.game.values.GetStationBaseCost(GameControl.game.map.trainStations.Count);
            StationLabel.text = Formater.FormatNumber(stationCost, true);
            Station.interactable = stationCost <= GameControl.game.map.cash;

			stationCost = GameControl.game.values.GetTracksBaseCost(GameControl.game.map.trainTracks.Count);
            TrackLabel.text = Formater.FormatNumber(stationCost, true);
            Track.interactable = stationCost <= GameControl.game.map.cash;
		}
	}
}
