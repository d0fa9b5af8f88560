/*
 * Reports whether the user holds multi-push, Taobao and Douyin authority, and raises an event when
 * that authority changes. It also offers one check that may open a window depending on the result;
 * the check takes an optional window start config and a platform that defaults to None.
 */
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.MultipushModel;
using Newtonsoft.Json;
using System;
using System.Windows;

namespace RENTEVIA.Abstract
{
    public interface IMultiPushAuthorityService
    {
        /// <summary>
        /// 是否有多推权限
        /// </summary>
        bool IsMultiPushAuthority { get; }

        /// <summary>
        /// 是否有淘宝权限
        /// </summary>
        bool IsTaobaoAuthority { get; }

        /// <summary>
        /// 是否有抖音权限
        /// </summary>
        bool IsDouyinAuthority { get; }

        /// <summary>
        /// 认证状态变更
        /// </summary>
        event EventHandler<AuthorityUpdate> AuthorityChanged;

        /// <summary>
        /// 根据是否有权限经行弹窗
        /// </summary>
        bool Authority(WindowStartConfig windowStartConfig = null, MultiPushPlatForm platform = MultiPushPlatForm.None);
    }
}
