using System;
using System.Runtime.InteropServices;

namespace CyriRel
{
    /// <summary>
    /// Conversions between the driver's native values and managed ones.
    /// </summary>
    public static class Util
    {
        public static Guid FromGUID(_GUID guid)
        {
            return guid.Value;
        }

        internal static _GUID ToGUID(Guid guid)
        {
            return new _GUID(guid);
        }

        /// <summary>
        /// Allocates a BSTR copy of the string; the caller frees it. A null string gives null.
        /// </summary>
        public static unsafe char* ToBSTR(string value)
        {
            return value == null ? null : (char*)Marshal.StringToBSTR(value);
        }

        /// <summary>
        /// Reads a BSTR the driver allocated and frees it.
        /// </summary>
        internal static unsafe string FromBSTR(char* value)
        {
            if (value == null)
                return null;
            string result = new string(value);
            Marshal.FreeBSTR((IntPtr)value);
            return result;
        }

        public static double ConvertFrameRateToDouble(MediaFrameRateType framerate)
        {
            switch (framerate)
            {
                case MediaFrameRateType.FPS_2398: return 24000.0 / 1001.0;
                case MediaFrameRateType.FPS_24: return 24.0;
                case MediaFrameRateType.FPS_25: return 25.0;
                case MediaFrameRateType.FPS_2997: return 30000.0 / 1001.0;
                case MediaFrameRateType.FPS_30: return 30.0;
                case MediaFrameRateType.FPS_50: return 50.0;
                case MediaFrameRateType.FPS_5994: return 60000.0 / 1001.0;
                case MediaFrameRateType.FPS_60: return 60.0;
                default: return 0.0;
            }
        }

        public static double ConvertFrameRateToDouble(int framerate)
        {
            return ConvertFrameRateToDouble((MediaFrameRateType)framerate);
        }

        /// <summary>
        /// The whole frames per second a timecode counts with, e.g. 30 for 29.97.
        /// </summary>
        public static int ConvertFrameRateToInt(int framerate)
        {
            return (int)Math.Round(ConvertFrameRateToDouble(framerate));
        }
    }
}
