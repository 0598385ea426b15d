/*
 * Declares one parameterless native query in h264_encode.dll that returns a Boolean, using Cdecl.
 */
using System;
using System.Runtime.InteropServices;

public class H264EncodeDll
{
    [DllImport("h264_encode.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean IsHevcHWEncodeSupported();
}
