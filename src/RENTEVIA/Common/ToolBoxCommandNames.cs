/*
 * The command that opens the toolbox; its value equals the name of the constant.
 */
namespace RENTEVIA.Common
{
    public static class ToolBoxCommandNames
    {
        public const string ToolBox_Open = "ToolBox_Open";
    }
}
