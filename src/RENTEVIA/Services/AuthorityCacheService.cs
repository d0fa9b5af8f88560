/*
 * Keeps the current user's authority list in memory. It refetches the list from the network
 * service and broadcasts AuthorityDataChanged after each successful login and each
 * RefreshAuthority message. A refresh does nothing until a login has stored a user id.
 */
using Calabash.Common;
using Calabash.Common.Messages;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.Messages;
using RENTEVIA.Abstract.NetworkDTO;
using System.Collections.Generic;
using System.Linq;

namespace RENTEVIA.Services
{
    [Inject]
    class AuthorityCacheService : IAuthorityCache
    {
        /// <summary>
        /// Set only by the login handler, and only when the login carries a non-empty id, so an
        /// empty id keeps the previous value.
        /// </summary>
        public string dormelorId;
        List<Authority> data;
        IMessageBus messageBus;
        INetworkService networkService;
        public AuthorityCacheService(IMessageBus messageBus, INetworkService networkService)
        {
            this.messageBus = messageBus;
            this.networkService = networkService;
            this.messageBus.Subscre<RefreshAuthority>((e) =>
            {
                if (!string.IsNullOrEmpty(dormelorId))
                {
                    networkService.UpdateUserStatus();
                    data = networkService.GetMyAuthorities(dormelorId);
                    this.messageBus.Publish(new AuthorityDataChanged(data));
                }

            }, 9999);
            this.messageBus.Subscre<RENTEVIA.Abstract.Messages.UserLoginSuccess>((e) =>
            {
                if (!string.IsNullOrEmpty(e.Info.Id))
                {
                    dormelorId = e.Info.Id;
                }
                // Runs even when the login id was empty, so the fetch then uses whatever id was
                // stored before.
                data = networkService.GetMyAuthorities(dormelorId);
                this.messageBus.Publish(new AuthorityDataChanged(data));
            }, 9999);
        }

        public List<Authority> GetCacheData()
        {
            // Returns a new list, so callers cannot change the cached one.
            return data.ToList();
        }
    }
}
