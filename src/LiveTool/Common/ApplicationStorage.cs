using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Calabash.Common;
using LiveTool.Interface;
using Newtonsoft.Json;
using RENTEVIA.Abstract;

namespace LiveTool.Common
{
    /// <summary>
    /// One JSON file of values by section and key; it serves the application, Calabash and
    /// work-directory stores. Values are kept as invariant strings and each change is written at
    /// once.
    /// </summary>
    public class ApplicationStorage : IApplicationStorage, ICalabashStorage, IWorkDirectoryStorage, ILocalStorage
    {
        private readonly string file;
        private readonly Dictionary<string, Dictionary<string, string>> sections;

        public ApplicationStorage(string file)
        {
            this.file = file;
            sections = File.Exists(file)
                ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))
                : null;
            sections ??= new Dictionary<string, Dictionary<string, string>>();
        }

        public bool GetValue<T>(string section, string key, Func<string, T> converter, out T value)
        {
            value = default;
            string text;
            lock (sections)
            {
                if (!sections.TryGetValue(section, out var values) || !values.TryGetValue(key, out text))
                    return false;
            }
            try
            {
                value = converter(text);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException)
            {
                return false;
            }
        }

        public bool SetValue<T>(string section, string key, T value)
        {
            lock (sections)
            {
                if (!sections.TryGetValue(section, out var values))
                    sections[section] = values = new Dictionary<string, string>();
                values[key] = Convert.ToString(value, CultureInfo.InvariantCulture);
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
                File.WriteAllText(file, JsonConvert.SerializeObject(sections, Formatting.Indented));
            }
            return true;
        }

        public bool GetValue(string section, string key, out string value) => GetValue(section, key, s => s, out value);

        public bool GetValue(string section, string key, out bool value) => GetValue(section, key, bool.Parse, out value);

        public bool GetValue(string section, string key, out double value) => GetValue(section, key, s => double.Parse(s, CultureInfo.InvariantCulture), out value);

        public bool GetValue(string section, string key, out float value) => GetValue(section, key, s => float.Parse(s, CultureInfo.InvariantCulture), out value);

        public bool GetValue(string section, string key, out uint value) => GetValue(section, key, s => uint.Parse(s, CultureInfo.InvariantCulture), out value);

        public bool GetValue(string section, string key, out int value) => GetValue(section, key, s => int.Parse(s, CultureInfo.InvariantCulture), out value);

        public bool GetValue(string section, string key, out DateTime value) => GetValue(section, key, s => DateTime.Parse(s, CultureInfo.InvariantCulture), out value);
    }
}
