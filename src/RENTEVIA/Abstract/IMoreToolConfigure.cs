/*
 * Describes one extra tool entry: its source id, sort order, text and resource.
 */
using Calabash.Common;

namespace RENTEVIA.Abstract
{
    public interface IMoreToolConfigure
    {
        string SourceId { get; }

        int Order { get; }

        string Text { get; }

        IResource Resource { get; }
    }
}
