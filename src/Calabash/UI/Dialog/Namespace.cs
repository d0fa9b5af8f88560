namespace Calabash.UI.Dialog
{
}
