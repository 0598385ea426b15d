using System;
using System.Collections.Generic;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The dispatch of S_iaf_NGEBase's engine binding: the by-type factory registry its snapshots are
    /// built through, and the weak event its wrappers raise on a change.
    /// </summary>
    public class NGEBaseBindingTests
    {
        [Fact]
        public void AFactoryRegisteredAgainForATypeReplacesTheFirstAndAnUnknownTypeIsIgnored()
        {
            var registry = new DelegateByKeyInvoker<Type, List<string>>();
            registry.SetKeyHandler(typeof(int), args => args.Add("first"));
            var previous = registry.SetKeyHandler(typeof(int), args => args.Add("second"));
            registry.SetKeyHandler(typeof(string), args => { throw new InvalidOperationException(); });

            var calls = new List<string>();
            registry.Invoke(typeof(int), calls);
            registry.Invoke(typeof(double), calls);
            registry.InvokeAll(calls);

            Assert.NotNull(previous);
            Assert.Equal(new[] { "second", "second" }, calls);
            Assert.Throws<InvalidOperationException>(() => registry.Invoke(typeof(string), calls));
        }

        class Observer : ExplicitWeakEvent<EventArgs>.IExplicitWeakEventObserver
        {
            public int Count;
            public void OnWeakEvent(object sender, EventArgs args) { Count++; }
        }

        [Fact]
        public void ARemovedObserverIsNoLongerRaised()
        {
            var changed = new ExplicitWeakEvent<EventArgs>(true);
            var kept = new Observer();
            var removed = new Observer();
            changed.Add(kept);
            changed.Add(removed);
            changed.Raise(this, EventArgs.Empty);
            changed.Remove(removed);
            changed.Raise(this, EventArgs.Empty);

            Assert.Equal(2, kept.Count);
            Assert.Equal(1, removed.Count);
        }
    }
}
