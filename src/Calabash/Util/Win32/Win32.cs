namespace Calabash.Util.Win32
{
}
