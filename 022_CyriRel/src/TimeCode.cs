using System;
using System.Security;

namespace CyriRel
{
    /// <summary>
    /// Represents time code.
    /// Time is in form of Hours:Minutes:Seconds:Frames.
    /// </summary>
    public partial class TimeCode : IDisposable
    {
        private unsafe vfcore.TCINFO* _tcinfo;
        private UInt32 _system;
        private Boolean _isEmpty;
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeCode"/> class.
        /// </summary>
        /// <param name="tc">The tc.</param>
        public TimeCode(TimeCode tc)
        {
            // Copies the fields rather than the native block, so the new instance owns its own
            // TCINFO and can be disposed separately.
            SetTime(tc.Hours, tc.Minutes, tc.Seconds, tc.Frames, tc.System);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeCode"/> class.
        /// </summary>
        /// <param name="tc">The tc.</param>
        public unsafe TimeCode(vfcore.timecode* tc)
        {
            //
            // Setting the same system as timecode's:
            //
            UInt32 system = vfcore.NativeWrapperMethods.timecodegettype(tc);
            // The system is read from the native timecode first so the frame count is interpreted
            // with the matching frame rate.
            SetTime(vfcore.NativeWrapperMethods.timecodegetactcount(tc, system, 0), system);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeCode"/> class.
        /// </summary>
        /// <param name="timecode">The timecode.</param>
        /// <param name="system">The system.</param>
        public TimeCode(Int32 timecode, UInt32 system)
        {
            SetTime(timecode, system);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeCode"/> class.
        /// </summary>
        public TimeCode()
        {
            // System 2 maps to 30 fps in Framerate, so a default instance counts at 30 frames per
            // second.
            _system = 2;
            //
            // We do not assume anything about time code initial position, so we Reset:
            //
            Reset();
        }
        #endregion Constructors
        #region IDisposable Members

        private unsafe void DisposeUnmanaged()
        {
            // The size passed to delete must match the native allocation of TCINFO.
            if (_tcinfo != null) vfcore.NativeWrapperMethods.delete((void*)_tcinfo, 24);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        /// <param name="disposing">True when called from <see cref="Dispose()"/>.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeUnmanaged();
            }
        }

        /// <summary>
        /// Releases the resources used by this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion


        /// <summary>
        /// Gets the hours part of time code.
        /// </summary>
        public unsafe Int32 Hours
        {
            get
            {
                Int32 returnValue = 0;
                // An empty or unallocated timecode reads as zero in every field.
                if (!_isEmpty && _tcinfo != null)
                {
                    returnValue = (Int32)vfcore.NativeWrapperMethods.tcinfogethrs(_tcinfo);
                }
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the minutes part of time code.
        /// </summary>
        public unsafe Int32 Minutes
        {
            get
            {
                Int32 returnValue = 0;
                if (!_isEmpty && _tcinfo != null)
                {
                    returnValue = (Int32)vfcore.NativeWrapperMethods.tcinfogetmn(_tcinfo);
                }
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the seconds part of time code.
        /// </summary>
        public unsafe Int32 Seconds
        {
            get
            {
                Int32 returnValue = 0;
                if (!_isEmpty && _tcinfo != null)
                {
                    returnValue = (Int32)vfcore.NativeWrapperMethods.tcinfogetsec(_tcinfo);
                }
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets the frames part of time code.
        /// </summary>
        public unsafe Int32 Frames
        {
            get
            {
                Int32 returnValue = 0;
                if (!_isEmpty && _tcinfo != null)
                {
                    returnValue = (Int32)vfcore.NativeWrapperMethods.tcinfogetfrm(_tcinfo);
                }
                GC.KeepAlive(this);
                return returnValue;
            }
        }

        /// <summary>
        /// Gets or sets the framerate of time code.
        /// </summary>
        public Int32 Framerate
        {
            get
            {
                // PAL (0) gives 25, system 3 gives 24; every other system, including NTSC (1),
                // NTSC drop (8) and 2, reports 30.
                if (_system == TimeCode.SystemPAL) return 25;
                if (_system == 3) return 24;
                return 30;
            }
            set
            {
                // Unknown rates fall back to NTSC (1), which still reads back as 30; only 30
                // itself maps to system 2.
                UInt32 freq = _system;
                if (value == 30) freq = 2;
                else if (value == 25) freq = SystemPAL;
                else if (value == 24) freq = 3;
                else
                {
                    // Invalid framerate.
                    freq = SystemNTSC;
                }
                if (_system != freq)
                {
                    _system = freq;
                    // SetTime clears the empty flag, so it is saved and restored when the
                    // converted count is still zero.
                    Boolean isEmpty = _isEmpty;

                    // The current count is re-applied under the new system, so the frame total is
                    // reinterpreted at the new rate rather than kept as the same clock time.
                    SetTime((Int32)Timecode, _system);

                    if (isEmpty && Timecode == 0)
                    {
                        _isEmpty = true;
                    }

                }
            }
        }
        /// <summary>
        /// Gets the system in use.
        /// </summary>
        public UInt32 System
        {
            get { return _system; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is empty.
        /// </summary>
        public bool IsEmpty
        {
            get { return _isEmpty; }
        }

        #region Formatting

        /// <summary>
        /// Converts to string of specified format.
        /// </summary>
        /// <param name="formatString">String format. Can contain:
        /// {0} - hours,
        /// {1} - minutes,
        /// {2} - seconds,
        /// {3} - frames.
        /// 
        /// Use standard formats like {0:D2}.
        /// </param>
        /// <returns></returns>
        public String ToString(String formatString /* String */)
        {
            // A null or empty format gives an empty string instead of letting String.Format throw.
            if (!String.IsNullOrEmpty(formatString))
            {
                return String.Format(formatString, new Object[] { Hours, Minutes, Seconds, Frames });
            }
            else
            {
                return String.Empty;
            }
        }
        /// <summary>
        /// Returns a <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String"/> that represents the current <see cref="T:System.Object"/>.
        /// </returns>
        public override String ToString()
        {
            // Fields are zero-padded to two digits with a dot before frames, e.g. 1:2:3 frame 4
            // gives "01:02:03.04".
            return String.Format("{0:D2}:{1:D2}:{2:D2}.{3:D2}", new Object[] { Hours, Minutes, Seconds, Frames });
        }
        #endregion

        /// <summary>
        /// Sets the time.
        /// </summary>
        /// <param name="h">The h.</param>
        /// <param name="m">The m.</param>
        /// <param name="s">The s.</param>
        /// <param name="f">The f.</param>
        public void SetTime(Int32 h, Int32 m, Int32 s, Int32 f)
        {
            SetTime(h, m, s, f, _system);
        }
        #region Comparison
        /// <summary>
        /// Implements the operator >=.
        /// </summary>
        /// <param name="t1">The t1.</param>
        /// <param name="t2">The t2.</param>
        /// <returns>The result of the operator.</returns>
        public static Boolean operator >=(TimeCode t1, TimeCode t2) //Boolean
        {
            // Defined through the opposite operator, so an ordering bug in < or > shows up here
            // too.
            return !(t1 < t2);
        }

        /// <summary>
        /// Implements the operator &lt;=.
        /// </summary>
        /// <param name="t1">The t1.</param>
        /// <param name="t2">The t2.</param>
        /// <returns>The result of the operator.</returns>
        public static Boolean operator <=(TimeCode t1, TimeCode t2) //Boolean
        {
            return !(t1 > t2);
        }
        #endregion
        #region System constants
        /// <summary>
        /// Gets the PAL system constant.
        /// </summary>
        public static UInt32 SystemPAL
        {
            get { return 0; }
        }

        /// <summary>
        /// Gets the NTSC system constant.
        /// </summary>
        public static UInt32 SystemNTSC
        {
            get { return 1; }
        }
        /// <summary>
        /// Gets the NTSC drop-frame system constant.
        /// </summary>
        public static UInt32 SystemNTSCDrop
        {
            get { return 8; }
        }
        #endregion
        #region Internal helper methods
        private static int GetBUPerFrame(UInt32 system)
        {
            // Returns 48 units per frame for PAL and 40 for all other systems.
            return (system == SystemPAL) ? 48 : 40;
        }
        #endregion
    }
}
