/*
 * Wraps a native CommandHandle pointer in a disposable handle and builds the disc-project wrapper
 * on top of it. ObjectChanged traces when enabled and rebinds through _SetObject, and IsValid
 * relies on the handle's bool conversion. Unlike the other wrappers, IsAssignable also checks the
 * class that NativeDocuments reports for the pointer. rtiDVDProject adds only constructors.
 */
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Collections.Generic;
using vfcore;

	#region -- class rtiBase<class vfngdvd::IDVDProject> --

	public unsafe partial class DVDProjectHandle : CDisposableInstance, IDisposable
	{
		private CommandHandle* _t;

		public CommandHandle* GetNative()
		{
			return _t;
		}

		protected CommandHandle* GetNativeForDerived()
		{
			return _t;
		}

		protected virtual void Dispose(bool disposing)
		{
			// Called on both dispose paths; the flag is not consulted.
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public static CommandHandle* op_MemberSelection(DVDProjectHandle other)
		{
			// Returns the pointer as stored, which may be null.
			return other._t;
		}

		public static implicit operator bool(DVDProjectHandle other)
		{
			CommandHandle* native = other._t;
			return native != null && NativeModule.IsObjectValid((CPRTObject*)native);
		}
	}

	public unsafe partial class RtiDVDProjectBase : IRTObjectWrapper, IDisposable
	{
		protected readonly DVDProjectHandle _pInterface;
		protected int _threadId;

		public virtual void SetObject(ChannelHandle* pObj)
		{
			_SetObject(pObj);
		}

		public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
		{
			if (ResDebug.Is_wPrintf_User_Level_Active(341u, 14u))
			{
				CRTObject* rtObject = NativeModule.GetRTObject((CPRTObject*)pObj);
				object[] args = new object[] { NativeModule.GetClassName(rtObject), (int)ctype };
				DebugLog.Traceln(341u, 14u, "  " + "rtiBase<class vfngdvd::IDVDProject>::ObjectChanged" + "Class: {0}, ChangeType: {1}", args);
			}
			_SetObject(pObj);
			// Keeps the wrapper reachable until the rebind returns.
			GC.KeepAlive(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The managed handle is disposed only when disposing is true.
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
			return _pInterface;
		}

		// The engine hands a wrapper only objects of its kind: the root of a document made as
		// something else (a sequence, an export collection) is no disc project.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
		{
		    // ClassOf runs before the null test, so it receives pObj even when that is null. If
		    // ClassOf returns in that case, the method's result is false.
		    string documentClass = NativeDocuments.ClassOf(pObj);
		    // Worked cases: a reported class of "DVDProject" gives true, and null (no class
		    // reported) gives true. "dvdproject" gives false, because string == compares ordinally
		    // and case-sensitively.
		    return pObj != null && (documentClass == null || documentClass == "DVDProject");
		}
	}

	public unsafe  class rtiDVDProject : RtiDVDProjectBase
	{
                public rtiDVDProject(ChannelHandle* pObj) : base(pObj)
		{
		}
        
        public rtiDVDProject()
        {
        }


	}
	
	
	#endregion -- class rtiBase<class vfngdvd::IDVDProject> --
