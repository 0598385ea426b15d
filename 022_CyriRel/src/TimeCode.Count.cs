using System;
using System.Runtime.InteropServices;

namespace CyriRel
{
    public partial class TimeCode
    {
        /// <summary>
        /// Gets the position as a frame count in the timecode's system.
        /// </summary>
        public unsafe Int32 Timecode
        {
            get
            {
                Int32 count = (_tcinfo == null) ? 0 : (Int32)_tcinfo->Count;
                GC.KeepAlive(this);
                return count;
            }
        }

        /// <summary>
        /// Sets the position from a frame count and splits it into hours, minutes, seconds and
        /// frames at the system's frame rate.
        /// </summary>
        public unsafe void SetTime(Int32 timecode, UInt32 system)
        {
            _system = system;
            if (_tcinfo == null)
            {
                _tcinfo = (vfcore.TCINFO*)Marshal.AllocHGlobal(24);
            }
            Int32 framerate = Framerate;
            Int32 count = Math.Max(0, timecode);
            _tcinfo->System = system;
            _tcinfo->Count = (UInt32)count;
            _tcinfo->Frames = (UInt32)(count % framerate);
            _tcinfo->Seconds = (UInt32)(count / framerate % 60);
            _tcinfo->Minutes = (UInt32)(count / (framerate * 60) % 60);
            _tcinfo->Hours = (UInt32)(count / (framerate * 3600));
            _isEmpty = false;
            GC.KeepAlive(this);
        }

        public void SetTime(Int32 h, Int32 m, Int32 s, Int32 f, UInt32 system)
        {
            _system = system;
            SetTime(((h * 60 + m) * 60 + s) * Framerate + f, system);
        }

        /// <summary>
        /// Sets the position to zero and marks the timecode empty.
        /// </summary>
        public void Reset()
        {
            SetTime(0, _system);
            _isEmpty = true;
        }

        /// <summary>
        /// Compares the positions in time, so timecodes of different systems compare correctly.
        /// </summary>
        public static Boolean operator <(TimeCode t1, TimeCode t2)
        {
            return (long)t1.Timecode * t2.Framerate < (long)t2.Timecode * t1.Framerate;
        }

        public static Boolean operator >(TimeCode t1, TimeCode t2)
        {
            return (long)t1.Timecode * t2.Framerate > (long)t2.Timecode * t1.Framerate;
        }

        /// <summary>
        /// Adds the second position, taken at the first one's frame rate, to the first; the sum is
        /// in the first one's system.
        /// </summary>
        public static TimeCode operator +(TimeCode t1, TimeCode t2)
        {
            return new TimeCode(t1.Timecode + (Int32)((long)t2.Timecode * t1.Framerate / t2.Framerate), t1.System);
        }

        /// <summary>
        /// Subtracts like operator +; a result below zero stands at zero.
        /// </summary>
        public static TimeCode operator -(TimeCode t1, TimeCode t2)
        {
            return new TimeCode(t1.Timecode - (Int32)((long)t2.Timecode * t1.Framerate / t2.Framerate), t1.System);
        }
    }
}
