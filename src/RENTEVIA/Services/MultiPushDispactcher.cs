/*
 * Relays messages from the multi-push socket provider to typed events. The constructor registers
 * one handler per message type on the provider and forwards client status changes as
 * OnObsStatusChanged. Every event is re-raised with the dispatcher as sender. Outgoing text goes
 * straight to the provider through Send.
 */
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.AuthorityModel;
using RENTEVIA.Abstract.AuthorityModel.Message;
using RENTEVIA.Abstract.Messages;

namespace RENTEVIA.Services
{
    [Inject(LifetimeType.Singleton)]
    class MultiPushDispactcher : IMultiPushDispactcher, IMultiPushProtocolReceiver
    {
        public event System.EventHandler<MultiPushCodeMessage> OnCodeMessage;
        public event System.EventHandler<MultiPushStreamMessage> OnStreamMessage;
        public event System.EventHandler<MultiPushStreamStatusMessage> OnStreamStatusMessage;
        public event System.EventHandler<MultiPushFullMessage> OnFullMessage;
        public event System.EventHandler<bool> OnObsStatusChanged;

        public event System.EventHandler<MultiPushConnectStatusMessage> OnConnectStatusMessage;

        IMultiPushSocketProvider scoketProvider;

        readonly IMultiPushAuthorityService authorityService;

        bool ismultiVip = false;

        public MultiPushDispactcher(IMultiPushSocketProvider multiPushSocketProvider, IMultiPushAuthorityService authorityService)
        {
            this.scoketProvider = multiPushSocketProvider;
            this.authorityService = authorityService;

            // Subscribed before the message handlers are bound, so status changes are relayed from
            // construction on.
            this.scoketProvider.OnClientStatusChanged += OnClientStatusChanged;

            BindingHandler(this.scoketProvider);
        }

        private void OnClientStatusChanged(object sender, bool e)
        {
            this.OnObsStatusChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Each handler re-raises only when something has subscribed; a message that arrives with
        /// no subscriber is dropped.
        /// </summary>
        void BindingHandler(IMultiPushSocketProvider client)
        {
            client.AddHandler<MultiPushStreamMessage>(resp =>
            {
                OnStreamMessage?.Invoke(this, resp);
            });
            client.AddHandler<MultiPushCodeMessage>(resp =>
            {
                OnCodeMessage?.Invoke(this, resp);
            });
            client.AddHandler<MultiPushFullMessage>(resp =>
            {
                OnFullMessage?.Invoke(this, resp);
            });
            client.AddHandler<MultiPushStreamStatusMessage>(resp =>
            {
                OnStreamStatusMessage?.Invoke(this, resp);
            });
            client.AddHandler<MultiPushConnectStatusMessage>(resp =>
            {
                OnConnectStatusMessage?.Invoke(this, resp);
            });
        }

        /// <summary>
        /// Passes the already serialized text through unchanged; with no provider, nothing is sent
        /// and nothing is reported.
        /// </summary>
        public void Send(string message)
        {
            if (this.scoketProvider != null)
            {
                this.scoketProvider.Send(message);
            }
        }

    }
}
