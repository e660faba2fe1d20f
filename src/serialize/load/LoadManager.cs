/*
 * Rebuilds a planet's map from saved data as Unity coroutines that yield a short wait between
 * stages, so the load is spread over several frames. LoadMap reads sections that are already
 * nested dictionaries and lists. LoadRemote reads the same keys, but most of its sections are
 * strings that SaveDataManager.ProcessEncodedStringJSON decodes first. Both create the map, then
 * for each area load tiles, tile state, tracks, buildings and building state, then storage,
 * trains, map state, area neighbours and transfers. Buildings created from static data are kept in
 * idBuildings by id, and later steps find them there, so those steps must run after the buildings
 * are created.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.industry.transport;
using meldenex.control;

namespace meldenex.serialize.load
{
	public class LoadManager
	{
		/// <summary>
		/// One WaitForSeconds of 0.1 seconds is shared by every yield in this class, so each yield
		/// reuses it instead of creating a new one.
		/// </summary>
		private static WaitForSeconds wait = new WaitForSeconds(0.1f);
		/// <summary>
		/// Maps saved building ids to the buildings that DeserializeBuildings creates during the
		/// current load. It is created at the start of LoadMap or LoadRemote and set back to null
		/// at the end.
		/// </summary>
		private static Dictionary<int, Building> idBuildings;

		/// <summary>
		/// Nothing runs until the caller iterates this, normally through StartCoroutine. The map
		/// stays in loading mode from SetLoading(true) until the transfer step near the end.
		/// </summary>
		public static System.Collections.IEnumerator LoadMap(Planet planet, Dictionary<string, object> mapData)
		{
			yield return wait;

			idBuildings = new Dictionary<int, Building>();
			List<Area> allAreas = new List<Area>();

			Map map = GameControl.game.CreateMap(planet);
			GameControl.game.SetMap(planet, false);
			map.SetLoading(true);

			object objData;

			if (mapData.TryGetValue("mpd", out objData))
			{
				map.Deserialize(objData, SerializeType.Static);
			}

			yield return wait;

			int areaLoadWait = 0;

			Area area;

			if (mapData.TryGetValue("ars", out objData))
			{
				Dictionary<string, object>  areas = objData as Dictionary<string, object>;

				foreach (KeyValuePair<string, object> IdArea in areas)
				{
					Dictionary<string, object> areaData = IdArea.Value as Dictionary<string, object>;
					area = new Area(AreaType.MetropolisArea, 0, new Coords());
					area.map = map;

					object areaField;

					// Tiles are created before the tile state, track and building sections, which
					// all look tiles up by id in map.idTiles.
					if (areaData.TryGetValue("ara", out areaField))
					{
						area.Deserialize(areaField, SerializeType.Static);
					}

					if (areaData.TryGetValue("tls", out areaField))
					{
						DeserializeTiles(area, areaField as List<object>);
					}

					if (areaData.TryGetValue("dep", out areaField))
					{
						DeserializeTilesDynamic(map, areaField as List<object>);
					}

					if (areaData.TryGetValue("trs", out areaField))
					{
						DeserializeTracks(map, areaField as List<object>);
					}
						
					if (areaData.TryGetValue("bst", out areaField))
					{
						DeserializeBuildings(map, areaField as Dictionary<string, object>);
					}
						
					// Building state comes after "bst" because DeserializeBuildingsDynamic can
					// only find buildings already stored in idBuildings.
					if (areaData.TryGetValue("bdy", out areaField))
					{
						DeserializeBuildingsDynamic(map, areaField as List<object>, SerializeType.Dynamic);
					}
						
						
					Debug.Log(planet + " - AREA ");
					Debug.Log(area.coords.row + " " + area.coords.col);
					Debug.Log(area.metropolis.tile.coords.row + " " + area.metropolis.tile.coords.col);

					// Derives the area's grid position from its metropolis tile: each coordinate's
					// absolute value is divided by the area size and rounded to the nearest
					// integer with halves rounding down, then the sign is put back. With H = 10,
					// row 25 gives ceil(2.5 - 0.5) = 2, row 26 gives ceil(2.1) = 3, and row -26
					// gives -3. Any exception here is swallowed and leaves the coordinates
					// unchanged.
					try
					{
						float sR = Mathf.Sign(area.metropolis.tile.coords.row);
						float sC = Mathf.Sign(area.metropolis.tile.coords.col);

						float absR = Mathf.Abs(area.metropolis.tile.coords.row);
						float absC = Mathf.Abs(area.metropolis.tile.coords.col);

						float W;
						float H;

						// Asteroid maps take the area size from AsteroidMap. Every other planet's
						// map is cast to AreasMap.
						if (map.planet == Planet.Asteroids)
						{
							W = (map as AsteroidMap).AREA_WIDTH;
							H = (map as AsteroidMap).AREA_HEIGHT;
						}
						else
						{
							W = (map as AreasMap).AREA_WIDTH;
							H = (map as AreasMap).AREA_HEIGHT;
						}

						area.coords.row = (Mathf.CeilToInt((absR) / H - 0.5f)) * (int)sR;
						area.coords.col = (Mathf.CeilToInt((absC) / W - 0.5f)) * (int)sC;
					}
					catch (Exception)
					{
					}

					Debug.Log(area.coords.row + " " + area.coords.col);
					Debug.Log(area.explored);

					map.SetArea(area);

					area.FriendlinessChanged();

					allAreas.Add(area);

					// Yields after every third area to keep each frame's work small.
					areaLoadWait++;
					if (areaLoadWait >= 3)
					{
						areaLoadWait = 0;
						yield return wait;
					}
				}
			}

			// Storage state is applied only after all areas have loaded, so buildings from any
			// area can be found by id.
			if (mapData.TryGetValue("stg", out objData))
			{
				DeserializeBuildingsDynamic(map, objData as List<object>, SerializeType.Storage);
			}

			yield return wait;

			if (mapData.TryGetValue("trn", out objData))
			{
				// Yielding the nested enumerator makes Unity run DeserializeTrains to the end
				// before loading continues. Train routes refer to stations by building id, so
				// trains must come after buildings.
				yield return DeserializeTrains(map, objData as List<object>);
			}

			yield return wait;

			if (mapData.TryGetValue("map", out objData))
			{
				map.Deserialize(objData, SerializeType.Dynamic);
			}

			// This second pass runs once every area is on the map, in reverse load order, and
			// links each area to its neighbours. areaLoadWait keeps its count from the first loop,
			// so the first yield here can come after fewer than eight areas.
			for (int i = allAreas.Count - 1; i >= 0; i--)
			{
				area = allAreas[i];
				area.explored = true;

				(map as AreasMap).AddAreaNeighboors(area);

				area.AreaUpdated();

				areaLoadWait++;
				if (areaLoadWait >= 8)
				{
					areaLoadWait = 0;
					yield return wait;
				}
			}

			yield return wait;

			if (mapData.TryGetValue("trf", out objData))
			{
				map.transfer.Deserialize(objData, SerializeType.Static);
			}

			map.SetLoading(false);

			// Clearing and releasing the table drops its references to the loaded buildings once
			// they are no longer needed.
			idBuildings.Clear();
			idBuildings = null;

			// The metropolis at index i-1 takes cityNames[i], so cityNames[0] is never used here
			// and the list needs at least one more entry than there are metropolises. For example,
			// three metropolises take names 1, 2 and 3.
			for (int i = map.metropolisBuildings.Count; i >= 1; i--)
			{
				map.metropolisBuildings[i-1].name = GameControl.game.map.mapValues.cityNames[i];	
			}
				
			yield return wait;
		}

		/// <summary>
		/// Runs the same stages as LoadMap, with these differences. The per-area sections, storage,
		/// trains and map state are decoded from strings, while "mpd", "ara" and "trf" are used as
		/// they are. There is no coordinate rounding, no city naming and no debug logging, and some
		/// failures are logged instead of being thrown.
		/// </summary>
		public static System.Collections.IEnumerator LoadRemote(Planet planet, Dictionary<string, object> mapData)
		{
			yield return wait;

			idBuildings = new Dictionary<int, Building>();
			List<Area> allAreas = new List<Area>();

			Map map = GameControl.game.CreateMap(planet);
			GameControl.game.SetMap(planet, false);
			map.SetLoading(true);

			object objData;

			if (mapData.TryGetValue("mpd", out objData))
			{
				map.Deserialize(objData, SerializeType.Static);
			}

			yield return wait;

			int areaLoadWait = 0;

			Area area;

			if (mapData.TryGetValue("ars", out objData))
			{
				Dictionary<string, object>  areas = objData as Dictionary<string, object>;

				foreach (KeyValuePair<string, object> IdArea in areas)
				{
					Dictionary<string, object> areaData = IdArea.Value as Dictionary<string, object>;
					area = new Area(AreaType.MetropolisArea, 0, new Coords());
					area.map = map;

					object areaField;

					if (areaData.TryGetValue("ara", out areaField))
					{
						area.Deserialize(areaField, SerializeType.Static);
					}

					if (areaData.TryGetValue("tls", out areaField))
					{
						DeserializeTiles(area, SaveDataManager.ProcessEncodedStringJSON(areaField as String) as List<object>);
					}

					if (areaData.TryGetValue("dep", out areaField))
					{
						DeserializeTilesDynamic(map, SaveDataManager.ProcessEncodedStringJSON(areaField as String) as List<object>);
					}

					if (areaData.TryGetValue("trs", out areaField))
					{
						DeserializeTracks(map, SaveDataManager.ProcessEncodedStringJSON(areaField as String) as List<object>);
					}

					if (areaData.TryGetValue("bst", out areaField))
					{
						DeserializeBuildings(map, SaveDataManager.ProcessEncodedStringJSON(areaField as String) as Dictionary<string, object>);
					}
					
					if (areaData.TryGetValue("bdy", out areaField))
					{
						DeserializeBuildingsDynamic(map, SaveDataManager.ProcessEncodedStringJSON(areaField as String) as List<object>, SerializeType.Dynamic);
					}

					try
					{
						// Divides the metropolis tile position directly by the area size, without
						// LoadMap's rounding. Here the row is divided by AREA_WIDTH and the column
						// by AREA_HEIGHT. An exception leaves the coordinates unchanged.
						area.coords.row = area.metropolis.tile.coords.row / (map as AreasMap).AREA_WIDTH;
						area.coords.col = area.metropolis.tile.coords.col / (map as AreasMap).AREA_HEIGHT;
					}
					catch
					{
						
					}

					map.SetArea(area);

					try
					{
						// If FriendlinessChanged throws, the error is logged and the area is not
						// added to allAreas. It is still on the map through SetArea, but it misses
						// the neighbour pass below.
						area.FriendlinessChanged();

						allAreas.Add(area);
					}
					catch (Exception e)
					{
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}

					areaLoadWait++;
					if (areaLoadWait >= 3)
					{
						areaLoadWait = 0;
						yield return wait;
					}
				}
			}

			if (mapData.TryGetValue("stg", out objData))
			{
				DeserializeBuildingsDynamic(map, SaveDataManager.ProcessEncodedStringJSON(objData as String) as List<object>, SerializeType.Storage);
			}

			yield return wait;

			if (mapData.TryGetValue("trn", out objData))
			{
				yield return DeserializeTrains(map, SaveDataManager.ProcessEncodedStringJSON(objData as String) as List<object>);
			}

			yield return wait;

			if (mapData.TryGetValue("map", out objData))
			{
				map.Deserialize(SaveDataManager.ProcessEncodedStringJSON(objData as String), SerializeType.Dynamic);
			}

			for (int i = allAreas.Count - 1; i >= 0; i--)
			{
				try
				{
					area = allAreas[i];
					area.explored = true;
					// Unlike LoadMap, this pass calls FriendlinessChanged a second time, after
					// explored is set.
					area.FriendlinessChanged();

					(map as AreasMap).AddAreaNeighboors(area);

					area.AreaUpdated();
				}
				catch (Exception e)
				{
					GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
				}

				areaLoadWait++;
				if (areaLoadWait >= 8)
				{
					areaLoadWait = 0;
					yield return wait;
				}
			}

			yield return wait;

			if (mapData.TryGetValue("trf", out objData))
			{
				map.transfer.Deserialize(objData, SerializeType.Static);
			}

			map.SetLoading(false);

			idBuildings.Clear();
			idBuildings = null;
			yield return wait;
		}

		/// <summary>
		/// Each entry gets a new tile with fixed starting values, which tile.Deserialize then
		/// applies saved data to. The tile joins the area before deserializing, so an entry that
		/// fails in Deserialize leaves its tile in the area but not set on the map. Failures are
		/// logged with the entry's text. A null list throws before the loop, outside the per-entry
		/// catch.
		/// </summary>
		private static void DeserializeTiles(Area area, List<object> objList)
		{
			int len = objList.Count;
			Tile tile;

			for (int i = 0; i < len; i++)
			{
				try
				{
					tile = area.map.CreateTile(TileType.RedCrater, new Coords(), ResourceType.NULL);
					area.AddTile(tile);
					tile.Deserialize(objList[i], SerializeType.Static);
					area.map.SetTile(tile);
				}
				catch (Exception e)
				{
					GameControl.game.gameSparks.LogError(e.Message + objList[i].ToString(), e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Each entry is either a dictionary with an "id" key or a string split on '|' whose first
		/// field is the tile id. For example, "42|..." updates tile 42. Ids with no matching tile
		/// are ignored.
		/// </summary>
		private static void DeserializeTilesDynamic(Map map, List<object> objList)
		{
			int len = objList.Count;
			object val;
			Tile tile;

			for (int i = 0; i < len; i++)
			{
				try
				{
					object objData = objList[i];

					if (objData is Dictionary<string, object>)
					{
						Dictionary<string, object> data = objData as Dictionary<string, object>;
						if (data.TryGetValue("id", out val) && map.idTiles.TryGetValue(System.Convert.ToInt32(val), out tile))
						{
							tile.Deserialize(data, SerializeType.Dynamic);
						}
					}
					else
					{
						string[] data = System.Convert.ToString(objData).Split('|');
						if (map.idTiles.TryGetValue(System.Convert.ToInt32(data[0]), out tile))
						{
							tile.Deserialize(data, SerializeType.Dynamic);
						}
					}
				}
				catch (Exception e)
				{
					GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Each entry is the id of a tile that gets a TrainTracks building. These tracks are not
		/// recorded in idBuildings.
		/// </summary>
		private static void DeserializeTracks(Map map, List<object> objList)
		{
			int len = objList.Count;
			Tile tile;
			TrainTracks tracks;

			for (int i = len - 1; i >= 0; i--)
			{
				try
				{
					int data = System.Convert.ToInt32(objList[i]);

					if (map.idTiles.TryGetValue(data, out tile))
					{
						tracks = new TrainTracks(tile);
						map.AddBuilding(tile, tracks);
					}
				}
				catch (Exception e)
				{
					GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Keys are BuildingType numbers written as strings, and values are lists of '|'-separated
		/// strings whose second field is the tile id. The indexer throws for an unknown tile id,
		/// and that entry is logged and skipped. Building types with no case below leave building
		/// null and are skipped.
		/// </summary>
		private static void DeserializeBuildings(Map map, Dictionary<string, object> buildingsData)
		{
			string[] bdata;
			Tile tile = null;
			BuildingType btype;
			Building building;
			List<object> typeList;
			int count;

			foreach (KeyValuePair<string, object> btypKV in buildingsData)
			{
				btype = (BuildingType)System.Convert.ToInt32(btypKV.Key);
				typeList = btypKV.Value as List<object>;
				count = typeList.Count;

				for (int i = count - 1; i >= 0; i--)
				{
					try
					{
						bdata = System.Convert.ToString(typeList[i]).Split('|');
						tile = map.idTiles[System.Convert.ToInt32(bdata[1])];
						building = null;

						switch (btype)
						{
						case BuildingType.Extractor:
							// Extractors take their resource from the tile. Factories take theirs
							// from the sixth field, read as a ResourceType.
							building = new ExtractorBuilding(tile, map.mapValues.techValues.resources[tile.resourceType]);
							break;
						case BuildingType.Factory:
							building = new FactoryBuilding(tile, map.mapValues.techValues.resources[(ResourceType)System.Convert.ToInt32(bdata[5])]);
							break;
						case BuildingType.Station:
							building = new TrainStation(tile);
							break;
						case BuildingType.Metropolis:
							building = new Metropolis(tile);
							tile.area.AddMetropolis(building as Metropolis);
							break;
						case BuildingType.LaunchPad:
							building = new LaunchPad(tile);
							break;
						case BuildingType.Warehouse:
							building = new Warehouse(tile);
							break;
						}

						if (building != null)
						{
							building.Deserialize(bdata, SerializeType.Static);
							map.AddBuilding(tile, building);
							// Stored under the id read after Deserialize. If a later building has
							// the same id, it replaces the earlier entry.
							idBuildings[building.id] = building;
						}
					}
					catch (Exception e)
					{
						GameControl.game.gameSparks.LogError(e.Message + (tile != null ? tile.resourceType.ToString() : String.Empty), e.StackTrace);
					}
				}
			}
		}

		/// <summary>
		/// Takes the same two entry formats as DeserializeTilesDynamic, but looks ids up in
		/// idBuildings. It therefore only works during a load, after DeserializeBuildings has
		/// filled that table. stype chooses whether dynamic or storage data is applied. Unknown ids
		/// are ignored.
		/// </summary>
		private static void DeserializeBuildingsDynamic(Map map, List<object> objList, SerializeType stype)
		{
			object val;
			int len = objList.Count;
			Building building;
			string[] data;

			for (int i = len - 1; i >= 0; i--)
			{
				try
				{
					object objData = objList[i];

					if (objData is Dictionary<string, object>)
					{
						Dictionary<string, object> jsonData = objData as Dictionary<string, object>;
						if (jsonData.TryGetValue("id", out val) && idBuildings.TryGetValue(System.Convert.ToInt32(val), out building))
						{
							building.Deserialize(objData, stype);
						}
					}
					else
					{
						data = System.Convert.ToString(objData).Split('|');

						if (idBuildings.TryGetValue(System.Convert.ToInt32(data[0]), out building))
						{
							building.Deserialize(data, stype);
						}
					}
				}
				catch (Exception e)
				{
					GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
				}
			}
		}

		/// <summary>
		/// A null list only waits once. Each entry is a '|'-separated string, and the train reads
		/// its own fields from it. Errors are logged at the station, route and entry levels, so one
		/// bad train does not stop the rest. Yields after every 20 trains.
		/// </summary>
		private static System.Collections.IEnumerator DeserializeTrains(Map map, List<object> objList)
		{
			if (objList != null)
			{
				int waitTime = 0;

				int len = objList.Count;

				List<TrainStation> route = new List<TrainStation>();
				int len2;
				Building station;
				Train train;

				for (int i = 0; i < len; i++)
				{
					try
					{
						string[] data = System.Convert.ToString(objList[i]).Split('|');
						train = new Train();
						train.Deserialize(data, SerializeType.Static);

						try
						{
							route.Clear();
							len2 = data.Length;

							// Fields from index 5 onward are building ids of the route's stations.
							// Ids that are missing or not stations are skipped.
							for (int j = 5; j < len2; j++)
							{
								try
								{
									if (idBuildings.TryGetValue(System.Convert.ToInt32(data[j]), out station) && station is TrainStation)
									{
										route.Add(station as TrainStation);
									}
								}
								catch (Exception e)
								{
									GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
								}
							}

							if (route.Count >= 1)
							{
								train.CreatePath(route);
							}

							// A train left without a path is sent to the map's first station, if
							// any. A train with a path is placed on path[pathI] when that index is
							// valid, for example pathI 2 in a five-tile path. Otherwise it goes on
							// its station's tile. Trains that end with no tile are not added.
							if (!train.hasPath)
							{
								if (map.trainStations.Count > 0)
								{
									train.CreatePath(new List<TrainStation>(){ map.trainStations[0] });
									train.currenTile = train.station.tile;
								}
							}
							else if (train.pathI != -1 && train.path.Count > train.pathI)
							{
								train.currenTile = train.path[train.pathI];
							}
							else if (train.station != null)
							{
								train.currenTile = train.station.tile;
							}

							if (train.currenTile != null)
							{
								map.AddTrain(train);
							}
						}
						catch (Exception e)
						{
							GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
						}
					}
					catch (Exception e)
					{
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
						
					if (++waitTime >= 20)
					{
						waitTime = 0;
						yield return wait;
					}
				}
			}

			yield return wait;
		}
	}
}
