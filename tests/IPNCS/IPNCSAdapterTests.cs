/*
 * CheckUpdate must accept the request and call back exactly once, with false.
 */
using System.Collections.Generic;
using IPNCS;
using Xunit;

namespace Tests.IPNCS
{
    public class IPNCSAdapterTests
    {
        [Fact]
        public void CheckUpdateIsAcceptedAndNotifiesOnce()
        {
            var answers = new List<bool>();

            Assert.True(IPNCSAdapter.CheckUpdate("Studio", "en", "STU", "18.0", answers.Add));

            Assert.Equal(new[] { false }, answers);
        }
    }
}
