/*
 * Support routines for a module that mixes native and managed code: registration of the asset
 * database command classes, load and unload bookkeeping, and per-domain locking and exit lists.
 * LoadNativeModule increments the shared counter byk, records a stage message in a GCHandle slot
 * and runs the native load. On failure it calls ReleaseAfterFailure, which undoes the count and
 * runs the exit callback, then rethrows ModuleLoadException with the last stored message.
 * OnUnloadRequested performs the same teardown once, guarded by UnloadRegistered and ExitGuard.
 * The lock helpers keep a depth count around a per-domain lock object, and the atexit initialisers
 * set up 32-slot exit lists.
 */
using System;
using System.Threading;
using System.Diagnostics;
using System.Security;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using Braveren.TaltaNia.AssetDb;

internal partial class Module1
{
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal unsafe static extern void delete(void* pointer, ulong size);

	/// <summary>
	/// Copies the 32-bit value at _Val into _Ptr as a raw int; owner is not used.
	/// </summary>
	internal unsafe static void AssignUInt32(std.vh* owner, uint* _Ptr, uint* _Val)
	{
		*(int*)_Ptr = *(int*)_Val;
	}

	/// <summary>
	/// Returns _Where unchanged without allocating; size and tag are ignored, so construction
	/// happens in memory the caller already owns.
	/// </summary>
	internal unsafe static void* PlacementNew(ulong size, void* _Where, o.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static void DestroyExceptionPtr(std.exception_ptr* __this)
	{
		__ExceptionPtrDestroy((void*)__this);
	}

	[SpecialName]
	internal unsafe static std.exception_ptr* CopyExceptionPtr(std.exception_ptr* __this, std.exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy((void*)__this, (void*)_Rhs);
		return __this;
	}

	/// <summary>
	/// Only the first 8 bytes of the iterator are set: copied from the parent container, or zero
	/// when there is no parent.
	/// </summary>
	internal unsafe static void InitIteratorBase(std._Iterator_base12* _this, std._Container_base12* _Parent)
	{
		if (_Parent != null)
		{
			*(long*)_this = *(long*)_Parent;
		}
		else
		{
			*(long*)_this = 0L;
		}
	}

	/// <summary>
	/// Does nothing, since placement storage belongs to the caller.
	/// </summary>
	internal unsafe static void delete(void* pointer, void* place, ay.__clr_placement_new_t tag)
	{
	}

	/// <summary>
	/// Same behaviour as the first PlacementNew overload, for a different tag type.
	/// </summary>
	internal unsafe static void* PlacementNew(ulong size, void* _Where, ay.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static void delete(void* pointer, void* place, av.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* PlacementNew(ulong size, void* _Where, av.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal unsafe static void delete(void* pointer, void* place, ad.__clr_placement_new_t tag)
	{
	}

	internal unsafe static void* PlacementNew(ulong size, void* _Where, ad.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Registers fifteen command classes with the registry obtained through PublicInterface.
	/// </summary>
	internal static void RegisterAssetDbCommands()
	{
		Braveren.AppFramework.ICommandRegistry iCommandRegistry = Braveren.AppFramework.PublicInterface.Get<Braveren.AppFramework.ICommandRegistry>();
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbAddTagCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbAddTagPathCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbRenameTagCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbDeleteTagsCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbCommitRecordCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbRemoveRecordCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbPurgeCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbRecordSetRatingCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbRecordSetCommentCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbRecordSetTitleCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbRecordAddTagsCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbRecordRemoveTagsCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbRecordReplaceTagCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbSplitSubClipCmd));
		iCommandRegistry.RegisterCommandClass(typeof(AssetDbCombineSubClipsCmd));
	}

	/// <summary>
	/// Keeps both the exception that failed the load and the one raised while cleaning up after it.
	/// </summary>
	internal static void ThrowNestedException(Exception innerException, Exception nestedException)
	{
		throw new CrtImplementationDetails.ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowLoadFailure(string errorMessage)
	{
		throw new CrtImplementationDetails.ModuleLoadException(errorMessage);
	}

	internal static void ThrowLoadFailure(string errorMessage, Exception innerException)
	{
		throw new CrtImplementationDetails.ModuleLoadException(errorMessage, innerException);
	}

	internal static void RegisterUnloadHandler(EventHandler handler)
	{
		CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Returns false only while __scrt_native_dllmain_reason is 0 or 1; num &gt;= 0 always holds
	/// for a uint, so the upper bound alone decides, e.g. reason 2 gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint num = __scrt_native_dllmain_reason;
		if (num >= 0 && num <= 1u)
		{
			return false;
		}
		return true;
	}

	[SecuritySafeCritical]
	internal unsafe static int ReturnCookieZero(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsNativeShutdownPending()
	{
		int result;
		if ((!dmr() || byj) && (!dms() || byp || __scrt_current_native_startup_state != __scrt_native_startup_state.__scrt_native_startup_state___uninitialized))
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GetStartupFlag()
	{
		return byh;
	}

	/// <summary>
	/// With UnloadRegistered at 0, OnUnloadRequested skips its teardown entirely.
	/// </summary>
	internal static void ResetUnloadRegistered()
	{
		UnloadRegistered = 0;
	}

	/// <summary>
	/// Clearing ExitGuard lets the next OnUnloadRequested pass its Interlocked.Exchange check
	/// again.
	/// </summary>
	internal static void ResetExitGuard()
	{
		ExitGuard = 0;
	}

	internal static void ResetExitHandlerRegistered()
	{
		ExitHandlerRegistered = false;
	}

	/// <summary>
	/// Each progress reset puts the value back to the enum's zero value.
	/// </summary>
	internal static void ResetStartupProgress()
	{
		StartupProgress = (CrtImplementationDetails.Progress)0;
	}

	internal static void ResetInitProgress()
	{
		InitProgress = (CrtImplementationDetails.Progress)0;
	}

	internal static void ResetShutdownProgress()
	{
		ShutdownProgress = (CrtImplementationDetails.Progress)0;
	}

	internal static void ResetUnloadProgress()
	{
		UnloadProgress = (CrtImplementationDetails.Progress)0;
	}

	[SecuritySafeCritical]
	internal unsafe static void InitializeDefaultAppDomain(CrtImplementationDetails.LanguageSupport* loadState)
	{
		SetErrorMessage((GCHandleSlot*)loadState, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		dmv();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void RegisterUnloadEvents(CrtImplementationDetails.LanguageSupport* loadState)
	{
		SetErrorMessage((GCHandleSlot*)loadState, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUnloadHandler(OnUnloadRequested);
	}

	[SecurityCritical]
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	[SecurityCritical]
	internal unsafe static int ExitNativeRuntime(void* cookie)
	{
		_exit_callback();
		byj = false;
		if (bym)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_state___uninitialized;
			bym = false;
		}
		byp = false;
		return 0;
	}

	[SecurityCritical]
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnUnloadRequested(object sender, EventArgs e)
	{
		// Interlocked.Exchange lets only the first caller through, since later calls read
		// ExitGuard as 1. The decrement result is taken before the exit callback runs, so dnm is
		// called only when byk reaches 0, e.g. 1 to 0.
		if (UnloadRegistered != 0 && Interlocked.Exchange(ref ExitGuard, 1) == 0)
		{
			bool num = Interlocked.Decrement(ref byk) == 0;
			RunAppExitCallback();
			if (num)
			{
				dnm();
			}
		}
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void ReleaseAfterFailure(CrtImplementationDetails.LanguageSupport* pLoadState, Exception innerException)
	{
		try
		{
			bool flag = Interlocked.Decrement(ref byk) == 0;
			RunAppExitCallback();
			if (flag)
			{
				dnm();
			}
		}
		catch (RuntimeWrappedException)
		{
			ThrowNestedException(innerException, null);
		}
		catch (Exception nestedException)
		{
			ThrowNestedException(innerException, nestedException);
		}
	}

	[SecurityCritical]
	internal unsafe static CrtImplementationDetails.LanguageSupport* AllocateHandleSlot(CrtImplementationDetails.LanguageSupport* c)
	{
		AllocErrorHandle((GCHandleSlot*)c);
		return c;
	}

	[SecurityCritical]
	internal unsafe static void FreeHandleSlot(CrtImplementationDetails.LanguageSupport* c)
	{
		FreeErrorHandle((GCHandleSlot*)c);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void LoadNativeModule(CrtImplementationDetails.LanguageSupport* pLoadState)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetErrorMessage((GCHandleSlot*)pLoadState, "The C++ module failed to load.\n");
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				// Code inside a finally block of a constrained region is not cut short by a thread
				// abort, so the increment and flag = true happen together.
				Interlocked.Increment(ref byk);
				flag = true;
			}
			dnj(pLoadState);
		}
		catch (RuntimeWrappedException)
		{
			if (flag)
			{
				ReleaseAfterFailure(pLoadState, null);
			}
			// The message comes from the slot, so it names the last stage that stored text before
			// the failure.
			ThrowLoadFailure(GetErrorMessage((GCHandleSlot*)pLoadState), null);
		}
		catch (Exception nestedException)
		{
			if (flag)
			{
				ReleaseAfterFailure(pLoadState, nestedException);
			}
			ThrowLoadFailure(GetErrorMessage((GCHandleSlot*)pLoadState), nestedException);
		}
	}

	[SecuritySafeCritical]
	internal unsafe static string GetErrorMessage(GCHandleSlot* slot)
	{
		// The slot holds a GCHandle as a 64-bit integer; it must be read between AllocErrorHandle
		// and FreeErrorHandle, because a zero value is not a valid handle.
		GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)slot);
		return (string)gCHandle.Target;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static GCHandleSlot* SetErrorMessage(GCHandleSlot* slot, string value)
	{
		// The handle stays the same and only its target changes, so each stage overwrites the
		// previous stage's text.
		GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)slot);
		gCHandle.Target = value;
		return slot;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void FreeErrorHandle(GCHandleSlot* slot)
	{
		GCHandle gCHandle = (GCHandle)(IntPtr)(*(long*)slot);
		// Zeroing the slot after Free marks it empty, so a stale handle value is not kept.
		gCHandle.Free();
		*(long*)slot = 0L;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal unsafe static GCHandleSlot* AllocErrorHandle(GCHandleSlot* slot)
	{
		// The handle starts with no target, so GetErrorMessage returns null until SetErrorMessage
		// is called.
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)slot = (long)intPtr;
		return slot;
	}

	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal unsafe static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		// Forwards to the overload that takes a ulong count; the cast keeps the bit pattern, so -1
		// would become 18446744073709551615.
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static ValueType GetCurrentDomainValue()
	{
		// Rebuilds the GCHandle from the raw CurrentDomainHandle pointer and returns it boxed, or
		// null when no pointer is stored.
		if (CurrentDomainHandle != null)
		{
			IntPtr intPtr = new IntPtr(CurrentDomainHandle);
			return (ValueType)GCHandle.FromIntPtr(intPtr);
		}
		return null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal unsafe static void SetCurrentDomainValue(object orphanedValue)
	{
		// The stored pointer is cleared before the new value is passed to dnz.
		CurrentDomainHandle = null;
		dnz(orphanedValue);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasLockObject()
	{
		int result;
		// True when doa() returns a lock object, false when it returns null.
		if (doa() == null)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return (byte)result != 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterLockDepth()
	{
		// The first entry creates a new lock object and restarts the depth at 0, so one call
		// leaves LockDepth at 1; nested calls only increment it.
		if (!HasLockObject())
		{
			SetCurrentDomainValue(new object());
			LockDepth = 0;
		}
		LockDepth++;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitLockDepth()
	{
		// dob is called when the depth falls back to 0, e.g. after two enters and two exits, so
		// every enter must be paired with an exit.
		LockDepth--;
		if (LockDepth == 0)
		{
			dob();
		}
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void EnterLock()
	{
		// Monitor.Enter throws ArgumentNullException on a null object; the IfAvailable variants
		// check HasLockObject first and report whether the lock was taken.
		Monitor.Enter(doa());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ExitLock()
	{
		Monitor.Exit(doa());
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnterLockIfAvailable()
	{
		bool result = false;
		if (HasLockObject())
		{
			EnterLock();
			result = true;
		}
		return result;
	}

	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	[DebuggerStepThrough]
	internal static bool ExitLockIfAvailable()
	{
		bool result = false;
		if (HasLockObject())
		{
			ExitLock();
			result = true;
		}
		return result;
	}

	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	[SecurityCritical]
	internal static bool IncrementAndCheckLock()
	{
		EnterLockDepth();
		// Raises the depth, which creates the lock object if none exists, then reports whether one
		// is now present.
		return HasLockObject();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void DecrementLockDepth()
	{
		ExitLockDepth();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		// 256 bytes hold 32 eight-byte function pointers, matching car = 32, and equal begin and
		// end pointers mean an empty list. The list pointer is stored encoded by EncodePointer,
		// and 1 is returned only when a lock object is present.
		if (IncrementAndCheckLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			caq = (delegate*<void>*)(void*)EncodePointer(intPtr.ToPointer());
			cau = caq;
			car = 32uL;
			result = 1;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		// Unlike _initatexit_m, this returns 1 even when no lock object is present and nothing was
		// allocated.
		if (IncrementAndCheckLock() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)(void*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		// Module handle of the module that defines ThisModule, used to resolve tokens in
		// ResolveMethodPointer.
		return typeof(CrtImplementationDetails.ThisModule).Module.ModuleHandle;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
	{
		// Treats the pointer value as a metadata method token, resolves it within this module and
		// returns that method's native entry point; ResolveMethodHandle throws when the value is
		// not a valid method token in this module.
		return (delegate*<void*>)(void*)GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
	}
}
