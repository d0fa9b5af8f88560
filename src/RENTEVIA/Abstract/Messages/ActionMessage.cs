/*
 * DouyinExeStatusEnum gives the install or open state, DouyinExeOperation gives the step to take,
 * and DownloadMessageType tags each download update as progress, completion or error.
 */
using Newtonsoft.Json;
using System;

namespace RENTEVIA.Abstract.Messages
{
    public enum DouyinExeStatusEnum
    {
        //需要安装
        needInstall,

        //需要打开
        needOpen,

        //已经打开
        isOpened
    }

    /// <summary>
    /// 抖音exe操作类型
    /// </summary>
    public enum DouyinExeOperation
    {
        //下载
        Download,

        //打开
        Open
    }

    public enum DownloadMessageType
    {
        Progress,
        Complete,
        Error,
    }
}
