namespace Calabash.LiveTool.TaobaoHistoryLive
{
}
