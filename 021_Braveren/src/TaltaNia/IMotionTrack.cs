/*
 * Snapshot of a motion track identified by a GUID.
 */
using System;

namespace Braveren.TaltaNia
{
    public interface IMotionTrack : IObjectSnapshot
    {
        Guid GUID { get; }
    }
}
