using System;

namespace Braveren.RenroTia.EditorComponents.Export.Tools
{
    /// <summary>
    /// These values match the Win32 PlaySound flags and are passed to that API unchanged.
    /// </summary>
    [Flags]
    public enum SoundFlags
    {
        /// <summary>
        /// SND_SYNC is 0, so it cannot be tested with HasFlag. It simply means that SND_ASYNC is
        /// not set.
        /// </summary>
        SND_SYNC = 0x0000,  // play synchronously (default) 
        SND_ASYNC = 0x0001,  // play asynchronously 
        SND_NODEFAULT = 0x0002,  // silence (!default) if sound not found 
        SND_MEMORY = 0x0004,  // pszSound points to a memory file
        SND_LOOP = 0x0008,  // loop the sound until next sndPlaySound 
        SND_NOSTOP = 0x0010,  // don't stop any currently playing sound 

        SND_NOWAIT = 0x00002000, // don't wait if the driver is busy 
        SND_ALIAS = 0x00010000, // name is a registry alias 
        /// <summary>
        /// This value contains the SND_ALIAS bit: 0x00110000 equals 0x00010000 combined with
        /// 0x00100000.
        /// </summary>
        SND_ALIAS_ID = 0x00110000, // alias is a predefined ID
        SND_FILENAME = 0x00020000, // name is file name 
    };
}
