/*
 * Checks that a change tracker listens only to the model it currently holds: when the tracker
 * switches to a second model it releases the first, so a change on the old model is not counted
 * while a change on the new one is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braveren.AppFramework.WPF;
using Xunit;

namespace Tests.AfWPFTools
{
    public class ModelChangeTrackerTests
    {
        private class Target : IModelChangeTrackerTarget<Target>
        {
            public ModelChangeTracker<Target> ChangeTracker { get; set; }
        }

        private class Notifier : Model
        {
            public void Change()
            {
                OnPropertyChanged("Value");
            }
        }

        [Fact]
        public void TheHandlerMovesFromTheOldModelToTheNew()
        {
            Target target = new Target();
            int heard = 0;
            // heard counts calls to the tracker's callback and must end at 1, because only the
            // second model's change reaches it.
            target.ChangeTracker = new ModelChangeTracker<Target>(target, delegate { heard++; });
            List<string> events = new List<string>();
            target.ChangeTracker.ModelHandlerInstalled += delegate { events.Add("installed"); };
            target.ChangeTracker.ModelHandlerReleased += delegate(object s, ReleaseModelEventArgs e) { events.Add("released " + ((Notifier)e.Model).GetHashCode()); };

            Notifier first = new Notifier();
            Notifier second = new Notifier();
            target.ChangeTracker.ChangeModel(first);
            target.ChangeTracker.ChangeModel(second);
            first.Change();
            second.Change();

            Assert.Equal(1, heard);
            // The first ChangeModel only installs, since no model was held before it; the second
            // releases the first model, identified here by its hash code, and then installs on the
            // second.
            Assert.Equal(new[] { "installed", "released " + first.GetHashCode(), "installed" }, events);
            Assert.Same(second, target.ChangeTracker.Model);
        }
    }
}
