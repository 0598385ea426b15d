using System;

using Braveren.AppFramework;

namespace RenroTia {
    /// <summary>
    /// Stores subscribers as one combined delegate, so Execute with no subscribers does nothing and
    /// each attached handler runs once per attach.
    /// </summary>
    internal class PublishEvent_StudioLoaded : IPublicEvent
    {
        private StudioLoaded Loaded;

        /// <summary>
        /// Attach the client delegate to this particular event.
        /// </summary>
        public void Attach(MulticastDelegate Handler)
        {
            // The cast throws if the handler is not a StudioLoaded delegate.
            Loaded = (StudioLoaded)System.Delegate.Combine(Loaded, (StudioLoaded)Handler);
        }

        /// <summary>
        /// Detach the client delegate from this particular event.
        /// </summary>
        public void Detach(MulticastDelegate Handler)
        {
            Loaded = (StudioLoaded)System.Delegate.Remove(Loaded, (StudioLoaded)Handler);
        }

        /// <summary>
        /// Raises the event with the given message.
        /// </summary>
        public void Execute(string Message)
        {
            // Removing the last handler leaves the field null, so this check guards the call.
            if (null != Loaded)
            {
                Loaded(Message);
            }
        }
    }
}
