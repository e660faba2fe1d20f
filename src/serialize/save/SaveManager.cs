/*
 * Builds the Dictionary<string, object> trees that describe one planet map and its explored areas,
 * in three shapes: a local full copy (SaveMap), a full remote copy (SaveRemoteFull) and a remote
 * delta (SaveRemoteChanged). Each shape asks the map, its transfer, areas, tiles, buildings and
 * trains to Serialize themselves. The results are collected through the AddField helpers, which
 * drop null, empty-string and empty-dictionary values, so an absent key means nothing to store.
 * Remote shapes store bulky parts as Base64 of compressed JSON. The delta reads the changed flags
 * and clears them, and ClearChanged resets them after a full send.
 */
using System.Collections.Generic;
using meldenex.data;
using meldenex.data.location;
using meldenex.industry;
using meldenex.control;
using System;

namespace meldenex.serialize.save
{
    public class SaveManager
    {
        /// <summary>
        /// Keys each map by its planet number as a string, e.g. planet 0 under "0"; a map whose
        /// dictionary comes back null is left out.
        /// </summary>
        public static Dictionary<string, object> SaveAllMaps()
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            foreach (var map in GameControl.game.maps)
            {
                AddField(data, ((int)map.Key).ToString(), SaveMap(map.Value));
            }
            return data;
        }

        /// <summary>
        /// Local full copy with every part stored unencoded: "map" dynamic, "mpd" static, "trf"
        /// transfers, "trn" trains, "stg" storages, "ars" explored areas by id, and "lvr". Errors
        /// are logged and rethrown, so callers never get a partial dictionary.
        /// </summary>
        public static Dictionary<string, object> SaveMap(Map map)
        {
            if (map == null)
                return null;
            Dictionary<string, object> data = new Dictionary<string, object>();
            try
            {
                object objs;
                map.Serialize(SerializeType.Dynamic, out objs);
                AddField(data, "map", objs);
                map.Serialize(SerializeType.Static, out objs);
                AddField(data, "mpd", objs);
                map.transfer.Serialize(SerializeType.Static, out objs);
                AddField(data, "trf", objs);
                AddField(data, "trn", SerializeTrains(map));
                AddField(data, "stg", SerializeStorages(map));
                Dictionary<string, object> areaData = new Dictionary<string, object>();
                foreach (var area in map.idAreas)
                {
                    // Unexplored areas are not written at all.
                    if (area.Value.explored)
                    { 
                        AddField(areaData, area.Value.id.ToString(), SerializeAreaFull(map, area.Value));
                    }
                }
                AddField(data, "ars", areaData);
                AddField(data, "lvr", VER);
            }
            catch (Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                throw;
            }
            return data;
        }



        private static Dictionary<string, object> SerializeAreaFull(Map map, Area area)
        {
            Dictionary<string, object> areaData = new Dictionary<string, object>();
            object objs;
            area.Serialize(SerializeType.Static, out objs);
            AddField(areaData, "ara", objs);
            AddField(areaData, "tls", SerializeTiles(area, SerializeType.Static));
            AddField(areaData, "dep", SerializeTiles(area, SerializeType.Dynamic));
            AddField(areaData, "trs", SerializeTracks(area));
            AddField(areaData, "bst", SerializeBuildings(area));
            AddField(areaData, "bdy", SerializeBuildingsDynamic(area));

            return areaData;
        }

        /// <summary>
        /// Clears changed flags in base objects. Normally after saving.
        /// </summary>
        public static void ClearChanged(Map map)
        {
            map.staticChanged = false;
            map.depositsChanged = false;
            map.transfer.transfersChanged = false;
            map.trainsChanged = false;
            foreach (var area in map.idAreas)
            {
                area.Value.ClearChanged();
            }
        }

