/*
 * Holds one native GlyphRef pointer, read through GetNativePointer or GetNativePointerInternal.
 * Dispose only sets the field to null, so both accessors return null afterwards and nothing is
 * freed here.
 */
using System;
using System.Runtime.ExceptionServices;
using vfcore;

public unsafe partial class NgObjectHandle : CDisposableInstance, IDisposable
{
    private GlyphRef* _t;

    private void Destroy()
    {
        ReleaseNative();
    }

    public unsafe GlyphRef* GetNativePointer()
    {
        return _t;
    }

    protected unsafe GlyphRef* GetNativePointerInternal()
    {
        return _t;
    }

    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        ReleaseNative();
    }

    public void Dispose()
    {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }

    // Lets go of the native object; the engine owns its memory.
    private unsafe void ReleaseNative()
    {
        _t = null;
    }
}
