using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.Extensions.Configuration;

namespace Calabash.Common
{
    /// <summary>
    /// How <see cref="PropertyNameBinder.Get{T}"/> finds the members it fills.
    /// </summary>
    public class PropertyNameBinderOptions
    {
        /// <summary>
        /// Fill non-public fields and properties as well.
        /// </summary>
        public bool BindNonPublicProperties { get; set; }

        /// <summary>
        /// A member tagged with <see cref="PropertyNameAttribute"/> is filled from the key it names.
        /// </summary>
        public bool BindPropertiesWithAttribute { get; set; }
    }

    /// <summary>
    /// Binds a settings section to an object: fields and writable properties by name, lists from
    /// the numbered children, <see cref="IDictionary{TKey,TValue}"/> of object (such as
    /// <see cref="Resource"/>) from all children.
    /// </summary>
    public static class PropertyNameBinder
    {
        /// <summary>
        /// The section bound to a new <typeparamref name="T"/>; default when the section is missing.
        /// </summary>
        public static T Get<T>(this IConfiguration configuration, Action<PropertyNameBinderOptions> configure)
        {
            var options = new PropertyNameBinderOptions();
            configure?.Invoke(options);
            return Exists(configuration) ? (T)Bind(configuration, typeof(T), options) : default;
        }

        static bool Exists(IConfiguration configuration)
        {
            return (configuration as IConfigurationSection)?.Value != null || configuration.GetChildren().Any();
        }

        static object Bind(IConfiguration configuration, Type type, PropertyNameBinderOptions options)
        {
            var children = configuration.GetChildren().ToList();
            if (children.Count == 0)
            {
                var value = (configuration as IConfigurationSection)?.Value;
                if (type == typeof(object) || type == typeof(string))
                    return value;
                var converter = TypeDescriptor.GetConverter(type);
                if (converter.CanConvertFrom(typeof(string)))
                    return string.IsNullOrEmpty(value) ? null : converter.ConvertFromInvariantString(value);
            }
            if (type == typeof(object))
                type = typeof(Resource);
            var instance = Activator.CreateInstance(type, true);
            if (instance is IDictionary<string, object> dictionary)
            {
                foreach (var child in children)
                    dictionary[child.Key] = Bind(child, typeof(object), options);
                return instance;
            }
            if (instance is IList list && type.IsGenericType)
            {
                var itemType = type.GetGenericArguments()[0];
                foreach (var child in children)
                    list.Add(Bind(child, itemType, options));
                return instance;
            }
            var flags = BindingFlags.Instance | BindingFlags.Public | (options.BindNonPublicProperties ? BindingFlags.NonPublic : 0);
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                foreach (var member in t.GetMembers(flags | BindingFlags.DeclaredOnly))
                {
                    var memberType = (member as FieldInfo)?.FieldType ?? ((member as PropertyInfo)?.CanWrite == true ? ((PropertyInfo)member).PropertyType : null);
                    if (memberType == null || (member as FieldInfo)?.IsInitOnly == true)
                        continue;
                    var name = (options.BindPropertiesWithAttribute ? member.GetCustomAttribute<PropertyNameAttribute>()?.Name : null) ?? member.Name;
                    var section = configuration.GetSection(name);
                    if (!Exists(section))
                        continue;
                    var value = Bind(section, memberType, options);
                    if (member is FieldInfo field)
                        field.SetValue(instance, value);
                    else
                        ((PropertyInfo)member).SetValue(instance, value);
                }
            }
            return instance;
        }
    }
}
