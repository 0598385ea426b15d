using System;
using System.Collections.Generic; // For Dictionary, List
using System.Data.Common;
using System.Threading; // For synchronization
using Braveren.TaltaNia; // For ID, ObjectChangedInfo
using System.Windows.Forms;

public partial class RtObjectHandle : CDisposableInstance, IDisposable
{
    private unsafe ChannelHandle* _t;

    private void DestroyHandle()
    {
        nlr();
    }

    public unsafe ChannelHandle* GetRtObject()
    {
        return _t;
    }

    protected unsafe ChannelHandle* GetRtObjectPointer()
    {
        return _t;
    }
    
    public unsafe RtObjectHandle op_Assign(ChannelHandle* Other)
    {
        // The native call moves the object's reference from the old to the new one; the handle
        // then holds the new object, and returns this same wrapper.
        Module1.mes((vfcore.CPRTObject*)_t, (vfcore.CPRTObject*)Other);
        _t = Other;
        GC.KeepAlive(this);
        return this;
    }

    public static unsafe ChannelHandle* op_MemberSelection(RtObjectHandle Other)
    {
        return Other._t;
    }

    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose(bool disposing)
    {
        if(disposing)
        {
            nlr();
        }
        else
        {
            nlr();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    
    public static unsafe implicit operator bool(RtObjectHandle Other)  
    {
        // Unlike ObjectHandle, this does no null check before passing _t to the native validity
        // test.
        return !Module1.mey((vfcore.CPRTObject*)Other._t) ? false : true;
    }
}
