/*
 * A settings tree kept in a text file, one "Child/Name=value" line a value. A child object is a
 * view of the same values under its name, so it exists once a value is set in it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Syvara.Browser.Framework
{
    /// <summary>
    /// Every child object shares the root's dictionary and file name and differs only in its key
    /// prefix, so Save on any of them writes the whole tree.
    /// </summary>
    public class OptionsFile : IOptionsObject
    {
        private readonly string fileName;
        private readonly string prefix = "";
        /// <summary>
        /// Ordinal sorting gives the saved file a stable line order and keeps each child's keys
        /// next to each other.
        /// </summary>
        private readonly IDictionary<string, string> values = new SortedDictionary<string, string>(StringComparer.Ordinal);

        public OptionsFile(string fileName)
        {
            this.fileName = fileName;
            if (!File.Exists(fileName))
                return;
            // Lines are split at the first '=', so a value may contain '='. Lines with no '=' or
            // starting with '=' are skipped, and a repeated key keeps its last value.
            foreach (string line in File.ReadAllLines(fileName))
            {
                int i = line.IndexOf('=');
                if (i > 0)
                    values[line.Substring(0, i)] = line.Substring(i + 1);
            }
        }

        private OptionsFile(OptionsFile parent, string name)
        {
            fileName = parent.fileName;
            // Prefixes nest: GetObject("Window").GetObject("Main") reads and writes keys under
            // "Window/Main/".
            prefix = parent.prefix + name + "/";
            values = parent.values;
        }

        public void Save()
        {
            // The folder of the full path is created first if it does not exist.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
            File.WriteAllLines(fileName, values.Select(v => v.Key + "=" + v.Value));
        }

        public bool HasValue(string name)
        {
            name = prefix + name;
            // A key under name plus "/" also counts, so a stored "Window/Left" makes
            // HasValue("Window") true.
            return values.ContainsKey(name) || values.Keys.Any(k => k.StartsWith(name + "/", StringComparison.Ordinal));
        }

        public IOptionsObject GetObject(string name)
        {
            return new OptionsFile(this, name);
        }

        public T GetValue<T>(string name, T defaultValue)
        {
            string value;
            if (!values.TryGetValue(prefix + name, out value))
                return defaultValue;
            // Parsing with the invariant culture matches how SetValue formats, so a value like 1.5
            // round-trips in any locale.
            return (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }

        public void SetValue<T>(string name, T value)
        {
            // The change stays in memory until Save writes the file.
            values[prefix + name] = Convert.ToString(value, CultureInfo.InvariantCulture);
        }
    }
}
