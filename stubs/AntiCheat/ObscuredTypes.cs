// Stand-in for CodeStage Anti-Cheat Toolkit's ObscuredTypes: ObscuredPrefs keeps plain values in PlayerPrefs
// under the same keys (bool as int 0/1, long as its decimal text); ObscuredInt and ObscuredString only hold values.
using System.Globalization;
using UnityEngine;

namespace CodeStage.AntiCheat.ObscuredTypes
{
    /// <summary>
    /// Values reach PlayerPrefs unencrypted in this stub, whereas the toolkit's ObscuredPrefs
    /// encrypts what it stores.
    /// </summary>
    public static class ObscuredPrefs
    {
        public static int GetInt(string key, int defaultValue = 0) => PlayerPrefs.GetInt(key, defaultValue);
        public static void SetInt(string key, int value) => PlayerPrefs.SetInt(key, value);

        public static void SetLong(string key, long value) => PlayerPrefs.SetString(key, value.ToString(CultureInfo.InvariantCulture));
        public static bool GetBool(string key, bool defaultValue = false) => PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) != 0;
        public static void SetBool(string key, bool value) => PlayerPrefs.SetInt(key, value ? 1 : 0);
        public static string GetString(string key, string defaultValue = "") => PlayerPrefs.GetString(key, defaultValue);
        public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
        public static bool HasKey(string key) => PlayerPrefs.HasKey(key);
        public static void Save() => PlayerPrefs.Save();
    }

    /// <summary>
    /// Holds the int in plain form, while the toolkit's ObscuredInt and ObscuredString keep their
    /// values encrypted in memory.
    /// </summary>
    public struct ObscuredInt
    {
        private readonly int value;

        private ObscuredInt(int value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredInt(int value) => new ObscuredInt(value);
        public static implicit operator int(ObscuredInt value) => value.value;
        public override string ToString() => value.ToString();
    }

    public sealed class ObscuredString
    {
        private readonly string value;

        private ObscuredString(string value)
        {
            this.value = value;
        }

        public static implicit operator ObscuredString(string value) => value == null ? null : new ObscuredString(value);
        public static implicit operator string(ObscuredString value) => value?.value;
        public override string ToString() => value;
    }
}
