// Stand-in for UnityEngine.PlayerPrefs: a plain text file "PlayerPrefs.txt" in
// Application.persistentDataPath, rewritten on every Set/Delete. One key a line:
//     key=i:123        (int)
//     key=f:0.5        (float, invariant culture)
//     key=s:some text  (string)
// In keys, "\" "=" and line breaks are written as \\ \= \n \r; in values "\" and line breaks as
// \\ \n \r. The file is read on first use and again after Stubs.Runtime.Reset() or a change of
// Runtime.PersistentDataPath. A missing key, or one of another type, reads as 0, 0f or "".
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Stubs;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;   // key -> "t:value"
        static string loadedFrom;

        internal static string FilePath { get { return Path.Combine(Runtime.PersistentDataPath, "PlayerPrefs.txt"); } }

        internal static void Unload()
        {
            data = null;
        }

        static Dictionary<string, string> Data
        {
            get
            {
                var file = FilePath;
                if (data == null || loadedFrom != file)
                {
                    data = new Dictionary<string, string>();
                    loadedFrom = file;
                    if (File.Exists(file))
                    {
                        foreach (var line in File.ReadAllLines(file, Encoding.UTF8))
                        {
                            if (line.Length == 0) continue;
                            int eq = KeyEnd(line);
                            if (eq < 0) continue;
                            data[Unescape(line.Substring(0, eq))] = Unescape(line.Substring(eq + 1));
                        }
                    }
                }
                return data;
            }
        }

        static int KeyEnd(string line)
        {
            for (int i = 0; i < line.Length; i++)
            {
                if (line[i] == '\\') i++;
                else if (line[i] == '=') return i;
            }
            return -1;
        }

        static string Escape(string s, bool key)
        {
            var sb = new StringBuilder();
            foreach (var c in s)
            {
                if (c == '\\') sb.Append("\\\\");
                else if (c == '\n') sb.Append("\\n");
                else if (c == '\r') sb.Append("\\r");
                else if (c == '=' && key) sb.Append("\\=");
                else sb.Append(c);
            }
            return sb.ToString();
        }

        static string Unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] == '\\' && i + 1 < s.Length)
                {
                    i++;
                    sb.Append(s[i] == 'n' ? '\n' : s[i] == 'r' ? '\r' : s[i]);
                }
                else sb.Append(s[i]);
            }
            return sb.ToString();
        }

        static void Save()
        {
            var sb = new StringBuilder();
            foreach (var kv in data)
            {
                sb.Append(Escape(kv.Key, true)).Append('=').Append(Escape(kv.Value, false)).Append('\n');
            }
            Directory.CreateDirectory(Runtime.PersistentDataPath);
            File.WriteAllText(loadedFrom, sb.ToString(), new UTF8Encoding(false));
        }

        static void Set(string key, char type, string value)
        {
            Data[key] = type + ":" + value;
            // Unity keeps Set calls in memory until PlayerPrefs.Save or a normal quit; here every
            // change goes to disk at once, so a later session reads it even without a save call.
            Save();
        }

        static string Get(string key, char type)
        {
            string v;
            if (Data.TryGetValue(key, out v) && v.Length >= 2 && v[0] == type && v[1] == ':') return v.Substring(2);
            return null;
        }

        public static int GetInt(string key)
        {
            int r;
            var v = Get(key, 'i');
            return v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r) ? r : 0;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, 'i', value.ToString(CultureInfo.InvariantCulture));
        }

        public static float GetFloat(string key)
        {
            float r;
            var v = Get(key, 'f');
            return v != null && float.TryParse(v, NumberStyles.Float, CultureInfo.InvariantCulture, out r) ? r : 0f;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, 'f', value.ToString("R", CultureInfo.InvariantCulture));
        }

        public static string GetString(string key)
        {
            return Get(key, 's') ?? "";
        }

        public static void SetString(string key, string value)
        {
            Set(key, 's', value ?? "");
        }

        public static bool HasKey(string key)
        {
            return Data.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Data.Remove(key)) Save();
        }

        public static void DeleteAll()
        {
            Data.Clear();
            Save();
        }
    }
}
