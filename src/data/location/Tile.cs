/*
 * Represents one map cell with a type, coordinates, a resource and at most one building, and
 * notifies listeners through two delegates when its content changes or its building is upgraded.
 * Ids come from a static counter shared by all tiles. Only static data is saved, as a
 * pipe-separated string cached until DataChanged or Deserialize marks it stale.
 */
using System;
using UnityEngine;
using meldenex.data;
using meldenex.data.location;
using meldenex.assets;
using meldenex.serialize;

namespace meldenex.data.location{
	public class Tile : ISerializable{
		public delegate void TileUpdated();
		public TileUpdated tileUpdated;

		public delegate void BuildingUpgraded();
		public BuildingUpgraded buildingUpgraded;

		public static int IDCOUNT = 0;

		public int id;
		public Area area;

		public meldenex.industry.Building building;
		public bool hasAccess;
		public bool hasBuilding;
		public bool hasProduction;
		public bool hasCrafting;

		public bool modified;

		public TileType type;
		public Coords coords;
		public int graphicVariation;

		public int friendlinessLevel;
		public ResourceType resourceType;
		public ResourceType baseResourceType;

		public Tile(TileType type, Coords coords, ResourceType manualResource = ResourceType.NULL){
			this.type = type;
			this.coords = coords;

			// Takes the shared counter's value and then increments it, so ids grow in creation
			// order.
			id = IDCOUNT++;

			hasAccess = false;
			hasBuilding = false;
			hasProduction = false;
			hasCrafting = false;
			modified = false;

			// Unity's integer Random.Range excludes the upper bound, so this is 1 or 2.
			graphicVariation = UnityEngine.Random.Range (1, 3);

			SetBaseResourceType (manualResource);

			DataChanged (SerializeType.Static);
			DataChanged (SerializeType.Dynamic);
		}

		public void SetBaseResourceType(ResourceType rtype){
			this.baseResourceType = rtype;
			this.resourceType = rtype;
			DataChanged (SerializeType.Static);
		}

		public void AddBuilding(meldenex.industry.Building building){
			this.building = building;
			hasBuilding = true;
			modified = true;
			// Production and crafting flags follow the building type: extractors produce,
			// factories craft.
			hasProduction = building is meldenex.industry.ExtractorBuilding;

			hasCrafting = building is meldenex.industry.FactoryBuilding;
			OnTileUpdate ();
			DataChanged (SerializeType.Static);
			DataChanged (SerializeType.Dynamic);
		}

		public void DeleteBuilding(){
			building = null;
			hasBuilding = false;
			hasProduction = false;
			hasCrafting = false;
			// The resource goes back to the base resource set by SetBaseResourceType.
			resourceType = baseResourceType;
			OnTileUpdate ();
			DataChanged (SerializeType.Static);
			DataChanged (SerializeType.Dynamic);
		}

		public void OnTileUpdate(){
			if (tileUpdated != null) {
				tileUpdated ();
			}
		}

		public void OnBuildingUpgrade(){
			if (buildingUpgraded != null) {
				buildingUpgraded ();
			}
		}

		protected bool changedData;
		string stringData;
		/// <summary>
		/// Dynamic changes set nothing, since only static data is serialized.
		/// </summary>
		public void DataChanged(SerializeType type){
			if (type == SerializeType.Static) {
				changedData = true;
			}
		}

		public virtual void Serialize (SerializeType stype, out object data){
			data = null;
			if (stype == SerializeType.Static) {
				if (changedData) {
					// Field order is id, type, row, column, graphic variation, friendliness, base
					// resource.
					stringData = string.Empty + id + '|' + (int)type + '|' + coords.row + '|' + coords.col + '|' + graphicVariation + '|' + friendlinessLevel + '|' + (int)baseResourceType;
					changedData = false;
				}
				data = stringData;
			}
		}
		public virtual void Deserialize (object data, SerializeType stype){
			if (stype == SerializeType.Static) {
				string[] parts = Convert.ToString (data).Split ('|');
				id = Convert.ToInt32(parts[0]);
				type = (TileType)Convert.ToInt32(parts[1]);
				coords.row = Convert.ToInt32(parts[2]);
				coords.col = Convert.ToInt32(parts[3]);
				graphicVariation = Convert.ToInt32 (parts [4]);
				friendlinessLevel = Convert.ToInt32 (parts [5]);

				try{
					this.SetBaseResourceType((ResourceType)Convert.ToInt32(parts[6]));
				}catch(Exception){
					// Data with no seventh field falls back to a random plain resource, which
					// needs area and its map to be set before this runs.
					this.SetBaseResourceType(area.map.mapValues.GetRandomPlainResource());
				}

				// Moves the shared counter past loaded ids: loading id 41 with the counter at 30
				// sets it to 51.
				if (id >= IDCOUNT) {
					IDCOUNT = id + 10;
				}
			} 

			changedData = true;
		}
	}
}
