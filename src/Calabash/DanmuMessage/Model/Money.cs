/*
 * Pairs a platform currency with a decimal amount, and tags each field with its serializer key.
 */
namespace Calabash.DanmuMessage.Model
{
    struct Money
    {
        [Serializer("Current")]
        internal PlatformCurrency Current;

        [Serializer("Value")]
        internal decimal Value;
    }
}
