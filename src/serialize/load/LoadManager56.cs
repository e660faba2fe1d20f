/*
 * Rebuilds a saved game from a nested dictionary of plain values (dictionaries, lists, numbers and
 * strings), restoring global game data, the Earth and Mars area maps, and the tutorial task step.
 * Load is the entry point: it reads game statistics, builds each stored map from scratch, then
 * fills it in three stages. The stages are the areas, then tiles and buildings through
 * MapDeserialize, then trains, ID counters, cash and transfers through DeserializeFinalize. Tiles
 * must exist before buildings, because buildings and trains find their tile by ID through
 * map.idTiles. Most per-record failures are caught and logged through gameSparks, so one bad
 * record is skipped instead of aborting the load.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.industry.buildings;
using meldenex.industry.transfer;
using meldenex.industry.transport;
using meldenex.control;

namespace meldenex.serialize.load {
	/// <summary>
	/// Turns the dictionary layout keyed by Fields56 into live map, area, tile, building and train
	/// objects.
	/// </summary>
	public class LoadManager56 {

		/// <summary>
		/// Building ID to building for the map being loaded. It is recreated empty in
		/// MapDeserialize and cleared and set to null in DeserializeFinalize, so it is only valid
		/// between those two calls.
		/// </summary>
		public Dictionary<int, Building> idBuildings;

		/// <summary>
		/// Tech points read by GameDataDeserialize are held here until Load has built the maps that
		/// receive them.
		/// </summary>
		private double temptechPoints;

		public LoadManager56() {
		}

		/// <summary>
		/// Order matters: GameDataDeserialize sets maxMap and temptechPoints, which are used at the
		/// end, after the maps they are added to have been created.
		/// </summary>
		public void Load(Dictionary<string, object> data) {

			GameControl game = GameControl.game;

			object temp;

			if (data.TryGetValue(Fields56.Stats, out temp)) {
				GameDataDeserialize(game.gameData, temp as Dictionary<string, object>);
			}
			if (data.TryGetValue(Fields56.Earth, out temp)) {
				// The random seed only applies if the save has no Seed entry; DeserializeFinalize
				// overwrites map.seed when one is stored.
				GameControl.game.maps[Planet.Earth] = new AreasMap((int) (UnityEngine.Random.value * 10000000), Planet.Earth);
				GameControl.game.SetMap(Planet.Earth, false);
				StoryMapDeserialize(GameControl.game.maps[Planet.Earth] as AreasMap, temp as Dictionary<string, object>);
			}
			if (data.TryGetValue(Fields56.Mars, out temp)) {
				GameControl.game.maps[Planet.Mars] = new AreasMap((int) (UnityEngine.Random.value * 10000000), Planet.Mars);
				GameControl.game.SetMap(Planet.Mars, false);
				StoryMapDeserialize(GameControl.game.maps[Planet.Mars] as AreasMap, temp as Dictionary<string, object>);
			}

			if (data.TryGetValue(Fields56.TaskMode, out temp)) {
				if ((temp as Dictionary<string, object>).TryGetValue(Fields56.Level, out object level)) {

					game.taskControl.tutorialSteps.SetTaskIndex(Convert.ToInt32(level));
				}
			}

			// Stored tech points are split by the furthest map reached. With 100 points and maxMap
			// Mars, Earth and Mars each get 50; otherwise Earth gets all 100. A map missing from
			// game.maps gets nothing.
			if (temptechPoints > 0) {

				if (game.gameData.maxMap == Planet.Mars) {
					if (game.maps.TryGetValue(Planet.Earth, out Map mapAux)) {
						mapAux.techPoints += temptechPoints * 0.5;
					}
					if (game.maps.TryGetValue(Planet.Mars, out mapAux)) {
						mapAux.techPoints += temptechPoints * 0.5;
					}
				} else {
					if (game.maps.TryGetValue(Planet.Earth, out Map mapAux)) {
						mapAux.techPoints += temptechPoints;
					}
				}
			}
		}

		/// <summary>
		/// Copies game-wide settings into gameData. Timestamps are stored as DateTime ticks.
		/// </summary>
		public void GameDataDeserialize(GameData gameData, Dictionary<string, object> data) {

			object temp = null;

			if (data.TryGetValue(Fields56.StartTimeStamp, out temp)) {
				gameData.startTimeStamp = new DateTime(Convert.ToInt64(temp));
			}
			if (data.TryGetValue(Fields56.Crystals, out temp)) {
				gameData.crystals = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.BoostTime, out temp)) {
				gameData.boostTVTime = Convert.ToDouble(temp);
			}
			if (data.TryGetValue(Fields56.BoostMultiplier, out temp)) {
				gameData.boostMultiplier = Convert.ToInt32(temp);
			}
			// Loading always starts on Earth, whatever map was current when saving.
			gameData.currentMap = Planet.Earth;
			if (data.TryGetValue(Fields56.MaxMapArea, out temp)) {
				gameData.maxMap = (Planet) Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.TechPoints, out temp)) {
				// Not applied here, because the maps do not exist yet; Load distributes it after
				// building them.
				temptechPoints = Convert.ToDouble(temp);
			}
			if (data.TryGetValue(Fields56.ShowIcons, out temp)) {
				gameData.showIcons = Convert.ToBoolean(temp);
			}
			if (data.TryGetValue(Fields56.ShowNumbers, out temp)) {
				gameData.showNumbers = Convert.ToBoolean(temp);
			}

			if (data.TryGetValue(Fields56.LastTimeStamp, out temp)) {
				gameData.lastPauseTime = new DateTime(Convert.ToInt64(temp));
			}

			// Derived rather than stored: the TV boost counts as active exactly when boost time
			// remains, so 0 or less means inactive.
			gameData.tvBoost = gameData.boostTVTime > 0;
		}

		/// <summary>
		/// Area-based maps load in two passes over the same Areas list. The first pass creates
		/// every area, so tiles loaded by MapDeserialize can be attached by area ID. The second
		/// pass runs once tiles and buildings exist, so metropolis tiles can be found and
		/// unexplored areas can be set up.
		/// </summary>
		public void StoryMapDeserialize(AreasMap map, Dictionary<string, object> data) {

			int c;
			int n;
			int r;
			int cl;
			Tile tile;
			Dictionary<string, object> adata;
			Dictionary<string, object> mdata;
			object temp;

			if (data.TryGetValue(Fields56.Areas, out temp)) {
				List<object> ldata = temp as List<object>;
				n = ldata.Count;
				c = 0;
				for (; c < n; c++) {
					adata = ldata[c] as Dictionary<string, object>;
					// AreaType, Row and Col are read outside the try, so a record missing them
					// throws out of StoryMapDeserialize instead of being skipped.
					AreaType type = (AreaType) Convert.ToInt32(adata[Fields56.AreaType]);
					r = Convert.ToInt32(adata[Fields56.Row]);
					cl = Convert.ToInt32(adata[Fields56.Col]);
					Area area = new Area(type, 0, new Coords(r, cl));
					// A failure while reading the optional fields is ignored; the area is still
					// registered with whatever fields were set before the failure.
					try {
						AreaDeserialize(area, adata);
					} catch (Exception) {
					}
					map.SetArea(area);
				}
			}

			MapDeserialize(map, data);
			
			if (data.TryGetValue(Fields56.Areas, out temp)) {
				
				List<object> ldata = temp as List<object>;
				// Computed once before the loop from the unlocked count after loading, so every
				// unexplored area gets the same level, for example 4 when 3 areas are unlocked.
				int unlockLevel = map.unlockedAreas + 1;
				n = ldata.Count;
				c = 0;
				for (; c < n; c++) {
					adata = ldata[c] as Dictionary<string, object>;
					Area area = map.GetAreaId(Convert.ToInt32(adata[Fields56.Id]));

					if (!area.explored) {
						area.level = unlockLevel;
						map.SetUnlockBuildings(area);
					}

					if (adata.TryGetValue(Fields56.Metropolis, out temp)) {
						mdata = temp as Dictionary<string, object>;
						// The metropolis tile must already be in idTiles, which is why this runs
						// after MapDeserialize.
						tile = map.idTiles[Convert.ToInt32(mdata[Fields56.TileId])];

						Metropolis m = new Metropolis(tile);
						MetropolisDeserialize(m, mdata);
						area.AddMetropolis(m);
						m.LoadTask(false);
						map.AddBuilding(tile, m);
						area.UpdateBoost();
						// Added to idBuildings, the dictionary created by MapDeserialize, which
						// DeserializeFinalize then discards.
						idBuildings[m.id] = m;
					}

					// Runs for every area, with or without a metropolis.
					area.FriendlinessChanged();
				}
			}

			DeserializeFinalize(map, data);
		}

		/// <summary>
		/// Resets the building lookup and puts the map in loading mode, which DeserializeFinalize
		/// ends. Tiles come first, from either the dictionary format or the compact raw string,
		/// because every later building loader resolves its tile through idTiles.
		/// </summary>
		public void MapDeserialize(Map map, Dictionary<string, object> data) {

			idBuildings = new Dictionary<int, Building>();

			map.SetLoading(true);

			object temp;

			if (data.TryGetValue(Fields56.Tiles, out temp)) {
				LoadTiles(map, temp as List<object>);
			}

			if (data.TryGetValue(Fields56.RawTiles, out temp)) {
				LoadRawTiles(map, temp as string);
			}

			if (data.TryGetValue(Fields56.Factories, out temp)) {
				LoadFactories(map, temp as List<object>);
			}

			if (data.TryGetValue(Fields56.Warehouses, out temp)) {
				LoadWarehouses(map, temp as List<object>);
			}

			if (data.TryGetValue(Fields56.LaunchPad, out temp)) {
				LoadLaunchPads(map, temp as List<object>);
			}

			if (data.TryGetValue(Fields56.Extractors, out temp)) {
				LoadExtractors(map, temp as List<object>);
			}			

			if (data.TryGetValue(Fields56.TrainTracks, out temp)) {
				LoadTracks(map, temp as List<object>);
			}

			if (data.TryGetValue(Fields56.TrainStations, out temp)) {
				LoadStations(map, temp as List<object>);
			}
		}

		/// <summary>
		/// Completes the load in a fixed order. Trains need the stations placed by MapDeserialize,
		/// and they are only loaded when at least one station exists. Loading mode then ends before
		/// counters and economy values are restored.
		/// </summary>
		public void DeserializeFinalize(Map map, Dictionary<string, object> data) {

			object temp;

			if (map.trainStations.Count > 0 && data.TryGetValue(Fields56.Trains, out temp)) {
				LoadTrains(map, temp as List<object>);
			}

			map.SetLoading(false);

			// The saved ID counters replace any values raised while buildings were read, so the
			// stored counters win when present.
			if (data.TryGetValue(Fields56.TIIDC, out temp)) {
				Tile.IDCOUNT = Convert.ToInt32(temp);
			}

			if (data.TryGetValue(Fields56.TRIDC, out temp)) {
				Train.IDCOUNT = Convert.ToInt32(temp);
			}

			if (data.TryGetValue(Fields56.BIIDC, out temp)) {
				Building.IDCOUNT = Convert.ToInt32(temp);
			}

			if (data.TryGetValue(Fields56.Seed, out temp)) {
				map.seed = Convert.ToInt32(temp);
			}

			if (data.TryGetValue(Fields56.Resets, out temp)) {
				map.resets = Convert.ToInt32(temp);
			}

			if (data.TryGetValue(Fields56.LastTimeStamp, out temp)) {
				map.lastTimeStamp = new DateTime(Convert.ToInt64(temp));
			}

			if (data.TryGetValue(Fields56.LastPrestigeTime, out temp)) {
				map.lastPrestige = new DateTime(Convert.ToInt64(temp));
			}
			
			// A save without a tech level starts at 1; the value is then passed through
			// NormalizeTechLevel, which writes the result back into map.techLevel.
			if (data.TryGetValue(Fields56.TechLevel, out temp)) {
				map.techLevel = Convert.ToInt32(temp);
			}else{
				map.techLevel = 1;
			}

			map.mapValues.NormalizeTechLevel(map.techLevel, out map.techLevel);

			if (data.TryGetValue(Fields56.LifeTimeCash, out temp)) {
				map.lifeTimeCash = Convert.ToDouble(temp);
			}

			if (data.TryGetValue(Fields56.CashSession, out temp)) {
				map.cashSession = Convert.ToDouble(temp);
			}

			if (data.TryGetValue(Fields56.Cash, out temp)) {
				map.cash = Convert.ToDouble(temp);
			}

			if (data.TryGetValue(Fields56.LastCashSpecial, out temp)) {
				map.lastSpecialLimit = Convert.ToDouble(temp);
			}
			if (data.TryGetValue(Fields56.CashSpecial, out temp)) {
				map.specialCash = Convert.ToDouble(temp);
			}

			if (data.TryGetValue(Fields56.BoostMultiplier, out temp)) {
				map.boostLevels = Convert.ToInt32(temp);
				map.UpdateBoost();
			}

			if (data.TryGetValue(Fields56.Keys, out temp)) {
				map.keys = Convert.ToInt32(temp);
			}

			// The building lookup is only needed while loading; after this it is null.
			if (idBuildings != null) {
				idBuildings.Clear();
				idBuildings = null;
			}

			// Uses the normalized tech level, so it must follow NormalizeTechLevel.
			map.mapValues.UpdateUnlocked(map.techLevel);

			if (data.TryGetValue(Fields56.Transfers, out temp) && temp != null) {
				TransferDeserialize(map.transfer, temp as Dictionary<string, object>);
			}
		}

		/// <summary>
		/// Generic keys are reused for area fields: Value holds the explored flag and Value2 the
		/// color ID.
		/// </summary>
		public void AreaDeserialize(Area area, Dictionary<string, object> data) {

			object temp = null;

			if (data.TryGetValue(Fields56.Id, out temp)) {
				area.id = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.Level, out temp)) {
				area.level = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.Value, out temp)) {
				area.explored = Convert.ToBoolean(temp);
			}
			if (data.TryGetValue(Fields56.Value2, out temp)) {
				area.colorid = Convert.ToInt32(temp);
			}
		}

		/// <summary>
		/// Reads tiles stored as dictionaries. The resource is a nested dictionary under the Type
		/// key, and the area ID is stored under AreaType.
		/// </summary>
		private void LoadTiles(Map map, List<object> objList) {
			int n = objList.Count;

			int r;
			int c;
			Tile tile;
			ResourceType resourceType;
			Dictionary<string, object> data;
			Dictionary<string, object> resource;

			for (int i = 0; i < n; i++) {
				data = objList[i] as Dictionary<string, object>;

				r = Convert.ToInt32(data[Fields56.Row]);
				c = Convert.ToInt32(data[Fields56.Col]);

				try {

					resource = data[Fields56.Type] as Dictionary<string, object>;
					resourceType = (ResourceType) Convert.ToInt32(resource[Fields56.Type]);
					TileType type = (TileType) Convert.ToInt32(data[Fields56.TileType]);

					tile = map.CreateTile(type, new Coords(r, c), resourceType);
					TileDeserialize(tile, data);
					map.SetTile(tile);

					map.GetAreaId(Convert.ToInt32(data[Fields56.AreaType])).AddTile(tile);

				}catch(Exception et){
					GameControl.game.gameSparks.LogError(et.Message, et.StackTrace);
					tile = map.CreateTile(((AreasMap) map).GetTileType(r, c), new Coords(r, c), ResourceType.NULL);
					map.SetTile(tile);
					try{
						map.GetAreaId(Convert.ToInt32(data[Fields56.AreaType])).AddTile(tile);
					}catch(Exception e){
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}
			}
		}

		/// <summary>
		/// The compact format is one comma-separated string with eight fields per tile: id, area
		/// ID, tile type, graphic variation, resource type, row, column and friendliness. Leftover
		/// fields are ignored by the integer division; for example, 17 fields give 2 tiles. A tile
		/// whose fields fail to parse is logged and skipped.
		/// </summary>
		private void LoadRawTiles(Map map, string objList) {

			string[] tiles = objList.Split(',');

			int id;
			int areaType;
			int r;
			int c;
			Tile tile;
			ResourceType resourceType;
			TileType tileType;
			int graphicVariation;
			int friendliness;

			int i;
			int n = tiles.Length / 8;

			for (i = 0; i < n; i++) {
				try {
					int index = i * 8;

					id = Int32.Parse(tiles[index]);
					areaType = Int32.Parse(tiles[index + 1]);
					tileType = (TileType) Convert.ToInt32(tiles[index + 2]);
					graphicVariation = Int32.Parse(tiles[index + 3]);
					resourceType = (ResourceType) Convert.ToInt32(tiles[index + 4]);
					r = Int32.Parse(tiles[index + 5]);
					c = Int32.Parse(tiles[index + 6]);
					friendliness = Int32.Parse(tiles[index + 7]);


					tile = map.CreateTile(tileType, new Coords(r, c), resourceType);
					tile.id = id;
					tile.graphicVariation = graphicVariation;
					tile.friendlinessLevel = friendliness;
					map.SetTile(tile);

					map.GetAreaId(areaType).AddTile(tile);

				}catch(Exception e){
					GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Each building loader walks its list from last to first, and each record is wrapped in
		/// its own try, so a bad entry is logged and the rest still load.
		/// </summary>
		private void LoadFactories(Map map, List<object> objs) {
			if (objs == null) {
				return;
			}

			try {
				int i;
				int n = objs.Count;
				Tile tile;
				ResourceType resourceType;
				FactoryBuilding factory;
				Dictionary<string, object> data;

				for (i = n - 1; i >= 0; i--) {
					try {
						data = objs[i] as Dictionary<string, object>;
						tile = map.idTiles[Convert.ToInt32(data[Fields56.TileId])];
						resourceType = (ResourceType) Convert.ToInt32(data[Fields56.Type]);

						// The factory's resource values come from the stored type, and the tile's
						// resource type is then set to match it.
						factory = new FactoryBuilding(tile, map.mapValues.techValues.resources[resourceType]);
						FactoryDeserialize(factory, data);
						map.AddBuilding(tile, factory);
						tile.resourceType = resourceType;
						idBuildings[factory.id] = factory;
					} catch (Exception e) {
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}

			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		private void LoadWarehouses(Map map, List<object> objs) {
			if (objs == null) {
				return;
			}

			try {
				int i;
				int n = objs.Count;
				Tile tile;
				Warehouse warehouse;
				Dictionary<string, object> data;

				for (i = n - 1; i >= 0; i--) {
					try {
						data = objs[i] as Dictionary<string, object>;
						tile = map.idTiles[Convert.ToInt32(data[Fields56.TileId])];

						warehouse = new Warehouse(tile);
						WarehouseDeserialize(warehouse, data);
						map.AddBuilding(tile, warehouse);

						idBuildings[warehouse.id] = warehouse;
					} catch (Exception e) {
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}
			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		private void LoadLaunchPads(Map map, List<object> objs) {
			if (objs == null) {
				return;
			}

			try {
				int i;
				int n = objs.Count;
				Tile tile;
				LaunchPad launchPad;
				Dictionary<string, object> data;

				for (i = n - 1; i >= 0; i--) {
					try {
						data = objs[i] as Dictionary<string, object>;

						tile = map.idTiles[Convert.ToInt32(data[Fields56.TileId])];
						launchPad = new LaunchPad(tile);
						LaunchPadDeserialize(launchPad, data);
						map.AddBuilding(tile, launchPad);
						idBuildings[launchPad.id] = launchPad;
					} catch (Exception e) {
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}
			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		private void LoadExtractors(Map map, List<object> objs) {
			if (objs == null) {
				return;
			}

			try {
				Tile tile;
				Dictionary<string, object> data;
				ExtractorBuilding extractor;
				for (int i = objs.Count - 1; i >= 0; i--) {
					try {
						data = objs[i] as Dictionary<string, object>;
						tile = map.idTiles[Convert.ToInt32(data[Fields56.TileId])];

						// Unlike factories, extractors take their resource from the tile, so the
						// tile must already carry its resource type from tile loading.
						extractor = new ExtractorBuilding(tile, map.mapValues.techValues.resources[tile.resourceType]);
						ExtractorDeserialize(extractor, data);
						map.AddBuilding(tile, extractor);

						idBuildings[extractor.id] = extractor;
					} catch (Exception e) {
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}

			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Each track entry is a string whose first comma-separated field is the tile ID. Tracks
		/// get no building data and are not put in idBuildings.
		/// </summary>
		private void LoadTracks(Map map, List<object> objs) {
			if (objs == null) {
				return;
			}

			try {
				Tile tile;
				string[] data;

				for (int i = objs.Count - 1; i >= 0; i--) {
					try {
						data = objs[i].ToString().Split(',');
						tile = map.idTiles[int.Parse(data[0])];

						Building tr = new TrainTracks(tile);
						map.AddBuilding(tile, tr);
					} catch (Exception e) {
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}

			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Stations read the common building fields but are not put in idBuildings.
		/// </summary>
		private void LoadStations(Map map, List<object> objs) {
			if (objs == null) {
				return;
			}

			try {
				Tile tile;
				Dictionary<string, object> data;

				for (int i = objs.Count - 1; i >= 0; i--) {
					try {
						data = objs[i] as Dictionary<string, object>;
						tile = map.idTiles[Convert.ToInt32(data[Fields56.TileId])];

						TrainStation stat = new TrainStation(tile);
						BuildingDeserialize(stat, data);
						map.AddBuilding(tile, stat);
					} catch (Exception e) {
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}

			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Rebuilds each train's route from the tile IDs it stored, keeping only tiles that
		/// currently hold a train station. It then applies the saved fields and picks a starting
		/// tile. A train that ends up with no tile is not added to the map.
		/// </summary>
		private void LoadTrains(Map map, List<object> objs) {
			if (objs == null) {
				return;
			}

			try {
				int i;
				int n;
				int m;
				Tile tile;
				List<object> values;

				Dictionary<string, object> data;

				List<TrainStation> trainStations = new List<TrainStation>();
				n = objs.Count;

				foreach (object o in objs) {

					data = o as Dictionary<string, object>;
					Train train = new Train();
					try {
						// One list is reused for every train, so it is cleared before each route
						// is read.
						trainStations.Clear();
						if (data.TryGetValue(Fields56.Route, out object d)) {

							values = d as List<object>;
							for (m = values.Count, i = 0; i < m; i++) {
								try {
									tile = map.idTiles[Convert.ToInt32(values[i])];
									if (tile.hasBuilding && tile.building is TrainStation) {
										trainStations.Add(tile.building as TrainStation);
									}
								} catch (Exception e) {
									GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
								}
							}
						}
						// A route needs at least one surviving station; otherwise the train keeps
						// no path and falls back below.
						if (trainStations.Count >= 1) {
							train.CreatePath(trainStations);
						}
						// Runs after the path is created, so the saved pathI refers into that
						// path.
						TrainDeserialize(train, data);

						try {
							// Placement falls back in order: with no path, the train is sent to
							// the map's first station or, if there is none, placed on the first
							// track tile. With a path and a pathI inside its bounds, it is placed
							// on that path tile. Otherwise it is placed on its station's tile.
							if (!train.hasPath) {
								if (map.trainStations.Count > 0) {
									train.SetPath(null, new List<TrainStation> { map.trainStations[0] });
									train.currenTile = train.station.tile;
								} else if (map.trainTracks.Count > 0) {
									train.currenTile = map.trainTracks[0].tile;
								}
							} else if (train.pathI != -1 && train.path.Count > train.pathI) {
								train.currenTile = train.path[train.pathI];
							} else if (train.station != null) {
								train.currenTile = train.station.tile;
							}
						} catch (Exception e) {
							GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
						}

						if (train.currenTile != null) {
							map.AddTrain(train);
						}
					} catch (Exception e) {
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}
			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Generic keys carry tile fields: Value is the graphic variation, Value2 the access flag
		/// and IsFull the modified flag.
		/// </summary>
		public void TileDeserialize(Tile tile, Dictionary<string, object> data) {
			object temp = null;
			
			if (data.TryGetValue(Fields56.Id, out temp)) {
				tile.id = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.Value, out temp)) {
				tile.graphicVariation = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.Value2, out temp)) {
				tile.hasAccess = Convert.ToBoolean(temp);
			}
			if (data.TryGetValue(Fields56.IsFull, out temp)) {
				tile.modified = Convert.ToBoolean(temp);
			}
			if (data.TryGetValue(Fields56.Friendliness, out temp)) {
				tile.friendlinessLevel = Convert.ToInt32(temp);
			}
		}

		/// <summary>
		/// Generic keys carry train fields: InStation is the stopped flag, Value the weight and
		/// Value2 the automatic-stops flag. UpdateValues runs last so the recalculated values
		/// reflect the loaded level and any activated card.
		/// </summary>
		public void TrainDeserialize(Train train, Dictionary<string, object> data) {
			object temp = null;
			
			if (data.TryGetValue(Fields56.Id, out temp)) {
				train.id = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.Name, out temp)) {
				train.name = temp.ToString();
			}
			if (data.TryGetValue(Fields56.InStation, out temp)) {
				train.stopped = Convert.ToBoolean(temp);
			}
			if (data.TryGetValue(Fields56.Level, out temp)) {
				train.level = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.Value, out temp)) {
				train.weight = Convert.ToInt64(temp);
			}
			if (data.TryGetValue(Fields56.IsFull, out temp)) {
				train.isFull = Convert.ToBoolean(temp);
			}
			if (data.TryGetValue(Fields56.PathI, out temp)) {
				train.pathI = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.Value2, out temp)) {
				train.autoStops = Convert.ToBoolean(temp);
			}
			if (data.TryGetValue(Fields56.Card, out temp)) {
				GameControl game = GameControl.game;
				game.cards.ActivateCard(train, temp.ToString());
			}
			train.UpdateValues();
		}

		/// <summary>
		/// The Cargo string lists, comma-separated, the IDs of transfers to disable; IDs not in
		/// transfer.transfers are ignored. A value that fails to convert ends the loop, and the
		/// transfers handled before it stay disabled.
		/// </summary>
		public void TransferDeserialize(TransferControl transfer, Dictionary<string, object> data) {
			try {

				if (data.TryGetValue(Fields56.Cargo, out object temp)) {
					string[] l = (temp as string).Split(',');

					for (int i = 0, n = l.Length; i < n; i++) {
						int x = Convert.ToInt32(l[i]);
						if (transfer.transfers.ContainsKey(x)) {
							transfer.transfers[x].enabled = false;
						}
					}
				}
			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		public void WarehouseDeserialize(Warehouse warehouse, Dictionary<string, object> data) {
			object temp = null;
			
			if (data.TryGetValue(Fields56.Id, out temp)) {
				// The building ID counter is raised past a loaded ID that exceeds it; for example,
				// ID 40 with the counter at 30 sets the counter to 41.
				warehouse.id = Convert.ToInt32(temp);

				if (warehouse.id > Building.IDCOUNT) {
					Building.IDCOUNT = warehouse.id + 1;
				}
			}
			if (data.TryGetValue(Fields56.Name, out temp)) {
				warehouse.name = temp.ToString();
			}
			if (data.TryGetValue(Fields56.Card, out temp)) {
				GameControl game = GameControl.game;
				game.cards.ActivateCard(warehouse, temp.ToString());
			}
			// The warehouse's storage slots are stored under the Warehouses key.
			if (data.TryGetValue(Fields56.Warehouses, out temp)) {

				LoadSlots(warehouse, temp as List<object>);
			}
			// The main-warehouse flag is stored under the Stops key; a value that cannot be
			// converted to a boolean means not main.
			if (data.TryGetValue(Fields56.Stops, out temp)) {

				try {
					warehouse.main = Convert.ToBoolean(temp);
				} catch (Exception) {
					warehouse.main = false;
				}
			}
		}

		/// <summary>
		/// Each slot's storage is built with no type, and the type is then read from its data. The
		/// slot is stored under that loaded type and its type is added to storageTypes.
		/// </summary>
		private void LoadSlots(Warehouse warehouse, List<object> objs) {
			if (objs == null) {
				return;
			}

			try {
				int i;

				Dictionary<string, object> data;

				for (i = objs.Count - 1; i >= 0; i--) {
					try {
						data = objs[i] as Dictionary<string, object>;
						Storage storage = new Storage(ResourceType.NULL);
						StorageDeserialize(storage, data);

						warehouse.storages[storage.type] = storage;
						warehouse.storageTypes.Add(storage.type);
					} catch (Exception e) {
						GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
					}
				}

			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Shared loader for common building fields. Base level and level are raised to at least 1,
		/// so a stored 0 or a negative value becomes 1. A building saved as off gets the off
		/// warning, and values are recalculated after any card is activated.
		/// </summary>
		public void BuildingDeserialize(Building building, Dictionary<string, object> data) {
			
			object temp = null;
			if (data.TryGetValue(Fields56.Id, out temp)) {
				building.id = Convert.ToInt32(temp);

				if (building.id > Building.IDCOUNT) {
					Building.IDCOUNT = building.id + 1;
				}
			}
			if (data.TryGetValue(Fields56.Name, out temp)) {
				building.name = temp.ToString();
			}
			if (data.TryGetValue(Fields56.BaseLevel, out temp)) {
				building.baseLevel = Mathf.Max(1, Convert.ToInt32(temp));
			}
			if (data.TryGetValue(Fields56.Level, out temp)) {
				building.level = Mathf.Max(1, Convert.ToInt32(temp));
			}
			if (data.TryGetValue(Fields56.Mode, out temp)) {
				building.mode = (BuildingMode) Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.Card, out temp)) {
				GameControl game = GameControl.game;
				game.cards.ActivateCard(building, temp.ToString());
			}

			if (building.mode == BuildingMode.Off) {
				building.SetWarning(WarningType.Off);
			}

			building.UpdateValues();
		}

		/// <summary>
		/// Reads the common fields first, then the stored amount from the Value entry of the nested
		/// Storage dictionary.
		/// </summary>
		public void ExtractorDeserialize(ExtractorBuilding extractor, Dictionary<string, object> data) {
			BuildingDeserialize(extractor, data);
			object temp;
			object storage = null;
			if (data.TryGetValue(Fields56.Storage, out storage)) {
				try {
					if ((storage as Dictionary<string, object>).TryGetValue(Fields56.Value, out temp)) {
						extractor.storage.stored = Convert.ToInt64(temp);
					}
				} catch (Exception e) {
					GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
				}

			}
		}

		/// <summary>
		/// Factories reuse the extractor loader for their common fields and main storage, then
		/// restore their ingredient storages. The second ingredient is only read when the factory's
		/// resource uses two ingredients.
		/// </summary>
		public void FactoryDeserialize(FactoryBuilding factory, Dictionary<string, object> data) {
			ExtractorDeserialize(factory, data);
			object crafted = null;

			try {

				if (data.TryGetValue(Fields56.Crafted1, out crafted)) {
					CreateStorageFromData(factory, crafted as Dictionary<string, object>, factory.craftingAmount1);
				}
				if (factory.factoryResource.doubleIngredients) {

					if (data.TryGetValue(Fields56.Crafted2, out crafted)) {
						CreateStorageFromData(factory, crafted as Dictionary<string, object>, factory.craftingAmount2);
					}
				}
			} catch (Exception e) {
				GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
			}
		}

		/// <summary>
		/// Sets the stored amount only if the factory already has a storage of the saved type;
		/// other types are ignored.
		/// </summary>
		private void CreateStorageFromData(FactoryBuilding factory, Dictionary<string, object> data, long craftingAmount) {

			object temp = null;
			if (data.TryGetValue(Fields56.Type, out temp)) {
				try{
					ResourceType type = (ResourceType) Convert.ToInt32(temp);
					if (factory.factoryStorages.ContainsKey(type) && data.TryGetValue(Fields56.Value, out temp)) {
						factory.factoryStorages[type].stored = Convert.ToInt64(temp);
					}
				}catch(Exception e) {
					GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Launch pads read their own fields without BuildingDeserialize, so level, mode and name
		/// are not restored for them.
		/// </summary>
		public void LaunchPadDeserialize(LaunchPad launchPad, Dictionary<string, object> data) {
			object temp;
			
			if (data.TryGetValue(Fields56.Id, out temp)) {
				launchPad.id = Convert.ToInt32(temp);

				if (launchPad.id > Building.IDCOUNT) {
					Building.IDCOUNT = launchPad.id + 1;
				}
			}

			if (data.TryGetValue(Fields56.LastTimeStamp, out temp)) {
				launchPad.lastLaunch = new DateTime(Convert.ToInt64(temp));
			}

			if (data.TryGetValue(Fields56.Value, out temp)) {
				launchPad.rockets = Convert.ToInt64(temp);
			}
			if (data.TryGetValue(Fields56.Card, out temp)) {
				GameControl game = GameControl.game;
				game.cards.ActivateCard(launchPad, temp.ToString());
			}
		}

		/// <summary>
		/// Generic keys carry metropolis fields: Quantity2 is the experience, BoostMultiplier the
		/// tech boost, TechPoints the engineers and BoostTime the remaining upgrade time.
		/// </summary>
		public void MetropolisDeserialize(Metropolis metropolis, Dictionary<string, object> data) {
			object temp;
			
			if (data.TryGetValue(Fields56.Id, out temp)) {
				metropolis.id = Convert.ToInt32(temp);

				if (metropolis.id > Building.IDCOUNT) {
					Building.IDCOUNT = metropolis.id + 1;
				}
			}

			if (data.TryGetValue(Fields56.Friendliness, out temp)) {
				metropolis.friendliness = Convert.ToInt32(temp);
			}

			if (data.TryGetValue(Fields56.Name, out temp)) {
				metropolis.name = temp.ToString();
			}
			if (data.TryGetValue(Fields56.BaseLevel, out temp)) {
				metropolis.baseLevel = Mathf.Max(1, Convert.ToInt32(temp));
			}

			if (data.TryGetValue(Fields56.Quantity2, out temp)) {
				metropolis.xp = Convert.ToInt64(temp);
			}
			// A negative experience value, whether stored or left over, is replaced with 1000000.
			if (metropolis.xp < 0) {
				metropolis.xp = 1000000;
			}

			if (data.TryGetValue(Fields56.Level, out temp)) {
				metropolis.level = Mathf.Max(1, Convert.ToInt32(temp));
			}
			if (data.TryGetValue(Fields56.BoostMultiplier, out temp)) {
				metropolis.techBoost = Convert.ToInt32(temp);
			}
			if (data.TryGetValue(Fields56.TechPoints, out temp)) {
				metropolis.engineers = Convert.ToInt32(temp);
			}

			if (data.TryGetValue(Fields56.BoostTime, out temp)) {

				metropolis.upgradeTime = Convert.ToInt32(temp);

				// Any remaining upgrade time above zero marks the metropolis as upgrading.
				if (metropolis.upgradeTime > 0) {
					metropolis.upgrading = true;
				}
			}

			if (data.TryGetValue(Fields56.Type1, out temp)) {
				metropolis.factoryResource.ingredient1.type = (ResourceType) Convert.ToInt32(temp);
			}

			if (data.TryGetValue(Fields56.Card, out temp)) {
				GameControl game = GameControl.game;
				game.cards.ActivateCard(metropolis, temp.ToString());
			}

			if (data.TryGetValue(Fields56.Type2, out temp)) {
				metropolis.questsType = (MetropolisQuestsType) Convert.ToInt32(temp);
				
			}else{
				metropolis.questsType = metropolis.RandomQuestsType();
			}
			if (data.TryGetValue(Fields56.Quantity1, out temp)) {
				metropolis.factoryResource.ingredient1.quantity = Convert.ToInt32(temp);
				
				metropolis.factoryResource.ingredient1.quantityTotal = metropolis.factoryResource.ingredient1.quantity;
			}

			// The stored total overrides the one just set from Quantity1. Without it the total
			// equals the current quantity; for example, a quantity of 5 gives a total of 5.
			if (data.TryGetValue(Fields56.Storage, out temp)) {
				metropolis.factoryResource.ingredient1.quantityTotal = Convert.ToInt32(temp);
			} else {

				metropolis.factoryResource.ingredient1.quantityTotal = metropolis.factoryResource.ingredient1.quantity;
			}

			// The required experience is recalculated from the loaded base level using the values
			// of GameControl.game.map, then DataUpdated runs once every field is in place.
			metropolis.requieredXp = GameControl.game.map.mapValues.questValues.GetRequiredXP(metropolis.baseLevel);
			metropolis.DataUpdated();
		}

		/// <summary>
		/// The level is applied through SetLevel before the stored amount is set; the type is read
		/// last, and LoadSlots uses it as the slot key.
		/// </summary>
		public void StorageDeserialize(Storage storage, Dictionary<string, object> data) {

			object temp;

			if (data.TryGetValue(Fields56.Level, out temp)) {
				storage.SetLevel(Convert.ToInt32(temp));
			}
			if (data.TryGetValue(Fields56.Value, out temp)) {
				storage.stored = Convert.ToInt64(temp);
			}
			if (data.TryGetValue(Fields56.Type, out temp)) {
				storage.type = (ResourceType) Convert.ToInt32(temp);
			}
		}
	}
}
