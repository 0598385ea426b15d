/*
 * Weak event observer that adds one to WeakEventTest.MsgCount for each notification.
 */
using Braveren.AppFramework;

internal class MyTestObserver : ExplicitWeakEvent<TestEventArgs>.IExplicitWeakEventObserver
{
  public virtual void OnWeakEvent(object sender, TestEventArgs args)
  {
    WeakEventTest.MsgCount = WeakEventTest.MsgCount + 1;
  }
}
