/*
 * Passes each setter, method call and event subscription on to every wrapped controller in array
 * order. The getters work differently. IsRegisteredInROT is true if any controller is registered.
 * CancelAutoplayByDefault and IsEnabled report only the first controller and return false for an
 * empty array.
 */
using System;
using System.Linq;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay
{
    /// <summary>
    /// Several autoplay controllers driven as one: settings and registration go to each, their
    /// events come through this one.
    /// </summary>
    public class CompositeAutoplayController : IAutoplayController
    {
        private readonly IAutoplayController[] _controllers;

        public CompositeAutoplayController(IAutoplayController[] controllers)
        {
            // The array is kept as given; if it is null, every member throws when it loops over
            // it.
            _controllers = controllers;
        }

        public event EventHandler<AutoplayEventArgs> AutoplayDialogShowing
        {
            // One handler is added to every controller, so it can run several times, once for each
            // controller that raises the event.
            add { foreach (IAutoplayController c in _controllers) c.AutoplayDialogShowing += value; }
            remove { foreach (IAutoplayController c in _controllers) c.AutoplayDialogShowing -= value; }
        }

        public event EventHandler IsRegisteredInROTChanged
        {
            add { foreach (IAutoplayController c in _controllers) c.IsRegisteredInROTChanged += value; }
            remove { foreach (IAutoplayController c in _controllers) c.IsRegisteredInROTChanged -= value; }
        }

        /// <summary>
        /// Registered as soon as one of the controllers is.
        /// </summary>
        public bool IsRegisteredInROT
        {
            get { return _controllers.Any(c => c.IsRegisteredInROT); }
        }

        public bool CancelAutoplayByDefault
        {
            // Only the first controller is read. Because the setter writes to all of them, they
            // agree unless one was changed directly.
            get { return _controllers.Length > 0 && _controllers[0].CancelAutoplayByDefault; }
            set { foreach (IAutoplayController c in _controllers) c.CancelAutoplayByDefault = value; }
        }

        public bool IsEnabled
        {
            get { return _controllers.Length > 0 && _controllers[0].IsEnabled; }
            set { foreach (IAutoplayController c in _controllers) c.IsEnabled = value; }
        }

        public void RegisterAutoplayMonitor()
        {
            foreach (IAutoplayController c in _controllers) c.RegisterAutoplayMonitor();
        }

        public void UnregisterAutoplayMonitor()
        {
            foreach (IAutoplayController c in _controllers) c.UnregisterAutoplayMonitor();
        }

        public void Dispose()
        {
            // Disposes the controllers in order; an exception from one leaves the rest undisposed.
            foreach (IAutoplayController c in _controllers) c.Dispose();
        }
    }
}
