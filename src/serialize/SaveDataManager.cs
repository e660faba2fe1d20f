/*
 * Moves whole-game saves between the running game, device storage in ObscuredPrefs and the
 * GameSparks save calls. Each save path turns game data and maps into Dictionary<string, object>
 * trees and encodes them as JSON. Stored bytes are that JSON LZF-compressed, and stored strings
 * are those bytes in Base64; each load path runs the same chain backwards. Loading picks a route
 * by the "lvr" version number: an exact match with SaveManager.VER goes through
 * LoadGameRemoteFull, while 0.56 data goes through LoadManager56 and is then re-saved in the
 * per-planet layout. Game data must be deserialized before maps are loaded, because its maxMap
 * bounds the map loop.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using meldenex.control;
using meldenex.data;
using meldenex.data.location;
using meldenex.serialize.load;
using meldenex.serialize.save;
using CodeStage.AntiCheat.ObscuredTypes;

namespace meldenex.serialize
{

    public class SaveDataManager
    {
        /// <summary>
        /// Coroutine that uploads the game data first and then each loaded planet map from Earth
        /// through maxMap as a separate SaveGame call, pausing on the shared wait between calls.
        /// Each map record gets its planet number as the id, e.g. planet 2 is sent with mapID "2".
        /// Once all are sent the unnumbered "map" pref is deleted, so LoadLocal stops taking its
        /// 0.56 branch.
        /// </summary>
        public static IEnumerator SaveGameRemoteFull()
        {
            yield return wait;
            Dictionary<string, object> saveData = new Dictionary<string, object>();
            AddGameDataRemoteSave(saveData);
            string mapData = ToJSON(saveData);
            GameControl.game.gameSparks.SaveGame(mapData, false);
            yield return wait;

            for (int i = (int)Planet.Earth; i <= (int)GameControl.game.gameData.maxMap; i++)
            {
                Map map;
                if (GameControl.game.maps.TryGetValue((Planet)i, out map))
                {
                    SaveMapRemoteFull(map, "" + i);
                    yield return wait;
                }
            }
            if (ObscuredPrefs.HasKey("map"))
            {
                ObscuredPrefs.DeleteKey("map");
            }

            yield return wait;
        }

        /// <summary>
        /// Shared by every coroutine here; one instance can be yielded repeatedly, and each yield
        /// pauses about five seconds of scaled game time.
        /// </summary>
        static WaitForSeconds wait = new WaitForSeconds(5);

        /// <summary>
        /// Sends one map in full under its own id, then clears the map's changed flags so the next
        /// SaveGameRemote sends only later edits.
        /// </summary>
        public static void SaveMapRemoteFull(Map map, string mapID)
        {
            Dictionary<string, object> saveData = new Dictionary<string, object>();
            MapDataRemote(saveData, map, true);
            string mapData = ToJSON(saveData);
            GameControl.game.gameSparks.SaveGame(mapData, true, mapID);
            SaveManager.ClearChanged(map);
        }

        /// <summary>
        /// Sends one record holding only the current map's flagged changes, under keys prefixed
        /// with its planet number, together with the game data; SaveRemoteChanged clears the flags
        /// itself.
        /// </summary>
        public static void SaveGameRemote()
        {
            Dictionary<string, object> saveData = new Dictionary<string, object>();
            MapDataRemote(saveData, GameControl.game.map, false);
            AddGameDataRemoteSave(saveData);
            string mapData = ToJSON(saveData);
            GameControl.game.gameSparks.SaveGame(mapData, false);
        }

        /// <summary>
        /// A version of 0 is rejected outright; any other value must equal SaveManager.VER exactly,
        /// so 0.56 is not compatible and takes the migration branch in StartLoadingFromString.
        /// </summary>
        private static bool IsVersionCombatible(float loaderversion)
        {
            return loaderversion != 0 && loaderversion == SaveManager.VER;
        }

        /// <summary>
        /// True when either the game data key "gmd" or the single 0.56-layout "map" record exists;
        /// per-planet "map"+n keys alone do not count.
        /// </summary>
        public static bool hasSaved
        {
            get { return ObscuredPrefs.HasKey("gmd") || ObscuredPrefs.HasKey("map"); }
        }

        #region Save

        /// <summary>
        /// Writes the local save: game data to "gmd", the map to "map" plus its planet number
        /// (planet 1 goes to "map1"), the loader version to "lvr" and play seconds to "sts". If
        /// building the map dictionary throws, the error is logged and none of these keys is
        /// written, so they keep their previous values.
        /// </summary>
        public static void SaveMap(Map map = null)
        {
            if (map == null) map = GameControl.game.map;
            Dictionary<string, object> mapdata;
            try
            {
                mapdata = SaveManager.SaveMap(map);
            }
            catch (System.Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                return;
            }
            object serData;
            GameControl.game.gameData.Serialize(SerializeType.Static, out serData);

            ObscuredPrefs.SetByteArray("gmd", ObjectToBytes(serData));
            ObscuredPrefs.SetByteArray("map" + (int)map.planet, ObjectToBytes(mapdata));
            ObscuredPrefs.SetFloat("lvr", SaveManager.VER);
            ObscuredPrefs.SetLong("sts", GameControl.game.gameData.PlaySeconds());
        }

        #endregion

        #region Remote

        /// <summary>
        /// full=true writes every part of the map under unprefixed keys; false writes only flagged
        /// changes under "&lt;planet&gt;." keys and clears the flags.
        /// </summary>
        public static void MapDataRemote(Dictionary<string, object> objectData, Map map, bool full)
        {
            if (full)
                SaveManager.SaveRemoteFull(objectData, map);
            else
                SaveManager.SaveRemoteChanged(objectData, map);
        }

        /// <summary>
        /// Adds game data as Base64 of LZF-compressed JSON under "gmd" and play seconds under
        /// "sts". Dictionary.Add throws if either key already exists, so call this once per
        /// dictionary.
        /// </summary>
        public static void AddGameDataRemoteSave(Dictionary<string, object> objectData)
        {
            object serData;
            GameControl.game.gameData.Serialize(SerializeType.Static, out serData);
            objectData.Add("gmd", ObjectToBase64(serData));
            objectData.Add("sts", GameControl.game.gameData.PlaySeconds());
        }

        #endregion

        #region Load

        /// <summary>
        /// Without the "map" key the numbered layout is read; with it, the whole save is treated as
        /// version 0.56 data and migrated.
        /// </summary>
        public static IEnumerator LoadLocal()
        {
            if (!ObscuredPrefs.HasKey("map"))
            {
                try
                {
                    // Game data goes first because it sets maxMap, which bounds the loop below,
                    // and tutorialStep. A failure here is logged and loading continues with the
                    // current gameData values.
                    GameControl.game.gameData.Deserialize(ProcessBytesJSON(ObscuredPrefs.GetByteArray("gmd")), SerializeType.Static);
                }
                catch (System.Exception e)
                {
                    GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
                }

                // Planets with no stored key are skipped; each present one is loaded to completion
                // before the next starts.
                for (int i = (int)Planet.Earth; i <= (int)GameControl.game.gameData.maxMap; i++)
                {
                    if (ObscuredPrefs.HasKey("map" + i))
                    {
                        yield return LoadManager.LoadMap((Planet)i, ProcessBytesJSON(ObscuredPrefs.GetByteArray("map" + i)) as Dictionary<string, object>);
                    }
                }
                // Runs after all maps are loaded so the tutorial index and MapLoaded see the
                // finished state.
                GameControl.game.taskControl.tutorialSteps.SetTaskIndex(GameControl.game.gameData.tutorialStep);
                GameControl.game.MapLoaded();
                yield return wait;
            }
            else
            {
                // The 0.56 route re-saves every map under "map"+n keys but leaves the "map" key in
                // place, so this branch is taken again on the next launch.
                StartLoadingFromString(0.56f, ProcessBytesJSON(ObscuredPrefs.GetByteArray("map")) as Dictionary<string, object>);
                Debug.Log("OldLocalSave");
                yield return wait;
            }
        }

        /// <summary>
        /// Applies a full save: Base64 game data under "gmd", then each planet from Earth through
        /// Asteroids stored under its number as the key. maxMap is only raised, never lowered: if
        /// it is 1 and key "3" is loaded, it becomes 3.
        /// </summary>
        public static IEnumerator LoadGameRemoteFull(Dictionary<string, object> saveData)
        {
            object data;
            if (saveData.TryGetValue("gmd", out data))
            {
                GameControl.game.gameData.Deserialize(ProcessEncodedStringJSON(data as string), SerializeType.Static);
            }
            for (int i = (int)Planet.Earth; i <= (int)Planet.Asteroids; i++)
            {
                if (saveData.TryGetValue(i.ToString(), out data))
                {
                    yield return LoadManager.LoadRemote((Planet)i, data as Dictionary<string, object>);
                    if ((int)GameControl.game.gameData.maxMap < i)
                    {
                        GameControl.game.gameData.maxMap = (Planet)i;
                    }
                }
            }
            GameControl.game.taskControl.tutorialSteps.SetTaskIndex(GameControl.game.gameData.tutorialStep);
            GameControl.game.MapLoaded();
            yield return wait;
        }

        /// <summary>
        /// Accepts a save string in one of three shapes, tried in order: JSON with "lvr" at the
        /// top, JSON whose "0" entry holds "lvr", or Base64 of LZF-compressed JSON with a top-level
        /// "lvr". Any exception from the JSON attempts, including a "0" entry that is not a
        /// dictionary, falls through to the Base64 attempt. If that also fails, the player sees an
        /// alert.
        /// </summary>
        public static void LoadFromStringFull(string sdata)
        {
            try
            {
                object loaderversion;
                Dictionary<string, object> saveData;
                try
                {
                    saveData = FromJSON(sdata) as Dictionary<string, object>;
                    if (saveData == null) throw new System.Exception("Probably old save!");
                    if (saveData.TryGetValue("lvr", out loaderversion))
                    {
                        // The version may arrive as any number type, so it is converted through
                        // its string form.
                        StartLoadingFromString(System.Convert.ToSingle(loaderversion.ToString()), saveData);
                        return;
                    }
                    else if (saveData.TryGetValue("0", out loaderversion))
                    {
                        Dictionary<string, object> earthMap = loaderversion as Dictionary<string, object>;
                        if (earthMap.TryGetValue("lvr", out loaderversion))
                        {
                            StartLoadingFromString(System.Convert.ToSingle(loaderversion.ToString()), saveData);
                            return;
                        }
                        throw new System.Exception("Probably old save!");
                    }
                    else throw new System.Exception("Probably old save!");
                }
                catch (System.Exception)
                {
                    try
                    {
                        // The text is not a JSON object, so it is decoded as the byte format used
                        // for stored fields.
                        saveData = ProcessBytesJSON(System.Convert.FromBase64String(sdata)) as Dictionary<string, object>;
                        if (saveData == null || !saveData.TryGetValue("lvr", out loaderversion))
                        {
                            throw new System.Exception("Can't load save!");
                        }
                        StartLoadingFromString(System.Convert.ToSingle(loaderversion.ToString()), saveData);
                    }
                    catch (System.Exception)
                    {
                        GameControl.game.uiGame.ShowAlert("Error loading map!");
                    }
                }
            }
            catch (System.Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        /// <summary>
        /// Routes by version. A value equal to SaveManager.VER starts LoadGameRemoteFull as a
        /// coroutine, so this method returns before loading ends. 0.56 runs LoadManager56
        /// synchronously. 0 shows an alert, and any other value throws and is only logged.
        /// </summary>
        private static void StartLoadingFromString(float loaderVer, Dictionary<string, object> data)
        {
            try
            {
                if (IsVersionCombatible(loaderVer))
                {
                    GameControl.game.StartCoroutine(LoadGameRemoteFull(data));
                }
                else if (loaderVer != 0) switch (loaderVer.ToString(System.Globalization.CultureInfo.InvariantCulture))
                    {
                        case "0.56":
                            LoadManager56 loader56 = new LoadManager56();
                            loader56.Load(data);
                            for (int i = (int)Planet.Earth; i <= (int)GameControl.game.gameData.maxMap; i++)
                            {
                                Dictionary<string, object> mapData;
                                Map map;
                                if (GameControl.game.maps.TryGetValue((Planet)i, out map))
                                {
                                    // Each migrated map is saved at once in the current layout
                                    // under "map"+i, so later LoadLocal calls can read it through
                                    // the numbered path.
                                    mapData = SaveManager.SaveMap(map);
                                    byte[] newMap = ObjectToBytes(mapData);
                                    ObscuredPrefs.SetByteArray("map" + i, newMap);
                                }
                            }
                            GameControl.game.MapLoaded();
                            break;
                        default:
                            throw new System.Exception("Invalid save data version!");
                    }
                else
                    GameControl.game.uiGame.ShowAlert("Error loading map!");
            }
            catch (System.Exception e)
            {
                GameControl.game.gameSparks.LogError(e.Message, e.StackTrace);
            }
        }

        #endregion

        #region JSON

        /// <summary>
        /// Callers cast the result with as, so any value that is not a JSON object gives them null.
        /// </summary>
        public static object FromJSON( string data)
        {
            return Tiny.JsonParser.ParseValue(data);
        }

        public static string ToJSON(object data)
        {
            return Tiny.Json.Encode(data);
        }

        public static byte[] ObjectToBytes(object data)
        {
            // Stored byte form is JSON text, ASCII-encoded, then LZF-compressed, and
            // ProcessBytesJSON reverses each step. Encoding.ASCII replaces characters above 127
            // with '?'.
            return LZF_Compress.Compress(Encoding.ASCII.GetBytes(ToJSON(data)));
        }

        /// <summary>
        /// Text form of the same bytes, used for "gmd" and for every value written by SaveManager's
        /// AddFieldEncoded.
        /// </summary>
        public static string ObjectToBase64(object data)
        {
            return System.Convert.ToBase64String(ObjectToBytes(data));
        }

        public static object ProcessEncodedStringJSON(string sdata)
        {
            return ProcessBytesJSON(System.Convert.FromBase64String(sdata));
        }

        public static object ProcessBytesJSON(byte[] bdata)
        {
            return FromJSON(Encoding.ASCII.GetString(LZF_Decompress.Decompress(bdata)));
        }
        #endregion
    }
}
