/*
 * Mute flag and volume level, with an event raised when the volume changes.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.VolumeManagement
{
    public interface IVolumeControl
    {
        bool IsMuted { get; set; }
        double Volume { get; set; }
        event EventHandler<VolumeChangedEventArgs> VolumeChanged;
    }
}
