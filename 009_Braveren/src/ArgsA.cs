/*
 * Empty argument type carried by the EventA weak-listener invoker in SampleEventSource.
 */
using Braveren.AppFramework;

internal class ArgsA
{
}
