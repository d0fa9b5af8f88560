/*
 * Sends any object, and raises OnDataReceive with the received data as a string.
 */
using System;

namespace RENTEVIA.Abstract
{
    public interface IRtmpControllerWebsocketServer
    {
        void Send(object data);
        event EventHandler<string> OnDataReceive;
    }
}
