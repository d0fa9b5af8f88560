using Calabash.Protocol;

namespace Calabash.Transport.Client
{
}
