namespace Calabash.Util.Language
{
}
