/*
 * Keeps the static state this module uses to start and stop inside the runtime, and declares
 * native entry points from KERNEL32, ucrtbase, vcruntime140, DbgHelp, SetupAPI, User32 and Psapi.
 * InitializeLanguageSupport takes a module reference and runs InitializeModule. If that fails, it
 * undoes the reference and rethrows as ModuleLoadException, using the message last stored in a
 * GCHandle slot. OnDomainUnload runs the exit callbacks once and finalizes the module when the
 * reference count reaches zero. A reference-counted lock object guards the encoded exit lists. A
 * lazily built table supports PCM2Pixel and dB2Pixel, which map levels onto a 0-to-1 range.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using CrtImplementationDetails;

internal partial class Module1
{
	/// <summary>
	/// Guard for OnDomainUnload. It is set to 1 with Interlocked.Exchange, so the exit callbacks
	/// run only for the first caller until ResetExitHandled sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int exitHandled;

	/// <summary>
	/// Startup progress marker for the process; ResetProcessProgress returns it to
	/// Progress.NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress processProgress;

	[FixedAddressValueType]
	internal static Progress appDomainProgress;

	/// <summary>
	/// OnDomainUnload does nothing while this is 0; ResetModuleInitialized sets it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int moduleInitialized;

	/// <summary>
	/// Cleared by ResetDefaultDomainInitialized.
	/// </summary>
	[FixedAddressValueType]
	internal static bool defaultDomainInitialized;

	/// <summary>
	/// Progress marker that ResetVtableProgress returns to Progress.NotStarted; nativeProgress
	/// below is reset the same way by ResetNativeProgress.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress vtableProgress;

	[FixedAddressValueType]
	internal static Progress nativeProgress;

	/// <summary>
	/// End of the application-domain exit list. _initatexit_app_domain sets it equal to the begin
	/// pointer, so begin equal to end marks an empty list. Both hold values returned by
	/// EncodePointer and must be passed through DecodePointer before they are used as addresses.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the lock object, or null when there is none. GetLockHandle turns it
	/// back into a GCHandle, and SetLockObject clears it before storing a new object.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* lockHandle;

	/// <summary>
	/// Number of outstanding AddLockReference calls. The lock object is released when
	/// RemoveLockReference brings it to exactly 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int lockCount;

	/// <summary>
	/// Capacity of the application-domain exit list in entries. It is 32 after
	/// _initatexit_app_domain, because 32 pointer-sized entries of 8 bytes fill the 256-byte block
	/// it allocates.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Start of the application-domain exit list, stored in encoded form; see
	/// __onexitend_app_domain.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// EncodePointer and DecodePointer are inverses. The exit-list pointers in this class are
	/// stored encoded, so every read of them must decode with the matching call.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* DecodePointer(void* _Ptr);

	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[SuppressUnmanagedCodeSecurity]
	public static unsafe extern void* EncodePointer(void* _Ptr);

	/// <summary>
	/// Externs marked MethodImplOptions.Unmanaged without a DllImport name no library; their bodies
	/// are native code.
	/// </summary>
	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* newArray([InAttribute] ulong size);

	[DllImport("_ExceptionPtr.cpp", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrDestroy([In] [Out] void* pointer);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void delete(void* pointer, ulong size);

	[DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __std_exception_copy([In] [Out] __std_exception_data* from, [In] __std_exception_data* to);

	[DllImport("_ExceptionPtr.cpp", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __ExceptionPtrCopy([In] [Out] void* destination, [In] void* source);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void deleteArray(void* pointer, ulong size);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void deleteArray(void* pointer);

	[DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void __std_exception_destroy([In] [Out] __std_exception_data* data);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* malloc(ulong size);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* @new(ulong size);

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetStackDump([In] char* header, [In] uint skipFrames, [In] uint maxFrames, [In] uint flags, [In] [Out] char* buffer, [In] uint bufferSize, [In] [Out] _CONTEXT* context);

	[DllImport("DbgHelp.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint SymSetOptions([In] uint options);

	[DllImport("KERNEL32.DLL", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe ulong VirtualQuery([In] void* address, [In] [Out] _MEMORY_BASIC_INFORMATION* buffer, [In] ulong length);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe char* findLastChar([In] char* str, [In] [MarshalAs(UnmanagedType.U2)] char ch);

	[DllImport("DbgHelp.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int SymInitialize([In] void* process, [In] sbyte* searchPath, [In] int invadeProcess);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint GetCurrentProcessId();

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe char* findSubstring([In] char* str, [In] char* subStr);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void GetSystemInfo([In] [Out] _SYSTEM_INFO* systemInfo);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int CloseHandle([In] void* handle);

	[DllImport("Psapi.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int K32GetProcessMemoryInfo([In] void* process, [In] [Out] _PROCESS_MEMORY_COUNTERS* counters, [In] uint size);

	[DllImport("DbgHelp.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int SymGetLineFromAddr64([In] void* process, [In] ulong address, [In] [Out] uint* displacement, [In] [Out] _IMAGEHLP_LINE64* line);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint GetCurrentThreadId();

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* CreateFileW([In] char* fileName, [In] uint desiredAccess, [In] uint shareMode, [In] [Out] _SECURITY_ATTRIBUTES* securityAttributes, [In] uint creationDisposition, [In] uint flagsAndAttributes, [In] void* templateFile);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe uint GetModuleFileNameW([In] [Out] HINSTANCE__* module, [In] [Out] char* fileName, [In] uint size);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int WriteFile([In] void* file, [In] void* buffer, [In] uint bytesToWrite, [In] [Out] uint* bytesWritten, [In] [Out] _OVERLAPPED* overlapped);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* GetCurrentProcess();

	[DllImport("DbgHelp.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int MiniDumpWriteDump([In] void* process, [In] uint processId, [In] void* file, [In] _MINIDUMP_TYPE dumpType, [In] [Out] _MINIDUMP_EXCEPTION_INFORMATION* exceptionParam, [In] [Out] _MINIDUMP_USER_STREAM_INFORMATION* userStreamParam, [In] [Out] _MINIDUMP_CALLBACK_INFORMATION* callbackParam);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int IsBadWritePtr([In] void* address, [In] ulong size);

	[DllImport("SetupAPI.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int SetupDiGetDeviceInterfaceDetailW([In] void* deviceInfoSet, [In] [Out] _SP_DEVICE_INTERFACE_DATA* interfaceData, [In] [Out] _SP_DEVICE_INTERFACE_DETAIL_DATA_W* detailData, [In] uint detailDataSize, [In] [Out] uint* requiredSize, [In] [Out] _SP_DEVINFO_DATA* deviceInfoData);

	[DllImport("SetupAPI.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* SetupDiGetClassDevsW([In] _GUID* classGuid, [In] char* enumerator, [In] HWND__* parent, [In] uint flags);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe char* lstrcpyW([In] [Out] char* destination, [In] char* source);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* LocalFree([In] void* memory);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint GetLastError();

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* LocalAlloc([In] uint flags, [In] ulong bytes);

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int DeviceIoControl([In] void* device, [In] uint ioControlCode, [In] void* inBuffer, [In] uint inBufferSize, [In] [Out] void* outBuffer, [In] uint outBufferSize, [In] [Out] uint* bytesReturned, [In] [Out] _OVERLAPPED* overlapped);

	[DllImport("SetupAPI.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int SetupDiEnumDeviceInterfaces([In] void* deviceInfoSet, [In] [Out] _SP_DEVINFO_DATA* deviceInfoData, [In] [Out] _GUID* interfaceClassGuid, [In] uint memberIndex, [In] [Out] _SP_DEVICE_INTERFACE_DATA* interfaceData);

	[DllImport("User32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int AttachThreadInput([In] uint attachFrom, [In] uint attachTo, [In] int attach);

	[DllImport("User32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe HICON__* LoadCursorW([In] HINSTANCE__* instance, [In] char* cursorName);

	[DllImport("User32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe HICON__* SetCursor([In] HICON__* cursor);

	[DllImport("User32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int SetCursorPos([In] int x, [In] int y);

	[DllImport("User32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int GetCursorPos([In] [Out] tagPOINT* point);

	[DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe int __FrameUnwindFilter([In] [Out] _EXCEPTION_POINTERS* exceptionPointers);

	[DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void** __current_exception_context();

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	[DllImport("vcruntime140.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void** __current_exception();

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern unsafe void* _getFiberPtrId();

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("KERNEL32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep([In] uint milliseconds);

	[DllImport("ucrtbase.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	/// <summary>
	/// Placement form of new: it allocates nothing and returns _Where unchanged. size is ignored,
	/// and the tag type only selects this overload.
	/// </summary>
	internal static unsafe void* @new(ulong size, void* _Where, FirstUnit.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Releases whatever the exception_ptr at c refers to, through the native
	/// __ExceptionPtrDestroy.
	/// </summary>
	internal static unsafe void DestroyExceptionPtr(std.exception_ptr* c)
	{
		__ExceptionPtrDestroy((void*)c);
	}

	/// <summary>
	/// Copy assignment for exception_ptr. The native copy writes _Rhs into c, and c is returned so
	/// assignments can be chained.
	/// </summary>
	[SpecialName]
	internal static unsafe std.exception_ptr* AssignExceptionPtr(std.exception_ptr* c, std.exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy((void*)c, (void*)_Rhs);
		return c;
	}

	internal static unsafe void* @new(ulong size, void* _Where, SecondUnit.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Highest valid step index; for example, a stepCount of 8 gives lastStep 7. stepCount must be
	/// set before this is called.
	/// </summary>
	internal static void ComputeLastStep()
	{
		lastStep = stepCount - 1;
	}

	/// <summary>
	/// Derives the width of one step from the full scale and the step count, so both must be set
	/// first. For example, a scaleMax of 1024 with a stepCount of 8 gives 128.
	/// </summary>
	internal static void ComputeStepSize()
	{
		stepSize = scaleMax / stepCount;
	}

	internal static unsafe void* @new(ulong size, void* _Where, ThirdUnit.__clr_placement_new_t tag)
	{
		return _Where;
	}

	/// <summary>
	/// Order matters: the base tables are built before the law table.
	/// </summary>
	internal static void InitializeTables()
	{
		InitializeBase();
		InitializeLaw();
	}

	/// <summary>
	/// Builds the shared law object once; when law is already non-null, nothing is done. The object
	/// lives in a native block of 40 bytes that is filled in place by ConstructLaw.
	/// </summary>
	internal static unsafe void InitializeLaw()
	{
		CLaw* cLaw;
		if (law == null)
		{
			// Uses the one-argument native new, not the placement overloads above.
			CLaw* _Where = (CLaw*)@new(40uL);
			bool constructed = false;
			try
			{
				if (_Where != null)
				{
					cLaw = ConstructLaw(_Where, 0, -1440, 1023, 120);
					constructed = true;
				}
				else
				{
					cLaw = null;
					constructed = true;
				}
			}
			finally
			{
				// constructed becomes true only after the constructor returns. If ConstructLaw throws, the
				// block is freed here so it does not leak, and law stays null.
				if (!constructed)
				{
					delete((void*)_Where, 40uL);
				}
			}
			// Published to law only after construction succeeds. The points are then added in
			// ascending order of both coordinates, and CompleteLaw runs last, after every point is
			// in.
			law = cLaw;
			AddLawPoint(cLaw, 8, -1100);
			AddLawPoint(law, 51, -800);
			AddLawPoint(law, 65, -700);
			AddLawPoint(law, 84, -600);
			AddLawPoint(law, 110, -500);
			AddLawPoint(law, 143, -400);
			AddLawPoint(law, 195, -300);
			AddLawPoint(law, 287, -200);
			AddLawPoint(law, 399, -150);
			AddLawPoint(law, 522, -100);
			AddLawPoint(law, 772, 0);
			AddLawPoint(law, 901, 60);
			CompleteLaw(law);
		}
	}

	internal static unsafe void* @new(ulong size, void* _Where, FourthUnit.__clr_placement_new_t tag)
	{
		return _Where;
	}

	internal static int GetScaleMax()
	{
		return scaleMax;
	}

	/// <summary>
	/// log10(2) is about 0.30103, so dBFactor is about 19.93. dB2Pixel divides by it; a 6 dB rise
	/// then gives 10^(6/19.93) = 2, which doubles the PCM value.
	/// </summary>
	internal static void InitializeDbFactor()
	{
		dBFactor = (float)(6.0 / Math.Log10(2.0));
	}

	/// <summary>
	/// One-time scale setup, guarded by scaleInitialized. The flag is set only after every step
	/// returns, so an exception leaves it false and the next call tries again.
	/// </summary>
	internal static void Initialize()
	{
		if (!scaleInitialized)
		{
			InitializeTables();
			ComputeScale();
			// Ratio of the full scale to 1023; for example, a scaleMax of 2046 gives 2.0.
			// PCM2Pixel divides by it.
			pixelScale = (float)scaleMax / 1023f;
			scaleInitialized = true;
		}
	}

	/// <summary>
	/// Maps a PCM value to a fraction of the full scale and runs Initialize first if needed. Since
	/// pixelScale is scaleMax/1023, the result reduces to PcmToScale(pcm)/scaleMax. A scale value
	/// equal to scaleMax gives 1.0, and half of it gives 0.5.
	/// </summary>
	internal static double PCM2Pixel(double pcm)
	{
		if (!scaleInitialized)
		{
			Initialize();
		}
		// The scale value passes through float first, so only single precision survives before the
		// division.
		return ((double)(float)PcmToScale(pcm) / (double)pixelScale + 0.0) / 1023.0;
	}

	/// <summary>
	/// Converts decibels to PCM as 10^(dB/dBFactor) and maps the result like PCM2Pixel; 0 dB
	/// becomes a PCM value of 1. It reads dBFactor as is, so InitializeDbFactor must have run
	/// before this is called.
	/// </summary>
	internal static double dB2Pixel(double dB)
	{
		return PCM2Pixel(Math.Pow(10.0, dB / (double)dBFactor));
	}

	/// <summary>
	/// Thin wrapper: the result is whatever findLastChar returns for the same string and character.
	/// </summary>
	internal static unsafe char* wcsrchr([In] char* _String, [In] [MarshalAs(UnmanagedType.U2)] char _C)
	{
		return findLastChar(_String, _C);
	}

	internal static unsafe char* wcsstr([In] char* _String, [In] char* _SubStr)
	{
		return findSubstring(_String, _SubStr);
	}

	/// <summary>
	/// Widens count to ulong and forwards to the ulong overload. Count must not be negative,
	/// because the cast turns -1 into 2^64-1.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal static unsafe void __ehvec_dtor([In] void* ptr, [In] ulong size, [In] int count, [In] delegate*<void*, void> destructor)
	{
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	/// <summary>
	/// Raised when cleanup after a failed load throws too. It carries both the original failure and
	/// the cleanup failure; nestedException is null when the cleanup threw something that is not an
	/// Exception.
	/// </summary>
	internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void ThrowLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void ThrowLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds handler to the module uninitializer, so it is invoked when the module is torn down.
	/// </summary>
	internal static void RegisterUninitializer(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// Returns false when __scrt_native_dllmain_reason is 0 or 1, and true for every other value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint reason = __scrt_native_dllmain_reason;
		if (reason == 0 || reason == 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Ignores cookie and always returns 0; its only work is a GC.KeepAlive call.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe int KeepAliveCallback([In] void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// True when there is managed exit work not yet registered. It is also true when native exit
	/// work is unregistered and native startup is in the uninitialized state.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsExitPending()
	{
		return ((HasManagedExitWork() && !managedExitRegistered) || (HasNativeExitWork() && !nativeExitRegistered && __scrt_current_native_startup_state == __scrt_native_startup_state.__scrt_uninitialized));
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsDefaultDomain()
	{
		return isDefaultDomain;
	}

	/// <summary>
	/// These Reset methods each return one piece of start-up state to its initial value: 0, false
	/// or Progress.NotStarted.
	/// </summary>
	internal static void ResetModuleInitialized()
	{
		moduleInitialized = 0;
	}

	internal static void ResetExitHandled()
	{
		exitHandled = 0;
	}

	internal static void ResetDefaultDomainInitialized()
	{
		defaultDomainInitialized = false;
	}

	internal static void ResetVtableProgress()
	{
		vtableProgress = Progress.NotStarted;
	}

	internal static void ResetProcessProgress()
	{
		processProgress = Progress.NotStarted;
	}

	internal static void ResetNativeProgress()
	{
		nativeProgress = Progress.NotStarted;
	}

	internal static void ResetAppDomainProgress()
	{
		appDomainProgress = Progress.NotStarted;
	}

	/// <summary>
	/// Stores the failure message in the slot before doing the work. If InitializeDefaultDomain
	/// throws, a caller that reads the slot, as InitializeLanguageSupport does, reports this text.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe void InitializeDefaultDomainStep(LanguageSupport* c)
	{
		SetHandleString((HandleSlot*)c, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomain();
	}

	/// <summary>
	/// Same pattern: the message is stored first, then OnDomainUnload is registered as the
	/// uninitializer handler.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void RegisterUninitializeStep(LanguageSupport* c)
	{
		SetHandleString((HandleSlot*)c, "The C++ module failed to load during registration for the unload events.\n");
		RegisterUninitializer(OnDomainUnload);
	}

	[SecurityCritical]
	internal static void RunExitCallbacks()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Teardown for the native side; cookie is ignored and 0 is always returned. Exit callbacks run
	/// first, then the CRT is shut down only if native start-up had happened. Clearing
	/// nativeStarted afterwards makes a second call skip _cexit.
	/// </summary>
	[SecurityCritical]
	internal static unsafe int NativeExitCallback([In] void* cookie)
	{
		_exit_callback();
		managedExitRegistered = false;
		if (nativeStarted)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.__scrt_uninitialized;
			nativeStarted = false;
		}
		// Cleared last, so IsExitPending may again report pending native work after this runs.
		nativeExitRegistered = false;
		return 0;
	}

	/// <summary>
	/// Unload handler registered by RegisterUninitializeStep.
	/// </summary>
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	internal static void OnDomainUnload([In] object sender, [In] EventArgs e)
	{
		// Interlocked.Exchange returns the old value, so even with concurrent calls only one
		// caller sees 0 and goes on.
		if (moduleInitialized != 0 && Interlocked.Exchange(ref exitHandled, 1) == 0)
		{
			// Decided before the callbacks run. For example, a moduleRefCount of 1 drops to 0, so
			// the module is finalized after the callbacks; a count of 2 drops to 1 and it is not.
			bool lastReference = Interlocked.Decrement(ref moduleRefCount) == 0;
			RunExitCallbacks();
			if (lastReference)
			{
				FinalizeModule();
			}
		}
	}

	/// <summary>
	/// Undoes the reference taken by InitializeLanguageSupport, using the same decrement, callbacks
	/// and finalize steps as OnDomainUnload but without the exitHandled guard.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static unsafe void CleanupFailedInitialization([Out] LanguageSupport* c, [In] [Out] Exception innerException)
	{
		try
		{
			bool lastReference = Interlocked.Decrement(ref moduleRefCount) == 0;
			RunExitCallbacks();
			if (lastReference)
			{
				FinalizeModule();
			}
		}
		catch (Exception cleanupException)
		{
			// Any cleanup failure replaces the load failure, so the caller sees
			// ModuleLoadExceptionHandlerException instead of ModuleLoadException.
			ThrowNestedLoadException(innerException, cleanupException);
		}
		catch
		{
			ThrowNestedLoadException(innerException, null);
		}
	}

	/// <summary>
	/// Gives the slot at c a new GCHandle with a null target. This must happen before
	/// SetHandleString or GetHandleString is used on it.
	/// </summary>
	[SecurityCritical]
	internal static unsafe LanguageSupport* ConstructLanguageSupport([In] [Out] LanguageSupport* c)
	{
		AllocateHandle((HandleSlot*)c);
		return c;
	}

	/// <summary>
	/// Frees the slot's handle. The slot is zeroed, so it must be constructed again before reuse.
	/// </summary>
	[SecurityCritical]
	internal static unsafe void DestroyLanguageSupport([In] LanguageSupport* c)
	{
		FreeHandle((HandleSlot*)c);
	}

	/// <summary>
	/// Runs module start-up with a default failure message in the slot. Any exception, including
	/// one that is not an Exception, comes out as ModuleLoadException carrying the slot's current
	/// message. If cleanup also fails, the nested exception is thrown instead.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static unsafe void InitializeLanguageSupport([In] LanguageSupport* c)
	{
		bool referenceTaken = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleString((HandleSlot*)c, "The C++ module failed to load.\n");
			// The empty try with the work in its finally keeps the increment and referenceTaken
			// together in a constrained region. A thread abort cannot land between them, so the
			// catch blocks undo the count only when it was really taken.
			RuntimeHelpers.PrepareConstrainedRegions();
			// The empty try with the work in its finally keeps the increment and referenceTaken together
			// in a constrained region. A thread abort cannot land between them, so the catch
			// blocks undo the count only when it was really taken.
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref moduleRefCount);
				referenceTaken = true;
			}
			// Steps inside may overwrite the slot message, so a failure reports the last step that
			// was reached.
			InitializeModule(c);
		}
		catch (Exception innerException)
		{
			// Without this check, a failure before the increment would decrement a count that was
			// never raised.
			if (referenceTaken)
			{
				CleanupFailedInitialization(c, innerException);
			}
			ThrowLoadException(GetHandleString((HandleSlot*)c), innerException);
		}
		catch
		{
			if (referenceTaken)
			{
				CleanupFailedInitialization(c, null);
			}
			ThrowLoadException(GetHandleString((HandleSlot*)c), null);
		}
	}

	/// <summary>
	/// Treats the first 8 bytes at c as a GCHandle value and returns its target as a string. It
	/// returns null until a string has been set, and throws InvalidCastException if the target is
	/// some other type.
	/// </summary>
	[SecuritySafeCritical]
	internal static unsafe string GetHandleString([In] HandleSlot* c)
	{
		nint handlePtr = new nint(*(long*)c);
		GCHandle gCHandle = (GCHandle)handlePtr;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Replaces the target of the existing handle; no new handle is allocated. It returns c for
	/// chaining.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe HandleSlot* SetHandleString([In] [Out] HandleSlot* c, [In] string t)
	{
		nint handlePtr = new nint(*(long*)c);
		GCHandle gCHandle = (GCHandle)handlePtr;
		gCHandle.Target = t;
		return c;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void FreeHandle([In] [Out] HandleSlot* c)
	{
		nint handlePtr = new nint(*(long*)c);
		((GCHandle)handlePtr).Free();
		*(long*)c = 0L;
	}

	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static unsafe HandleSlot* AllocateHandle([In] [Out] HandleSlot* c)
	{
		// GCHandle.Alloc with one argument makes a normal handle, which keeps its target alive
		// until FreeHandle runs.
		nint handlePtr = (nint)GCHandle.Alloc(null);
		*(long*)c = (long)handlePtr;
		return c;
	}

	/// <summary>
	/// Returns the stored handle boxed, or null when lockHandle is null.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe ValueType GetLockHandle()
	{
		if (lockHandle != null)
		{
			nint value = new nint(lockHandle);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe void SetLockObject(object value)
	{
		// Cleared first, so the old handle value is not seen while StoreLockObject installs the
		// new one.
		lockHandle = null;
		StoreLockObject(value);
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasLockObject()
	{
		return GetLockObject() != null;
	}

	/// <summary>
	/// The first call creates the lock object and resets the count to 0 before incrementing, so the
	/// count becomes 1. Later calls only increment.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void AddLockReference()
	{
		if (!HasLockObject())
		{
			SetLockObject(new object());
			lockCount = 0;
		}
		lockCount++;
	}

	/// <summary>
	/// Each AddLockReference needs exactly one matching call. The object is released only when the
	/// count hits exactly 0, so extra calls push it below 0 and nothing is released.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void RemoveLockReference()
	{
		lockCount--;
		if (lockCount == 0)
		{
			ReleaseLockObject();
		}
	}

	/// <summary>
	/// Monitor.Enter throws ArgumentNullException when there is no lock object; TryEnterLock checks
	/// for one first.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void EnterLock()
	{
		Monitor.Enter(GetLockObject());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ExitLock()
	{
		Monitor.Exit(GetLockObject());
	}

	/// <summary>
	/// Enters only when a lock object exists and reports whether it did. TryExitLock mirrors this
	/// for leaving.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryEnterLock()
	{
		bool entered = false;
		if (HasLockObject())
		{
			EnterLock();
			entered = true;
		}
		return entered;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryExitLock()
	{
		bool exited = false;
		if (HasLockObject())
		{
			ExitLock();
			exited = true;
		}
		return exited;
	}

	/// <summary>
	/// Adds a reference, which creates the lock object if needed, then reports whether one now
	/// exists.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AcquireLock()
	{
		AddLockReference();
		return HasLockObject();
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void ReleaseLock()
	{
		RemoveLockReference();
	}

	/// <summary>
	/// Sets up the module exit list and returns 1 only when the lock is acquired; otherwise it
	/// returns 0 and leaves the list untouched.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe int _initatexit_m()
	{
		int result = 0;
		if (AcquireLock())
		{
			// 256 bytes hold 32 entries of 8 bytes; AllocHGlobal throws OutOfMemoryException
			// rather than returning zero.
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_m = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			// End equals begin, so the list starts empty and still in encoded form.
			__onexitend_m = __onexitbegin_m;
			__exit_list_size = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same set-up for the application-domain list, except that it returns 1 whether or not the
	/// lock was acquired.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe int _initatexit_app_domain()
	{
		if (AcquireLock())
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	/// <summary>
	/// Handle of the module that defines ThisModule, which ResolveFunctionPointer uses.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Reads the pointer value as a method metadata token and resolves it in this module to the
	/// method's native entry point.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static unsafe delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		// Casting through nint to int keeps only the low 32 bits, which is where the token must
		// be.
		IntPtr intPtr = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer();
		return (delegate*<void*>)intPtr.ToPointer();
	}
}
