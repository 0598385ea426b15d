using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// The update service: its work thread runs from Start until ShutDown and reports updates and
    /// the end of its start-up.
    /// </summary>
    public interface IUpdateManager : IPublicInterface
    {
        event EventHandler<PSUpdateEventArgs> UpdateEvent;

        event EventHandler<EventArgs> InitFinishEvent;

        void Start();

        void ShutDown();
    }
}
