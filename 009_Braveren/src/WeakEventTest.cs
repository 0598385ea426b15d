/*
 * Exercises a weak list and an explicit weak event. The test adds, removes, re-adds and looks up
 * objects, drops references and forces a collection. It then raises an event to three observers
 * before and after removing one, with MsgCount counting deliveries.
 */
using System;
using Braveren.AppFramework;

internal class WeakEventTest
{
  public static int MsgCount;

  public static void Test()
  {
    WeakList<TestObject> list = new WeakList<TestObject>();
    TestObject objectA = new TestObject("A");
    TestObject objectB = new TestObject("B");
    TestObject objectC = new TestObject("C");
    list.Add(objectA);
    list.Add(objectB);
    list.Add(objectC);
    list.Remove(objectC);
    list.Add(objectC);
    // objectC is added twice here, after the earlier Remove.
    list.Add(objectC);
    list.IndexOf(objectA);
    list.IndexOf(objectB);
    list.IndexOf(objectC);
    objectA = null;
    // With these locals set to null, GC.Collect can reclaim A and C, while B stays referenced.
    objectC = null;
    GC.Collect();
    list.IndexOf(objectA);
    list.IndexOf(objectB);
    list.IndexOf(objectC);
    list.Compress();

    MsgCount = 0;
    TestEventArgs args = new TestEventArgs();
    ExplicitWeakEvent<TestEventArgs> weakEvent = new ExplicitWeakEvent<TestEventArgs>(true);
    MyTestObserver firstObserver = new MyTestObserver();
    MyTestObserver secondObserver = new MyTestObserver();
    MyTestObserver thirdObserver = new MyTestObserver();
    weakEvent.Add(firstObserver);
    weakEvent.Add(secondObserver);
    weakEvent.Add(thirdObserver);
    weakEvent.Raise(null, args);
    // The second observer is removed; the first and third are still held by locals through each
    // later Raise.
    weakEvent.Remove(secondObserver);
    GC.Collect();
    weakEvent.Raise(null, args);
    GC.Collect();
    weakEvent.Raise(null, args);
  }
}
