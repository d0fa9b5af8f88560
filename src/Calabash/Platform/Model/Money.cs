/*
 * Pairs a platform currency with a decimal amount in public fields.
 */
namespace Calabash.Platform.Model
{
    public struct Money
    {
        public PlatformCurrency Current;

        public decimal Value;
    }
}
