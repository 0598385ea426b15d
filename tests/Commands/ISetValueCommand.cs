/*
 * Adds a write-only Value to ICommand; this is the interface through which SetValueCommand is
 * created and set.
 */
using Braveren.AppFramework;

namespace Tests.Commands
{
    public interface ISetValueCommand : ICommand
    {
        int Value { set; }
    }
}
