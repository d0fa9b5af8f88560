namespace RENTEVIA.Common.Net.Sockets
{
}

namespace RENTEVIA.Common.Net.Sockets.EventArgs
{
}
