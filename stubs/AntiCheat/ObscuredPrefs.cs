// Stand-in for Code Stage Anti-Cheat Toolkit's ObscuredPrefs: the values are stored unobscured
// through UnityEngine.PlayerPrefs (longs as text, byte arrays as base64 text, bools as 0/1).
using System;
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    public static class ObscuredPrefs
    {
        public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
        public static void DeleteKey(string key) => PlayerPrefs.DeleteKey(key);

        public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
        public static void SetFloat(string key, float value) => PlayerPrefs.SetFloat(key, value);

        public static void SetLong(string key, long value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        public static long GetLong(string key, long defaultValue = 0) =>
            long.TryParse(PlayerPrefs.GetString(key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : defaultValue;

        public static void SetByteArray(string key, byte[] value) => PlayerPrefs.SetString(key, Convert.ToBase64String(value));
        public static byte[] GetByteArray(string key) => Convert.FromBase64String(PlayerPrefs.GetString(key, ""));
    }
}
