/*
 * Tracks membership expiry per VIP type from the same AuthorityDataChanged broadcast that carries
 * authorities, keeping one VipInfo per VipKeys entry. VipUpdate is published when an entry is
 * created or its expiry changes, and CheckVipInfoAfterLogin after every non-null list. It also
 * keeps the user info from the latest UserLoginSuccess. GetVipInfo returns a fresh object with
 * remaining days recomputed at call time.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.Messages;
using System;
using System.Collections.Generic;

namespace RENTEVIA.Services
{
    [Inject]
    class VipService : IVipService
    {
        private readonly ILogger log;

        private readonly IMessageBus eventEmitter;
        readonly ICalabashServiceProvider serviceProvider;
        private readonly IAuthorityCache authorityCache;

        /// <summary>
        /// 会员信息
        /// </summary>
        private Dictionary<VipKeys, VipInfo> vipInfoDictionary;
        /// <summary>
        /// Maps list ids to VIP types; ids not listed here, such as "kuaishou", are ignored.
        /// </summary>
        Dictionary<string, VipKeys> netVipMap;
        /// <summary>
        /// 用户信息
        /// </summary>
        private UserInfo UserInfo;
        public VipService(ICalabashServiceProvider serviceProvider
            , ILoggerProvider loggerProvider, IMessageBus eventEmitter
            , IAuthorityCache authorityCache)
        {
            log = loggerProvider.GetLogger(GetType().Name);
            this.eventEmitter = eventEmitter;
            this.serviceProvider = serviceProvider;
            this.authorityCache = authorityCache;
            vipInfoDictionary = new Dictionary<VipKeys, VipInfo>();
            netVipMap = new Dictionary<string, VipKeys>();
            netVipMap.Add("taobao", VipKeys.Taobao);
            netVipMap.Add("douyin", VipKeys.Douyin);
            netVipMap.Add("multiPush", VipKeys.MultiPush);
            netVipMap.Add("multiPushTemp", VipKeys.Temp);
            this.eventEmitter.Subscre<AuthorityDataChanged>(RefreshData, 9999);
            this.eventEmitter.Subscre<UserLoginSuccess>(SetUserInfo, 9999);
        }
        void RefreshData(AuthorityDataChanged e)
        {
            var vipList = e.List;
            if (vipList == null)
            {
                return;
            }
            foreach (var netItem in vipList)
            {
                // Entries are only added or updated, never removed, so a type absent from a later
                // list keeps its last expiry.
                if(!string.IsNullOrEmpty(netItem.Id) && netVipMap.ContainsKey(netItem.Id))
                {
                    VipKeys key = netVipMap[netItem.Id];
                    if (vipInfoDictionary.ContainsKey(key))
                    {
                        DateTime dateTime = netItem.ExpiredDate;
                        // RemainDays is only recomputed when the expiry changes, so the stored
                        // value does not count down on its own; GetVipInfo recomputes it instead.
                        if (vipInfoDictionary[key].ExpireTime != dateTime)
                        {
                            vipInfoDictionary[key].ExpireTime = dateTime;
                            vipInfoDictionary[key].RemainDays = GetRemainDays(dateTime);
                            eventEmitter.Publish(new VipUpdate(vipInfoDictionary[key]));
                        }
                    }
                    else
                    {
                        VipInfo vipInfo = new VipInfo();
                        // Keeps the raw list id, for example "multiPushTemp", rather than the enum
                        // name.
                        vipInfo.VipType = netItem.Id;
                        vipInfo.ExpireTime = netItem.ExpiredDate;
                        vipInfo.RemainDays = GetRemainDays(netItem.ExpiredDate);
                        vipInfoDictionary.Add(key, vipInfo);
                        eventEmitter.Publish(new VipUpdate(vipInfoDictionary[key]));
                    }
                }
            }
            eventEmitter.Publish(new CheckVipInfoAfterLogin());
        }
        private int GetRemainDays(DateTime dateTime)
        {
            // Convert.ToInt32 rounds fractional days to the nearest integer with ties to even: 2.5
            // days gives 2 and 3.6 gives 4. A past expiry gives 0.
            int result = Convert.ToInt32((dateTime - DateTime.Now).TotalDays);
            if (result <= 0)
            {
                return 0;
            }
            return result;
        }
        /// <summary>
        /// 获取用户信息
        /// </summary>
        public UserInfo GetUserInfo()
        {
            try
            {
                return UserInfo;
            }
            catch (System.Exception e)
            {
                log.Error(e.ToString());
                return null;
            }
        }
        /// <summary>
        /// 获取会员信息
        /// </summary>
        public VipInfo GetVipInfo(string vType)
        {
            try
            {
                // vType is a list id such as "taobao", not a VipKeys name. Unknown or
                // not-yet-loaded types return null.
                if (!netVipMap.ContainsKey(vType))
                {
                    return null;
                }
                VipKeys key = netVipMap[vType];
                if (!this.vipInfoDictionary.ContainsKey(key))
                {
                    return null;
                }
                // Only ExpireTime is copied, so VipType stays unset on the returned object.
                // RemainDays skips the clamp in GetRemainDays, so an expired membership gives a
                // negative count.
                VipInfo vipInfo = new VipInfo()
                {
                    ExpireTime = this.vipInfoDictionary[key].ExpireTime,
                };
                vipInfo.RemainDays = Convert.ToInt32((vipInfo.ExpireTime - DateTime.Now).TotalDays);
                return vipInfo;
            }
            catch (System.Exception e)
            {
                log.Error(e.ToString());
                return null;
            }
        }

        /// <summary>
        /// 登陆成功后的设置
        /// </summary>
        /// <param name="user"></param>
        public void SetUserInfo(UserLoginSuccess user)
        {
            try
            {
                this.UserInfo = user.Info;
            }
            catch (System.Exception e)
            {
                log.Error(e.ToString());
            }
        }

        public void UpdateVipInfo()
        {

        }
    }
    /// <summary>
    /// Carries the VipInfo instance held in vipInfoDictionary, not a copy, so later expiry changes
    /// show through it.
    /// </summary>
    public class VipUpdate
    {
        public VipUpdate(VipInfo vipInfo)
        {
            VipInfo = vipInfo;
        }

        public VipInfo VipInfo { get; }


    }
}
