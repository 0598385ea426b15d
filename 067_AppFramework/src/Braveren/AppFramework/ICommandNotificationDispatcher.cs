using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Delivers a command sequence's notifications, e.g. on the thread of the user interface.
    /// </summary>
    public interface ICommandNotificationDispatcher
    {
        void BeginInvoke(Delegate d, object a, object b);
    }
}
