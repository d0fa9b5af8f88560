using System.Collections.Generic;
using Calabash.Common;
using RENTEVIA.Abstract;
using RENTEVIA.Abstract.Browser.Handler;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Hands the charge page its request and load handlers.
    /// </summary>
    [Inject(LifetimeType.InstancePerDependency)]
    class ChargeService : IChargeService
    {
        private readonly IChargeRequestHandler requestHandler;
        private readonly IChargeLoadHandler loadHandler;

        public ChargeService(IChargeRequestHandler requestHandler, IChargeLoadHandler loadHandler)
        {
            this.requestHandler = requestHandler;
            this.loadHandler = loadHandler;
        }

        public IRequestHandler GetWebHandler() => requestHandler;

        public ILoadHandler GetLoadHandler() => loadHandler;
    }

    /// <summary>
    /// The editions the charge window offers, with the names shown for them.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    class ChargeTypeHelper : IChargeTypeHelper
    {
        public IReadOnlyDictionary<ChargeType, string> ChargeTypeDic { get; } = new Dictionary<ChargeType, string>
        {
            { ChargeType.MultiPush, "专业版" },
            { ChargeType.Taobao, "淘宝版" },
            { ChargeType.Douyin, "抖音版" },
        };
    }
}
