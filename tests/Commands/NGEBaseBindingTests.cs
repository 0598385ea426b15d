/*
 * Checks the by-type dispatch and the weak change event of the engine binding, then builds an
 * interface view on a master snapshot through a factory found by reflection. DelegateByKeyInvoker
 * keeps one handler per key, and ExplicitWeakEvent raises the observers still added to it. The
 * last test takes CISpeed and its non-public static FactoryMethod from the assembly holding NGID
 * and registers it for ISpeed. It then lets the snapshot build the ISpeed view and keep it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Braveren.TaltaNia;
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
            // The second handler for typeof(int) takes the place of the first. SetKeyHandler hands
            // back the one it replaced, which is not null here.
            var previous = registry.SetKeyHandler(typeof(int), args => args.Add("second"));
            registry.SetKeyHandler(typeof(string), args => { throw new InvalidOperationException(); });

            var calls = new List<string>();
            registry.Invoke(typeof(int), calls);
            // A type with no handler is skipped and adds nothing.
            registry.Invoke(typeof(double), calls);
            registry.InvokeAll(calls);

            Assert.NotNull(previous);
            // "second" appears twice, once from the int call and once from InvokeAll, while the
            // double call adds nothing.
            Assert.Equal(new[] { "second", "second" }, calls);
            // Invoking a type directly passes its handler's exception on to the caller.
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
            // The first raise reaches both observers, but after Remove only the kept one is
            // raised, giving counts of 2 and 1.
            changed.Raise(this, EventArgs.Empty);
            changed.Remove(removed);
            changed.Raise(this, EventArgs.Empty);

            Assert.Equal(2, kept.Count);
            Assert.Equal(1, removed.Count);
        }
    

        /// <summary>
        /// A minimal document for the master snapshot, with fixed ids, lookups that return null and
        /// an Invalidate that does nothing.
        /// </summary>
        class Document : IDocumentInstance
        {
            public IObjectSnapshot GetObject(ID objectId) { return null; }
            public void Invalidate() { }
            public ngObject GetNGObject(ID objectId) { return null; }
            public uint DocumentId { get { return 400; } }
            public uint InstanceId { get { return 1; } }
            public uint DocumentVersion { get { return 0; } }
        }

        [Fact]
        public unsafe void AnInterfaceOfAnObjectIsBuiltByTheFactoryRegisteredForItAndKept()
        {
            // The registration hands each proxy class's FactoryMethod to the snapshot registry.
            MethodInfo factory = typeof(NGID).Assembly.GetType("CISpeed", true).GetMethod("FactoryMethod", BindingFlags.Static | BindingFlags.NonPublic);
            // The non-public static method is turned into the registry's delegate type so that it
            // can be registered for ISpeed.
            CObjectSnapshot.RegisterIObjectSnapshotImplementation<ISpeed>((DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate)
                Delegate.CreateDelegate(typeof(DelegateByKeyInvoker<Type, CObjectSnapshot.CFactoryArgs>.TypedArgsDelegate), factory));
            // The store document id 400 matches the fake Document's DocumentId, and the object is
            // element 1 of that store.
            var master = new CMasterObjectSnapshot(new Document(), new ngObject(vfcore.NativeDocumentStore.Create(400, new uint[] { 1 }), ObjectIds.Of(400, 1)));

            Assert.True(master.Is<ISpeed>());
            // The test expects Is to be false for IProgramChain.
            Assert.False(master.Is<IProgramChain>());
            ISpeed speed = master.As<ISpeed>();
            Assert.Equal("CISpeed", speed.GetType().Name);
            // A second As call returns the same object, which shows the snapshot keeps the view it
            // built.
            Assert.Same(speed, master.As<ISpeed>());
        }
    }
}
