namespace LiveTool.Utility
{
}
