using System;

namespace Calabash
{
    /// <summary>
    /// One entry of the message type to code table.
    /// </summary>
    public class MessageTypeMapItem
    {
        public Type Type { get; set; }

        public int Code { get; set; }
    }
}
