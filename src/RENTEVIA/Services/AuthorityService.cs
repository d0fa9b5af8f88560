/*
 * Turns the authority list broadcast as AuthorityDataChanged into a per-key permission table.
 * netAuthorityMap expands each product id into the feature keys it grants, and an AuthorityUpdate
 * is published when a key is added or changes. Within one list, a key set true by an unexpired
 * product stays true even if a later product granting it has expired. SetVipAuthority merges an
 * outside table into the same dictionary, and logout feeds it an all-false table.
 * GetFunctionAuthorityByKey treats the Multipush key as granting every feature.
 */
using Calabash.Common;
using Calabash.Common.Messages;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.NetworkDTO;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENTEVIA.Services
{
    [Inject]
    class AuthorityService : IAuthority
    {
        /// <summary>
        /// RefreshData replaces this with a new instance, while SetVipAuthority edits it in place.
        /// </summary>
        Dictionary<AuthorityKeys, bool> cacheDic = new Dictionary<AuthorityKeys, bool>();
        IMessageBus messageBus;
        /// <summary>
        /// Maps product ids from the authority list to the feature keys they unlock. A key may
        /// appear under several ids: OBSOpen is under both "obs" and "multiPush".
        /// </summary>
        Dictionary<string, List<AuthorityKeys>> netAuthorityMap = new Dictionary<string, List<AuthorityKeys> >();
        IAuthorityCache authorityCache;
        public AuthorityService(IMessageBus messageBus,IAuthorityCache authorityCache)
        {
            this.messageBus = messageBus;
            this.authorityCache = authorityCache;
            netAuthorityMap.Add("taobao", new List<AuthorityKeys> { AuthorityKeys.TaobaoStreamCode, AuthorityKeys.TaobaoReplay, AuthorityKeys.TaobaoMultiOpen, AuthorityKeys.TaobaoDanmu, AuthorityKeys.TaobaoHdClient,AuthorityKeys.TaobaoRecord });
            netAuthorityMap.Add("douyin", new List<AuthorityKeys> { AuthorityKeys.DouyinStreamCode, AuthorityKeys.DouyinDanmu, AuthorityKeys.DouyinRecord });
            netAuthorityMap.Add("kuaishou", new List<AuthorityKeys> { AuthorityKeys.KuaishouStreamCode, AuthorityKeys.KuaishouDanmu });
            netAuthorityMap.Add("obs", new List<AuthorityKeys> { AuthorityKeys.OBSOpen });
            netAuthorityMap.Add("myData", new List<AuthorityKeys> { AuthorityKeys.MyData });
            netAuthorityMap.Add("multiPush", new List<AuthorityKeys> { AuthorityKeys.Multipush, AuthorityKeys.PingduoduoDanmu, AuthorityKeys.JingdongDanmu, AuthorityKeys.OBSOpen, AuthorityKeys.MyData, AuthorityKeys.TaobaoStreamCode, AuthorityKeys.TaobaoReplay, AuthorityKeys.TaobaoMultiOpen, AuthorityKeys.TaobaoDanmu, AuthorityKeys.TaobaoHdClient, AuthorityKeys.TaobaoRecord, AuthorityKeys.DouyinStreamCode, AuthorityKeys.DouyinDanmu, AuthorityKeys.DouyinRecord, AuthorityKeys.KuaishouStreamCode, AuthorityKeys.KuaishouDanmu });
            this.messageBus.Subscre<AuthorityDataChanged>(RefreshData, 9999);
            this.messageBus.Subscre<UserLogout>(OnUserLogout, 9999);
        }
        void RefreshData(AuthorityDataChanged e)
        {
            var data = e.List;
            if (data == null)
            {
                return;
            }
            // Starting from an empty table means every key in the new list gets at least one
            // AuthorityUpdate, even if unchanged from before. Keys missing from the new list are
            // dropped with no update published.
            cacheDic = new Dictionary<AuthorityKeys, bool>();
            foreach (var item in data)
            {
                if (netAuthorityMap.ContainsKey(item.Id))
                {
                    // A product counts as active only while its expiry is later than the local
                    // time, and each of its keys takes this value.
                    bool aBool = item.ExpiredDate > DateTime.Now;
                    foreach (var authorityID in netAuthorityMap[item.Id])
                    {
                        // Example: an expired "taobao" followed by an active "multiPush" sets
                        // TaobaoReplay false, then true, with two updates. In the reverse order it
                        // stays true and only one update is sent.
                        if (cacheDic.ContainsKey(authorityID) == true)
                        {
                            //数据如果已经有true不允许改为false
                            if (cacheDic[authorityID] == true)
                            {
                            }
                            else
                            {
                                if (cacheDic[authorityID] != aBool)
                                {
                                    cacheDic[authorityID] = aBool;
                                    messageBus.Publish(new AuthorityUpdate(authorityID, aBool));
                                }

                            }

                        }
                        else
                        {
                            cacheDic.Add(authorityID, aBool);
                            messageBus.Publish(new AuthorityUpdate(authorityID, aBool));
                        }

                    }


                }
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. A later RefreshData swaps in a new instance, so
        /// a held reference stops seeing refreshes but does see SetVipAuthority edits made before
        /// that.
        /// </summary>
        public Dictionary<AuthorityKeys, bool> GetAllAuthorities()
        {
            return cacheDic;
        }

        /// <summary>
        /// Keys never loaded read as false.
        /// </summary>
        public bool GetTheAuthorityByKey(AuthorityKeys key)
        {
            if (cacheDic.ContainsKey(key))
            {
                return cacheDic[key];
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// Unlike RefreshData, this can overwrite true with false. It publishes only for keys that
        /// are new or whose value actually changes.
        /// </summary>
        public void SetVipAuthority(Dictionary<AuthorityKeys, bool> dic)
        {
            foreach (var item in dic)
            {
                if (cacheDic.ContainsKey(item.Key))
                {
                    if (cacheDic[item.Key] != item.Value)
                    {
                        cacheDic[item.Key] = item.Value;
                        messageBus.Publish(new AuthorityUpdate(item.Key, item.Value));
                    }

                }
                else
                {
                    cacheDic.Add(item.Key, item.Value);
                    messageBus.Publish(new AuthorityUpdate(item.Key, item.Value));
                }
            }
        }
        public bool GetFunctionAuthorityByKey(AuthorityKeys key)
        {
            if (GetTheAuthorityByKey(key) || GetTheAuthorityByKey(AuthorityKeys.Multipush))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        /// <summary>
        /// 登出时清除数据
        /// </summary>
        /// <param name="e"></param>
        void OnUserLogout(UserLogout e)
        {
            // Builds a false entry for every AuthorityKeys value, so SetVipAuthority sets every
            // key false. It publishes only for keys that were true or absent.
            Dictionary<AuthorityKeys, bool> emptyDic = new Dictionary<AuthorityKeys, bool>();
            Enum.GetValues(typeof(AuthorityKeys)).OfType<AuthorityKeys>().ToList().ForEach(p => {
                emptyDic.Add(p, false);
            });
            SetVipAuthority(emptyDic);
        }
    }
}
