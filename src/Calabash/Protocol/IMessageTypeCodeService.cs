using System.Collections.Generic;

namespace Calabash.Protocol
{
    /// <summary>
    /// Supplies message type map items to protocol code as one enumerable.
    /// </summary>
    public interface IMessageTypeCodeService
    {
        IEnumerable<MessageTypeMapItem> Items { get; }
    }
}
