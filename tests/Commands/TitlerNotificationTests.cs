using System;
using System.Collections.Generic;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The titler's changes as its notification client receives them: every batch is passed on as a
    /// change, and a batch that changes a title's timing asks the player to seek again, once.
    /// </summary>
    public class TitlerNotificationTests
    {
        [Fact]
        public void ATimingChangeAsksThePlayerToSeekAgainOnce()
        {
            object titler = Activator.CreateInstance(typeof(NGID).Assembly.GetType("CIRTTitler", true), true);
            List<Braveren.TaltaNia.SourceCategories> seeks = new List<Braveren.TaltaNia.SourceCategories>();
            List<int> changed = new List<int>();
            ((CPIComBase)titler).SeekRequested += (sender, e) => seeks.Add(e.Category);
            ((ITitler)titler).Changed += (sender, e) => changed.Add(e.ChangedObjectIds.Count);
            ITitlerNotificationClient client = (ITitlerNotificationClient)titler;

            client.NotifyChanged(new List<TitleChangedInfo> { Change(Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_VISUAL) });
            Assert.Empty(seeks);

            client.NotifyChanged(new List<TitleChangedInfo> { Change(Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_VISUAL),
                Change(Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_TIMING), Change(Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_TIMING) });
            Assert.Equal(Braveren.TaltaNia.SourceCategories.Video, Assert.Single(seeks));
            Assert.Equal(new[] { 1, 3 }, changed);
        }

        private static TitleChangedInfo Change(Braveren.TaltaNia.TitlerChangeType type)
        {
            TitleChangedInfo info = new TitleChangedInfo();
            info.ChangeType = type;
            return info;
        }
    }
}
