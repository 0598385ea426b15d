/*
 * Wraps one native runtime object and fans its change notifications out to typed wrappers of the
 * same object. Those wrappers sit in a Type-keyed dictionary of weak references, so being
 * registered does not keep them alive. ObjectChanged rebinds the handle, drops entries whose
 * wrappers were collected, forwards the change to each live one, then raises Changed with the list
 * it notified. Dispose disposes the handle only on the explicit path.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using vfcore;

public unsafe partial class rtObject : INotifyingRTObjectWrapper, IDisposable
{
    #region Members --------------------------------
    protected readonly RtObjectHandle _pObj;
    int _threadId;
    /// <summary>
    /// A null Target means the wrapper was collected; such keys are removed on the next
    /// ObjectChanged.
    /// </summary>
    Dictionary<Type, System.WeakReference> _pInterfaces;
    List<System.WeakReference> _pClients;
    #endregion -------------------------------------

    #region Events -------------------------------
    ExplicitWeakEvent<RTObjectWrapperEventArgs> _changedEvent; // not inheritable
    public virtual ExplicitWeakEvent<RTObjectWrapperEventArgs> Changed
    {
        get { return _changedEvent; }
    }
    #endregion -----------------------------------

    #region IRTObjectWrapper Members -------------
    public virtual bool IsAssignable(ChannelHandle* pObj)
    {
        // default: all are assignable
        return true;
    }
    public virtual unsafe void SetObject(ChannelHandle* pObj)
    {
        _pObj.op_Assign(pObj);
    }
    public virtual unsafe void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
    {
        // 1. free up any dangling interface references
        List<System.Type> deleted = new List<System.Type>();
        List<IRTObjectWrapper> toNotify = new List<IRTObjectWrapper>();

        #region Debug
        if (ResDebug.Is_wPrintf_User_Level_Active(341, 14) && ((CPRTObject*)pObj)->IsValid())
        {
            ((CPRTObject*)_pObj.GetRtObject())->Get()->GetClassName();
        }
        #endregion

        // Rebinds before notifying, so IsKindOf or GetDebugIdString called from a notified wrapper
        // reads the new object.
        _pObj.op_Assign(pObj);

        #region inform targets to ObjectChange and clean up list
        // Entries are only sorted here and removed afterwards, since removing from the dictionary
        // while enumerating its Keys throws InvalidOperationException. Example: three entries with
        // one collected target remove one key and notify two wrappers.
        foreach (var t in _pInterfaces.Keys)
        {
            IRTObjectWrapper target = (IRTObjectWrapper)_pInterfaces[t].Target;
            if (target == null)
            {
                deleted.Add(t);
                continue;
            }
            else
            {
                // The strong reference in toNotify keeps the target alive until notification is
                // done.
                toNotify.Add(target);
            }
        }
        foreach (var del in deleted)
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 13))
            {
                DebugLog.Traceln(341, 14, " Interface: '{0:20}' : Abandoned --> remove.", del.FullName);
            }
            _pInterfaces.Remove(del);
        }
        foreach (var target in toNotify)
        {
            #region Debug
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 13))
            {
                DebugLog.Traceln(341, 14, " Interface: '{0:20}' : Active    --> notify.", target.GetType().FullName);
            }
            #endregion
            target.ObjectChanged(pObj, ctype, customChangeInfos);
        }
        #endregion


        // Subscribers get the change type, this object and the notified wrappers, raised only
        // after every live wrapper has handled the change.
        _changedEvent.Raise(this, new RTObjectWrapperEventArgs(ctype, this, toNotify));

        GC.KeepAlive(this);
    }
    #endregion -----------------------------------

    #region Interface Methods --------------------
    public T As<T>() where T : IRTObjectWrapper
    {
        // Short form that calls the overload with false as its second argument.
        return As<T>(false);
    }
    #endregion -----------------------------------



    #region Utility Methods ----------------------
    public unsafe bool IsKindOf(_GUID* classId)
    {
        bool ret = ((CPRTObject*)_pObj.GetRtObject())->Get()->QIsKindOf(classId);

        GC.KeepAlive(this);

        return ret;
    }
    protected virtual bool FinishConstruction(rtObject rtObject)
    {
        return true;
    }
    protected virtual unsafe string GetDebugIdString()
    {
        CRTObject* rto = ((CPRTObject*)_pObj.GetRtObject())->Get();
        string ret = string.Format("{0}", rto->GetClassName());

        GC.KeepAlive(this);

        return ret;
    }
    #endregion -----------------------------------

    #region IDisposable Members ------------------
    [HandleProcessCorruptedStateExceptions]
    protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try
            {
            }
            finally
            {
                // The release sits in a finally block so that on .NET Framework a thread abort
                // cannot interrupt it halfway.
                _pObj.Dispose();
            }

        }
    }
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
}
