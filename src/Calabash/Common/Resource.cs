using System.Collections.Generic;

namespace Calabash.Common
{
    /// <summary>
    /// A string-keyed bag of values.
    /// </summary>
    public interface IResource : IDictionary<string, object>
    {
    }

    public class Resource : Dictionary<string, object>, IResource
    {
    }
}
