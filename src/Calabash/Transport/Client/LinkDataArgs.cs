using System;

namespace Calabash.Transport.Client
{
    /// <summary>
    /// The bytes a link received.
    /// </summary>
    class LinkDataArgs : EventArgs
    {
        internal LinkDataArgs(byte[] data)
        {
            Data = data;
        }

        internal byte[] Data { get; }
    }
}
