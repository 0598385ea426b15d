// Stands in for the C runtime's native start-up and exit state of the mixed assembly, which the
// managed start-up helpers in Module1.Startup.cs read and change; no native runtime runs here.
using System;
using System.Runtime.InteropServices;

internal enum __scrt_native_startup_state
{
	__scrt_native_startup_state___uninitialized,
	__scrt_native_startup_state___initializing,
	__scrt_native_startup_state___initialized,
}

internal unsafe partial class Module1
{
	internal static uint __scrt_native_dllmain_reason = uint.MaxValue;
	internal static __scrt_native_startup_state __scrt_current_native_startup_state;
	internal static bool byh;
	internal static bool byj;
	internal static int byk;
	internal static bool bym;
	internal static bool byp;
	internal static int UnloadRegistered;
	internal static int ExitGuard;
	internal static bool ExitHandlerRegistered;
	internal static CrtImplementationDetails.Progress StartupProgress;
	internal static CrtImplementationDetails.Progress InitProgress;
	internal static CrtImplementationDetails.Progress ShutdownProgress;
	internal static CrtImplementationDetails.Progress UnloadProgress;
	internal static void* CurrentDomainHandle;
	internal static int LockDepth;
	internal static delegate*<void>* caq;
	internal static delegate*<void>* cau;
	internal static ulong car;
	internal static delegate*<void>* __onexitbegin_app_domain;
	internal static delegate*<void>* __onexitend_app_domain;
	internal static ulong __exit_list_size_app_domain;

	private static object _lockObject;

	/// <summary>
	/// Whether the native part of the module has been started; it never is here.
	/// </summary>
	internal static bool dmr()
	{
		return bym;
	}

	internal static bool dms()
	{
		return byp;
	}

	/// <summary>
	/// Starts the native part of the module: marks it started and registers for unloading.
	/// </summary>
	internal static void dnj(CrtImplementationDetails.LanguageSupport* loadState)
	{
		__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_state___initialized;
		bym = true;
		UnloadRegistered = 1;
	}

	internal static void dmv()
	{
	}

	/// <summary>
	/// Ends the native part of the module after the last unload.
	/// </summary>
	internal static void dnm()
	{
		__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_native_startup_state___uninitialized;
		bym = false;
	}

	internal static void _app_exit_callback()
	{
	}

	internal static void _exit_callback()
	{
	}

	internal static void _cexit()
	{
	}

	internal static void dnz(object value)
	{
		_lockObject = value;
	}

	internal static object doa()
	{
		return _lockObject;
	}

	internal static void dob()
	{
		_lockObject = null;
	}

	internal static void* EncodePointer(void* pointer)
	{
		return pointer;
	}

	internal static void __ExceptionPtrDestroy(void* exceptionPtr)
	{
	}

	internal static void __ExceptionPtrCopy(void* target, void* source)
	{
		Buffer.MemoryCopy(source, target, sizeof(std.exception_ptr), sizeof(std.exception_ptr));
	}

	/// <summary>
	/// Runs destructor on each of count elements of size bytes, last first.
	/// </summary>
	internal static void __ehvec_dtor(void* ptr, ulong size, ulong count, delegate*<void*, void> destructor)
	{
		for (ulong i = count; i > 0; i--)
		{
			destructor((byte*)ptr + (i - 1) * size);
		}
	}

	/// <summary>
	/// Frees a native buffer (delete[]); buffers of this module come from the process heap.
	/// </summary>
	internal static void don(void* buffer)
	{
		Marshal.FreeHGlobal((IntPtr)buffer);
	}

	/// <summary>
	/// Releases an engine object; no engine object is held here, so the pointer is only cleared.
	/// </summary>
	internal static void dqb(CPNGObject* obj)
	{
		*(long*)obj = 0L;
	}

	/// <summary>
	/// The sub-clip at index of a sub-clip list, whose first word points at its 8-byte elements.
	/// </summary>
	internal static CSubClip* dxa(CPSubClipList* subClips, uint index)
	{
		return *(CSubClip**)subClips + index;
	}
}
