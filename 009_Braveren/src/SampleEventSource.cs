/*
 * Holds two weak-listener invokers keyed by int, carrying ArgsA and ArgsB.
 */
using Braveren.AppFramework;

internal class SampleEventSource
{
  public WeakListenerByKeyInvoker<int, ArgsA> EventA;
  public WeakListenerByKeyInvoker<int, ArgsB> EventB;
}
