/*
 * Internal type exposing one get-only Url property with no setter.
 */
namespace RENTEVIA.Abstract.Messages
{
    class TaobaoUrlCheckResult
    {
        public string Url { get;  }
    }
}
