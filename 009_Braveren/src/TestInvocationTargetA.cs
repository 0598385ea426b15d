/*
 * Notification target with static, instance and interface handlers. Each handler increments the
 * shared args value and prints the new value, so several handlers called on one args count upward.
 */
using System;
using Braveren.AppFramework;

public class TestInvocationTargetA : WeakListenerByKeyInvoker<Type, NotificationArgs>.IWeakListener
{
  public static void OnStaticNotify(NotificationArgs args)
  {
    // For example, a Value of 0 becomes 1 and 1 is printed.
    int value = args.Value + 1;
    args.Value = value;

    Console.WriteLine("InvocationTargetA::OnStaticNotify {0}", value);
  }

  public void OnNotify(NotificationArgs args)
  {
    int value = args.Value + 1;
    args.Value = value;
    Console.WriteLine("InvocationTargetA::OnNotify {0}", value);
  }

  public virtual void OnWeakNotification(NotificationArgs args)
  {
    int value = args.Value + 1;
    args.Value = value;
    Console.WriteLine("InvocationTargetA::OnInterfaceNotify {0}", value);
  }
}
