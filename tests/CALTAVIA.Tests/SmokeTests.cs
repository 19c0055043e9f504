using CALTAVIA.Event;
using Xunit;

namespace CALTAVIA.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void Runs()
        {
            int n = 0;
            var e = new Event<int>();
            e.AddHandler(a => n = a);
            e.Trigger(3);
            Assert.Equal(3, n);
        }
    }
}
