/*
 * Owns one native SmartHostHolder, which is created and registered with DisposableInstanceTracker
 * in the constructor. Callers reach the raw pointer through op_MemberSelection until the holder is
 * released. Disposal runs the native destructor and frees the memory once, then unregisters the
 * instance.
 */
using System;

public class NativeHostHandle : CDisposableInstance, IDisposable
{
    //--- data
    unsafe SmartHostHolder* _t;


    //--- methods
    public unsafe NativeHostHandle()
    {
        DisposableInstanceTracker.AddInstance(this);
        _t = exporter.SmartHostHolder_new();
        GC.KeepAlive(this);
    }

    [System.Runtime.CompilerServices.SpecialName]
    public unsafe static SmartHostHolder* op_MemberSelection(NativeHostHandle Ptr)
    {
        // The raw pointer is valid only until Dispose, which sets it to null.
        return Ptr._t;
    }

    private void ReleaseHolder()
    {
        unsafe
        {
            DisposableInstanceTracker.RemoveInstance(this);
            SmartHostHolder* ptr = _t;
            // The field is cleared before the native calls, so a repeated release skips the native
            // teardown.
            _t = null;
            if (ptr != null)
            {
                // The native destructor runs before the memory is freed.
                exporter.SmartHostHolder_dtor(ptr);                    
                exporter.SmartHostHolder_delete(ptr);
            }
            GC.KeepAlive( this );
        }            
    }

    private void DisposeManaged()
    {
        ReleaseHolder();
    }
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            DisposeManaged();
        }
        else
        {
            ReleaseHolder();
        }
    }

    //--- destructor/dispose stuff
    public sealed override void Dispose()
    {
        Dispose(true);
        // The holder is already released, so finalization is suppressed.
        GC.SuppressFinalize( this );
    }


}
