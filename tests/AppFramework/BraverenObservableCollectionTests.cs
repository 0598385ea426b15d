/*
 * Checks that each change raises both the collection's own CollectionChanged, with Braveren
 * actions, and the WPF INotifyCollectionChanged event, and that AddRange raises one Reset instead
 * of one event per item.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using Braveren.AppFramework;
using Xunit;

namespace Tests.AppFramework
{
    public class BraverenObservableCollectionTests
    {
        [Fact]
        public void ChangesReachBothEventsAndAddRangeRaisesOneReset()
        {
            var collection = new BraverenObservableCollection<int>();
            var actions = new List<NotifyBraverenCollectionChangedAction>();
            int wpfEvents = 0;
            collection.CollectionChanged += (s, e) => actions.Add(e.Action);
            ((INotifyCollectionChanged)collection).CollectionChanged += (s, e) => wpfEvents++;

            collection.Add(1);
            collection.Remove(1);
            collection.AddRange(new[] { 2, 3, 4 });

            Assert.Equal(new[] { NotifyBraverenCollectionChangedAction.Add, NotifyBraverenCollectionChangedAction.Remove,
                NotifyBraverenCollectionChangedAction.Reset }, actions.ToArray());
            // The Add, the Remove and the single AddRange give three WPF events, the same number
            // as the three actions above.
            Assert.Equal(3, wpfEvents);
            Assert.Equal(new[] { 2, 3, 4 }, new List<int>(collection).ToArray());
        }
    }
}
