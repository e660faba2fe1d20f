/*
 * The build menu for asteroid tiles. A void tile offers a space frame until it has scaffolding,
 * then a factory. Any other tile offers an extractor or the access panel, as the base menu does.
 * Space frames are paid from specialCash, and their button is refreshed in TickUpdate after the
 * base refresh.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.map;
using meldenex.resources;
using meldenex.utils;

namespace meldenex.ui.components {
	public class UICreateAsteroid : UICreate {


		public GameObject ExtractorBlocked;
		public GameObject FactoryBlocked;
		public Button SpaceFrame;
		public TextMeshProUGUI SpaceFrameCost;
		private bool updateFrame;
		private bool canScafold;

		/// <summary>
		/// Marked new because it hides the base Awake. Calling base.Awake still wires the shared
		/// buttons before the SpaceFrame button is added.
		/// </summary>
		new protected void Awake()
		{
			base.Awake();
			SpaceFrame.onClick.AddListener(() => {
				buildingTypeSelected(BuildingType.SpaceFrame);
			});

		}

		public override void Open() {
			// The cast is not checked, so Open expects the current tile to be an AsteroidTile.
			AsteroidTile currentTile = GameControl.game.currentTile as AsteroidTile;
			// Both flags start off, so TickUpdate only refreshes the buttons that this call
			// actually shows.
			updateExtractor = false;
			updateFrame = false;

			if(currentTile.type == TileType.AsteroidVoid) {
				ExtractorBlocked.gameObject.SetActive(true);
				FactoryBlocked.gameObject.SetActive(false);
				Extractor.gameObject.SetActive(false);
				Access.gameObject.SetActive(false);

				// A void tile with scaffolding already in place can take a factory. Without
				// scaffolding it offers the space frame, priced at once.
				if(currentTile.hasScafolding) {
					SpaceFrame.gameObject.SetActive(false);
					Factory.gameObject.SetActive(true);
				}
				else {
					SpaceFrame.gameObject.SetActive(true);
					Factory.gameObject.SetActive(false);
					updateFrame = true;
					canScafold = currentTile.canScafold;
					UpdateSpaceFrameButton();
				}
			}
			else {
				ExtractorBlocked.gameObject.SetActive(false);
				SpaceFrame.gameObject.SetActive(false);
				Factory.gameObject.SetActive(false);
				FactoryBlocked.gameObject.SetActive(true);

				if (currentTile.hasAccess) {
					Extractor.gameObject.SetActive(true);
					Access.gameObject.SetActive(false);
					int amount = 0;
					for (int i = GameControl.game.map.extractorsBuildings.Count - 1; i >= 0; i--) {
						if (GameControl.game.map.extractorsBuildings[i].resource.type == currentTile.resourceType) {
							amount++;
						}
					}

					extractorCost = GameControl.game.values.GetExtractorBaseCost(GameControl.game.map.mapValues.techValues.resources[currentTile.resourceType].baseCost, amount + 1);
					ExtractorTitleLabel.text = TypeUtil.GetTypeString(currentTile.resourceType.ToString());
					// Unlike the base Open, the extractor label and interactable state are set
					// here straight away rather than waiting for the next tick.
					ExtractorLabel.text = Formater.FormatNumber(extractorCost, true);
					Extractor.interactable = extractorCost <= GameControl.game.map.cash;
					updateExtractor = true;
				}
				else {
					Extractor.gameObject.SetActive(false);
					Access.gameObject.SetActive(true);
					Friendliness.text = currentTile.friendlinessLevel.ToString();
				}
			}
			gameObject.SetActive(true);
		}

		private void UpdateSpaceFrameButton() {
			if(updateFrame) {
				// The price is asked for (spaceFrames + 1), tripled when the tile cannot be
				// scaffolded. With 2 frames that is 3, or 9 when canScafold is false.
				double buildingCost = GameControl.game.values.GetBuildBotsBaseCost(((GameControl.game.map as AsteroidMap).spaceFrames + 1) * (canScafold ? 1 :3));
				SpaceFrameCost.text = Formater.FormatNumber(buildingCost, true);
				SpaceFrame.interactable = (buildingCost) <= GameControl.game.map.specialCash;
			}
		}

		/// <summary>
		/// The base call refreshes the extractor, station and track buttons, and then the space
		/// frame button is refreshed.
		/// </summary>
		public override void TickUpdate() {
			base.TickUpdate();
			UpdateSpaceFrameButton();
		}
	}
}
