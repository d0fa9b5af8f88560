/*
 * Declares a CommonStreamCode subtype that adds no members of its own.
 */
namespace RENTEVIA.Abstract.Messages
{
    public class KuaishouStreamLiveCode : CommonStreamCode
    {
        /// <summary>
        /// Hands server and code unchanged to the base constructor.
        /// </summary>
        public KuaishouStreamLiveCode(string server, string code) : base(server, code)
        {
        }
    }
}
