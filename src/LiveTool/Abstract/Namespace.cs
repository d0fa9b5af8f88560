namespace LiveTool.Abstract
{
}
