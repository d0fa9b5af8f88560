/*
 * Supplies a sequence of WPF resource dictionaries from one provider.
 */
using System.Collections.Generic;
using System.Windows;

namespace Calabash.UI.Common
{
    public interface IResourceDictionaryProvider
    {
        IEnumerable<ResourceDictionary> Resources { get; }
    }
}
