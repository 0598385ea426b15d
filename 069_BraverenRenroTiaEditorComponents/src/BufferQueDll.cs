/*
 * Declares two native functions in BufferQue.dll, each taking one Boolean and returning nothing,
 * called with Cdecl.
 */
using System;
using System.Runtime.InteropServices;

public class BufferQueDll
{
    [DllImport("BufferQue.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetSMT(Boolean value);

    [DllImport("BufferQue.dll", CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetCheckStatus(Boolean value);
}
