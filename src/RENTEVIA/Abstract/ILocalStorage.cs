/*
 * Reads and writes values by section and key. Each read reports its outcome through its bool
 * result and passes the value out through an out parameter, with typed overloads for common types
 * and a generic one that parses the stored string through a converter.
 */
using System;

namespace RENTEVIA.Abstract
{
    public interface ILocalStorage
    {
        bool GetValue<T>(string section, string key, Func<string, T> converter, out T value);

        bool SetValue<T>(string section, string key, T value);

        bool GetValue(string section, string key, out string value);

        bool GetValue(string section, string key, out bool value);

        bool GetValue(string section, string key, out double value);

        bool GetValue(string section, string key, out float value);

        bool GetValue(string section, string key, out uint value);

        bool GetValue(string section, string key, out int value);

        bool GetValue(string section, string key, out DateTime value);
    }
}
