/*
 * Wraps a native NativeTrackList pointer in a disposable handle and builds the track wrapper on
 * it. rtiTrack adds three caches: a gap list, plus two uint-keyed dictionaries, one holding
 * BaseSourceCacheEntry values and one holding uint values. Its ObjectChanged override calls
 * CheckState, empties every cache, and only then lets the base trace and rebind through
 * _SetObject. As a result, nothing computed for the previous object survives the change.
 */
using System;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Collections.Generic;
using vfcore;

	#region -- class rtiBase<class INGTrackList> --

	public unsafe partial class TrackListHandle : CDisposableInstance, IDisposable
	{
		private NativeTrackList* _t;

		public NativeTrackList* GetNative()
		{
			return _t;
		}

		protected NativeTrackList* GetNativeForDerived()
		{
			return _t;
		}

		protected virtual void Dispose(bool disposing)
		{
			// The disposing flag is not consulted; ReleaseNative always runs.
			ReleaseNative();
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		public static NativeTrackList* op_MemberSelection(TrackListHandle other)
		{
			// Returns the stored pointer without checking it.
			return other._t;
		}

		public static implicit operator bool(TrackListHandle other)
		{
			NativeTrackList* native = other._t;
			return native != null && NativeModule.IsObjectValid((CPRTObject*)native);
		}
	}

	public unsafe partial class RtiTrackBase : IRTObjectWrapper, IDisposable
	{
		protected readonly TrackListHandle _pInterface;
		protected int _threadId;

		public virtual void SetObject(ChannelHandle* pObj)
		{
			_SetObject(pObj);
		}

		public virtual void ObjectChanged(ChannelHandle* pObj, eObjectChangeType ctype, List<object> customChangeInfos)
		{
			// The class name is looked up only while this trace level is active.
			if (ResDebug.Is_wPrintf_User_Level_Active(341u, 14u))
			{
				CRTObject* rtObject = NativeModule.GetRTObject((CPRTObject*)pObj);
				object[] args = new object[] { NativeModule.GetClassName(rtObject), (int)ctype };
				DebugLog.Traceln(341u, 14u, "  " + "rtiBase<class INGTrackList>::ObjectChanged" + "Class: {0}, ChangeType: {1}", args);
			}
			_SetObject(pObj);
			// Keeps the wrapper reachable until _SetObject completes.
			GC.KeepAlive(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			// The managed handle is disposed only on the explicit path.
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

		// The engine hands a wrapper only objects of its kind.
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public virtual unsafe bool IsAssignable(ChannelHandle* pObj)
		{
		    // Null is the only pointer refused.
		    return pObj != null;
		}
	}

	public unsafe class rtiTrack : RtiTrackBase
	{
		public rtiTrack(ChannelHandle *pObj)
            : base(pObj)
		{
		}

        public rtiTrack()
        {
        }


		/// <summary>
		/// Null means the gaps have not been gathered for the current object; ObjectChanged puts it
		/// back to null.
		/// </summary>
		private IList<ITrackSection>		_cache_Gaps;
		/// <summary>
		/// Both dictionaries are readonly, so they are emptied in place rather than replaced.
		/// </summary>
		private readonly Dictionary<uint, BaseSourceCacheEntry>	_cache_GetEntry  = new Dictionary<uint, BaseSourceCacheEntry>();
		private readonly Dictionary<uint, uint>					_cache_CheckClip = new Dictionary<uint, uint>();

		public override void ObjectChanged(ChannelHandle *pObj, eObjectChangeType ctype, List<object> customChangeInfos)
		{
			CheckState();

			// Clearing before the base call keeps the rebind, and anything it triggers, from
			// reading entries built for the old object.
			_cache_CheckClip.Clear();
			_cache_GetEntry.Clear();
			_cache_Gaps = null;

			base.ObjectChanged(pObj, ctype, customChangeInfos);
		}

	}
	
	#endregion -- class rtiBase<class INGTrackList> --