        /// <summary>
        /// Saves to dictionary objects only the changes.
        /// base.changed
        /// </summary>
        public static void SaveRemoteChanged(Dictionary<string, object> data, Map map)
        {
            if (map == null)
                return;
            try
            {
                // Keys carry the planet number and a dot, e.g. planet 2 gives "2.mpd", and areas
                // nest further as "2.ars.<id>.tls" in SerializeAreaChanged.
                string _pathStart = (int)map.planet + ".";
                object objs;
                if (map.staticChanged)
                {
                    map.Serialize(SerializeType.Static, out objs);
                    AddField(data, _pathStart + "mpd", objs);
                }

                // The dynamic map state and the storages are written on every call regardless of
                // flags.
                map.Serialize(SerializeType.Dynamic, out objs);
                AddFieldEncoded(data, _pathStart + "map", objs);

                if (map.transfer.transfersChanged)
                {
                    map.transfer.Serialize(SerializeType.Static, out objs);
                    AddField(data, _pathStart + "trf", objs);
                }
                if (map.trainsChanged)
                    AddFieldEncoded(data, _pathStart + "trn", SerializeTrains(map));
                AddFieldEncoded(data, _pathStart + "stg", SerializeStorages(map));
                foreach (var area in map.idAreas)
                {
 	                if (area.Value.explored)
                    {
	                    SerializeAreaChanged(_pathStart, data, map, area.Value);
	                }
                }
                // The version keys have no planet prefix, so one record holds a single "ver" and
                // "lvr".
                AddField(data, "ver", VERSION.VER);
                AddField(data, "lvr", VER);
                // Map flags are cleared only after every part is written. An exception skips this,
                // is logged and is not rethrown, so the map-level flags stay set for the next
                // call.
                ClearChanged(map);
            }
            catch (Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Writes one explored area's changed parts. Deposits follow the map-wide depositsChanged
        /// flag, so one deposit change writes "dep" for every explored area. The area clears its
        /// own flags here, and an exception is logged and rethrown to SaveRemoteChanged.
        /// </summary>
        private static void SerializeAreaChanged(string mapId, Dictionary<string, object> data, Map map, Area area)
        {
            try
            {
                string _pathStart = mapId + "ars." + area.id + ".";
                if (area.areasChanged)
                {
                    object objs;
                    area.Serialize(SerializeType.Static, out objs);
                    AddField(data, _pathStart + "ara", objs);
                }
                if (area.tilesChanged)
                    AddFieldEncoded(data, _pathStart + "tls", SerializeTiles(area, SerializeType.Static));
                if (map.depositsChanged)
                    AddFieldEncoded(data, _pathStart + "dep", SerializeTiles(area, SerializeType.Dynamic));
                if (area.tracksChanged)
                    AddFieldEncoded(data, _pathStart + "trs", SerializeTracks(area));
                if (area.buildingsStaticChanged)
                    AddFieldEncoded(data, _pathStart + "bst", SerializeBuildings(area));
                if (area.buildingsDynChanged)
                    AddFieldEncoded(data, _pathStart + "bdy", SerializeBuildingsDynamic(area));
                area.ClearChanged();
            }
            catch (Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Saves everything into a dictionary, to be sent as data saveobject to gamesparks. It does not save the dictionary.
        /// </summary>
        public static void SaveRemoteFull(Dictionary<string, object> data, Map map)
        {
            if (map == null)
                return;
            try
            {
                // Unlike SaveRemoteChanged, keys are unprefixed and no flags are cleared;
                // SaveMapRemoteFull clears them after sending.
                AddField(data, "ver", VERSION.VER);
                AddField(data, "lvr", VER);
                object objs;
                map.Serialize(SerializeType.Static, out objs);
                AddField(data, "mpd", objs);
                map.Serialize(SerializeType.Dynamic, out objs);
                AddFieldEncoded(data, "map", objs);
                map.transfer.Serialize(SerializeType.Static, out objs);
                AddField(data, "trf", objs);
                AddFieldEncoded(data, "trn", SerializeTrains(map));
                AddFieldEncoded(data, "stg", SerializeStorages(map));
                Dictionary<string, object> areaData = new Dictionary<string, object>();
                foreach (var area in map.idAreas)
                {
                    if (area.Value.explored)
                    {
                        AddField(areaData, area.Value.id.ToString(), SerializeAreaRemoteFull(map, area.Value));
                    }
                }
                AddField(data, "ars", areaData);
            }
            catch (Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                throw;
            }
        }

        /// <summary>
        /// Used in remote saves. Uses Base64String formatting.
        /// </summary>
        private static Dictionary<string, object> SerializeAreaRemoteFull(Map map, Area area)
        {
            Dictionary<string, object> areaData = new Dictionary<string, object>();
            object objs;
            area.Serialize(SerializeType.Static, out objs);
            // Only the area's own static data stays unencoded; tiles, deposits, tracks and
            // buildings are Base64 strings.
            AddField(areaData, "ara", objs);
            AddFieldEncoded(areaData, "tls", SerializeTiles(area, SerializeType.Static));
            AddFieldEncoded(areaData, "dep", SerializeTiles(area, SerializeType.Dynamic));
            AddFieldEncoded(areaData, "trs", SerializeTracks(area));
            AddFieldEncoded(areaData, "bst", SerializeBuildings(area));
            AddFieldEncoded(areaData, "bdy", SerializeBuildingsDynamic(area));

            return areaData;
        }

        /// <summary>
        /// Returns a list of all the buildings storages
        /// </summary>
        private static List<object> SerializeStorages(Map map)
        {
            // Order is extractors, then factories, then warehouses. Empty results are skipped, so
            // a list index does not identify a fixed building.
            List<object> list = new List<object>();
            object objs;
            for (int i = 0; i < map.extractorsBuildings.Count; i++)
            {
                map.extractorsBuildings[i].Serialize(SerializeType.Storage, out objs);
                AddListField(list, objs);
            }
            for (int i = 0; i < map.factoryBuildings.Count; i++)
            {
                map.factoryBuildings[i].Serialize(SerializeType.Storage, out objs);
                AddListField(list, objs);
            }
            for (int i = 0; i < map.warehouseBuildings.Count; i++)
            {
                map.warehouseBuildings[i].Serialize(SerializeType.Storage, out objs);
                AddListField(list, objs);
            }
            return list;
        }

        /// <summary>
        /// Saves a list of tile objs - static or dynamic.
        /// </summary>
        /// <param name="area"></param>
        /// <param name="stype"></param>
        private static List<object> SerializeTiles(Area area, SerializeType stype)
        {
            List<object> list = new List<object>();
            {
                object objs;
                for (int ti = 0; ti < area.tiles.Count; ti++)
                {
                    area.tiles[ti].Serialize(stype, out objs);
                    AddListField(list, objs);
                }
            }
            return list;
        }

        /// <summary>
        /// Saves area tracks. Returns null if none.
        /// </summary>
        private static int[] SerializeTracks(Area area)
        {
            int i;
            int tcount = area.tracks.Count;
            if (tcount > 0)
            {
                List<int> tids = new List<int>();
                for (i = 0; i < tcount; i++)
                {
                    if (area.tracks[i] is TrainStation)
                        continue;// -- ignore train stations
                    tids.Add(area.tracks[i].tile.id);
                }
                if (tids.Count > 0)
                    return tids.ToArray();
            }
            return null;
        }

        /// <summary>
        /// Saves static data for area buildings. Dict[BuildingType] = obj[]
        /// </summary>
        private static object SerializeBuildings(Area area)
        {
            Dictionary<int, List<object>> objs = new Dictionary<int, List<object>>();
            {
                object serData;
                Building building;
                for (int bi = 0; bi < area.buildings.Count; bi++)
                {
                    building = area.buildings[bi];
                    if (building.type == BuildingType.Tracks)
                        continue;
                    building.Serialize(SerializeType.Static, out serData);
                    AddBuilding(objs, building.type, serData);
                }
            }
            return objs;
        }

        /// <summary>
        /// Saves dynamic data for area buildings. obj[]
        /// </summary>
        private static object SerializeBuildingsDynamic(Area area)
        {
            List<object> objs = new List<object>();
            {
                object serData;
                Building building;
                for (int bi = 0; bi < area.buildings.Count; bi++)
                {
                    building = area.buildings[bi];
                    if (building.type == BuildingType.Tracks)
                        continue;
                    building.Serialize(SerializeType.Dynamic, out serData);
                    AddListField(objs, serData);
                }
            }
            return objs;
        }

        /// <summary>
        /// Saves all train objs
        /// </summary>
        public static List<object> SerializeTrains(Map map)
        {
            object tdata;
            int trainCount = map.trains.Count;
            // Unlike the other list builders, this adds every train's result, null or empty
            // included.
            List<object> objs = new List<object>(trainCount);
            for (int i = 0; i < trainCount; i++)
            {
                map.trains[i].Serialize(SerializeType.Static, out tdata);
                objs.Add(tdata);
            }
            return objs;
        }

        #region AddField

        /// <summary>
        /// Uses the same empty-value checks as AddField. A type's list is created on its first kept
        /// value, so types with no data get no key.
        /// </summary>
        private static void AddBuilding(Dictionary<int, List<object>> objs, BuildingType type, object value)
        {
            if (value == null)
                return;
            if (value is string && string.IsNullOrEmpty(value as string))
                return;
            if (value is Dictionary<string, object> && ((value as Dictionary<string, object>).Count == 0))
                return;
            List<object> dataType;
            if (!objs.TryGetValue((int)type, out dataType))
            {
                dataType = new List<object>();
                objs[(int)type] = dataType;
            }
            dataType.Add(value);
        }

        /// <summary>
        /// Overwrites an existing key; the three skip checks are repeated in each helper below.
        /// </summary>
        private static void AddField(Dictionary<string, object> data, string field, object value)
        {
            if (value == null)
                return;
            if (value is string && string.IsNullOrEmpty(value as string))
                return;
            if (value is Dictionary<string, object> && ((value as Dictionary<string, object>).Count == 0))
                return;
            data[field] = value;
        }

        private static void AddListField(List<object> data, object value)
        {
            if (value == null)
                return;
            if (value is string && string.IsNullOrEmpty(value as string))
                return;
            if (value is Dictionary<string, object> && ((value as Dictionary<string, object>).Count == 0))
                return;
            data.Add(value);
        }

        /// <summary>
        /// Stores ObjectToBase64(value), which is JSON, ASCII bytes, LZF, then Base64;
        /// SaveDataManager.ProcessEncodedStringJSON turns it back.
        /// </summary>
        private static void AddFieldEncoded(Dictionary<string, object> data, string field, object value)
        {
            if (value == null)
                return;
            if (value is string && string.IsNullOrEmpty(value as string))
                return;
            if (value is Dictionary<string, object> && ((value as Dictionary<string, object>).Count == 0))
                return;
            data[field] = SaveDataManager.ObjectToBase64(value);
        }
        #endregion

        /// <summary>
        /// Written as "lvr"; SaveDataManager loads a save directly only when its lvr equals this
        /// value, while 0.56 saves take the migration route.
        /// </summary>
        public static float VER = 0.57f;

    }
}
