/*
 * Supplies the message type map items as one enumerable sequence.
 */
using System.Collections.Generic;

namespace Calabash.DanmuMessage.Serializer
{
    interface IMessageTypeCodeProvider
    {
        IEnumerable<MessageTypeMapItem> Items { get; }
    }
}
