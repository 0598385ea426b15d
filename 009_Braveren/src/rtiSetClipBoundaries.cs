/*
 * Base wrapper for clip-boundary objects that holds a NativeObjectHandle3 rather than a handle
 * type declared alongside it. ObjectChanged traces when enabled and then rebinds through
 * _SetObject. IsValid depends on NativeObjectHandle3 converting to bool. Disposing the wrapper
 * disposes that handle. rtiSetClipBoundaries adds only constructors.
 */
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Collections.Generic;
using vfcore;


	#region -- class rtiBase<class ISetClipBoundaries> --

	public unsafe partial class RtiSetClipBoundariesBase : IRTObjectWrapper, IDisposable
	{
		protected readonly NativeObjectHandle3 _pInterface;
		protected int _threadId;

		public virtual void SetObject(ChannelHandle* pObj)
		{
			_SetObject(pObj);
		}

		public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
		{
			// The trace line is produced only while this debug level is on.
			if (ResDebug.Is_wPrintf_User_Level_Active(341u, 14u))
			{
				CRTObject* rtObject = NativeModule.GetRTObject((CPRTObject*)pObj);
				object[] args = new object[] { NativeModule.GetClassName(rtObject), (int)ctype };
				DebugLog.Traceln(341u, 14u, "  " + "rtiBase<class ISetClipBoundaries>::ObjectChanged" + "Class: {0}, ChangeType: {1}", args);
			}
			_SetObject(pObj);
			// Keeps the wrapper alive until the native rebind has returned.
			GC.KeepAlive(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The handle is disposed on an explicit Dispose only.
			if (disposing)
			{
				((IDisposable)_pInterface).Dispose();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public bool IsValid()
		{
			// Relies on an implicit bool conversion of NativeObjectHandle3.
			return _pInterface;
		}

		// The engine hands a wrapper only objects of its kind.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
		{
		    // Any non-null pointer is accepted.
		    return pObj != null;
		}
	}

	public unsafe  class rtiSetClipBoundaries : RtiSetClipBoundariesBase
	{
                public rtiSetClipBoundaries(ChannelHandle* pObj) : base(pObj)
		{
		}
        
        public rtiSetClipBoundaries()
        {
        }


	}
	
	
	#endregion -- class rtiBase<class ISetClipBoundaries> --
