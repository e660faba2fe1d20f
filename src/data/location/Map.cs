/*
 * Holds one planet's map state: tiles indexed by row and column and by id, areas, per-type
 * building lists, trains, and the player's cash, tech and prestige values. AddBuilding and
 * DeleteBuilding keep a building's tile, its type list, its area and, for most types,
 * TransferControl in step. TickUpdate runs transfers, then train trip starts and unloading, then
 * warehouses, metropolises, factories and extractors, then train movement, and sums money per
 * second from factories and extractors. Cached count fields bound those loops and are reset
 * whenever a list changes. State is saved as two pipe-separated strings: a cached static one and a
 * dynamic one rebuilt on each call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using meldenex.data.location;
using meldenex.data;
using meldenex.industry;
using meldenex.control;
using meldenex.assets;
using meldenex.assets.values;
using meldenex.industry.transport;
using meldenex.industry.transfer;
using meldenex.utils;
using meldenex.serialize;
using GameSparks.Core;

namespace meldenex.data.location{
	public class Map : ITickable, ISerializable{
		public int seed;

		/// <summary>
		/// Not created by the constructor; AddBuilding, CreateTile, IncreaseTechLevel, Serialize
		/// and Deserialize all use it, so it must be assigned before any of them runs.
		/// </summary>
		public MapValues mapValues;
		public TransferControl transfer;

		/// <summary>
		/// Row to column to tile; idTiles holds the same tiles keyed by id, and SetTile fills both.
		/// </summary>
		public Dictionary<int,Dictionary<int,Tile>> tiles;
		public Dictionary<int,Tile> idTiles;
		/// <summary>
		/// The base class never fills these; SetArea and the GetArea methods here do nothing or
		/// return null.
		/// </summary>
		public Dictionary<int,Dictionary<int,Area>> areas;
		public Dictionary<int,Area> idAreas;
		public List<LaunchPad> launchBuildings;
		public List<Warehouse> warehouseBuildings;
		public List<ExtractorBuilding> extractorsBuildings;
		public List<Metropolis> metropolisBuildings;
		public List<FactoryBuilding> factoryBuildings;
		public List<TrainTracks> trainTracks;
		public List<TrainStation> trainStations;
		public List<Train> trains;

		/// <summary>
		/// Cached list sizes used as loop bounds in TickUpdate: wL, mL, fL and eL equal the list
		/// Count, while trL equals trains.Count - 1, so it is -1 when there are no trains.
		/// </summary>
		protected int fbL;
		protected int fL;
		protected int eL;
		protected int sL;
		protected int mL;
		protected int trL;
		protected int wL;
		/// <summary>
		/// Tick counter: goes 1..900, and on the 901st tick depositsChanged is set and the counter
		/// returns to 0.
		/// </summary>
		protected int dep;

		public bool staticChanged;
		public bool depositsChanged;
		public bool trainsChanged;

		public double lifeTimeCash;
		/// <summary>
		/// Cash and tech values use ObscuredDouble and are cast to double when written out.
		/// </summary>
		public ObscuredDouble cashSession,cash;
		public ObscuredDouble techPoints;

		public double specialCash = 0;
		public double lastSpecialLimit = 0;
		public float boost;
		public int keys;

		public int techLevel;
		/// <summary>
		/// Counted afresh on every read by walking all of idAreas, so its cost grows with the
		/// number of areas.
		/// </summary>
		public int unlockedAreas{
			get{
				int q = 0;
				foreach (KeyValuePair<int, Area> ar in idAreas) {
					if (ar.Value.explored) {
						q++;
					}
				}
				return q;
			}
		}

		public DateTime lastTimeStamp;
		public Planet planet;
		public int resets;
		public int boostLevels;

		public double moneyPS;
		public DateTime lastPrestige;

		protected AStar astar;

		protected bool loading;


		/// <summary>
		/// trL starts at -1 so the train loops run zero times, boost becomes 1.001 from boostLevels
		/// 1, and DataChanged makes the first static Serialize build its string.
		/// </summary>
		public Map(int seed, Planet planet){
			this.seed = seed;
			this.planet = planet;

			tiles = new Dictionary<int, Dictionary<int, Tile>> ();
			idTiles = new Dictionary<int, Tile> ();
			idAreas = new Dictionary<int, Area> ();
			areas = new Dictionary<int, Dictionary<int, Area>> ();

			launchBuildings = new List<LaunchPad>();
			warehouseBuildings = new List<Warehouse>();
			extractorsBuildings = new List<ExtractorBuilding> ();
			metropolisBuildings = new List<Metropolis>();
			factoryBuildings = new List<FactoryBuilding> ();
			trainTracks = new List<TrainTracks> ();
			trainStations = new List<TrainStation> ();
			trains = new List<Train> ();

			astar = new AStar (this);
			transfer = new TransferControl (this);

			lifeTimeCash = 0;
			cashSession = new ObscuredDouble();
			cash = new ObscuredDouble();
			techPoints = new ObscuredDouble ();

			lastPrestige = DateTime.Now-TimeSpan.FromDays (1);

			dep = 0;
			this.techLevel = 1;
			boostLevels = 1;

			trL = -1;
			UpdateBoost ();

			staticChanged = true;
			DataChanged (SerializeType.Static);
		}

		public virtual void InitMap(){
		}

		/// <summary>
		/// With useTVBoost the amount is scaled first, so 100 with a multiplier of 2 adds 200 to
		/// cash, cashSession and lifeTimeCash alike.
		/// </summary>
		public void AddCash(double amount, bool useTVBoost = false){
			if (useTVBoost) {
				amount *= GameControl.game.gameData.boostGoldMultiplier;
			}

			cash += amount;
			cashSession+=amount;
			lifeTimeCash += amount;
		}

		/// <summary>
		/// Returns whole seconds since lastTimeStamp and moves the stamp to now, so a second call
		/// right after returns about 0. A default stamp of DateTime.MinValue fails the range check
		/// and gives 0.
		/// </summary>
		public int LastSaveSeconds(){
			double elapsedSeconds = 0;
			if (lastTimeStamp > DateTime.MinValue && lastTimeStamp < DateTime.MaxValue) {
				elapsedSeconds = DateTime.Now.Subtract (lastTimeStamp).TotalSeconds;
			}
			lastTimeStamp = DateTime.Now;
			DataChanged (SerializeType.Static);
			return (int)elapsedSeconds;
		}

		public virtual void SetLoading(bool value){
			loading = value;
		}

		public void UpdateBoost(){
			// Each boost level adds 0.1%: 20 levels give 1.02.
			boost = 1+boostLevels*0.001f;
		}

		/// <summary>
		/// Moving lastPrestige back makes the last prestige look older by the given seconds.
		/// </summary>
		public void ReducePrestigeTime(int seconds){
			lastPrestige -= TimeSpan.FromSeconds (seconds);
			staticChanged = true;
			DataChanged (SerializeType.Static);
		}

		public void ResetPrestigeTime(){
			lastPrestige = DateTime.Now;
			staticChanged = true;
			DataChanged (SerializeType.Static);
		}

		public void TickUpdate(){
			// Reset so moneyPS holds only this tick's sum from factories and extractors.
			moneyPS = 0;

            try
            {
                transfer.TickUpdate();

                // Trains that are stopped but have a path are sent off again, and every train
                // checks for cargo to unload after transfers have run.
                for (int i = trL; i >= 0; i--)
                {
                    if (trains[i].stopped && trains[i].hasPath)
                    {
                        trains[i].StartTrip();
                    }
                    // Check this every tick.
                    trains[i].CheckForUnloadCargo();
                }
            }
            catch (Exception ex) 
            { 
                Debug.LogError("Error in CheckForUnloadCargo"); 
                Debug.LogError(ex.Message);
                Debug.LogError(ex.StackTrace);
                GameControl.game.gameSparks.LogError(ex.Message, ex.StackTrace);
            }

            try
			{
				// Each loop runs from the end of its list, bounded by the cached count rather than
				// Count.
				for (int i = wL - 1; i >= 0; i--) {
					warehouseBuildings[i].TickUpdate ();
				}

				// Goldmines. Prestige equivalent of super crystals in the second planet... So this is before Factories/Extractors.
				for (int i = mL - 1; i >= 0; i--) {
					metropolisBuildings[i].TickUpdate ();
				}

				// Factories
				for (int i = fL - 1; i >= 0; i--) {
					factoryBuildings[i].TickUpdate ();					
					moneyPS += factoryBuildings[i].management.GetMoneyPS ();
				}

				// Extractors
				for (int i = eL - 1; i >= 0; i--) {
					extractorsBuildings[i].TickUpdate ();
					moneyPS += extractorsBuildings[i].management.GetMoneyPS ();
				}
			}catch(Exception e){
				Debug.LogError ("Error in buildings update");
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                // A throw skips the rest of this tick's buildings; the counts are then re-read
                // from the lists so the next tick's bounds match them again.
                wL = warehouseBuildings.Count;
				mL = metropolisBuildings.Count;
				fL = factoryBuildings.Count;
				eL = extractorsBuildings.Count;
			}

			try{
				// Trains movement and deliver.
				for (int i = trL; i >= 0; i--) {
					trains[i].TickUpdate ();
				}
			}catch( Exception e ){
                Debug.LogError ("Error in Train Tick");
				Debug.LogError (e.Message);
				Debug.LogError (e.StackTrace);
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}

			dep++;
			if (dep > 900) {
				depositsChanged = true;
				dep = 0;
			}
		}

		/// <summary>
		/// Fires the update callback on every tile, row by row.
		/// </summary>
		public void UpdateTiles(){
			foreach (KeyValuePair<int, Dictionary<int, Tile>> tileRow in tiles) {
				foreach (KeyValuePair<int, Tile> tile in tileRow.Value) {
					tile.Value.OnTileUpdate ();
				}
			}
		}

		/// <summary>
		/// Only trains that have a path whose first stop is this station recompute their values.
		/// </summary>
		public void UpdateTrainValues(TrainStation station){
			Train tr;
			for (int i = trL; i >= 0; i--) {
				tr = trains [i];
				if (tr.hasPath && tr.route[0] == station) {
					tr.UpdateValues ();
				}
			}
		}



		#region Tiling functions
		public virtual void SetArea(Area area){
		}
		public virtual Area GetAreaByLevel(int level){
			return null;
		}

		public virtual Area GetArea(int row, int col){
			return null;
		}

		public virtual Area GetAreaId(int aid){
			return null;
		}

		#endregion
			


		#region Building functions
		/// <summary>
		/// A tile that already holds a building is left untouched and only logged. Extractors,
		/// factories, metropolises, launch pads and warehouses are also registered with
		/// TransferControl; stations and tracks are registered as track instead and refresh
		/// neighbouring track tiles.
		/// </summary>
		public virtual void AddBuilding(Tile tile, Building building){
			bool addToTransfer = false;
			if(!tile.hasBuilding){
				tile.AddBuilding(building);
				switch(building.type){
					case BuildingType.Extractor:
						extractorsBuildings.Add (building as ExtractorBuilding);
						eL = extractorsBuildings.Count;
						// Only extractors and factories report their resource type to mapValues.
						mapValues.SetBuilding ((building as ExtractorBuilding).resource.type);
						addToTransfer = true;
						tile.area.AddBuilding (building);
					break;
					case BuildingType.Factory:
						factoryBuildings.Add (building as FactoryBuilding);
						fL = factoryBuildings.Count;
						mapValues.SetBuilding ((building as FactoryBuilding).resource.type);
						addToTransfer = true;
						tile.area.AddBuilding (building);
					break;
					case BuildingType.Station:
						trainStations.Add (building as TrainStation);
						sL = trainStations.Count;
						transfer.AddTrainTracks (building as TrainStation);
						UpdateNeighboorTracks (tile);
						tile.area.AddBuilding (building);
					break;
					// Tracks have no count field and go to the area's track list, not its building
					// list.
					case BuildingType.Tracks:
						trainTracks.Add (building as TrainTracks);
						transfer.AddTrainTracks (building as TrainTracks);
						UpdateNeighboorTracks (tile);
						tile.area.AddTracks (building as TrainTracks);
					break;
					case BuildingType.Metropolis:
						metropolisBuildings.Add (building as Metropolis);
						mL = metropolisBuildings.Count;
						addToTransfer = true;
						tile.area.AddBuilding (building);
					break;
					// Launch pads have no count field because the tick does not loop over them.
					case BuildingType.LaunchPad:
						launchBuildings.Add (building as LaunchPad);
						addToTransfer = true;
						tile.area.AddBuilding (building);
					break;
					case BuildingType.Warehouse:
						warehouseBuildings.Add (building as Warehouse);
						wL = warehouseBuildings.Count;
						addToTransfer = true;
						tile.area.AddBuilding (building);
					break;
				}

				if (addToTransfer) {
					transfer.AddBuilding (building);
				}

				// Fires the tile update again once lists and transfers are set; Tile.AddBuilding
				// already fired it before registration.
				tile.OnTileUpdate ();
			}else {
				Debug.Log ("Building exists!");
			}
		}

		/// <summary>
		/// Empty tiles are ignored. The building is read before the tile is cleared so the right
		/// lists, area and transfers can be updated.
		/// </summary>
		public virtual void DeleteBuilding(Tile tile){
			bool isTransferObject = false;
			if(tile.hasBuilding){
				Building building = tile.building;
				tile.DeleteBuilding ();

				switch(building.type){
					case BuildingType.Extractor:
						extractorsBuildings.Remove (building as ExtractorBuilding);
						eL = extractorsBuildings.Count;
						isTransferObject = true;
						tile.area.RemoveBuilding (building);
					break;
					case BuildingType.Factory:
						factoryBuildings.Remove (building as FactoryBuilding);
						fL = factoryBuildings.Count;
						isTransferObject = true;
						tile.area.RemoveBuilding (building);
					break;
					case BuildingType.Station:

						Train tr;
						// Walks trains from the end, so any train taken out of the list while
						// looping leaves lower indices in place.
						for (int i = trL; i >= 0; i--) {
							tr = trains [i];
							if (tr.station == building) {
								GameControl.game.RemoveTrain (tr);
							}
						}

						trainStations.Remove (building as TrainStation);
						sL = trainStations.Count;

						transfer.RemoveTrainTracks (building as TrainStation);
						DeleteTracks (building as TrainTracks);

						UpdateNeighboorTracks (tile);
						tile.area.RemoveBuilding (building);
					break;
					case BuildingType.Tracks:
						trainTracks.Remove (building as TrainTracks);
						transfer.RemoveTrainTracks (building as TrainTracks);
						DeleteTracks (building as TrainTracks);
						UpdateNeighboorTracks (tile);
						tile.area.RemoveTracks (building as TrainTracks);
					break;
					case BuildingType.Metropolis:
						metropolisBuildings.Remove (building as Metropolis);
						mL = metropolisBuildings.Count;
						isTransferObject = true;
						tile.area.RemoveBuilding (building);
					break;
					case BuildingType.LaunchPad:
						launchBuildings.Remove (building as LaunchPad);
						isTransferObject = true;
						tile.area.RemoveBuilding (building);
					break;
					case BuildingType.Warehouse:
						warehouseBuildings.Remove (building as Warehouse);
						wL = warehouseBuildings.Count;
						isTransferObject = true;
						tile.area.RemoveBuilding (building);
					break;
				}

				if (isTransferObject) {
					transfer.RemoveBuilding (building);
				}
			}
		}
		#endregion

		/// <summary>
		/// Looks at the tiles in directions 0 to 5 and refreshes those holding track; directions
		/// with no tile give null and are skipped.
		/// </summary>
		public void UpdateNeighboorTracks(Tile tile){
			Tile neigh;
			for (byte i = 0; i < 6; i++) {
				neigh = Neighboor (tile, (Direction)i);
				if (neigh != null && neigh.hasBuilding && neigh.building is TrainTracks) {
					neigh.OnTileUpdate ();
				}
			}
		}

		/// <summary>
		/// Tells each train on these tracks that they are gone, walking from the end of
		/// trackTrains.
		/// </summary>
		public void DeleteTracks(TrainTracks tracks){
			List<Train> affected = tracks.trackTrains;
			for (int i = affected.Count-1; i >= 0; i--) {
				affected [i].TracksDeleted (tracks);
			}
		}

		public void AddKey(){
			keys++;
		}

		/// <summary>
		/// The level is raised first and then passed through NormalizeTechLevel, which writes back
		/// the stored value, before unlocks are updated.
		/// </summary>
		public void IncreaseTechLevel(){
			techLevel++;
			mapValues.NormalizeTechLevel (techLevel, out techLevel);
			mapValues.UpdateUnlocked (techLevel);
			staticChanged = true;
			DataChanged (SerializeType.Static);
		}

		/// <summary>
		/// trL is kept at Count - 1 for the tick loops.
		/// </summary>
		public virtual void AddTrain(Train train){
			trains.Add (train);
			trL = trains.Count - 1;
			trainsChanged = true;
		}

		public virtual void RemoveTrain(Train train){
			trains.Remove (train);
			trL = trains.Count - 1;
			trainsChanged = true;
		}

		/// <summary>
		/// With ResourceType.NULL, mapValues chooses the tile's resource. The tile is not stored;
		/// SetTile has to be called for that.
		/// </summary>
		public virtual Tile CreateTile(TileType type, Coords coords, ResourceType manualResource = ResourceType.NULL){
			Tile tile = new Tile (type, coords, manualResource);
			if (manualResource == ResourceType.NULL) {
				mapValues.CreateResource (tile);
			}
			return tile;
		}

		public List<Tile> FindPath(Tile start, Tile end){
			return astar.FindPath (start, end);
		}

		public Tile Neighboor(Tile tile, Direction direction){
			int row = tile.coords.row;
			int col = tile.coords.col;

			Coords.Neighboor (ref row, ref col, direction);

			return GetTile (row, col);
		}

		/// <summary>
		/// Looking up a row that does not exist adds an empty row to tiles through GetRow.
		/// </summary>
		public Tile GetTile(int row, int col){
			Dictionary<int, Tile> tileRow = GetRow (row);
			if (!tileRow.ContainsKey (col)) {
				return null;
			}
			return GetRow (row) [col];
		}

		public Tile GetTileById(int id){
			if (idTiles.ContainsKey (id)) {
				return idTiles [id];
			}
			return null;
		}

		/// <summary>
		/// Duplicates are detected by id only; a new id at an occupied row and column replaces that
		/// slot in tiles while the old tile stays in idTiles.
		/// </summary>
		public void SetTile(Tile tile){
			if (!idTiles.ContainsKey (tile.id)) {
				GetRow (tile.coords.row) [tile.coords.col] = tile;
				idTiles [tile.id] = tile;
			} else {
				Debug.Log ("Tile already exists!");
			}
		}

		/// <summary>
		/// Creates and stores an empty row on first access, so it never returns null.
		/// </summary>
		protected Dictionary<int, Tile> GetRow(int row){
			if (!tiles.ContainsKey (row)) {
				tiles [row] = new Dictionary<int, Tile> ();
			}
			return tiles [row];
		}

		/// <summary>
		/// Only Static marks the data changed; the dynamic string is rebuilt on every Serialize
		/// anyway.
		/// </summary>
		public virtual void DataChanged(SerializeType type){
			if (type == SerializeType.Static) {
				changedData = true;
			}
		}

		string stringData;
		StringBuilder stringDynamicData = new StringBuilder();
		protected bool changedData;
		/// <summary>
		/// The static string is cached and rebuilt only after DataChanged or Deserialize; the tech
		/// level is normalized before being written.
		/// </summary>
		public virtual void Serialize (SerializeType stype, out object data){
			data = null;
			if (stype == SerializeType.Static) {
				if (changedData) {
					mapValues.NormalizeTechLevel (techLevel, out techLevel);
					// Field order is planet, resets, seed, timestamp ticks, prestige ticks, tech
					// level, boost levels; Deserialize reads the same order.
					stringData = string.Empty + (int)planet + '|' + resets + '|' + seed + '|' + lastTimeStamp.Ticks +'|'+lastPrestige.Ticks+ '|' + techLevel + '|' + boostLevels;
					changedData = false;
				}
				data = stringData;
			} else if (stype == SerializeType.Dynamic) {
				// The builder is reused by clearing its length. Field order is lifetime cash,
				// session cash, cash, keys, tech points, special limit, special cash.
				stringDynamicData.Length = 0;
				stringDynamicData.Append (string.Empty + lifeTimeCash + '|' + (double)cashSession + '|' + (double)cash + '|' + keys + '|' + (double)techPoints + '|' + lastSpecialLimit + '|' + specialCash);
				data = stringDynamicData.ToString ();
			}
		}

		/// <summary>
		/// Both formats are split on '|'. Numbers go through Convert with the current culture, the
		/// same culture used when Serialize wrote them.
		/// </summary>
		public virtual void Deserialize (object data, SerializeType stype){
			try{
				if (stype == SerializeType.Static) {
					string[] parts = Convert.ToString (data).Split ('|');
					planet = (Planet)Convert.ToInt32 (parts [0]);
					resets = Convert.ToInt32 (parts [1]);
					seed = Convert.ToInt32 (parts [2]);
					lastTimeStamp = new DateTime (Convert.ToInt64 (parts [3]));
					lastPrestige = new DateTime (Convert.ToInt64 (parts [4]));
					techLevel = Convert.ToInt32 (parts [5]);
					try{
						// Data with only six fields throws on parts[6] and falls back to 20 boost
						// levels.
						boostLevels = Convert.ToInt32 (parts [6]);
					}catch(Exception){
						boostLevels = 20;
					}

					mapValues.NormalizeTechLevel (techLevel, out techLevel);

					mapValues.UpdateUnlocked (techLevel);
				} else if (stype == SerializeType.Dynamic) {

					string[] parts = Convert.ToString (data).Split ('|');
					lifeTimeCash = Convert.ToDouble (parts [0]);
					cashSession = Convert.ToDouble (parts [1]);
					cash = Convert.ToDouble (parts [2]);
					keys = Convert.ToInt32 (parts [3]);
					techPoints += Convert.ToDouble (parts [4]);
					lastSpecialLimit = Convert.ToDouble(parts[5]);
					specialCash = Convert.ToDouble (parts [6]);

					// boost is recomputed only on the dynamic load, from whatever boostLevels
					// holds then.
					UpdateBoost ();
				}

				// Forces the next static Serialize to rebuild its string from the loaded values.
				changedData = true;
			}catch(Exception e) {
				// Errors are logged and swallowed; fields parsed before the failure keep their new
				// values.
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
		}
	}
}
