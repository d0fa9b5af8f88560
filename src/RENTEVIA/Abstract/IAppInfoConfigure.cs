/*
 * Exposes app download, help and contact values, with an IsReady flag and a Ready event that
 * signal readiness.
 */
using System;

namespace RENTEVIA.Abstract
{
    public interface IAppInfoConfigure
    {
        string TaobaoLiveDownloadUrl { get; }

        string DouyinDownloadUrl { get; }

        string AboutUsUrl { get; }

        string HelpUrl { get; }

        string QQ { get; }

        string QQLink { get; }

        bool IsReady { get; }

        event EventHandler Ready;
    }
}
