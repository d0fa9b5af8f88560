/*
 * Tags methods, events or interfaces with a contract name. The constructor is internal, so only
 * this assembly can apply it.
 */
using System;
using System.Reflection;

namespace Calabash.DanmuMessage.Model
{
    [AttributeUsage(
        AttributeTargets.Method |
        AttributeTargets.Event | AttributeTargets.Interface,
        Inherited = false)]
    internal class ContractAttribute : Attribute
    {
        internal ContractAttribute(string name)
        {
            Name = name;
        }

        [Obfuscation(Exclude = true)]
        internal string Name { get; }


        /// <summary>
        /// A constant TypeId gives every instance one shared identity instead of the default
        /// per-instance one.
        /// </summary>
        public override object TypeId => "Calabash.Interface.Contract";
    }
}
