namespace Calabash.Common.Dependency
{
}
