namespace RENTEVIA.Abstract.Messages
{
    /// <summary>
    /// Values are implicit from zero; needReopen is the one member that DouyinExeStatusEnum lacks.
    /// </summary>
    public enum TaobaoExeStatusEnum
    {
        //需要安装
        needInstall,

        //需要打开
        needOpen,

        //已经打开
        isOpened,

        //需要重新打开
        needReopen,
    }

    public enum TaobaoExeOperation
    {
        //下载
        Download,

        //打开
        Open,

        //重新打开
        ReOpen,
    }
}
