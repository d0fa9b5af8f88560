/*
 * Declares a method-only attribute that holds one name string; derived overriding methods do not
 * inherit it.
 */
using System;

namespace Calabash.Common
{
    /// <summary>
    /// ActionName
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, Inherited = false)]
    public class ActionAttribute : Attribute
    {
        public ActionAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }

    }
}
