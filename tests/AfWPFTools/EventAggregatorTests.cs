/*
 * Checks that a payload published on an event taken from the shared aggregator reaches a
 * subscriber that took the same event type in a separate call.
 */
using System.Collections.Generic;
using Braveren.AppFramework.WPF.EventAggregator;
using Xunit;

namespace Tests.AfWPFTools
{
    public class EventAggregatorTests
    {
        private class ModeChanged : CompositePresentationEvent<int>
        {
        }

        [Fact]
        public void SubscribersOfTheSameEventTypeHearItsPayload()
        {
            List<int> heard = new List<int>();
            // The handler runs on the publisher's thread, so it has already run when Publish
            // returns and the assertion needs no waiting.
            EventAggregator.GetInstance().GetEvent<ModeChanged>().Subscribe(heard.Add, ThreadOption.PublisherThread, true);

            EventAggregator.GetInstance().GetEvent<ModeChanged>().Publish(3);

            Assert.Equal(new[] { 3 }, heard);
        }
    }
}
