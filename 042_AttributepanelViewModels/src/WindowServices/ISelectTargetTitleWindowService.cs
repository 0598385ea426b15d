using System;

namespace Attributepanel.WindowServices
{
    /// <summary>
    /// A view model that asks the host to show the window that picks a target title.
    /// </summary>
    public interface ISelectTargetTitleWindowService
    {
        event EventHandler<WindowServiceEventArgs> SelectTargetTitleWindowServiceEvent;
    }
}
