/*
 * Supplies the static helpers for a module that mixes managed and native code: declarations of
 * native imports, thin forwarders to PanoramaWrapper and the PAZWrapper instance, pointer helpers
 * that treat native structures by their raw layout, sized allocation for two pointer-backed
 * vectors, and the bookkeeping that loads and unloads the module per application domain. Time
 * values are read as a double at offset 0, and vector iterators as a single 8-byte element
 * pointer. Loading runs InitializeAppDomainHandlers, which counts the domain in appDomainCount and
 * registers for unload. Unloading runs through OnProcessExit or ExceptionExitHandler; whichever
 * drops the count to zero also calls FinalizeLoader. Error text for load failures lives in a GC
 * handle held in a native slot, which is created, set, read and finally freed in that order.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Braveren.ElrenoServices;
using CrtImplementationDetails;

[assembly: AssemblyVersion("1.0.0.0")]

internal unsafe partial class Module1
{
	/// <summary>
	/// Set to 1 once by OnProcessExit through Interlocked.Exchange, so the per-domain exit work
	/// runs at most once; ResetUninitialized puts it back to 0. FixedAddressValueType keeps this
	/// static at one address, so native code can hold a pointer to it.
	/// </summary>
	[FixedAddressValueType]
	internal static int currentDomainUninitialized;

	/// <summary>
	/// Progress marker for vtable setup; ResetInitializedVtables returns it to NotStarted.
	/// </summary>
	[FixedAddressValueType]
	internal static Progress initializedVtables;

	[FixedAddressValueType]
	internal static Progress initializedNative;

	/// <summary>
	/// Must be non-zero before OnProcessExit does any work; ResetInitialized clears it.
	/// </summary>
	[FixedAddressValueType]
	internal static int currentDomainInitialized;

	[FixedAddressValueType]
	internal static bool isDefaultDomain;

	[FixedAddressValueType]
	internal static Progress initializedPerProcess;

	[FixedAddressValueType]
	internal static Progress initializedPerAppDomain;

	/// <summary>
	/// Moving end of the per-domain exit list; _initatexit_app_domain sets it equal to the begin
	/// pointer, so a new list holds no entries.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitend_app_domain;

	/// <summary>
	/// Raw GCHandle value for the shared managed object; null means GetLoadValue has nothing to
	/// return, and CreateManagedValue clears it before calling SetManagedValue.
	/// </summary>
	[FixedAddressValueType]
	internal static void* managedValueHandle;

	/// <summary>
	/// Net count of Enter calls minus Leave calls; Enter resets it to 0 whenever it has to create a
	/// new managed value, and Leave destroys the value when the count reaches 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int managedValueRefCount;

	/// <summary>
	/// Capacity of the per-domain exit list, counted in entries rather than bytes: 32 entries of
	/// 8-byte function pointers fill the 256 bytes that are allocated.
	/// </summary>
	[FixedAddressValueType]
	internal static ulong __exit_list_size_app_domain;

	/// <summary>
	/// Encoded start of the per-domain exit list; it holds the result of EncodePointer, so it has
	/// to go through DecodePointer before it is dereferenced.
	/// </summary>
	[FixedAddressValueType]
	internal static delegate*<void>* __onexitbegin_app_domain;

	/// <summary>
	/// Reverses EncodePointer for the current process; used on the begin pointers of the exit
	/// lists, which are stored encoded.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "DecodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* DecodePointer(void* _Ptr);

	/// <summary>
	/// Encodes a pointer for the current process; _initatexit_m and _initatexit_app_domain store
	/// only the encoded form of the memory they allocate.
	/// </summary>
	[DllImport("KERNEL32.dll", EntryPoint = "EncodePointer")]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void* EncodePointer(void* _Ptr);

	/// <summary>
	/// Sized delete; the second argument is the byte size of the block being freed.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DeleteArray(void* p0, ulong p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void delete(void* p0, ulong p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* @new(ulong p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __CxxUnregisterExceptionObject(void* p0, int p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxQueryExceptionSize();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxDetectRethrow(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxRegisterExceptionObject(void* p0, void* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __CxxExceptionFilter(void* p0, void* p1, int p2, void* p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern double GetCurrentTimeSec(vfcore.mtime* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.mtime* Plus(vfcore.mtime* p0, double p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.mtime* Minus(vfcore.mtime* p0, double p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* memmove(void* p0, void* p1, ulong p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __std_exception_destroy(__std_exception_data* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void ThrowLengthError(sbyte* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _invalid_parameter_noinfo_noreturn();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.CXMLObject* AssignXmlObject(vfcore.CXMLObject* p0, vfcore.CXMLObject* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.CGUID* ConstructGuid(vfcore.CGUID* p0, vfcore.CGUID* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern _GUID* GuidToNative(vfcore.CGUID* p0, _GUID* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.CPPoolString* AssignPoolString(vfcore.CPPoolString* p0, ushort* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.CGUID* ConstructGuid(vfcore.CGUID* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.CGUID* GetComponentTypeID(vfcore.CXMLObject* p0, vfcore.CGUID* p1, vfcore.CPPoolString* p2, vfcore.CGUID* p3);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool GetComponentRGBA(vfcore.CXMLObject* p0, vfcore.CPPoolString* p1, ushort* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static extern bool IsActive(vfcore.CXMLObject* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int wcscpy_s(ushort* p0, ulong p1, ushort* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void CopyOf(vfcore.CPPoolString* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.CPPoolString* poolString(vfcore.CPPoolString* p0, ushort* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* NewArray(ulong p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DeleteArray(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Clear(vfcore.CXMLObject* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void erase(vfcore.CXMLObject* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern vfcore.CXMLObject* destructor(vfcore.CXMLObject* p0);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void delete(void* p0, std.nothrow_t* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* @new(ulong p0, std.nothrow_t* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* NewArray(ulong p0, std.nothrow_t* p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int FreeLibrary(HINSTANCE__* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern HINSTANCE__* LoadLibraryW(ushort* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int wcscat_s(ushort* p0, ulong p1, ushort* p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern ushort* FindLastChar(ushort* p0, ushort p1);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern uint GetModuleFileNameW(HINSTANCE__* p0, ushort* p1, uint p2);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __ExceptionPtrDestroy(void* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __ExceptionPtrCopy(void* p0, void* p1);

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void* _getFiberPtrId();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void _cexit();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void Sleep(uint p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void abort();

	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void __security_init_cookie();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void** __current_exception_context();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void terminate();

	[DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	internal static extern void** __current_exception();

	/// <summary>
	/// Inverse of EncodeZoomToPanoramaValue: a factor above 1 maps to a positive value and a factor
	/// below 1 maps to a negative one. Example: 100/90.9 ≈ 1.1001 gives (100 - 90.9) / 0.91 = 10,
	/// and 100/111 ≈ 0.9009 gives (100 - 111) / 1.1 = -10. The self pointer is not read.
	/// </summary>
	internal static double DecodePanoramaValueToZoom(RTFxDefaultFormatter.ParameterHandler* self, double inZoom)
	{
		// Zero and negative factors cannot be inverted, so they collapse to 0, the same result as
		// a factor of exactly 1.
		if (inZoom <= 0.0)
		{
			return 0.0;
		}
		if (inZoom > 1.0)
		{
			return (100.0 - 100.0 / inZoom) / 0.91;
		}
		if (inZoom < 1.0)
		{
			return (100.0 - 100.0 / inZoom) / 1.1;
		}
		// Reached only when inZoom is exactly 1.0, the neutral factor that
		// EncodeZoomToPanoramaValue produces from 0.
		return 0.0;
	}

	/// <summary>
	/// Turns a signed zoom value into a multiplicative factor, using 0.91 for values of 0 and above
	/// and 1.1 below 0. Example: 10 gives 100 / (100 - 9.1) ≈ 1.1001, -10 gives 100 / (100 + 11) ≈
	/// 0.9009, and 0 gives exactly 1. DecodePanoramaValueToZoom reverses the mapping with the same
	/// constants.
	/// </summary>
	internal static double EncodeZoomToPanoramaValue(RTFxDefaultFormatter.ParameterHandler* self, double inZoom)
	{
		if (inZoom >= 0.0)
		{
			return 100.0 / (100.0 - inZoom * 0.91);
		}
		return 100.0 / (100.0 - inZoom * 1.1);
	}

	internal static RTFxMemInOut.IRTFxMemInImageProvider* AsImageProvider(RTFxMemInOut.IRTFxMemInImageProvider* self)
	{
		return self;
	}

	internal static IUnknown* AsUnknown(IUnknown* self)
	{
		return self;
	}

	internal static RTFxMemInOut.IRTFxMemOutImageConsumer* AsImageConsumer(RTFxMemInOut.IRTFxMemOutImageConsumer* self)
	{
		return self;
	}

	/// <summary>
	/// Converts the int result of IsEqualGUID into a bool that is marshalled as one byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GuidEquals(_GUID* guidOne, _GUID* guidOther)
	{
		int num = ((IsEqualGUID(guidOne, guidOther) != 0) ? 1 : 0);
		return (byte)num != 0;
	}

	/// <summary>
	/// Logical negation of GuidEquals, built on the same IsEqualGUID call.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool GuidDiffers(_GUID* guidOne, _GUID* guidOther)
	{
		int num = ((IsEqualGUID(guidOne, guidOther) != 0) ? 1 : 0);
		return (byte)num == 0;
	}

	/// <summary>
	/// The panorama accessors below pass straight through to PanoramaWrapper with the same
	/// arguments; the outputs are written through the caller's pointers, and position picks the
	/// point of the keyframed curve.
	/// </summary>
	internal static void GetPanoramaAngle(double position, double* pan, double* tilt, double* fov)
	{
		PanoramaWrapper.GetPanoramaAngle(position, pan, tilt, fov);
	}

	internal static void GetPanoramaPan(double position, double* pan, double* tilt)
	{
		PanoramaWrapper.GetPanoramaPan(position, pan, tilt);
	}

	internal static void GetPanoramaZoom(double position, double* fov)
	{
		PanoramaWrapper.GetPanoramaZoom(position, fov);
	}

	internal static void SetPanoramaAngle(double position, double pan, double tilt, double fov)
	{
		PanoramaWrapper.SetPanoramaAngle(position, pan, tilt, fov);
	}

	internal static void SetPanoramaPan(double position, double pan, double tilt)
	{
		PanoramaWrapper.SetPanoramaPan(position, pan, tilt);
	}

	internal static void SetPanoramaZoom(double position, double fov)
	{
		PanoramaWrapper.SetPanoramaZoom(position, fov);
	}

	internal static void AddKeyframe(double position)
	{
		PanoramaWrapper.AddKeyframe(position);
	}

	internal static void RemoveKeyframe(double position)
	{
		PanoramaWrapper.RemoveKeyframe(position);
	}

	internal static void GetPanoramaLeftCenterX(double position, double* leftCenterX)
	{
		PanoramaWrapper.GetPanoramaLeftCenterX(position, leftCenterX);
	}

	internal static void GetPanoramaLeftCenterY(double position, double* leftCenterY)
	{
		PanoramaWrapper.GetPanoramaLeftCenterY(position, leftCenterY);
	}

	internal static void GetPanoramaRightCenterX(double position, double* rightCenterX)
	{
		PanoramaWrapper.GetPanoramaRightCenterX(position, rightCenterX);
	}

	internal static void GetPanoramaRightCenterY(double position, double* rightCenterY)
	{
		PanoramaWrapper.GetPanoramaRightCenterY(position, rightCenterY);
	}

	internal static void GetPanoramaRadius(double position, double* radius)
	{
		PanoramaWrapper.GetPanoramaRadius(position, radius);
	}

	/// <summary>
	/// Reads the double at offset 0 of each RTime and calls them equal when they differ by less
	/// than 1e-8. For example, 1.0 and 1.000000005 are equal, while 1.0 and 1.00000002 are not.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool Equal(RTFxV2.RTime* t1, RTFxV2.RTime* t2)
	{
		int num = ((Math.Abs(*(double*)t1 - *(double*)t2) < 1E-08) ? 1 : 0);
		return (byte)num != 0;
	}

	/// <summary>
	/// Registers StaticCleanup with _atexit_m, so it runs when the managed exit list is processed.
	/// </summary>
	internal static void RegisterStaticCleanup()
	{
		_atexit_m((delegate*<void>)(&StaticCleanup));
	}

	/// <summary>
	/// Destroy and optional free: the sub-property is always torn down, and bit 0 of flags also
	/// releases its 32 bytes through sized delete. The pointer is returned either way, so after a
	/// free it must not be used.
	/// </summary>
	internal static void* destructor(RTFxV2.ParameterSubPropertyProperty* self, uint flags)
	{
		DestroyParameterSubProperty(self);
		if ((flags & 1u) != 0u)
		{
			delete((void*)self, 32ul);
		}
		return (void*)self;
	}

	/// <summary>
	/// Iterators hold only an element pointer at offset 0, so comparing them compares addresses.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AreNotEqual(std.KeyFrameConstIterator* self, std.KeyFrameConstIterator* _Right)
	{
		return *(long*)self != *(long*)_Right;
	}

	/// <summary>
	/// Yields the element pointer stored in the iterator, which is the address of the slot that
	/// holds the keyframe pointer.
	/// </summary>
	internal static RTFxV2.IParameterKeyFrame** Dereference(std.KeyFrameConstIterator* self)
	{
		return (RTFxV2.IParameterKeyFrame**)(*(long*)self);
	}

	/// <summary>
	/// Copies the vector's first word, its data start pointer, into result, which makes result
	/// point at element 0.
	/// </summary>
	internal static std.KeyFrameIterator* Begin(std.KeyFrameVector* self, std.KeyFrameIterator* result)
	{
		*(long*)result = *(long*)self;
		return result;
	}

	internal static void PushBack(std.KeyFrameVector* self, RTFxV2.IParameterKeyFrame** _Val)
	{
		EmplaceBack(self, _Val);
	}

	internal static void Destroy(std.KeyFrameVector* self)
	{
		Tidy(self);
	}

	internal static ParameterValuePropertyManagerItem* Data(std.ManagerItemVector* self)
	{
		return (ParameterValuePropertyManagerItem*)(*(long*)self);
	}

	internal static void PushBack(std.ManagerItemVector* self, ParameterValuePropertyManagerItem* _Val)
	{
		EmplaceBack(self, _Val);
	}

	internal static void Destroy(std.ManagerItemVector* self)
	{
		Tidy(self);
	}

	/// <summary>
	/// Stores the raw element pointer; the container argument is not used because these iterators
	/// carry no link back to their container.
	/// </summary>
	internal static std.KeyFrameIterator* ConstructIterator(std.KeyFrameIterator* self, RTFxV2.IParameterKeyFrame** pointer, std._Container_base0* container)
	{
		*(long*)self = (long)pointer;
		return self;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool AreEqual(std.KeyFrameConstIterator* self, std.KeyFrameConstIterator* _Right)
	{
		return *(long*)self == *(long*)_Right;
	}

	/// <summary>
	/// Steps back one element; each element is an 8-byte keyframe pointer, so one step is 8 bytes.
	/// </summary>
	internal static std.KeyFrameConstIterator* Decrement(std.KeyFrameConstIterator* self)
	{
		*(long*)self = *(long*)self + -8L;
		return self;
	}

	/// <summary>
	/// Steps forward one 8-byte element; no bounds check is made against the vector's end.
	/// </summary>
	internal static std.KeyFrameConstIterator* Increment(std.KeyFrameConstIterator* self)
	{
		*(long*)self = *(long*)self + 8L;
		return self;
	}

	internal static std.KeyFrameConstIterator* ConstructIterator(std.KeyFrameConstIterator* self, RTFxV2.IParameterKeyFrame** _Parg, std._Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

	internal static std.KeyFrameAllocator* GetAllocator(std.KeyFrameVector* self)
	{
		return (std.KeyFrameAllocator*)self;
	}

	/// <summary>
	/// The empty bodies below are range and orphan hooks with nothing to do for these element
	/// types: keyframe pointers and manager items are released without running per-element
	/// destructors.
	/// </summary>
	internal static void OrphanRange(std.KeyFrameVector* self, RTFxV2.IParameterKeyFrame** first, RTFxV2.IParameterKeyFrame** last)
	{
	}

	internal static void DestroyElements(std.KeyFrameVector* self, RTFxV2.IParameterKeyFrame** _First, RTFxV2.IParameterKeyFrame** _Last)
	{
	}

	internal static std.ManagerItemAllocator* GetAllocator(std.ManagerItemVector* self)
	{
		return (std.ManagerItemAllocator*)self;
	}

	internal static void OrphanRange(std.ManagerItemVector* self, ParameterValuePropertyManagerItem* first, ParameterValuePropertyManagerItem* last)
	{
	}

	internal static void CompatIterators(std.KeyFrameConstIterator* self, std.KeyFrameConstIterator* _Right)
	{
	}

	internal static std.KeyFrameAllocator* GetAllocator(std.KeyFrameVectorStorage* self)
	{
		return (std.KeyFrameAllocator*)self;
	}

	internal static std.ManagerItemAllocator* GetAllocator(std.ManagerItemVectorStorage* self)
	{
		return (std.ManagerItemAllocator*)self;
	}

	internal static void DestroyElements(std.ManagerItemVector* self, ParameterValuePropertyManagerItem* _First, ParameterValuePropertyManagerItem* _Last)
	{
	}

	internal static std.ForwardedArguments* Forward(std.ForwardedArguments* _Val)
	{
		return _Val;
	}

	internal static RTFxV2.IParameterKeyFrame** Unfancy(RTFxV2.IParameterKeyFrame** _Arg)
	{
		return _Arg;
	}

	internal static RTFxV2.IParameterKeyFrame** PointerTo(RTFxV2.IParameterKeyFrame** _Ptr)
	{
		return _Ptr;
	}

	/// <summary>
	/// Placement-stores the 8-byte keyframe pointer into _Ptr; the allocator is not consulted.
	/// </summary>
	internal static void Construct(std.KeyFrameAllocator* allocator, RTFxV2.IParameterKeyFrame** _Ptr, RTFxV2.IParameterKeyFrame** value)
	{
		*(long*)_Ptr = *(long*)value;
	}

	internal static std.KeyFrameAllocator* Forward(std.KeyFrameAllocator* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Writes *_New_val into *_Val and returns the previous pointer, which lets a caller take over
	/// the old buffer while installing the new one.
	/// </summary>
	internal static RTFxV2.IParameterKeyFrame** Exchange(RTFxV2.IParameterKeyFrame*** _Val, void** _New_val)
	{
		long previous = *(long*)_Val;
		*(long*)_Val = *(long*)_New_val;
		return (RTFxV2.IParameterKeyFrame**)previous;
	}

	internal static ParameterValuePropertyManagerItem* Unfancy(ParameterValuePropertyManagerItem* _Arg)
	{
		return _Arg;
	}

	internal static ParameterValuePropertyManagerItem* PointerTo(ParameterValuePropertyManagerItem* _Ptr)
	{
		return _Ptr;
	}

	internal static void DestroyRange(RTFxV2.IParameterKeyFrame** _First, RTFxV2.IParameterKeyFrame** _Last, std.KeyFrameAllocator* _Al)
	{
	}

	internal static void DestroyRange(ParameterValuePropertyManagerItem* _First, ParameterValuePropertyManagerItem* _Last, std.ManagerItemAllocator* _Al)
	{
	}

	/// <summary>
	/// Forwards to UninitMove, with the vector itself acting as its allocator, since the allocator
	/// sits at offset 0.
	/// </summary>
	internal static void MoveRange(std.KeyFrameVector* self, RTFxV2.IParameterKeyFrame** _First, RTFxV2.IParameterKeyFrame** _Last, RTFxV2.IParameterKeyFrame** _Dest)
	{
		UninitMove(_First, _Last, _Dest, (std.KeyFrameAllocator*)self);
	}

	internal static RTFxV2.IParameterKeyFrame** UninitializedMove(std.KeyFrameVector* self, RTFxV2.IParameterKeyFrame** _First, RTFxV2.IParameterKeyFrame** _Last, RTFxV2.IParameterKeyFrame** _Dest)
	{
		return UninitMove(_First, _Last, _Dest, (std.KeyFrameAllocator*)self);
	}

	/// <summary>
	/// The largest keyframe count whose byte size still fits in a ulong: 2^61 - 1, which is
	/// ulong.MaxValue divided by 8 bytes per element.
	/// </summary>
	internal static ulong MaxSize(std.KeyFrameVector* self)
	{
		return 2305843009213693951ul;
	}

	/// <summary>
	/// Allocates room for _Count keyframe pointers and picks the path by byte size. Example: 600 ×
	/// 8 = 4800 bytes reaches 4096 and goes through AllocateAligned, 100 × 8 = 800 bytes goes
	/// through plain new, and 0 returns null without allocating.
	/// </summary>
	internal static RTFxV2.IParameterKeyFrame** Allocate(std.KeyFrameAllocator* self, ulong _Count)
	{
		// Rejects counts whose size would overflow before the multiplication below happens.
		if (_Count > 2305843009213693951ul)
		{
			ThrowBadArrayLength();
		}
		ulong num = _Count * 8ul;
		void* result;
		if (num >= 4096ul)
		{
			result = AllocateAligned(num);
		}
		else if (num != 0ul)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (RTFxV2.IParameterKeyFrame**)result;
	}

	internal static std.KeyFrameAllocator* GetAllocatorRef(std.KeyFrameAllocator* self)
	{
		return self;
	}

	internal static void MoveRange(std.ManagerItemVector* self, ParameterValuePropertyManagerItem* _First, ParameterValuePropertyManagerItem* _Last, ParameterValuePropertyManagerItem* _Dest)
	{
		UninitMove(_First, _Last, _Dest, (std.ManagerItemAllocator*)self);
	}

	internal static ParameterValuePropertyManagerItem* UninitializedMove(std.ManagerItemVector* self, ParameterValuePropertyManagerItem* _First, ParameterValuePropertyManagerItem* _Last, ParameterValuePropertyManagerItem* _Dest)
	{
		return UninitMove(_First, _Last, _Dest, (std.ManagerItemAllocator*)self);
	}

	/// <summary>
	/// 2^60 - 1, which is ulong.MaxValue divided by 16 bytes per manager item.
	/// </summary>
	internal static ulong MaxSize(std.ManagerItemVector* self)
	{
		return 1152921504606846975ul;
	}

	/// <summary>
	/// The same size-based dispatch as the keyframe Allocate, but at 16 bytes per item. Example:
	/// 256 items make exactly 4096 bytes and take the aligned path, 255 items (4080 bytes) take
	/// plain new, and 0 returns null.
	/// </summary>
	internal static ParameterValuePropertyManagerItem* Allocate(std.ManagerItemAllocator* self, ulong _Count)
	{
		if (_Count > 1152921504606846975ul)
		{
			ThrowBadArrayLength();
		}
		ulong num = _Count * 16ul;
		void* result;
		if (num >= 4096ul)
		{
			result = AllocateAligned(num);
		}
		else if (num != 0ul)
		{
			result = @new(num);
		}
		else
		{
			result = null;
		}
		return (ParameterValuePropertyManagerItem*)result;
	}

	internal static std.ManagerItemAllocator* GetAllocatorRef(std.ManagerItemAllocator* self)
	{
		return self;
	}

	/// <summary>
	/// The vector's allocator lives at offset 0 of the vector, so a plain pointer cast yields it.
	/// </summary>
	internal static std.KeyFrameAllocator* AllocatorOf(std.KeyFrameVector* self)
	{
		return (std.KeyFrameAllocator*)self;
	}

	internal static void MoveRange(std.KeyFrameVector* self, RTFxV2.IParameterKeyFrame** _First, RTFxV2.IParameterKeyFrame** _Last, RTFxV2.IParameterKeyFrame** _Dest, std.MoveTag tag)
	{
		UninitMove(_First, _Last, _Dest, (std.KeyFrameAllocator*)self);
	}

	internal static ulong MaxSize(std.KeyFrameAllocator* allocator)
	{
		return 2305843009213693951ul;
	}

	internal static std.ManagerItemAllocator* AllocatorOf(std.ManagerItemVector* self)
	{
		return (std.ManagerItemAllocator*)self;
	}

	internal static void MoveRange(std.ManagerItemVector* self, ParameterValuePropertyManagerItem* _First, ParameterValuePropertyManagerItem* _Last, ParameterValuePropertyManagerItem* _Dest, std.MoveTag tag)
	{
		UninitMove(_First, _Last, _Dest, (std.ManagerItemAllocator*)self);
	}

	internal static ulong MaxSize(std.ManagerItemAllocator* allocator)
	{
		return 1152921504606846975ul;
	}

	internal static std.KeyFrameAllocator* AllocatorOf(std.KeyFrameVectorStorage* self)
	{
		return (std.KeyFrameAllocator*)self;
	}

	internal static std.ManagerItemAllocator* AllocatorOf(std.ManagerItemVectorStorage* self)
	{
		return (std.ManagerItemAllocator*)self;
	}

	internal static void* VoidPointer(RTFxV2.IParameterKeyFrame** _It)
	{
		return (void*)_It;
	}

	internal static std.KeyFrameAllocator* AddressOf(std.KeyFrameAllocator* _Arg)
	{
		return _Arg;
	}

	internal static RTFxV2.IParameterKeyFrame*** Forward(RTFxV2.IParameterKeyFrame*** _Arg)
	{
		return _Arg;
	}

	internal static void* VoidPointer(ParameterValuePropertyManagerItem* _It)
	{
		return (void*)_It;
	}

	internal static RTFxV2.IParameterKeyFrame** Dereference(RTFxV2.IParameterKeyFrame*** _It)
	{
		return (RTFxV2.IParameterKeyFrame**)(*(long*)_It);
	}

	/// <summary>
	/// Returns a pointer to the smaller value and favours _Left on a tie, because _Right is chosen
	/// only when it is strictly smaller.
	/// </summary>
	internal static ulong* Min(ulong* _Left, ulong* _Right)
	{
		ulong* result;
		if (*_Right >= *_Left)
		{
			result = _Left;
		}
		else
		{
			result = _Right;
		}
		return result;
	}

	/// <summary>
	/// Byte size for a keyframe buffer; like Allocate, it throws through ThrowBadArrayLength before
	/// the multiplication could wrap.
	/// </summary>
	internal static ulong GetSizeOfKeyFrames(ulong _Count)
	{
		if (_Count > 2305843009213693951ul)
		{
			ThrowBadArrayLength();
		}
		return _Count * 8ul;
	}

	/// <summary>
	/// Untyped version of the allocation rule: 4096 bytes or more go to AllocateAligned, 1 to 4095
	/// bytes to new, and 0 bytes give null.
	/// </summary>
	internal static void* Allocate(ulong _Bytes)
	{
		if (_Bytes >= 4096ul)
		{
			return AllocateAligned(_Bytes);
		}
		if (_Bytes != 0ul)
		{
			return @new(_Bytes);
		}
		return null;
	}

	internal static ParameterValuePropertyManagerItem* Dereference(ParameterValuePropertyManagerItem** _It)
	{
		return (ParameterValuePropertyManagerItem*)(*(long*)_It);
	}

	/// <summary>
	/// Byte size for _Count manager items at 16 bytes each, with the same overflow guard as
	/// GetSizeOfKeyFrames.
	/// </summary>
	internal static ulong GetSizeOfManagerItems(ulong _Count)
	{
		if (_Count > 1152921504606846975ul)
		{
			ThrowBadArrayLength();
		}
		return _Count * 16ul;
	}

	internal static void OrphanAll(std.OrphanTag* self)
	{
	}

	internal static void ReleaseProxy(std.ProxyRange* self)
	{
	}

	internal static RTFxV2.IParameterKeyFrame** UnfancyMaybeNull(RTFxV2.IParameterKeyFrame** _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Plain read of the pointer stored at _Val.
	/// </summary>
	internal static RTFxV2.IParameterKeyFrame** Load(RTFxV2.IParameterKeyFrame*** _Val)
	{
		return (RTFxV2.IParameterKeyFrame**)(*(long*)_Val);
	}

	internal static ParameterValuePropertyManagerItem* UnfancyMaybeNull(ParameterValuePropertyManagerItem* _Arg)
	{
		return _Arg;
	}

	internal static RTFxV2.IParameterKeyFrame** ForwardPointer(RTFxV2.IParameterKeyFrame** _Arg)
	{
		return _Arg;
	}

	internal static void ConstructInPlace(std.KeyFrameAllocator* allocator, RTFxV2.IParameterKeyFrame** _Ptr, RTFxV2.IParameterKeyFrame** value)
	{
		*(long*)_Ptr = *(long*)value;
	}

	internal static ParameterValuePropertyManagerItem* ForwardPointer(ParameterValuePropertyManagerItem* _Arg)
	{
		return _Arg;
	}

	/// <summary>
	/// Takes the plain new path without the size threshold check.
	/// </summary>
	internal static void* AllocateUnaligned(ulong _Bytes)
	{
		return @new(_Bytes);
	}

	internal static long MaxSignedSize()
	{
		return long.MaxValue;
	}

	/// <summary>
	/// Placement form: no memory is allocated, and the caller-supplied address is returned
	/// unchanged for in-place construction.
	/// </summary>
	internal static void* @new(ulong _Size, void* _Where)
	{
		return _Where;
	}

	internal static void Adopt(std._Iterator_base0* self, void* parent)
	{
	}

	internal static void SwapProxy(std._Container_base0* self, std._Container_base0* other)
	{
	}

	internal static void AllocateProxy(std._Container_base0* self, std._Fake_allocator* allocator)
	{
	}

	internal static void OrphanAll(std._Container_base0* self)
	{
	}

	/// <summary>
	/// Pairs with the placement new below it; since placement new allocated nothing, there is
	/// nothing to free.
	/// </summary>
	internal static void delete(void* pointer, void* where, ParameterUnit.__clr_placement_new_t placement)
	{
	}

	internal static void* @new(ulong size, void* _Where, ParameterUnit.__clr_placement_new_t placement)
	{
		return _Where;
	}

	internal static void destructor(RTFxV2.ParameterSubPropertyProperty* self)
	{
		DestroyParameterSubProperty(self);
	}

	internal static RTFxV2.RTime* AssignTime(RTFxV2.RTime* self, RTFxV2.RTime* other)
	{
		*(double*)self = *(double*)other;
		return self;
	}

	/// <summary>
	/// Widens x outward by a relative 1e-8 plus an absolute 1e-8 when up is true, and inward when
	/// up is false, with the direction mirrored for negative x. Example: x = 2.0 with up gives
	/// 2.00000003, and without up gives about 1.99999997.
	/// </summary>
	internal static double GetEncodeZoomOffset(double x, [MarshalAs(UnmanagedType.U1)] bool up)
	{
		if (x >= 0.0)
		{
			if (up)
			{
				return x * 1.00000001 + 1E-08;
			}
			return (x - 1E-08) / 1.00000001;
		}
		// For negative values, dividing moves toward zero, which is upward, and multiplying moves
		// away from zero, which is downward; this keeps up meaning larger for both signs.
		if (up)
		{
			return (x + 1E-08) / 1.00000001;
		}
		return x * 1.00000001 - 1E-08;
	}

	/// <summary>
	/// Strictly-after test with tolerance: self must exceed other raised by the same rule as
	/// GetEncodeZoomOffset with up set. Example: with other = 2.0 the threshold is 2.00000003, so
	/// 2.00000002 is not after but 2.00000004 is.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsAfter(RTFxV2.RTime* self, RTFxV2.RTime* other)
	{
		double num = *(double*)other;
		double num2;
		if (num >= 0.0)
		{
			double num3 = num * 1.00000001 + 1E-08;
			num2 = num3;
		}
		else
		{
			double num4 = (num + 1E-08) / 1.00000001;
			num2 = num4;
		}
		int num5 = ((*(double*)self > num2) ? 1 : 0);
		return (byte)num5 != 0;
	}

	[SpecialName]
	internal static RTFxV2.RTime* ConstructTime(RTFxV2.RTime* self, RTFxV2.RTime* other)
	{
		*(double*)self = *(double*)other;
		return self;
	}

	internal static RTFxV2.RTime* ConstructTime(RTFxV2.RTime* self, double t)
	{
		*(double*)self = t;
		return self;
	}

	internal static RTFxV2.RTime* AssignTime(RTFxV2.RTime* self, double t)
	{
		*(double*)self = t;
		return self;
	}

	internal static RTFxV2.RTime* ConstructTime(RTFxV2.RTime* self)
	{
		*(double*)self = 0.0;
		return self;
	}

	internal static double ToDouble(RTFxV2.RTime* self)
	{
		return *(double*)self;
	}

	/// <summary>
	/// Looser tolerance than the RTime Equal: values count as equal when they differ by less than
	/// 1e-6.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool DoubleEqual(double value1, double value2)
	{
		int num = ((Math.Abs(value1 - value2) < 1E-06) ? 1 : 0);
		return (byte)num != 0;
	}

	/// <summary>
	/// The PAZ accessors below act on the object returned by PAZWrapper.Instance(), addressed by
	/// timeline position and value id.
	/// </summary>
	internal static void GetPAZDoubleValue(double position, int id, double* value)
	{
		PAZWrapper.Instance().GetDoubleValue(position, id, value);
	}

	internal static void SetPAZDoubleValue(double position, int id, double value)
	{
		PAZWrapper.Instance().SetDoubleValue(position, id, value);
	}

	/// <summary>
	/// Opens a batch: notification is switched off while values are set, and EndSetValue must
	/// follow to switch it back on.
	/// </summary>
	internal static void BeginSetValue()
	{
		__CanPAZWrapperNotify__ = false;
	}

	/// <summary>
	/// Closes the batch opened by BeginSetValue: notification is enabled first, then NotifyChanged
	/// fires once for all the values set in between.
	/// </summary>
	internal static void EndSetValue()
	{
		__CanPAZWrapperNotify__ = true;
		PAZWrapper.Instance().NotifyChanged();
	}

	internal static void AddPAZKeyframe(double position)
	{
		PAZWrapper.Instance().AddKeyframe(position);
	}

	internal static void RemovePAZKeyframe(double position)
	{
		PAZWrapper.Instance().RemoveKeyframe(position);
	}

	internal static double abs(double _Xx)
	{
		return Math.Abs(_Xx);
	}

	internal static void delete(void* pointer, void* where, PanoramaUnit.__clr_placement_new_t placement)
	{
	}

	internal static void* @new(ulong size, void* _Where, PanoramaUnit.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// Returns the last occurrence of _C in the wide string, through FindLastChar.
	/// </summary>
	internal static ushort* wcsrchr(ushort* _String, ushort _C)
	{
		return FindLastChar(_String, _C);
	}

	internal static void* @new(ulong size, void* _Where, StartupUnit.__clr_placement_new_t placement)
	{
		return _Where;
	}

	/// <summary>
	/// Releases the exception the exception_ptr refers to, through __ExceptionPtrDestroy.
	/// </summary>
	internal static void destructor(std.exception_ptr* self)
	{
		__ExceptionPtrDestroy((void*)self);
	}

	/// <summary>
	/// Copy assignment for exception_ptr: __ExceptionPtrCopy makes self refer to the same exception
	/// as _Rhs.
	/// </summary>
	[SpecialName]
	internal static std.exception_ptr* CopyExceptionPtr(std.exception_ptr* self, std.exception_ptr* _Rhs)
	{
		__ExceptionPtrCopy((void*)self, (void*)_Rhs);
		return self;
	}

	/// <summary>
	/// Links the iterator to its parent by copying the parent's first word; a null parent leaves
	/// the iterator unlinked, with its first word set to zero.
	/// </summary>
	internal static void Adopt(std._Iterator_base12* self, std._Container_base12* _Parent)
	{
		if (_Parent != null)
		{
			*(long*)self = *(long*)_Parent;
		}
		else
		{
			*(long*)self = 0L;
		}
	}

	/// <summary>
	/// Always throws, carrying both the exception that stopped the load and the one raised later
	/// during cleanup.
	/// </summary>
	internal static void AfxThrowModuleLoadExceptionWithNesting(Exception innerException, Exception nestedException)
	{
		throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
	}

	internal static void AfxThrowModuleLoadException(string errorMessage)
	{
		throw new ModuleLoadException(errorMessage);
	}

	internal static void AfxThrowModuleLoadException(string errorMessage, Exception innerException)
	{
		throw new ModuleLoadException(errorMessage, innerException);
	}

	/// <summary>
	/// Adds the handler to ModuleUninitializer's list, which RegisterProcessExit uses for
	/// OnProcessExit.
	/// </summary>
	internal static void AfxAddUninitializeHandler(EventHandler handler)
	{
		ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
	}

	/// <summary>
	/// The reason value is unsigned, so only 0 and 1 give false; any larger value gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool __scrt_is_safe_for_managed_code()
	{
		uint num = __scrt_native_dllmain_reason;
		uint num2 = num;
		if (num2 <= 1)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns 0 and leaves the exit lists and module state untouched.
	/// </summary>
	[SecuritySafeCritical]
	internal static int DoAtExitEnd(void* cookie)
	{
		GC.KeepAlive(int.MaxValue);
		return 0;
	}

	/// <summary>
	/// Reports failure in two cases: native code was entered but the DLL is not marked attached, or
	/// native startup began but the module is not initialized and the startup state is still
	/// uninitialized.
	/// </summary>
	[SecuritySafeCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool DidAtExitFail()
	{
		int num = (((HasNativeEntered() && !nativeDllAttached) || (HasNativeStarted() && !nativeInitialized && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized)) ? 1 : 0);
		return (byte)num != 0;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsModuleAtExitWriteable()
	{
		return atExitWriteable;
	}

	/// <summary>
	/// The Reset methods below put each lifecycle flag back to its starting value, 0, false or
	/// NotStarted.
	/// </summary>
	internal static void ResetInitialized()
	{
		currentDomainInitialized = 0;
	}

	internal static void ResetUninitialized()
	{
		currentDomainUninitialized = 0;
	}

	internal static void ResetIsDefaultDomain()
	{
		isDefaultDomain = false;
	}

	internal static void ResetInitializedPerProcess()
	{
		initializedPerProcess = Progress.NotStarted;
	}

	internal static void ResetInitializedVtables()
	{
		initializedVtables = Progress.NotStarted;
	}

	internal static void ResetInitializedPerAppDomain()
	{
		initializedPerAppDomain = Progress.NotStarted;
	}

	internal static void ResetInitializedNative()
	{
		initializedNative = Progress.NotStarted;
	}

	/// <summary>
	/// The message is stored before InitializeDefaultDomain runs, so that if it throws, the catch
	/// in InitializeAppDomainHandlers reports this step's text.
	/// </summary>
	[SecuritySafeCritical]
	internal static void InitDefaultAppDomain(LanguageSupport* self)
	{
		_SetExceptionDetailsManaged((GcRootString*)self, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		InitializeDefaultDomain();
	}

	/// <summary>
	/// Sets the failure message for this step, then adds OnProcessExit to the uninitialize
	/// handlers.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void RegisterProcessExit(LanguageSupport* self)
	{
		_SetExceptionDetailsManaged((GcRootString*)self, "The C++ module failed to load during registration for the unload events.\n");
		AfxAddUninitializeHandler(new EventHandler(OnProcessExit));
	}

	/// <summary>
	/// Runs the callbacks registered in the per-domain exit list, through _app_exit_callback.
	/// </summary>
	[SecurityCritical]
	internal static void DoAtAppDomainExit()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Exit sequence: registered callbacks run first and the DLL is marked detached. Only if this
	/// module owns native startup does it run _cexit and return startup to uninitialized. The
	/// initialized flag is cleared last.
	/// </summary>
	[SecurityCritical]
	internal static int DLLVersionExitCallback(void* cookie)
	{
		_exit_callback();
		nativeDllAttached = false;
		if (nativeStartupOwned)
		{
			_cexit();
			__scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
			nativeStartupOwned = false;
		}
		nativeInitialized = false;
		return 0;
	}

	/// <summary>
	/// Runs the domain's exit work once per initialized domain, and the domain that brings
	/// appDomainCount to zero also calls FinalizeLoader.
	/// </summary>
	[SecurityCritical]
	[PrePrepareMethod]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void OnProcessExit(object sender, EventArgs args)
	{
		// The initialized check comes first, so a domain that never finished loading does nothing.
		// Interlocked.Exchange then lets only the first caller through, even when several events
		// fire.
		if (currentDomainInitialized != 0 && Interlocked.Exchange(ref currentDomainUninitialized, 1) == 0)
		{
			// The decrement result is captured before DoAtAppDomainExit runs, so whether this was
			// the last domain does not depend on what the callbacks do.
			bool flag = Interlocked.Decrement(ref appDomainCount) == 0;
			DoAtAppDomainExit();
			if (flag)
			{
				FinalizeLoader();
			}
		}
	}

	/// <summary>
	/// Undoes the appDomainCount increment after a failed load, along the same path as
	/// OnProcessExit. If the cleanup itself throws, the original and the nested exception are
	/// reported together.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void ExceptionExitHandler(LanguageSupport* self, Exception innerException)
	{
		try
		{
			bool flag = Interlocked.Decrement(ref appDomainCount) == 0;
			DoAtAppDomainExit();
			if (flag)
			{
				FinalizeLoader();
			}
		}
		catch (Exception nestedException)
		{
			AfxThrowModuleLoadExceptionWithNesting(innerException, nestedException);
		}
		catch
		{
			AfxThrowModuleLoadExceptionWithNesting(innerException, null);
		}
	}

	/// <summary>
	/// Allocates the GC handle that stores error text for this LanguageSupport; it must run before
	/// any _SetExceptionDetailsManaged or _GetExceptionDetailsManaged call.
	/// </summary>
	[SecurityCritical]
	internal static LanguageSupport* NativeExceptionDetailsHandleConstructAndReturn(LanguageSupport* self)
	{
		_NativeExceptionDetailsConstruct((GcRootString*)self);
		return self;
	}

	/// <summary>
	/// Frees the error-text handle; it should run after the last read of the details.
	/// </summary>
	[SecurityCritical]
	internal static void NativeExceptionDetailsHandleRelease(LanguageSupport* self)
	{
		_NativeExceptionDetailsRelease((GcRootString*)self);
	}

	/// <summary>
	/// Counts this domain as loaded and registers domain unload. On any failure it undoes the
	/// count, but only if the increment happened, then throws ModuleLoadException with the last
	/// stored message.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void InitializeAppDomainHandlers(LanguageSupport* self)
	{
		// Tracks whether appDomainCount was raised, so the catch blocks undo only an increment
		// that actually happened.
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			_SetExceptionDetailsManaged((GcRootString*)self, "The C++ module failed to load.\n");
			// Placing the increment and the flag in a finally of a constrained region keeps the
			// two together, so they cannot be separated by an asynchronous abort.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref appDomainCount);
				flag = true;
			}
			// A failure here reaches the catch with flag already set, so the domain count is
			// rolled back.
			RegisterDomainUnload(self);
		}
		catch (Exception innerException)
		{
			if (flag)
			{
				ExceptionExitHandler(self, innerException);
			}
			// The message comes from the GC handle, so it is the text set by the step that was
			// running when the failure happened.
			AfxThrowModuleLoadException(_GetExceptionDetailsManaged((GcRootString*)self), innerException);
		}
		catch
		{
			if (flag)
			{
				ExceptionExitHandler(self, null);
			}
			AfxThrowModuleLoadException(_GetExceptionDetailsManaged((GcRootString*)self), null);
		}
	}

	/// <summary>
	/// The slot's first 8 bytes hold a GCHandle value; its target is read back as the stored
	/// message string.
	/// </summary>
	[SecuritySafeCritical]
	internal static string _GetExceptionDetailsManaged(GcRootString* self)
	{
		nint value = new nint(*(long*)self);
		GCHandle gCHandle = (GCHandle)value;
		return (string)gCHandle.Target;
	}

	/// <summary>
	/// Replaces the handle's target with t; the handle must already exist, so
	/// _NativeExceptionDetailsConstruct has to run first.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static GcRootString* _SetExceptionDetailsManaged(GcRootString* self, string t)
	{
		nint value = new nint(*(long*)self);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = t;
		return self;
	}

	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void _NativeExceptionDetailsRelease(GcRootString* self)
	{
		// The handle is freed and the slot zeroed, so the slot no longer holds the value of the
		// freed handle.
		nint value = new nint(*(long*)self);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(long*)self = 0L;
	}

	/// <summary>
	/// Starts with a handle whose target is null; the message is filled in later by
	/// _SetExceptionDetailsManaged.
	/// </summary>
	[DebuggerStepThrough]
	[SecuritySafeCritical]
	internal static GcRootString* _NativeExceptionDetailsConstruct(GcRootString* self)
	{
		IntPtr intPtr = (IntPtr)GCHandle.Alloc(null);
		*(long*)self = (long)intPtr.ToPointer();
		return self;
	}

	/// <summary>
	/// Widens the int count to ulong and calls the ulong overload; ctor and dtor below use the same
	/// pattern.
	/// </summary>
	[SecurityCritical]
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
	{
		__ehvec_dtor(ptr, size, (ulong)count, destructor);
	}

	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	internal static void __ehvec_ctor(void* ptr, ulong size, int count, delegate*<void*, void> constructor, delegate*<void*, void> destructor)
	{
		__ehvec_ctor(ptr, size, (ulong)count, constructor, destructor);
	}

	/// <summary>
	/// Returns null when no handle value is stored; otherwise it rebuilds the GCHandle from the
	/// stored value and returns it boxed.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static ValueType GetLoadValue()
	{
		if (managedValueHandle != null)
		{
			nint value = new nint(managedValueHandle);
			return (ValueType)GCHandle.FromIntPtr(value);
		}
		return null;
	}

	/// <summary>
	/// Clears the stored handle value first, so SetManagedValue starts from an empty slot.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static void CreateManagedValue(object value)
	{
		managedValueHandle = null;
		SetManagedValue(value);
	}

	/// <summary>
	/// Decides existence by GCHandleFromEnv returning non-null, not by the managedValueHandle
	/// field.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsManagedValueCreated()
	{
		int num = ((GCHandleFromEnv() != null) ? 1 : 0);
		return (byte)num != 0;
	}

	/// <summary>
	/// The first Enter creates the shared object and zeroes the count, and every Enter then adds
	/// one. Example: two Enter calls leave the count at 2, and it takes two Leave calls to destroy
	/// the value.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void Enter()
	{
		if (!IsManagedValueCreated())
		{
			CreateManagedValue(new object());
			managedValueRefCount = 0;
		}
		managedValueRefCount = managedValueRefCount + 1;
	}

	/// <summary>
	/// Counterpart of Enter: DestroyManagedValue runs only on the call that brings the count to
	/// exactly 0.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void Leave()
	{
		managedValueRefCount = managedValueRefCount - 1;
		if (managedValueRefCount == 0)
		{
			DestroyManagedValue();
		}
	}

	/// <summary>
	/// Locks the monitor of the object GCHandleFromEnv returns; UnlockManagedValue must be called
	/// on the same thread to release it.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void LockManagedValue()
	{
		Monitor.Enter(GCHandleFromEnv());
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void UnlockManagedValue()
	{
		Monitor.Exit(GCHandleFromEnv());
	}

	/// <summary>
	/// Locks only when the managed value exists and reports whether it did, so callers should
	/// unlock only after a true result.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryLockManagedValue()
	{
		bool result = false;
		if (IsManagedValueCreated())
		{
			LockManagedValue();
			result = true;
		}
		return result;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool TryUnlockManagedValue()
	{
		bool result = false;
		if (IsManagedValueCreated())
		{
			UnlockManagedValue();
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Adds a reference through Enter, then reports whether the value now exists; the _initatexit
	/// methods allocate their lists only when this returns true.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool UseOrCreateManagedValue()
	{
		Enter();
		return IsManagedValueCreated();
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal static void ReleaseManagedValueIfCreated()
	{
		Leave();
	}

	/// <summary>
	/// Prepares an empty managed exit list: 256 bytes hold 32 entries of 8-byte function pointers.
	/// The begin pointer is stored encoded and the end is set equal to it. Returns 1 on success and
	/// 0 when no managed value is available.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static int _initatexit_m()
	{
		bool flag = true;
		int result = 0;
		if (UseOrCreateManagedValue() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			onExitBeginManaged = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			onExitEndManaged = onExitBeginManaged;
			exitListSizeManaged = 32uL;
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same setup for the per-domain exit list, but the result is 1 even when no list was
	/// allocated.
	/// </summary>
	[SecurityCritical]
	[DebuggerStepThrough]
	internal static int _initatexit_app_domain()
	{
		bool flag = true;
		if (UseOrCreateManagedValue() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(256);
			__onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32uL;
		}
		return 1;
	}

	/// <summary>
	/// The module is found through the ThisModule type, so tokens are resolved against the module
	/// that contains that type.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetModuleHandle()
	{
		return typeof(ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the incoming pointer value as a metadata method token, resolves it in this module and
	/// returns the native entry point of the method.
	/// </summary>
	[DebuggerStepThrough]
	[SecurityCritical]
	internal static delegate*<void*> _GetFunctionPointer(delegate*<void*> methodToken)
	{
		ModuleHandle moduleHandle = GetModuleHandle();
		// The token is narrowed to int, since metadata tokens are 32-bit.
		RuntimeMethodHandle runtimeMethodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);
		IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
		return (delegate*<void*>)functionPointer.ToPointer();
	}
}
