// Stand-in for the maker's SDK config store (Wit.SDK.Modular.WitConfig): keys and values kept in one file per folder.
using System.Collections.Generic;
using System.IO;

namespace Wit.SDK.Modular.WitConfig
{
    /// <summary>
    /// Keeps the settings of one folder in the file WitConfig.txt, one "key=value" line each.
    /// Every write saves the whole file again.
    /// </summary>
    public static class WitConfigHelper
    {
        private static readonly object locker = new object();
        private static readonly Dictionary<string, string> data = new Dictionary<string, string>();
        private static string filePath;

        /// <summary>
        /// Loads the settings stored in the folder; later writes go to the same folder.
        /// </summary>
        public static void LoadData(string folder)
        {
            lock (locker)
            {
                Directory.CreateDirectory(folder);
                filePath = Path.Combine(folder, "WitConfig.txt");
                data.Clear();
                if (!File.Exists(filePath)) return;
                foreach (string line in File.ReadAllLines(filePath))
                {
                    int index = line.IndexOf('=');
                    if (index > 0) data[line.Substring(0, index)] = line.Substring(index + 1);
                }
            }
        }

        /// <summary>
        /// A key never written reads as null.
        /// </summary>
        public static string ReadToString(string key)
        {
            lock (locker)
            {
                return data.TryGetValue(key, out string value) ? value : null;
            }
        }

        /// <summary>
        /// A key never written, or not a number, reads as 0.
        /// </summary>
        public static int ReadToInt(string key)
        {
            return int.TryParse(ReadToString(key), out int value) ? value : 0;
        }

        public static void WriteString(string key, string value)
        {
            lock (locker)
            {
                data[key] = (value ?? "").Replace("\r", "").Replace("\n", "");
                if (filePath == null) return;
                List<string> lines = new List<string>();
                foreach (KeyValuePair<string, string> pair in data) lines.Add(pair.Key + "=" + pair.Value);
                File.WriteAllLines(filePath, lines);
            }
        }

        public static void WriteInt(string key, int value)
        {
            WriteString(key, value.ToString());
        }
    }
}
