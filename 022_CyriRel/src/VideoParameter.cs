/*
 * Binds a DeviceParameter to a native video control. Writes go through
 * NativeCyriRelKernel.SetParameter with the Id passed through Util.ToGUID. Reads use the base
 * class's ReadNative with the same control pointer.
 */
using System;

namespace CyriRel
{
    /// <summary>
    /// A parameter of the video control, read from and written to the driver.
    /// </summary>
    public class VideoParameter : DeviceParameter
    {
        private unsafe VideoControlWrp* _control;

        /// <summary>
        /// The pointer is kept as given and used on every read and write, so it must stay valid for
        /// as long as this parameter is used.
        /// </summary>
        public unsafe VideoParameter(Guid id, VideoControlWrp* control)
            : base(id)
        {
            _control = control;
        }

        protected override unsafe void Write(Int32 value)
        {
            // A negative result counts as failure. It is only traced, and the caller is not told.
            if (NativeCyriRelKernel.SetParameter(_control, Util.ToGUID(Id), value) < 0)
            {
                DebugLog.Trace(DebugLog.BasicLavel, DebugLog.ErrorLevel, "VideoParameter: (!) Setting parameter failed.\n");
            }
        }

        protected override unsafe bool Read(out Int32 value, out Int32 min, out Int32 max, out Int32 step, out Int32 def)
        {
            return ReadNative(_control, Id, out value, out min, out max, out step, out def);
        }
    }
}
