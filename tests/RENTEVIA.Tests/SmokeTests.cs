using Xunit;

namespace RENTEVIA.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Loads()
        {
            Assert.NotNull(typeof(Calabash.Common.MessageBus).Assembly);
        }
    }
}
