using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The publisher of an event that parts attach to through PublicEvent.
    /// </summary>
    public interface IPublicEvent
    {
        void Attach(MulticastDelegate Handler);

        void Detach(MulticastDelegate Handler);
    }
}
