/*
 * Attaches one name string to a property or field and is marked inheritable, unlike the
 * method-only ActionAttribute.
 */
using System;

namespace Calabash.Common
{
    /// <summary>
    /// PropertyName
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field,
        Inherited = true)]
    public class PropertyNameAttribute : Attribute
    {
        public PropertyNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

    }
}
