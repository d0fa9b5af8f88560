// Stand-in for the OBS.libobs binding's wrappers of obs_data_t and obs_properties_t (not served),
// over the data and properties of the OBS running in memory (obs_instance).
using System;
using System.Collections;
using System.Collections.Generic;

namespace OBS
{
    public class ObsData : IDisposable
    {
        private readonly IntPtr data;

        public ObsData(IntPtr data)
        {
            this.data = data;
        }

        private obs_data Data => obs_instance.current?.get<obs_data>(data);

        public string GetString(string name)
        {
            var d = Data;
            if (d == null) return null;
            lock (obs_instance.current.sync) return d[name] as string;
        }

        public void SetString(string name, string value)
        {
            var d = Data;
            if (d != null) lock (obs_instance.current.sync) d.values[name] = value;
        }

        public void SetInt(string name, long value)
        {
            var d = Data;
            if (d != null) lock (obs_instance.current.sync) d.values[name] = value;
        }

        public IntPtr GetPointer() => data;

        public void Dispose() => libobs.obs_data_release(data);
    }

    public class ObsProperty
    {
        private readonly object[] values;

        internal ObsProperty(string name, object[] values)
        {
            Name = name;
            this.values = values;
        }

        public string Name { get; }

        public IEnumerable GetListItemValues() => values;
    }

    public class ObsProperties : IDisposable
    {
        private readonly IntPtr properties;

        public ObsProperties(IntPtr properties)
        {
            this.properties = properties;
        }

        public List<ObsProperty> GetPropertyList()
        {
            var p = obs_instance.current?.get<properties>(properties);
            return p == null ? new List<ObsProperty>() : new List<ObsProperty>(p.list);
        }

        public void Dispose()
        {
            var p = obs_instance.current?.get<properties>(properties);
            if (p != null) obs_instance.current.remove(p);
        }
    }
}
