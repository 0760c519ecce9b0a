/*
 * Checks that a SlidingBuffer of capacity 3 fed 1 to 5 keeps only 3, 4, 5, oldest first.
 */
using System.Linq;
using SignsOfLife.Maps;
using Xunit;

namespace SignsOfLife.Tests
{
    public class SlidingBufferTests
    {
        [Fact]
        public void OnceFullEachAddDropsTheOldest()
        {
            var buffer = new SlidingBuffer<int>(3);
            for (int i = 1; i <= 5; i++)
                buffer.Add(i);
            Assert.Equal(new[] { 3, 4, 5 }, buffer.ToArray());
        }
    }
}
