/*
 * Empty argument type carried by the EventB weak-listener invoker in SampleEventSource.
 */
using Braveren.AppFramework;

internal class ArgsB
{
}
