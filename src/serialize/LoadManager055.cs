/*
 * Rebuilds a saved game in the 0.55 format from an already decoded root dictionary. Load reads
 * stats and creates the story map with its areas, then tiles, then buildings, applies saved money
 * values to the map, adds each area's city and launch pad, then trains, and finally restores task
 * mode. The private loaders share two static id tables, one for tiles and one for buildings, which
 * later steps use to turn saved ids back into live objects. Tiles must therefore be loaded before
 * anything placed on them, and buildings before train cargo that points at them. Both tables are
 * emptied at the end of Load.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.resources;
using meldenex.industry;
using meldenex.industry.transport;
using meldenex.utils;

namespace meldenex.serialize
{
    public class LoadManager055 {

        /// <summary>
        /// Version number for this format. SaveLoadManager picks this loader by matching the string
        /// "0.55", not by reading this field.
        /// </summary>
        public static float VER = 0.55f;

        /// <summary>
        /// Maps saved tile ids to the tiles created in this load. It is filled by LoadTiles and
        /// LoadRawTiles and read by every building loader, by the area pass for cities and launch
        /// pads, and by LoadTrains for routes, paths and cargo targets.
        /// </summary>
        private static Dictionary<int, Tile> idTiles = new Dictionary<int, Tile>();
        /// <summary>
        /// Maps saved building ids to buildings created by the factory, fabricator, extractor, city
        /// and launch pad steps. Its only reader is the cargo step in LoadTrains. Stations and
        /// tracks are not entered here, so cargo cannot resolve to them.
        /// </summary>
        private static Dictionary<int, Building> idBuildings = new Dictionary<int, Building>();

        /// <summary>
        /// Called at the end of Load so the next load starts with empty tables. An exception thrown
        /// out of Load before that point leaves the entries in place until Clear runs again.
        /// </summary>
        public static void Clear() {
            idTiles.Clear();
            idBuildings.Clear();
        }

        /// <summary>
        /// Expects GameControl.game to exist. Steps run in a fixed order because each one resolves
        /// ids that an earlier step registered. Missing top-level keys skip their step. Missing ids
        /// inside the building loaders are caught and logged there, but a missing id inside the
        /// area pass propagates out of Load.
        /// </summary>
        public static void Load(Dictionary<string, object> data) {
            GameControl game = GameControl.game;
            int i, j, col, row;
            // Seed used for the story map when the stats hold no seed entry.
            int mapSeed = 123;
            Tile tile;
            Dictionary<string, object> dict, dict2;
            object o, o2;
            List<object> list;
            Area area;

            // Kept as the current time unless stats exist and the root holds a saved timestamp.
            System.DateTime time = DateTime.Now;

            if (data.TryGetValue(Fields.Stats, out o)) {
                dict = o as Dictionary<string, object>;

                // gameData is deserialized before the map switch below reads gameData.mapType, so
                // the saved map type decides which branch runs.
                game.gameData.Deserialize(dict);
                // Each short key is optional and, when present, overwrites the Earth drill count
                // for the single resource type it is paired with. The value must be a boxed int,
                // or the cast throws.
                if (dict.TryGetValue("drw", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.RawWood] = (int)o2;
                }
                if (dict.TryGetValue("dcp", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.CopperOre] = (int)o2;
                }
                if (dict.TryGetValue("dcl", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.Coal] = (int)o2;
                }
                if (dict.TryGetValue("dwt", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.Water] = (int)o2;
                }
                if (dict.TryGetValue("dls", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.Limestone] = (int)o2;
                }
                if (dict.TryGetValue("dto", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.TinOre] = (int)o2;
                }
                if (dict.TryGetValue("dco", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.CrudeOil] = (int)o2;
                }
                if (dict.TryGetValue("dqu", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.Quartz] = (int)o2;
                }
                if (dict.TryGetValue("dgo", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.GalenaOre] = (int)o2;
                }
                if (dict.TryGetValue("dgl", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.Gold] = (int)o2;
                }
                if (dict.TryGetValue("dsu", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.Sulfur] = (int)o2;
                }
                if (dict.TryGetValue("dio", out o2)) {
                    game.gameData.drills[MapAreaType.Earth][ResourceType.IronOre] = (int)o2;
                }

                if (dict.TryGetValue(Fields.Seed, out o2)) {
                    mapSeed = (int)o2;
                }

                // The timestamp is read from the root dictionary, not from the stats, and is
                // interpreted as DateTime ticks. It is only looked up when a stats entry exists.
                if (data.TryGetValue(Fields.LastTimeStamp, out o2)) {
                    time = new System.DateTime(Convert.ToInt64(o2));
                }
            }

            Map map = null;
            MapType mapType = game.gameData.mapType;
            // Only the Story case creates and selects a map here. map is then taken from game.map
            // after SetMap has switched to Earth.
            switch (mapType) {
                case MapType.Story:
                    game.maps[MapAreaType.Earth] = new StoryMap(mapSeed, MapAreaType.Earth);
                    game.SetMap(MapAreaType.Earth, true);
                    map = game.map;
                    map.lastTimeStamp = time;
                    // First area pass: areas are created before any tile because both tile loaders
                    // add each tile to its area through GetAreaId.
                    if (data.TryGetValue(Fields.Areas, out o)) {
                        list = o as List<object>;
                        j = list.Count;
                        for (i = 0; i < j; i++) {
                            dict = list[i] as Dictionary<string, object>;

                            row = (int)dict[Fields.Row];
                            col = (int)dict[Fields.Col];

                            // The area is built at the saved row and col, and Deserialize then
                            // applies the rest of the saved area fields before it is registered on
                            // the map.
                            area = new Area(AreaType.MetropolisArea, 0, new Coords(row, col));
                            area.Deserialize(dict);
                            map.SetArea(area);
                        }
                    }
                    break;
                case MapType.FreePlay:
                    break;
            }

            // Marks the map as loading before any tile or building is added.
            map.SetLoading(true);

            // Two tile formats are accepted, and both may be present. Both register into idTiles,
            // so a raw tile with the same id as a full tile replaces its table entry.
            if (data.TryGetValue(Fields.Tiles, out o)) {
                LoadTiles(map, o as List<object>);
            }
            if (data.TryGetValue(Fields.RawTiles, out o)) {
                LoadRawTiles(map, o as string);
            }
            // Factories, fabricators and extractors are loaded before tracks and stations. Their
            // ids must be in idBuildings before LoadTrains resolves cargo.
            if (data.TryGetValue(Fields.Factories, out o)) {
                LoadFactories(map, o as List<Dictionary<string, object>>);
            }
            if (data.TryGetValue(Fields.Fabricators, out o)) {
                LoadFabricators(map, o as List<Dictionary<string, object>>);
            }
            if (data.TryGetValue(Fields.Extractors, out o)) {
                LoadExtractors(map, o as List<Dictionary<string, object>>);
            }
            if (data.TryGetValue(Fields.TrainTracks, out o)) {
                LoadTracks(map, o as string[]);
            }
            // Stations are placed here, but their trains are added later at the TrainStations step
            // below, after cities and launch pads exist.
            if (data.TryGetValue(Fields.TrainStations, out o)) {
                LoadStations(map, o as List<Dictionary<string, object>>);
            }
            // Second stats pass. Cash, keys and the other totals are applied after all buildings
            // are placed, so any change to these fields made during placement is overwritten by
            // the saved values.
            if (data.TryGetValue(Fields.Stats, out o)) {
                dict = o as Dictionary<string, object>;

                if (dict.TryGetValue(Fields.LifeTimeCash, out o)) {
                    map.lifeTimeCash = Convert.ToDouble(o);
                }
                if (dict.TryGetValue(Fields.RocketsLaunched, out o)) {
                    map.rocketsLaunched = Convert.ToDouble(o);
                }
                if (dict.TryGetValue(Fields.CashSession, out o)) {
                    map.cashSession = Convert.ToDouble(o);
                }
                if (dict.TryGetValue(Fields.Cash, out o)) {
                    map.cash = Convert.ToDouble(o);
                }
                if (dict.TryGetValue(Fields.CashSpecial, out o)) {
                    map.specialCash = Convert.ToDouble(o);
                }
                if (dict.TryGetValue(Fields.Keys, out o)) {
                    map.keys = Convert.ToInt32(o);
                }
            }

            MapType mapTypeSwitch = game.gameData.mapType;

            switch (mapTypeSwitch) {
                case MapType.Story:
                    if (data.TryGetValue(Fields.Areas, out o)) {
                        list = o as List<object>;
                        // Computed once before the loop, so every unexplored area gets the same
                        // level. For example, with unlockedAreas = 3 each unexplored area gets
                        // level 4.
                        int unlockAreas = map.unlockedAreas + 1;
                        j = list.Count;
                        for (i = 0; i < j; i++) {
                            dict = list[i] as Dictionary<string, object>;
                            // Looks up the area created in the first pass by its saved id. The
                            // city and launch pad that follow need idTiles, so this pass must come
                            // after the tile loaders.
                            area = map.GetAreaId((int)dict[Fields.Id]);
                            if (!area.explored) {
                                area.level = unlockAreas;
                                (map as StoryMap).SetUnlockBuildings(area);
                            }

                            // The city is attached to its area before LoadTask and AddBuilding
                            // run. UpdateBoost runs only after the city is on the map, and the
                            // city is then registered in idBuildings so cargo can target it.
                            if (dict.TryGetValue(Fields.Metropolis, out o2)) {
                                dict2 = o2 as Dictionary<string, object>;
                                tile = idTiles[(int)dict2[Fields.TileId]];
                                Metropolis metropolis = new Metropolis(tile);
                                metropolis.Deserialize(dict2);
                                area.AddMetropolis(metropolis);
                                metropolis.LoadTask(false);
                                map.AddBuilding(tile, metropolis, true);
                                area.UpdateBoost();
                                idBuildings[metropolis.id] = metropolis;
                            }
                            // A launch pad is rebuilt on its saved tile and registered in
                            // idBuildings, but it is not attached to the area the way a city is.
                            if (dict.TryGetValue(Fields.LaunchPad, out o2)) {
                                dict2 = o2 as Dictionary<string, object>;
                                tile = idTiles[(int)dict2[Fields.TileId]];
                                LaunchPad launchPad = new LaunchPad(tile);
                                launchPad.Deserialize(dict2);
                                map.AddBuilding(tile, launchPad, true);
                                idBuildings[launchPad.id] = launchPad;
                            }

                            // Runs for every listed area, after its city and launch pad (if any)
                            // have been added.
                            area.FriendlinessChanged();
                        }
                    }
                    break;
            }

            // Trains come last because their cargo resolves source and target through idBuildings,
            // which needs every building registered first.
            if (data.TryGetValue(Fields.TrainStations, out o)) {
                LoadTrains(map, o as List<Dictionary<string, object>>);
            }

            // Receives the whole root dictionary, not just the map's part.
            map.DeserializeFinalize(data);

            // The mode is set from the map type before deserializing, so the saved task data goes
            // to the provider for that mode.
            if (data.TryGetValue(Fields.TaskMode, out o)) {
                game.taskControl.SetMode(game.gameData.mapType);
                game.taskControl.Deserialize(o as Dictionary<string, object>);
            }

            // Recomputes available resources once, after everything is on the map.
            map.mapValues.UpdateAvailable(ResourceType.NULL);

            Clear();

            // Adds 12 crystals on every call to this loader, regardless of what the stats held.
            game.gameData.crystals += 12;
        }


        /// <summary>
        /// Each entry gives a tile type, row, col and area id. An optional nested dictionary under
        /// Fields.Type describes the tile's resource, and its own Fields.Type key holds the
        /// resource type.
        /// </summary>
        private static void LoadTiles(Map map, List<object> objList) {
            Dictionary<string, object> dict;
            int row, col;
            Dictionary<string, object> dict2;
            ResourceType rtype;
            Tile tile;
            int i, n = objList.Count;
            for (i = 0; i < n; i++) {
                dict = objList[i] as Dictionary<string, object>;
                TileType tt = (TileType)Convert.ToInt32(dict[Fields.TileType]);
                row = (int)dict[Fields.Row];
                col = (int)dict[Fields.Col];

                if (dict.ContainsKey(Fields.Type)) {
                    dict2 = dict[Fields.Type] as Dictionary<string, object>;
                    rtype = (ResourceType)Convert.ToInt32(dict2[Fields.Type]);
                    // The resource is created with amount 0, and Deserialize then fills in its
                    // saved values.
                    TileResource resource = new TileResource(rtype, 0);
                    resource.Deserialize(dict2);
                    tile = map.CreateTile(tt, new Coords(row, col), resource);
                } else {
                    tile = map.CreateTile(tt, new Coords(row, col), null);
                }
                // The tile reads its own saved fields after creation. It is keyed in idTiles by
                // the id it holds after this call.
                tile.Deserialize(dict);
                map.SetTile(tile);

                // The value stored under Fields.AreaType is used as an area id. That area must
                // already exist from the first area pass, or this line throws.
                map.GetAreaId((int)dict[Fields.AreaType]).AddTile(tile);
                idTiles[tile.id] = tile;
            }
        }

        /// <summary>
        /// Reads a flat comma-separated list with eight values per tile, in this order: id, area
        /// id, tile type, graphic variation, resource type, row, col, friendliness level. Integer
        /// division drops a trailing partial record; for example, 17 values give 2 tiles and the
        /// last value is ignored. A value that fails to parse throws out of Load, because this
        /// loader has no catch.
        /// </summary>
        private static void LoadRawTiles(Map map, string objList) {
            string[] data = objList.Split(',');
            int c, i, id, areaId, row, col, len, graphicVariation, friendlyLevel;
            TileType tt;
            ResourceType rtype;
            Tile tile;

            len = data.Length / 8;
            for (i = 0; i < len; i++) {
                c = i * 8;
                id = int.Parse(data[c]);
                areaId = int.Parse(data[c + 1]);
                tt = (TileType)Convert.ToInt32(data[c + 2]);
                graphicVariation = int.Parse(data[c + 3]);
                rtype = (ResourceType)Convert.ToInt32(data[c + 4]);
                row = int.Parse(data[c + 5]);
                col = int.Parse(data[c + 6]);
                friendlyLevel = int.Parse(data[c + 7]);

                // Raw tiles are created without a TileResource. Their resource type goes through
                // mapValues.SetBaseResource instead.
                tile = map.CreateTile(tt, new Coords(row, col), null);
                map.mapValues.SetBaseResource(tile, rtype);
                // The saved id replaces the one assigned at creation before the tile is added to
                // the map and to idTiles.
                tile.id = id;
                tile.graphicVariation = graphicVariation;
                tile.friendlinessLevel = friendlyLevel;

                map.SetTile(tile);

                map.GetAreaId(areaId).AddTile(tile);
                idTiles[tile.id] = tile;
            }
        }

        /// <summary>
        /// Entries are processed from last to first. A missing tile id or tech entry throws, is
        /// logged by the catch, and skips every entry not yet processed.
        /// </summary>
        private static void LoadFactories(Map map, List<Dictionary<string, object>> objs) {
            if (objs == null) return;
            try {
                int i;
                int n = objs.Count;
                Dictionary<string, object> dict;
                Tile tile;
                ResourceType type;
                Building building;
                for (i = n - 1; i >= 0; i--) {
                    dict = objs[i];

                    tile = idTiles[(int)dict[Fields.TileId]];
                    type = (ResourceType)Convert.ToInt32(dict[Fields.Type]);
                    // The tech entry for the factory is chosen by the saved resource type.
                    // CraftingResource then marks that same type on the tile.
                    building = new FactoryBuilding(tile, map.mapValues.techValues.resources[type]);
                    building.Deserialize(dict);
                    map.AddBuilding(tile, building, false);
                    tile.CraftingResource(type);
                    idBuildings[building.id] = building;
                }
            }
            catch (Exception e) {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Same pattern as LoadFactories, from last to first, with no resource type involved.
        /// Fabricators are registered in idBuildings for cargo.
        /// </summary>
        private static void LoadFabricators(Map map, List<Dictionary<string, object>> objs) {
            if (objs == null) return;
            try {
                int i, n = objs.Count;
                Dictionary<string, object> dict;
                Tile tile;
                Building building;
                for (i = n - 1; i >= 0; i--) {
                    dict = objs[i];

                    tile = idTiles[(int)dict[Fields.TileId]];
                    building = new Fabricator(tile);
                    building.Deserialize(dict);
                    map.AddBuilding(tile, building, false);
                    idBuildings[building.id] = building;
                }
            }
            catch (Exception e) {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        private static void LoadExtractors(Map map, List<Dictionary<string, object>> objs) {
            if (objs == null) return;
            try {
                int i, n = objs.Count;
                Dictionary<string, object> dict;
                Tile tile;
                ExtractorBuilding building;
                for (i = n - 1; i >= 0; i--) {
                    dict = objs[i];

                    tile = idTiles[(int)dict[Fields.TileId]];
                    // The tech entry is taken from the resource type of the tile itself, not from
                    // the saved dictionary, so the tile must carry a resource.
                    building = new ExtractorBuilding(tile, map.mapValues.techValues.resources[tile.resource.type]);
                    building.Deserialize(dict);
                    map.AddBuilding(tile, building, false);
                    idBuildings[building.id] = building;
                }
            }
            catch (Exception e) {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Each string holds a tile id and a building id, for example "412,9031" places tracks on
        /// tile 412 with id 9031. Tracks get no Deserialize call and are not entered in
        /// idBuildings.
        /// </summary>
        private static void LoadTracks(Map map, string[] objs) {
            if (objs == null) return;
            try {
                int i, n = objs.Length;
                string[] arr;
                Tile tile;
                Building building;
                for (i = 0; i < n; i++) {
                    arr = objs[i].Split(',');
                    tile = idTiles[int.Parse(arr[0])];
                    building = new TrainTracks(tile);
                    building.id = int.Parse(arr[1]);
                    map.AddBuilding(tile, building, false);
                }
            }
            catch (Exception e) {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Stations are rebuilt from last to first and placed on the map. LoadTrains later finds
        /// them through tile.building, not through idBuildings.
        /// </summary>
        private static void LoadStations(Map map, List<Dictionary<string, object>> objs) {
            if (objs == null) return;
            try {
                int i, n = objs.Count;
                Dictionary<string, object> dict;
                Tile tile;
                TrainStation station;
                for (i = n - 1; i >= 0; i--) {
                    dict = objs[i];

                    tile = idTiles[(int)dict[Fields.TileId]];
                    station = new TrainStation(tile);
                    station.Deserialize(dict);
                    map.AddBuilding(tile, station, false);
                }
            }
            catch (Exception e) {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Reads the same station list as LoadStations. Entries whose tile no longer holds a
        /// TrainStation are skipped. Each train is rebuilt inside its own try, so one bad train is
        /// logged and the rest still load. An error outside that inner try abandons the remaining
        /// stations.
        /// </summary>
        private static void LoadTrains(Map map, List<Dictionary<string, object>> objs) {
            if (objs == null) return;
            try {
                int i, n;
                int k, m, len;
                Tile tile;
                TrainStation station;
                int[] list;
                // These lists are reused for every train and cleared before each use, which is why
                // SetPath receives copies of them.
                List<Cargo> cargo = new List<Cargo>();
                List<TrainStation> trains = new List<TrainStation>();
                List<Tile> path = new List<Tile>();
                Dictionary<string, object> dict, dictTrain, dictCargo;
                object o, o2;
                List<Dictionary<string, object>> listCargo;
                Train train;
                Cargo crg;

                for (i = objs.Count - 1; i >= 0; i--) {
                    dict = objs[i];

                    tile = idTiles[(int)dict[Fields.TileId]];
                    if (tile.hasBuilding && tile.building is TrainStation) {
                        station = tile.building as TrainStation;
                    }
                    else {
                        continue;
                    }

                    if (dict.TryGetValue(Fields.Trains, out o)) {
                        List<Dictionary<string, object>> list2 = o as List<Dictionary<string, object>>;
                        // n is reused here as the index into the station's trains, with m holding
                        // their count.
                        for (m = list2.Count, n = 0; n < m; n++) {
                            dictTrain = list2[n];
                            // The train is attached to the station and the map before the inner
                            // try. A failure later on leaves it attached, but it is not passed to
                            // AddMapTrain.
                            train = new Train();
                            station.AddTrain(train);
                            map.AddTrain(train);
                            try {
                                trains.Clear();
                                // Route ids that do not point at a TrainStation tile are dropped,
                                // so trains holds only the stations that still exist.
                                if (dictTrain.TryGetValue(Fields.Route, out o2)) {
                                    list = o2 as int[];
                                    len = list.Length;
                                    for (k = 0; k < len; k++) {
                                        tile = idTiles[list[k]];
                                        if (tile.hasBuilding && tile.building is TrainStation) {
                                            trains.Add(tile.building as TrainStation);
                                        }
                                    }
                                }
                                path.Clear();
                                if (dictTrain.TryGetValue(Fields.Path, out o2)) {
                                    list = o2 as int[];
                                    len = list.Length;
                                    for (k = 0; k < len; k++) {
                                        path.Add(idTiles[list[k]]);
                                    }
                                }
                                // A path is set only when there is at least one path tile and at
                                // least one station. Otherwise the fallbacks after Deserialize
                                // apply.
                                if (path.Count >= 1 && trains.Count >= 1) {
                                    train.SetPath(new List<Tile>(path), new List<TrainStation>(trains));
                                    train.UpdateStops();
                                }

                                if (dictTrain.TryGetValue(Fields.Cargo, out o2)) {
                                    cargo.Clear();
                                    listCargo = o2 as List<Dictionary<string, object>>;
                                    len = listCargo.Count;
                                    for (k = 0; k < len; k++) {
                                        dictCargo = listCargo[k];
                                        crg = new Cargo();
                                        crg.Deserialize(dictCargo);
                                        // The cargo's target tile, source and target are resolved
                                        // through the id tables. An id that is missing throws and
                                        // ends this train's load in the inner catch.
                                        crg.targetTracks = idTiles[(int)dictCargo[Fields.TargetTracks]];
                                        crg.source = idBuildings[(int)dictCargo[Fields.Source]];
                                        crg.target = idBuildings[(int)dictCargo[Fields.Target]];
                                        cargo.Add(crg);
                                    }
                                    train.cargo.AddRange(cargo);
                                }

                                // Deserialize runs after the path and cargo are set, so the checks
                                // below see the train's saved state.
                                train.Deserialize(dictTrain);

                                // Chooses the train's current tile. With no path, it uses the
                                // first route station's tile, or else the first path tile. If
                                // pathI is a valid index, it uses path[pathI]; for example, pathI
                                // 3 on a 5-tile path gives path[3], while pathI 5 falls through to
                                // the station's tile.
                                if (!train.hasPath) {
                                    if (trains.Count > 0) {
                                        train.SetPath(null, new List<TrainStation>() { trains[0] });
                                        train.currenTile = train.station.tile;
                                    } else if (path.Count > 0) {
                                        train.currenTile = path[0];
                                    }
                                } else if (train.pathI != -1 && train.path.Count > train.pathI) {
                                    train.currenTile = train.path[train.pathI];
                                } else if (train.station != null) {
                                    train.currenTile = train.station.tile;
                                }

                                // Reached only when every earlier step for this train succeeded.
                                GameControl.game.AddMapTrain(train);
                            }
                            catch (Exception ex) {
                                // A failed train is reported several times, and the loop moves on
                                // to the next train.
                                Debug.LogError(ex.StackTrace);
                                GameControl.game.gameSparks.LogError(ex.Message, ex.StackTrace);
                                Debug.Log(ex.Message);
                                Debug.LogError(ex.Message);
                            }
                        }
                    }
                }
            }
            catch (Exception e) {
                // Errors outside the per-train try stop the remaining stations, and this catch
                // reports them.
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }
    }
}
