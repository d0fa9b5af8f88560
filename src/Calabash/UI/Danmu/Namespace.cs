namespace Calabash.UI.Danmu
{
}
