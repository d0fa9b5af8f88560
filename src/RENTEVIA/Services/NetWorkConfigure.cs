using Calabash.Common;
using Microsoft.Extensions.Configuration;

namespace RENTEVIA.Services
{
    /// <summary>
    /// Addresses of the account server, from the App:NetWork settings: the host, the charge page
    /// path (the product code follows it) and the sign-in page path.
    /// </summary>
    [Inject(LifetimeType.Singleton)]
    public class NetWorkConfigure
    {
        public NetWorkConfigure(IConfiguration configuration)
        {
            Host = configuration["App:NetWork:Host"];
            Charge = configuration["App:NetWork:Charge"];
            RenteviaLogin = configuration["App:NetWork:RenteviaLogin"];
        }

        public string Host { get; }

        public string Charge { get; }

        public string RenteviaLogin { get; }
    }
}
