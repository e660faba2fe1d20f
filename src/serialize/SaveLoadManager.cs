/*
 * Saves the game as LZF-compressed JSON in ObscuredPrefs and loads it back, choosing a loader from
 * the stored version numbers. Save writes the Earth map, the Mars map when present, stats, task
 * mode and two version numbers. LoadData parses with Tiny.Json first and falls back to
 * FullSerializer. It then dispatches to LoadManager, LoadManager055 or a new game, and any failure
 * in that step retries LoadManager.Load before starting a new game.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine;

using meldenex.control;
using meldenex.data;
using meldenex.utils;


namespace meldenex.serialize
{
    public class SaveLoadManager {
        
        /// <summary>
        /// A loader version of 0 is compatible only with save version 0.64. Any other loader
        /// version must equal LoadManager.VER. For example, (0.64, 0) gives true, while (0.64,
        /// 0.55) gives false unless LoadManager.VER is 0.55.
        /// </summary>
        private static bool IsVersionCombatible(float version, float loaderversion) {
            if (loaderversion == 0)
            {
                if (version == 0.64f)
                {
                    return true;
                }
            }
            else
            {
                return loaderversion == LoadManager.VER;
            }

            return false;
        }

        /// <summary>
        /// True only when both the map bytes and the version key are stored.
        /// </summary>
        public static bool hasSaved {
            get {
                if (!ObscuredPrefs.HasKey(Fields.Map))
                    return false;
                return ObscuredPrefs.HasKey(Fields.Version);
            }
        }

        /// <summary>
        /// After Save this holds the Base64 form of the compressed bytes, which is the form
        /// LoadFromString accepts.
        /// </summary>
        public static string SaveString = string.Empty;


        public static void Save() {
            GameControl game = GameControl.game;
            Dictionary<string, object> rootDict = new Dictionary<string, object>();
            rootDict.Add(Fields.Earth, game.maps[MapAreaType.Earth].Serialize());
            if (game.maps.ContainsKey(MapAreaType.Mars))
            {
                rootDict.Add(Fields.Mars, game.maps[MapAreaType.Mars].Serialize());
            }
            rootDict.Add(Fields.Stats, game.gameData.Serialize());
            rootDict.Add(Fields.TaskMode, game.taskControl.Serialize());
            rootDict.Add(Fields.Version, 0.64f);
            rootDict.Add(Fields.LoaderVersion, LoadManager.VER);

            // The JSON text is kept only until the compressed bytes replace it with their Base64
            // form below.
            SaveString = Tiny.Json.Encode(rootDict, false);

            byte[] bytes = LZF_Compress.Compress(Encoding.ASCII.GetBytes(SaveString));
            SaveString = Convert.ToBase64String(bytes);
            ObscuredPrefs.SetByteArray(Fields.Map, bytes);
            ObscuredPrefs.SetFloat(Fields.Version, 0.64f);
            // Cash and play seconds are also stored as separate prefs, outside the compressed map
            // data.
            ObscuredPrefs.SetString(Fields.Cash, Formater.FormatNumber(game.maps[MapAreaType.Earth].cash, true));
            ObscuredPrefs.SetLong(Fields.StartTimeStamp, game.gameData.PlaySeconds());
        }

        public static void Load() {
            LoadData(ObscuredPrefs.GetByteArray(Fields.Map));
        }

        public static void LoadFromString(string sdata) {
            LoadData(Convert.FromBase64String(sdata));
        }

        private static void LoadData(byte[] bdata) {
            Dictionary<string, object> data = null;
            object o;
            float version, loaderVersion;
            try {
                data = ObjectLoader.ProcessBytesJSON(bdata);

                if (data == null || !data.ContainsKey(Fields.Version)) {
                    throw new Exception("Probably old save file!");
                }
                // A Version value that is a dictionary carrying a "$type" key is rejected, so that
                // save is handled by the FullSerializer path in the catch below.
                var obj = data[Fields.Version] as Dictionary<string, object>;
                if (obj != null && obj.ContainsKey("$type"))
                {
                    throw new Exception("Probably old save file!");
                }
                // Tiny.Json yields numbers as double, so they are cast through double to float.
                // The FullSerializer path below casts directly to float.
                version = (float)(data.TryGetValue(Fields.Version, out o) ? (double)o : ObscuredPrefs.GetFloat(Fields.Version));
                loaderVersion = (float)(data.TryGetValue(Fields.LoaderVersion, out o) ? (double)o : 0);
            }
            catch (Exception) {
                try {
                    data = ObjectLoader.ProcessBytesFS(bdata);

                    if (data == null || !data.ContainsKey(Fields.Version)) {
                        throw new Exception("Incompatible save file!");
                    }

                    version = data.TryGetValue(Fields.Version, out o) ? (float)o : ObscuredPrefs.GetFloat(Fields.Version);
                    loaderVersion = data.TryGetValue(Fields.LoaderVersion, out o) ? (float)o : 0;
                }
                catch (Exception ex) {
                    // If both parsers fail, the error is reported and rethrown out of LoadData, so
                    // the fallback loading below never runs.
                    GameControl.game.gameSparks.LogError(ex.Message, ex.StackTrace);
                    throw ex;
                }
            }


            try {
                if (IsVersionCombatible(version, loaderVersion)) {
                    LoadManager.Load(data);
                }
                else {
                    if (loaderVersion != 0)
                    {
                        // Formatted with the invariant culture so the decimal separator is always
                        // a dot, which makes 0.55f compare as "0.55". Loader versions 0.51 to 0.54
                        // start a new game instead of loading.
                        switch (loaderVersion.ToString(CultureInfo.InvariantCulture))
                        {
                            case "0.51":
                            case "0.52":
                            case "0.53":
                            case "0.54":
                                GameControl.game.NewGame();
                                break;
                            case "0.55":
                                LoadManager055.Load(data);
                                break;
                            default:
                                throw new Exception("Invalid save data version!");
                        }
                    }
                    else
                    {
                        GameControl.game.NewGame();
                    }
                }
            }
            catch (Exception ex) {
                // Any error from the dispatch above, including an unknown loader version, gets one
                // retry with LoadManager.Load. A new game starts only if that retry also throws.
                GameControl.game.gameSparks.LogError(ex.Message, ex.StackTrace);

                try {
                    LoadManager.Load(data);
                }
                catch (Exception ex2) {
                    GameControl.game.gameSparks.LogError(ex2.Message, ex2.StackTrace);
                    GameControl.game.NewGame();
                }
            }
        }
    }
}
