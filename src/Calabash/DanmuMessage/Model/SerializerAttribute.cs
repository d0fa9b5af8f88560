using System;

namespace Calabash.DanmuMessage.Model
{
    /// <summary>
    /// The name a field is serialized under.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = false)]
    internal class SerializerAttribute : Attribute
    {
        internal SerializerAttribute(string name)
        {
            Name = name;
        }

        internal string Name { get; }
    }
}
