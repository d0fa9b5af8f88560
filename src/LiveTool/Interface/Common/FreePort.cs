using System.Net;
using System.Net.Sockets;

namespace LiveTool.Interface.Common
{
    /// <summary>
    /// Finds a TCP port that nothing listens on.
    /// </summary>
    public static class FreePort
    {
        /// <summary>
        /// The first port from <paramref name="start"/> upward that can be bound on 127.0.0.1.
        /// </summary>
        public static int FindNextAvailableTCPPort(int start)
        {
            for (var port = start; port < IPEndPoint.MaxPort; port++)
            {
                var listener = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                    return port;
                }
                catch (SocketException)
                {
                }
                finally
                {
                    listener.Stop();
                }
            }
            throw new SocketException((int)SocketError.AddressAlreadyInUse);
        }
    }
}
