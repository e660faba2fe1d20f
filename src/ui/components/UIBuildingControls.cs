/*
 * Switches between the building side panels. ShowNone hides every listed panel and the selected
 * create panel, and closes the train window if it is open. Each Show method calls ShowNone first,
 * so at most one panel is left active. Awake forwards the factory and extractor events and the
 * type selection of both create panels to outward events, which are raised only when something has
 * subscribed. SetCreate hides both create panels and picks one by planet.
 */
using UnityEngine;
using System.Collections.Generic;
using meldenex.data;

namespace meldenex.ui.components {
	public class UIBuildingControls : MonoBehaviour {

		public UICreate.BuildingTypeSelected buildingTypeSelected;
		public UIFactory.BuildingEvent factoryEvent;
		public UIExtractor.BuildingEvent extractorEvent;

		public UICreate createEarth;
		public UICreate createAsteroid;
		public UICreate create;

		public UIFactory factory;
		public UIExtractor extractor;
		public UIStation station;
		public UIMetropolis metropolis;
		public UIUnlock unlock;
		public UILaunchPad launchPad;
		public meldenex.ui.panels.UITrain train;
		public UIFabricator fabricator;
		public UIWarehouse warehouse;

		/// <summary>
		/// Excludes the create panels. ShowNone hides only the create panel currently held in
		/// create.
		/// </summary>
		List<Component> panels;

		void Awake () {

			factory.buildingEvent += OnFactoryEvent;
			extractor.buildingEvent += OnExtractorEvent;

			createEarth.buildingTypeSelected += OnBuildingCreate;
			createAsteroid.buildingTypeSelected += OnBuildingCreate;

			panels = new List<Component>{factory, extractor, station, metropolis, launchPad, train, unlock, fabricator, warehouse};

			// Caches the length for the ShowNone loop, which uses the fields pI and pL as counter
			// and bound.
			pL = panels.Count;
			ShowNone();
		}

		void OnBuildingCreate(BuildingType type) {
			if (buildingTypeSelected != null) {
				buildingTypeSelected(type);
			}
		}

		public void SetCreate(Planet planet) {
			createEarth.gameObject.SetActive(false);
			createAsteroid.gameObject.SetActive(false);
			// Any planet other than Asteroids uses the earth create panel.
			switch (planet) {
				case Planet.Asteroids: create = createAsteroid; break;
				default: create = createEarth; break;
			}
		}

		int pI, pL;

		public void ShowNone () {
			for (pI=0; pI<pL; pI++) {
				panels[pI].gameObject.SetActive(false);
			}
			create.gameObject.SetActive(false);
			// The train window is closed only when it is visible.
			if (train.visible) {
				train.CloseWindow();
			}
		}

		public void ShowCreate () {
			ShowNone();
			create.Open();
			create.TickUpdate();
		}
			
		public void ShowTrain(industry.transport.Train train) {
			ShowNone();
			this.train.gameObject.SetActive(true);
			this.train.Open(train);
		}

		public void ShowType (BuildingType type) {
			ShowNone();
			// A BuildingType with no case here leaves every panel hidden.
			switch(type) {
				case BuildingType.Extractor: extractor.gameObject.SetActive(true); break;
				case BuildingType.Factory: factory.gameObject.SetActive(true); break;
				case BuildingType.Station: station.gameObject.SetActive(true); break;
				case BuildingType.Metropolis: metropolis.gameObject.SetActive(true); break;
				case BuildingType.Unlock: unlock.gameObject.SetActive(true); break;
				case BuildingType.LaunchPad: launchPad.gameObject.SetActive(true); break;
				case BuildingType.Fabricator: fabricator.gameObject.SetActive(true); break;
				case BuildingType.Warehouse: warehouse.gameObject.SetActive(true); break;
			}
		}

		private void OnFactoryEvent(BuildingEventType type) {
			if (factoryEvent != null) {
				factoryEvent(type);
			}
		}
		private void OnExtractorEvent(BuildingEventType type) {
			if (extractorEvent != null) {
				extractorEvent(type);
			}
		}
	}
}
