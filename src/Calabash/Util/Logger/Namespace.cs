namespace Calabash.Util.Logger
{
}
