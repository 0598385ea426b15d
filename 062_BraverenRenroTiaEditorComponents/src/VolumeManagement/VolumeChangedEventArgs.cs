/*
 * Carries the volume level and mute flag that a volume control reports; both are set once, in the
 * constructor.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Import.VolumeManagement
{
    public class VolumeChangedEventArgs : EventArgs
    {
        public VolumeChangedEventArgs(Double volume, Boolean mute)
        {
            Volume = volume;
            Mute = mute;
        }

        public Double Volume
        {
            get;
            private set;
        }

        public Boolean Mute
        {
            get;
            private set;
        }
    }
}
