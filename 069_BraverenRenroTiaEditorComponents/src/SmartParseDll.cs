/*
 * Declares two Cdecl functions in SmartParse.dll: one parameterless function returning Boolean,
 * and one taking a Char and returning a Double.
 */
using System;
using System.Runtime.InteropServices;

public class SmartParseDll
{
    [DllImport("SmartParse.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Boolean GenSmartInfo();

    [DllImport("SmartParse.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern Double GetVideoInfo(Char type);
}
