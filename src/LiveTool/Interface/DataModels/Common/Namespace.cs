namespace LiveTool.Interface.DataModels.Common
{
}
