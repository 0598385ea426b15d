/*
 * Exercises two key-to-handler invokers side by side: a delegate-based one and a listener-based
 * one, both keyed by Type and sharing one NotificationArgs instance. Handlers are registered under
 * TypeA and TypeB, then invoked for all keys and per key, with console labels marking each step.
 * GC.Collect runs between steps so the listener invoker's output can be compared before and after
 * collections. Finally the delegate keys are removed and both invokers are invoked again.
 */
using System;
using System.Xml.Serialization;

public class InvokerTest
{
    static public void Test()
    {
        NotificationArgs ntfc = new NotificationArgs();
        DelegateByKeyInvoker<Type, NotificationArgs> di = new DelegateByKeyInvoker<Type, NotificationArgs>();
        TestInvocationTargetA inITYpeA = new TestInvocationTargetA();

        // TypeA gets two registrations, an instance method and then a static one, so what the
        // output shows for TypeA depends on how SetKeyHandler treats a repeated key.
        di.SetKeyHandler(typeof(TypeA), new DelegateByKeyInvoker<Type, NotificationArgs>.TypedArgsDelegate(inITYpeA.OnNotify));
        di.SetKeyHandler(typeof(TypeA), new DelegateByKeyInvoker<Type, NotificationArgs>.TypedArgsDelegate(TestInvocationTargetA.OnStaticNotify));
        di.SetKeyHandler(typeof(TypeB), new DelegateByKeyInvoker<Type, NotificationArgs>.TypedArgsDelegate(inITYpeA.OnNotify));

        // The listener invoker takes the target object itself rather than a delegate, and the same
        // object is registered under both keys.
        WeakListenerByKeyInvoker<Type, NotificationArgs> ii = new WeakListenerByKeyInvoker<Type, NotificationArgs>();
        ii.SetKeyHandler(typeof(TypeA), inITYpeA);
        ii.SetKeyHandler(typeof(TypeB), inITYpeA);
        GC.Collect();

        Console.WriteLine("Delegate::InvokeAll");
        di.InvokeAll(ntfc);
        Console.WriteLine("Delegate::InvokeA");
        di.Invoke(typeof(TypeA), ntfc);
        Console.WriteLine("Delegate::InvokeB");
        di.Invoke(typeof(TypeB), ntfc);

        GC.Collect();

        Console.WriteLine("Interface::InvokeAll");
        ii.InvokeAll(ntfc);

        GC.Collect();

        Console.WriteLine("Interface::InvokeA");
        ii.Invoke(typeof(TypeA), ntfc);
        Console.WriteLine("Interface::InvokeB");
        ii.Invoke(typeof(TypeB), ntfc);

        GC.Collect();

        Console.WriteLine("Delegate::RemoveAll");
        // Both registered keys are removed, so the InvokeAll that follows runs on an invoker with
        // none of this test's keys left.
        di.RemoveKeyHandler(typeof(TypeA));
        di.RemoveKeyHandler(typeof(TypeB));
        Console.WriteLine("Delegate::InvokeAll");
        di.InvokeAll(ntfc);
        GC.Collect();

        // The listener invoker is never cleared, so these last two InvokeAll calls with
        // collections between them show whether its registrations persist.
        Console.WriteLine("Interface::InvokeAll");
        ii.InvokeAll(ntfc);
        GC.Collect();

        Console.WriteLine("Interface::InvokeAll");
        ii.InvokeAll(ntfc);
        GC.Collect();
    }
}
