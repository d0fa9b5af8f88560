using System.Collections.Concurrent;

namespace Calabash.Transport.Client
{
}
