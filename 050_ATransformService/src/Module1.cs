/*
 * Connects managed code to native C++ support routines. It declares native entry points for XML
 * documents, COM strings and variants, heaps and critical sections, and wraps them in small
 * helpers that read and write raw pointer-sized fields of native structures. A managed object
 * handed to native code travels as a GCHandle stored in the first field of a native holder; each
 * family pairs an allocate or set step with a resolve and a free, and the free step zeroes the
 * slot. The checked arithmetic helpers return a failure code and leave the result untouched
 * instead of storing a wrapped value. Module load and unload go through LanguageSupport: a
 * GCHandle-held error message is updated before each stage, a shared counter is raised inside a
 * constrained region, and the domain-unload and load-failure paths lower it, run the exit
 * callbacks and call cht when it reaches zero. Progress calls from native code become
 * TransformationChangedEventArgs raised on the shared CEnumeratorSmartManager instance.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using CrtImplementationDetails;

internal unsafe partial class Module1
{
    /// <summary>
    /// Goes from 0 to 1 through Interlocked.Exchange in HandleDomainUnload, so only the first
    /// unload notification runs the exit callbacks; ResetExitHandled sets it back to 0.
    /// FixedAddressValueType keeps each of these statics at a single address, so native code can
    /// hold pointers to them.
    /// </summary>
    [FixedAddressValueType]
    internal static int ExitHandled;

    /// <summary>
    /// Progress marker that ResetModuleProgressFirst returns to its default value.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress ModuleProgressFirst;

    [FixedAddressValueType]
    internal static Progress ModuleProgressSecond;

    /// <summary>
    /// HandleDomainUnload does nothing while this is 0; ResetExitRegistered clears it.
    /// </summary>
    [FixedAddressValueType]
    internal static int ExitRegistered;

    /// <summary>
    /// Cleared by ResetNativeInitialized; nothing in this class sets it to true.
    /// </summary>
    [FixedAddressValueType]
    internal static bool NativeInitialized;

    [FixedAddressValueType]
    internal static Progress LoadProgress;

    [FixedAddressValueType]
    internal static Progress UnloadProgress;

    /// <summary>
    /// End of the app-domain exit list. _initatexit_app_domain sets it equal to the begin pointer,
    /// so a freshly created list holds no entries.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitend_app_domain;

    /// <summary>
    /// Raw GCHandle value. GetManagedStateObject treats null as "no state", and
    /// SetManagedStateObject sets it to null before passing the new object to cig.
    /// </summary>
    [FixedAddressValueType]
    internal static void* ManagedStateHandle;

    /// <summary>
    /// Nesting depth of EnsureManagedState calls. IncrementInitDepth resets it to 0 whenever a new
    /// state object is created, and DecrementInitDepth calls cii when it drops back to 0.
    /// </summary>
    [FixedAddressValueType]
    internal static int InitDepth;

    /// <summary>
    /// Capacity of the app-domain exit list in entries: _initatexit_app_domain allocates 256 bytes
    /// and sets this to 32, which gives 8 bytes per function-pointer slot.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;

    /// <summary>
    /// Holds the EncodePointer form of the exit-list block, so it has to go through DecodePointer
    /// before anyone dereferences it.
    /// </summary>
    [FixedAddressValueType]
    internal static delegate*<void>* __onexitbegin_app_domain;

    /// <summary>
    /// Reverses EncodePointer for the same process; the exit-list begin pointers stored by the
    /// _initatexit routines must pass through here before use.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [SecurityCritical]
    [DllImport("KERNEL32.dll", EntryPoint = "DecodePointer", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = false)]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern void* DecodePointer(void* _Ptr);

    /// <summary>
    /// Applied by _initatexit_m and _initatexit_app_domain to the freshly allocated exit-list block
    /// before they store it.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [DllImport("KERNEL32.dll", EntryPoint = "EncodePointer", ExactSpelling = true, CharSet = CharSet.Auto, SetLastError = false)]
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    public static extern void* EncodePointer(void* _Ptr);

    /// <summary>
    /// Raw allocator behind CreateClientInterfaceDispatcher, CreateParameterSet and the
    /// small-request branch of AllocateChars and AllocateBytesChecked; those callers test for a
    /// null result or pass it on.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* HeapAllocate(ulong p0);

    /// <summary>
    /// Used by AssignExceptionPtr to copy one exception_ptr into another.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void __ExceptionPtrCopy(void* p0, void* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void __ExceptionPtrDestroy(void* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void FreeSized(void* p0, ulong p1);

    /// <summary>
    /// Sized release used by the Destroy* helpers and by the construction-failure paths. The size
    /// passed to it matches the byte count allocated in CreateClientInterfaceDispatcher (40) and
    /// CreateParameterSet (24).
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void delete(void* p0, ulong p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void __std_exception_destroy(__std_exception_data* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void __std_exception_copy(__std_exception_data* p0, __std_exception_data* p1);

    /// <summary>
    /// FreeMemory and AllocateRaw back the AnsiBuffer helpers: AllocateAnsiBuffer stores the result
    /// of AllocateRaw, and FreeAnsiBuffer passes it back here.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void FreeMemory(void* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* AllocateRaw(ulong p0);

    /// <summary>
    /// FreeBstr calls this with the pointer stored in a CComBSTR holder.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void SysFreeString(ushort* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool XmlOutSetOption(vfcore.CXMLOut* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool XmlOutWriteObject(vfcore.CXMLOut* p0, vfcore.CXMLObject* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.U1)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern bool XmlFileOutOpen(vfcore.CXMLFileOut* p0, ushort* p1, uint p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void XmlFileOutDestroy(vfcore.CXMLFileOut* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern vfcore.CXMLFileOut* XmlFileOutConstruct(vfcore.CXMLFileOut* p0, [MarshalAs(UnmanagedType.U1)] bool p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ValidateWideString(ushort* p0, ulong p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void XmlDocReset(vfcore.CXMLDoc* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern vfcore.CXMLObject* XmlDocGetRoot(vfcore.CXMLDoc* p0, vfcore.CXMLObject* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern uint XmlDocLoad(vfcore.CXMLDoc* p0, ushort* p1, uint p2, uint p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void XmlDocDestroy(vfcore.CXMLDoc* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern vfcore.CXMLDoc* XmlDocConstruct(vfcore.CXMLDoc* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern vfcore.xmlret* XmlObjectInsertChild(vfcore.CXMLObject* p0, vfcore.xmlret* p1, vfcore.CXMLObject* p2, uint p3);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern vfcore.xmlret* XmlObjectAddChild(vfcore.CXMLObject* p0, vfcore.xmlret* p1, vfcore.CXMLObject* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.U1)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern bool XmlObjectSetAttribute(vfcore.CXMLObject* p0, vfcore.CPPoolString* p1, [MarshalAs(UnmanagedType.U1)] bool p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool XmlObjectSetAttribute(vfcore.CXMLObject* p0, vfcore.CPPoolString* p1, ushort* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void XmlObjectDestroy(vfcore.CXMLObject* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern vfcore.CXMLObject* XmlObjectConstruct(vfcore.CXMLObject* p0, vfcore.CPPoolString* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ushort* XmlObjectGetString(vfcore.CXMLObject* p0, vfcore.CPPoolString* p1, ushort* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int XmlObjectGetInt(vfcore.CXMLObject* p0, vfcore.CPPoolString* p1, int p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void PoolStringDestroy(vfcore.CPPoolString* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern vfcore.CPPoolString* PoolStringConstruct(vfcore.CPPoolString* p0, ushort* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern vfcore.CXMLObject* XmlObjectFindChild(vfcore.CXMLObject* p0, vfcore.CPPoolString* p1, vfcore.CXMLObject* p2);

    /// <summary>
    /// AssignVariant and CopyVariant both call this. AssignVariant reports a negative result
    /// through _com_issue_error, while CopyVariant returns the code to its caller.
    /// </summary>
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern int VariantCopy(tagVARIANT* p0, tagVARIANT* p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void VariantInit(tagVARIANT* p0);

    /// <summary>
    /// Receives the negative HRESULTs found by ThrowIfFailed and AssignVariant; it is the only
    /// error path those two methods take.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _com_issue_error(int p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void* GetProcessHeap();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void _invalid_parameter_noinfo();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern ulong HeapSize(void* p0, uint p1, void* p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* HeapReAlloc(void* p0, uint p1, void* p2, ulong p3);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int HeapFree(void* p0, uint p1, void* p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void* HeapAlloc(void* p0, uint p1, ulong p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern int HeapDestroy(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int WideCharToMultiByte(uint p0, uint p1, ushort* p2, int p3, sbyte* p4, int p5, sbyte* p6, int* p7);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int* _errno();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern ushort* SysAllocStringLen(ushort* p0, uint p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern int SafeArrayDestroy(tagSAFEARRAY* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayGetElement(tagSAFEARRAY* p0, int* p1, void* p2);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int SafeArrayGetUBound(tagSAFEARRAY* p0, uint p1, int* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern int SafeArrayGetLBound(tagSAFEARRAY* p0, uint p1, int* p2);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern ushort* SysAllocString(ushort* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int CreateExporter(void** p0, exporter.HostType p1, uint p2, exporter.IFeatureManager* p3, ushort* p4, uint p5, uint p6, ushort* p7);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void DebugBreak();

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int IsDebuggerPresent();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static extern bool ReportAssertion(sbyte* p0, sbyte* p1, sbyte* p2, int p3, sbyte* p4);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int FreeLibrary(HINSTANCE__* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern HINSTANCE__* LoadLibraryExW(ushort* p0, void* p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern exporter.IExportGrabber* GetExportGrabber();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern vfcore.mtime* MTimeConstruct(vfcore.mtime* p0, double p1);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void AutoLockDestroy(vfcore.COSAutoLock* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern vfcore.COSAutoLock* AutoLockConstruct(vfcore.COSAutoLock* p0, vfcore.COSCriticalSection* p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern vfcore.mtime* MTimeConstruct(vfcore.mtime* p0, vfcore.mtime* p1);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void CriticalSectionDestroy(vfcore.COSCriticalSection* p0);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern vfcore.COSCriticalSection* CriticalSectionConstruct(vfcore.COSCriticalSection* p0, uint p1);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern vfcore.mtime* MTimeConstructDefault(vfcore.mtime* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void* memmove(void* p0, void* p1, ulong p2);

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void WriteTrace(sbyte* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void _invalid_parameter_noinfo_noreturn();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void ReleaseParameterListPtr(ATL.jl* p0);

    /// <summary>
    /// SysStringByteLen and SysAllocStringByteLen together let CopyBstr duplicate a BSTR by byte
    /// length, so embedded zero characters survive the copy.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern uint SysStringByteLen(ushort* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ushort* SysAllocStringByteLen(sbyte* p0, uint p1);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern HINSTANCE__* LoadLibraryW(ushort* p0);

    /// <summary>
    /// A zero return means failure; InitCriticalSection then reads GetLastError and turns it into
    /// an HRESULT.
    /// </summary>
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int InitializeCriticalSectionNative(_RTL_CRITICAL_SECTION* p0, uint p1, uint p2);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern ATL.CAtlComModule* ConstructAtlComModule(ATL.CAtlComModule* p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void DestroyAtlComModule(ATL.CAtlComModule* p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void TermAtlComModule(ATL.CAtlComModule* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void free(void* p0);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern int UnregisterClassW(ushort* p0, HINSTANCE__* p1);

    /// <summary>
    /// RaiseNativeException calls this with no argument array.
    /// </summary>
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void RaiseException(uint p0, uint p1, uint p2, ulong* p3);

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern uint GetLastError();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void* _getFiberPtrId();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _cexit();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void Sleep(uint p0);

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void abort();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void __security_init_cookie();

    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void** __current_exception_context();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    internal static extern void terminate();

    [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "", ExactSpelling = true, SetLastError = true)]
    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    internal static extern void** __current_exception();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void _Init_thread_wait(uint p0);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_notify();

    [SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    internal static extern void _Init_thread_unlock();

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    internal static extern void _Init_thread_lock();

    /// <summary>
    /// Hands the exception_ptr to the native destroy routine. AssignExceptionPtr makes the copies
    /// this routine later tears down.
    /// </summary>
    internal static void DestroyExceptionPtr(std.exception_ptr* e)
    {
        __ExceptionPtrDestroy(e);
    }

    /// <summary>
    /// Copy-assignment operator: the native copy writes e into param_0, and param_0 is returned so
    /// assignments can be chained.
    /// </summary>
    [SpecialName]
    internal static std.exception_ptr* AssignExceptionPtr(std.exception_ptr* param_0, std.exception_ptr* e)
    {
        __ExceptionPtrCopy(param_0, e);
        return param_0;
    }

    /// <summary>
    /// Copies the container's first 8 bytes (its proxy pointer) into the iterator's first field. A
    /// null container leaves the iterator with a zero link instead of dereferencing null.
    /// </summary>
    internal static void SetIteratorParent(std._Iterator_base12* param_0, std._Container_base12* e)
    {
        if (e != null)
        {
            long num = *(long*)e;
            *(long*)param_0 = num;
        }
        else
        {
            *(long*)param_0 = 0L;
        }
    }

    /// <summary>
    /// Deleting-destructor pattern: bnc runs every time, and the 16-byte block is released only
    /// when bit 0 of e is set. With e=1 the object is destroyed and freed; with e=0 it is only
    /// destroyed, for memory owned elsewhere. The same address is returned in both cases.
    /// </summary>
    internal static void* DestroyDeviceAccessWrapper(CDeviceAccessWrp* param_0, uint e)
    {
        bnc(param_0);
        if ((e & 1) != 0)
        {
            delete(param_0, 16UL);
        }
        return param_0;
    }

    internal static void* @new(ulong param_0, void* e, g.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// Identity conversion to the interface pointer type, with no reference counting.
    /// </summary>
    internal static exporter.INotifySink* AsNotifySink(exporter.INotifySink* e)
    {
        return e;
    }

    /// <summary>
    /// The holder's first pointer-sized field is a GCHandle value, and converting it back and
    /// casting Target gives the managed device-access object. A zeroed slot (after
    /// FreeDeviceAccessHandle) makes the GCHandle conversion throw InvalidOperationException, and a
    /// target of another type makes the cast throw InvalidCastException.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.TaltaNia.IExportDeviceAccess ResolveDeviceAccess(NativeHandleGamma* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.TaltaNia.IExportDeviceAccess)gCHandle.Target;
    }

    /// <summary>
    /// Same lookup as ResolveDeviceAccess, with the same failure cases; a handle whose target is
    /// null yields null.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.TaltaNia.IExportDeviceAccess GetDeviceAccess(NativeHandleGamma* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.TaltaNia.IExportDeviceAccess)gCHandle.Target;
    }

    /// <summary>
    /// Frees the handle so the managed object becomes collectable, then zeroes the slot. A later
    /// resolve, or a second free, then fails in the GCHandle conversion instead of touching a
    /// released handle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeDeviceAccessHandle(NativeHandleGamma* e)
    {
        IntPtr windowReference = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)windowReference;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Allocates a new normal GCHandle, which keeps e reachable until the matching free. A handle
    /// already in the slot is overwritten without being freed, so the slot should be empty or freed
    /// beforehand.
    /// </summary>
    internal static NativeHandleGamma* SetDeviceAccessHandle(NativeHandleGamma* p0, Braveren.TaltaNia.IExportDeviceAccess e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(e);
        *(void**)p0 = ptr.ToPointer();
        return p0;
    }

    /// <summary>
    /// Identity conversion to IUnknown; no AddRef is made here.
    /// </summary>
    internal static IUnknown* AsUnknown(IUnknown* e)
    {
        return e;
    }

    internal static void* @new(ulong param_0, void* e, v.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// Stores the control pointer as the wrapper's only 8-byte field, which matches the 8 bytes
    /// DestroyDeviceManagerControlWrapper releases. No reference counting happens here.
    /// </summary>
    internal static CDeviceManagerControlWrp* ConstructDeviceManagerControlWrapper(CDeviceManagerControlWrp* param_0, exporter.IDeviceManagerCtrl* control)
    {
        *(void**)param_0 = control;
        return param_0;
    }

    internal static void* @new(ulong param_0, void* e, ab.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// Same flag rule as DestroyDeviceAccessWrapper, with bnv as the teardown step and an 8-byte
    /// block freed only when bit 0 of e is set.
    /// </summary>
    internal static void* DestroyDeviceManagerControlWrapper(CDeviceManagerControlWrp* param_0, uint e)
    {
        bnv(param_0);
        if ((e & 1) != 0)
        {
            delete(param_0, 8UL);
        }
        return param_0;
    }

    internal static void* @new(ulong param_0, void* e, j.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// Same flag rule again, with bon as the teardown step and a 16-byte block.
    /// </summary>
    internal static void* DestroyDeviceWriterWrapper(CDeviceWriterWrp* param_0, uint e)
    {
        bon(param_0);
        if ((e & 1) != 0)
        {
            delete(param_0, 16UL);
        }
        return param_0;
    }

    /// <summary>
    /// Device-writer counterpart of ResolveDeviceAccess over a NativeHandleDelta slot; a zero slot
    /// or a target of another type throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.TaltaNia.IExportDeviceWriter ResolveDeviceWriter(NativeHandleDelta* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.TaltaNia.IExportDeviceWriter)gCHandle.Target;
    }

    /// <summary>
    /// Same conversion as ResolveDeviceWriter.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.TaltaNia.IExportDeviceWriter GetDeviceWriter(NativeHandleDelta* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.TaltaNia.IExportDeviceWriter)gCHandle.Target;
    }

    /// <summary>
    /// Releases the writer handle and zeroes the slot, so only one free per set is possible.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDeviceWriterHandle(NativeHandleDelta* e)
    {
        IntPtr windowReference = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)windowReference;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Allocates a fresh handle for the writer; any earlier handle in the slot must already have
    /// been freed, since it is overwritten here.
    /// </summary>
    internal static NativeHandleDelta* SetDeviceWriterHandle(NativeHandleDelta* p0, Braveren.TaltaNia.IExportDeviceWriter e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(e);
        *(void**)p0 = ptr.ToPointer();
        return p0;
    }

    internal static void* @new(ulong param_0, void* e, r.__clr_placement_new_t _)
    {
        return e;
    }

    internal static void* @new(ulong param_0, void* e, m.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// Identity conversion to the process-status interface pointer.
    /// </summary>
    internal static exporter.IProcessStatus* AsProcessStatus(exporter.IProcessStatus* e)
    {
        return e;
    }

    /// <summary>
    /// Reports 0 for every dispatcher without reading it.
    /// </summary>
    internal static int GetDvdExportDispatcherStatus(CDVDExportNotificationDispatcher* _this)
    {
        return 0;
    }

    /// <summary>
    /// Unlike the device families, this slot gets a handle with a null target from
    /// InitStringTranslatorHandle and is retargeted by SetStringTranslator, so this returns null
    /// until a translator has been set.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.AppFramework.IStringTranslator ResolveStringTranslator(NativeHandleAlpha* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.AppFramework.IStringTranslator)gCHandle.Target;
    }

    /// <summary>
    /// Retargets the existing handle in place rather than allocating a new one. The slot must
    /// already hold a handle from InitStringTranslatorHandle, because a zero slot makes the
    /// GCHandle conversion throw.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static NativeHandleAlpha* SetStringTranslator(NativeHandleAlpha* p0, Braveren.AppFramework.IStringTranslator e)
    {
        IntPtr ptr = new IntPtr(*(void**)p0);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Target = e;
        return p0;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot; afterwards the slot needs InitStringTranslatorHandle
    /// again before SetStringTranslator can work.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeStringTranslatorHandle(NativeHandleAlpha* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Allocates a handle with no target, so later SetStringTranslator calls only swap the target
    /// and never allocate.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static NativeHandleAlpha* InitStringTranslatorHandle(NativeHandleAlpha* e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(null);
        *(void**)e = ptr.ToPointer();
        return e;
    }

    /// <summary>
    /// Progress counterpart over a NativeHandleBeta slot: it casts the handle's target to
    /// IDVDExportProgress, and a zero slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.TaltaNia.IDVDExportProgress ResolveDvdExportProgress(NativeHandleBeta* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.TaltaNia.IDVDExportProgress)gCHandle.Target;
    }

    /// <summary>
    /// Releases the progress handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeDvdExportProgressHandle(NativeHandleBeta* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Allocate-on-set form like SetDeviceAccessHandle: any earlier handle in the slot is
    /// overwritten without being freed.
    /// </summary>
    internal static NativeHandleBeta* SetDvdExportProgressHandle(NativeHandleBeta* p0, Braveren.TaltaNia.IDVDExportProgress e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(e);
        *(void**)p0 = ptr.ToPointer();
        return p0;
    }

    internal static void* @new(ulong param_0, void* e, q.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// Writes the manager pointer into the first field of the nil-string data.
    /// </summary>
    internal static void SetNilStringManager(ATL.CNilStringData* param_0, ATL.IAtlStringMgr* pMgr)
    {
        *(void**)param_0 = pMgr;
    }

    /// <summary>
    /// Reinterprets the manager's address as its interface pointer, which relies on the interface
    /// sitting at offset 0 of CAtlStringMgr.
    /// </summary>
    internal static ATL.IAtlStringMgr* AsStringManager(ATL.CAtlStringMgr* e)
    {
        return (ATL.IAtlStringMgr*)e;
    }

    /// <summary>
    /// Does nothing; DestroyStringManager below is just as empty.
    /// </summary>
    internal static void StringManagerNoOp()
    {
    }

    internal static void DestroyStringManager(ATL.CAtlStringMgr* e)
    {
    }

    /// <summary>
    /// Calls bqr and returns e unchanged; the object gets no fields of its own.
    /// InitializeStringManager and its numbered variants make the same single call.
    /// </summary>
    internal static ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* ConstructStringManagerInitializer(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* e)
    {
        bqr();
        return e;
    }

    internal static void InitializeStringManager()
    {
        bqr();
    }

    /// <summary>
    /// Only negative values count as failures, so hr=0 and a positive code such as 1 return
    /// quietly, while any negative code goes to _com_issue_error.
    /// </summary>
    internal static void ThrowIfFailed(int hr)
    {
        if (hr < 0)
        {
            _com_issue_error(hr);
        }
    }

    [SpecialName]
    internal static _variant_t* AssignVariant(_variant_t* param_0, _variant_t* varSrc)
    {
        // VariantCopy clears any value the destination held before copying; self-assignment is
        // skipped so the source is not cleared first.
        if ((nint)param_0 != (nint)varSrc)
        {
            int num = VariantCopy((tagVARIANT*)param_0, (tagVARIANT*)varSrc);
            // Negative results are failures and go to _com_issue_error; zero and positive codes
            // fall through to return param_0 for chaining.
            if (num < 0)
            {
                _com_issue_error(num);
            }
        }
        return param_0;
    }

    /// <summary>
    /// Deleting-destructor pattern with bvl as the teardown step and a 144-byte release when bit 0
    /// of A_0 is set.
    /// </summary>
    internal static void* DestroyModuleManagerState(CModuleManagerState* e, uint A_0)
    {
        bvl(e);
        if ((A_0 & 1) != 0)
        {
            delete(e, 144UL);
        }
        return e;
    }

    /// <summary>
    /// Returns the buffer pointer and zeroes the slot, which moves ownership to the caller; a later
    /// FreeAnsiBuffer on this holder passes a zero pointer, not the detached buffer.
    /// </summary>
    internal static sbyte* DetachAnsiBuffer(msclr.interop.details.gj* e)
    {
        long num = *(long*)e;
        *(long*)e = 0L;
        return (sbyte*)num;
    }

    /// <summary>
    /// Reads the pointer without changing ownership; the holder still owns the buffer.
    /// </summary>
    internal static sbyte* GetAnsiBuffer(msclr.interop.details.gj* e)
    {
        long num = *(long*)e;
        return (sbyte*)num;
    }

    /// <summary>
    /// Frees the stored pointer but leaves it in the slot, so the holder must not be read or freed
    /// again afterwards.
    /// </summary>
    internal static void FreeAnsiBuffer(msclr.interop.details.gj* e)
    {
        FreeMemory((void*)(*(long*)e));
    }

    /// <summary>
    /// Stores whatever AllocateRaw returns, null included, with no check; callers find out about an
    /// allocation failure through GetAnsiBuffer.
    /// </summary>
    internal static msclr.interop.details.gj* AllocateAnsiBuffer(msclr.interop.details.gj* param_0, ulong _size)
    {
        void* num = AllocateRaw(_size);
        *(void**)param_0 = num;
        return param_0;
    }

    /// <summary>
    /// The holder stores a pointer to the characters, and the header lies 24 bytes before it: a
    /// character pointer of 0x1018 gives a header at 0x1000. This only holds for holders whose
    /// pointer came from such a block.
    /// </summary>
    internal static ATL.CStringData* GetStringData(ATL.gc* e)
    {
        long num = *(long*)e;
        return (ATL.CStringData*)(num - 24L);
    }

    /// <summary>
    /// Passes a fixed negative HRESULT to bsm.
    /// </summary>
    internal static void ThrowOutOfMemory()
    {
        bsm(-2147024882);
    }

    /// <summary>
    /// Forwards to bsi with the count widened to ulong. A negative nChars would become a huge
    /// unsigned count, so callers must pass nChars &gt;= 0.
    /// </summary>
    internal static void CopyAnsiChars(sbyte* pchDest, ulong nDestLen, sbyte* pchSrc, int nChars)
    {
        bsi((void*)pchDest, nDestLen, (void*)pchSrc, (ulong)nChars);
    }

    /// <summary>
    /// For tLeft &gt;= 0 the subtraction cannot overflow, so the test is exact: tLeft=2147483640
    /// and tRight=10 give 7 &lt; 10, which returns the failure code and leaves *ptResult untouched,
    /// while tRight=7 succeeds with 2147483647.
    /// </summary>
    internal static int AddInt32Checked(int* ptResult, int tLeft, int tRight)
    {
        if (2147483647 - tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }

    /// <summary>
    /// Rounds n up to a multiple of nAlign, which must be a power of two for the mask to work. For
    /// n=13 and nAlign=8: 13+7=20, and 20 &amp; ~7 = 16. For n=16 the result is 23 &amp; ~7 = 16,
    /// unchanged.
    /// </summary>
    internal static int AlignSize(int n, uint nAlign)
    {
        return (n + (int)nAlign - 1) & ~((int)nAlign - 1);
    }

    /// <summary>
    /// The headroom is computed in 64 bits. For tLeft=4294967290 and tRight=10, the headroom of 5
    /// is below 10, so the failure code is returned and *ptResult is not written.
    /// </summary>
    internal static int AddUInt32Checked(uint* ptResult, uint tLeft, uint tRight)
    {
        if (4294967295L - tLeft < tRight)
        {
            return -2147024362;
        }
        *ptResult = tLeft + tRight;
        return 0;
    }

    internal static ushort* GetBstrPointer(ATL.CComBSTR* e)
    {
        long num = *(long*)e;
        return (ushort*)num;
    }

    internal static ATL.CComBSTR* ClearBstr(ATL.CComBSTR* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static void FreeBstr(ATL.CComBSTR* e)
    {
        SysFreeString((ushort*)(*(long*)e));
    }

    /// <summary>
    /// Multiplies in 64 bits and then range-checks: 65536*65536 = 4294967296 exceeds uint.MaxValue
    /// and fails, while 65535*65537 = 4294967295 fits exactly.
    /// </summary>
    internal static int MultiplyUInt32Checked(uint* piResult, uint iLeft, uint iRight)
    {
        ulong num = (ulong)iLeft * (ulong)iRight;
        if (4294967295L < num)
        {
            return -2147024362;
        }
        *piResult = (uint)num;
        return 0;
    }

    /// <summary>
    /// Returns 0 early for tLeft=0, which also avoids dividing by zero below. For other values,
    /// tRight must not exceed ulong.MaxValue / tLeft: with tLeft=2^32 the quotient is 4294967295,
    /// so tRight=2^32 fails and 4294967295 succeeds.
    /// </summary>
    internal static int MultiplyUInt64Checked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        if (0L == tLeft)
        {
            *(long*)ptResult = 0L;
            return 0;
        }
        ulong num = ulong.MaxValue / tLeft;
        if (num < tRight)
        {
            return -2147024362;
        }
        *(long*)ptResult = unchecked((long)(tLeft * tRight));
        return 0;
    }

    /// <summary>
    /// Checks the headroom before adding, so the sum never wraps: tLeft=ulong.MaxValue-5 with
    /// tRight=6 fails, and with tRight=5 it yields ulong.MaxValue.
    /// </summary>
    internal static int AddUInt64Checked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        ulong num = ulong.MaxValue - tLeft;
        if (num < tRight)
        {
            return -2147024362;
        }
        *(long*)ptResult = unchecked((long)(tLeft + tRight));
        return 0;
    }

    /// <summary>
    /// Writes hr into the first 4 bytes of the exception object and returns it.
    /// </summary>
    internal static ATL.CAtlException* SetAtlExceptionResult(ATL.CAtlException* param_0, int hr)
    {
        *(int*)param_0 = hr;
        return param_0;
    }

    /// <summary>
    /// Values that are zero or already negative when read as int pass through unchanged (0 stays 0,
    /// meaning success). A positive Win32 code keeps its low 16 bits and gains 0x80070000: x=5
    /// becomes 0x80070005, which is -2147024891 as int.
    /// </summary>
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        uint num;
        if ((int)x <= 0)
        {
            num = x;
        }
        else
        {
            uint num2 = x & 65535u;
            uint num3 = num2 | 2147942400u;
            num = num3;
        }
        return (int)num;
    }

    internal static void* @new(ulong param_0, void* e, aa.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// Sets the holder's interface pointer to null, giving an empty smart pointer that owns
    /// nothing. The other Initialize*Base and Initialize*Ptr helpers in this class do the same for
    /// their holder types.
    /// </summary>
    internal static ATL.hn* InitializeSourceProcessorBase(ATL.hn* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    /// <summary>
    /// Returns the holder's own address as the address of its interface pointer, which works
    /// because that pointer is the holder's first field. A native out-parameter written through it
    /// fills the holder directly.
    /// </summary>
    internal static SmartInterfaces.ISourceProcessor** GetSourceProcessorAddress(ATL.ho* e)
    {
        return (SmartInterfaces.ISourceProcessor**)e;
    }

    /// <summary>
    /// Reads the current interface pointer, which may be null, and adds no reference.
    /// </summary>
    internal static SmartInterfaces.ISourceProcessor* GetSourceProcessor(ATL.ho* e)
    {
        return (SmartInterfaces.ISourceProcessor*)(*(void**)e);
    }

    internal static ATL.hm* InitializeDocumentSinkBase(ATL.hm* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    /// <summary>
    /// Reads the same first field as GetDocumentSinkAddress, but typed as the wrapper pointer.
    /// </summary>
    internal static ATL.hq* GetDocumentSinkWrapper(ATL.hp* e)
    {
        return (ATL.hq*)(*(void**)e);
    }

    internal static SmartInterfaces.IDocumentSmartSink** GetDocumentSinkAddress(ATL.hp* e)
    {
        return (SmartInterfaces.IDocumentSmartSink**)e;
    }

    /// <summary>
    /// Reads the stored handler pointer directly; no reference is added.
    /// </summary>
    internal static SmartInterfaces.IJobEventHandler* GetJobEventHandler(ATL.hs* e)
    {
        return (SmartInterfaces.IJobEventHandler*)(*(void**)e);
    }

    internal static ATL.hk* InitializeEffectHelperBase(ATL.hk* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static SmartInterfaces.IEffectHelper** GetEffectHelperAddress(ATL.ht* e)
    {
        return (SmartInterfaces.IEffectHelper**)e;
    }

    internal static SmartInterfaces.IEffectHelper* GetEffectHelper(ATL.ht* e)
    {
        return (SmartInterfaces.IEffectHelper*)(*(void**)e);
    }

    internal static ATL.hj* InitializeSmartSinkBase(ATL.hj* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static ATL.hv* GetSmartSinkWrapper(ATL.hu* e)
    {
        return (ATL.hv*)(*(void**)e);
    }

    internal static SmartInterfaces.ISmartSink** GetSmartSinkAddress(ATL.hu* e)
    {
        return (SmartInterfaces.ISmartSink**)e;
    }

    internal static SmartInterfaces.ISmartSink* GetSmartSink(ATL.hu* e)
    {
        return (SmartInterfaces.ISmartSink*)(*(void**)e);
    }

    internal static ATL.hi* InitializeSourceListBase(ATL.hi* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static SmartInterfaces.ISmartSourceList** GetSourceListAddress(ATL.hw* e)
    {
        return (SmartInterfaces.ISmartSourceList**)e;
    }

    internal static SmartInterfaces.ISmartSourceList* GetSourceList(ATL.hw* e)
    {
        return (SmartInterfaces.ISmartSourceList*)(*(void**)e);
    }

    internal static ATL.hh* InitializeMediaInfoBase(ATL.hh* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static SmartInterfaces.IPluginMediaInfo** GetMediaInfoAddress(ATL.hx* e)
    {
        return (SmartInterfaces.IPluginMediaInfo**)e;
    }

    internal static SmartInterfaces.IPluginMediaInfo* GetMediaInfo(ATL.hx* e)
    {
        return (SmartInterfaces.IPluginMediaInfo*)(*(void**)e);
    }

    internal static ATL.hz* GetHostControlWrapper(ATL.hy* e)
    {
        return (ATL.hz*)(*(void**)e);
    }

    /// <summary>
    /// Deleting-destructor pattern with cch as the teardown step and a 32-byte release when bit 0
    /// of A_0 is set.
    /// </summary>
    internal static void* DestroySmartHostHolder(SmartHostHolder* param_0, uint A_0)
    {
        cch(param_0);
        if ((A_0 & 1) != 0)
        {
            delete(param_0, 32UL);
        }
        return param_0;
    }

    internal static ATL.ho* InitializeSourceProcessorPtr(ATL.ho* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static ATL.hp* InitializeDocumentSinkPtr(ATL.hp* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static ATL.ht* InitializeEffectHelperPtr(ATL.ht* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static ATL.hu* InitializeSmartSinkPtr(ATL.hu* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static ATL.hw* InitializeSourceListPtr(ATL.hw* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static ATL.hx* InitializeMediaInfoPtr(ATL.hx* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    /// <summary>
    /// Turns the integer result of IsEqualGUID into a bool: any nonzero result means equal.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool GuidsEqual(_GUID* guidOne, _GUID* guidOther)
    {
        return IsEqualGUID(guidOne, guidOther) != 0;
    }

    /// <summary>
    /// True exactly when the stored BSTR pointer is zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsNullBstr(ATL.CComBSTR* e, int nNull)
    {
        return 0L == *(long*)e;
    }

    /// <summary>
    /// Uses the same zero test as IsNullBstr, so an allocated BSTR of length zero counts as not
    /// empty here.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsEmptyBstr(ATL.CComBSTR* e)
    {
        return 0L == *(long*)e;
    }

    internal static void* @new(ulong param_0, void* e, ag.__clr_placement_new_t _)
    {
        return e;
    }

    internal static void InitializeStringManager2()
    {
        bqr();
    }

    internal static void* @new(ulong param_0, void* e, ai.__clr_placement_new_t _)
    {
        return e;
    }

    internal static exporter.IFeatureManager* AsFeatureManager(exporter.IFeatureManager* param_0)
    {
        return param_0;
    }

    /// <summary>
    /// Feature-activation counterpart of the allocate-on-set handle families over a
    /// NativeHandleEpsilon slot; a zero slot throws in the GCHandle conversion.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.TaltaNia.IFeatureActivationProgress ResolveFeatureActivationProgress(NativeHandleEpsilon* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.TaltaNia.IFeatureActivationProgress)gCHandle.Target;
    }

    /// <summary>
    /// Frees the feature-activation handle and zeroes the slot.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeFeatureActivationProgressHandle(NativeHandleEpsilon* e)
    {
        IntPtr windowReference = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)windowReference;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Allocates a new handle for the progress object, overwriting whatever the slot held.
    /// </summary>
    internal static NativeHandleEpsilon* SetFeatureActivationProgressHandle(NativeHandleEpsilon* p0, Braveren.TaltaNia.IFeatureActivationProgress e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(e);
        *(void**)p0 = ptr.ToPointer();
        return p0;
    }

    internal static void* @new(ulong param_0, void* e, ae.__clr_placement_new_t _)
    {
        return e;
    }

    internal static void InitializeStringManager3()
    {
        bqr();
    }

    /// <summary>
    /// A zero pointer gives null rather than an empty string. Otherwise Marshal.PtrToStringBSTR
    /// reads the BSTR length prefix, so embedded zero characters are kept.
    /// </summary>
    internal static string ToManagedString(ATL.CComBSTR* _from_object)
    {
        ulong num = (ulong)(*(long*)_from_object);
        if (0UL == num) return null;
        IntPtr stringBstr = new IntPtr((long)num);
        return Marshal.PtrToStringBSTR(stringBstr);
    }

    /// <summary>
    /// Address of the BSTR field, for native calls that write a new BSTR into the holder.
    /// </summary>
    internal static ushort** GetBstrAddress(ATL.CComBSTR* e)
    {
        return (ushort**)e;
    }

    internal static void* @new(ulong param_0, void* e, d.__clr_placement_new_t _)
    {
        return e;
    }

    internal static void InitializeStringManager4()
    {
        bqr();
    }

    internal static void* @new(ulong param_0, void* e, ac.__clr_placement_new_t _)
    {
        return e;
    }

    internal static exporter.IParameter.SequenceInfo* InitializeSequenceInfo(exporter.IParameter.SequenceInfo* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static void InitializeStringManager5()
    {
        bqr();
    }

    internal static void* @new(ulong param_0, void* e, y.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// long.MaxValue, which serves as the allocation limit.
    /// </summary>
    internal static long GetMaxSize()
    {
        return 9223372036854775807L;
    }

    /// <summary>
    /// Forwards to HeapAllocate with no size checks.
    /// </summary>
    internal static void* AllocateRawBytes(ulong _Bytes)
    {
        return HeapAllocate(_Bytes);
    }

    /// <summary>
    /// These container-base hooks and the fake-proxy helpers below do nothing and allocate nothing;
    /// InitializeFakeProxy only returns param_0.
    /// </summary>
    internal static void OrphanAllIterators(std._Container_base0* e)
    {
    }

    internal static void SwapProxyAndIterators(std._Container_base0* e, std._Container_base0* param_1)
    {
    }

    internal static void AllocateProxy(std._Container_base0* e, std._Fake_allocator* param_1)
    {
    }

    internal static std._Fake_proxy_ptr_impl* InitializeFakeProxy(std._Fake_proxy_ptr_impl* param_0, std._Fake_allocator* param_1, std._Container_base0* param_2)
    {
        return param_0;
    }

    internal static void ReleaseFakeProxy(std._Fake_proxy_ptr_impl* e)
    {
    }

    /// <summary>
    /// Allocates 40 bytes and constructs the dispatcher in place through bwh. A null allocation
    /// returns null without throwing. If bwh throws, the 40 bytes are released before the exception
    /// is rethrown, so a failed construction leaks nothing.
    /// </summary>
    internal static CExporterClientInterfaceDispatcher* CreateClientInterfaceDispatcher(ITransformerEnumeratorHost host)
    {
        CExporterClientInterfaceDispatcher* e = (CExporterClientInterfaceDispatcher*)HeapAllocate(40UL);
        try
        {
            CExporterClientInterfaceDispatcher* result;
            if ((CExporterClientInterfaceDispatcher*)e != null)
            {
                result = bwh(e, host);
            }
            else
            {
                result = null;
            }
            return result;
        }
        catch
        {
            delete(e, 40UL);
            throw;
        }
    }

    internal static exporter.IQueryFilename* AsQueryFilename(exporter.IQueryFilename* e)
    {
        return e;
    }

    /// <summary>
    /// Follows the same Init/Set/Resolve/Free cycle as the NativeHandleAlpha translator slot, over
    /// an msclr.iv holder; the result is null until SetTranslatorRoot runs.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.AppFramework.IStringTranslator ResolveTranslatorRoot(msclr.iv* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.AppFramework.IStringTranslator)gCHandle.Target;
    }

    /// <summary>
    /// Retargets the handle created by InitTranslatorRoot; a zero slot throws.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static msclr.iv* SetTranslatorRoot(msclr.iv* p0, Braveren.AppFramework.IStringTranslator e)
    {
        IntPtr ptr = new IntPtr(*(void**)p0);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Target = e;
        return p0;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot; InitTranslatorRoot must run again before another set.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void FreeTranslatorRoot(msclr.iv* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Creates the target-less handle that SetTranslatorRoot later fills.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static msclr.iv* InitTranslatorRoot(msclr.iv* e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(null);
        *(void**)e = ptr.ToPointer();
        return e;
    }

    /// <summary>
    /// Same cycle over an msclr.iw holder, cast to ITransformerEnumeratorHost.
    /// </summary>
    [SecuritySafeCritical]
    internal static ITransformerEnumeratorHost ResolveEnumeratorHost(msclr.iw* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (ITransformerEnumeratorHost)gCHandle.Target;
    }

    /// <summary>
    /// Retargets the existing handle; InitEnumeratorHostHandle has to run first.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static msclr.iw* SetEnumeratorHost(msclr.iw* p0, ITransformerEnumeratorHost e)
    {
        IntPtr ptr = new IntPtr(*(void**)p0);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Target = e;
        return p0;
    }

    /// <summary>
    /// Frees the enumerator-host handle and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeEnumeratorHostHandle(msclr.iw* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Creates the empty handle that SetEnumeratorHost later retargets.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static msclr.iw* InitEnumeratorHostHandle(msclr.iw* e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(null);
        *(void**)e = ptr.ToPointer();
        return e;
    }

    /// <summary>
    /// Self-assignment is skipped because bxn runs on the destination before bxr reads the source;
    /// with e equal to _Right, that first step would act on the source too.
    /// </summary>
    internal static std.di* AssignString(std.di* e, std.di* _Right)
    {
        if ((nint)e != (nint)_Right)
        {
            bxn(e);
            bxr(e, _Right);
        }
        return e;
    }

    /// <summary>
    /// Empty release hooks; the string helpers here keep no extra state to clear.
    /// </summary>
    internal static void ReleaseStringValue(std.dn* param_0)
    {
    }

    internal static void ReleaseStringStorage(std.ds* param_0)
    {
    }

    /// <summary>
    /// Reinterprets the string's address as its allocator, which has no storage of its own.
    /// </summary>
    internal static std.du* GetStringAllocator(std.di* param_0)
    {
        return (std.du*)param_0;
    }

    /// <summary>
    /// Same two steps as AssignString but with no self check, so e and _Right must be different
    /// strings.
    /// </summary>
    internal static void MoveAssignString(std.di* e, std.di* _Right, std._Equal_allocators _)
    {
        bxn(e);
        bxr(e, _Right);
    }

    internal static void ReleaseStringBuffer(std.ds._Bxty* param_0)
    {
    }

    /// <summary>
    /// Compares the pointed-to values and returns the pointer, not the value. A tie returns _Left:
    /// with values 8 and 8 the result is _Left, and with values 3 and 9 it is _Right.
    /// </summary>
    internal static ulong* MaxPointer(ulong* _Left, ulong* _Right)
    {
        ulong* num;
        if ((ulong)(*(long*)_Left) >= (ulong)(*(long*)_Right))
        {
            num = _Left;
        }
        else
        {
            num = _Right;
        }
        return num;
    }

    internal static std.du* GetValueAllocator(std.dn* param_0)
    {
        return (std.du*)param_0;
    }

    /// <summary>
    /// Nothing to propagate; PropagateAllocatorOnAssign and SwapAllocators both leave the
    /// allocators as they are.
    /// </summary>
    internal static void PropagateAllocatorOnAssign(std.di* param_0, std.di* _Right)
    {
    }

    /// <summary>
    /// Copies one 16-bit character.
    /// </summary>
    internal static void AssignChar(ushort* _Left, ushort* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// _Count counts 16-bit characters, so 5 characters move 10 bytes. Because memmove is used, the
    /// source and destination ranges may overlap.
    /// </summary>
    internal static ushort* CopyChars(ushort* _First1, ushort* _First2, ulong _Count)
    {
        memmove(_First1, _First2, _Count * 2UL);
        return _First1;
    }

    internal static std.di* ForwardString(std.di* _Val)
    {
        return _Val;
    }

    internal static std.du* ForwardAllocator(std.du* _Arg)
    {
        return _Arg;
    }

    internal static void DestroyCharPointer(ushort** _Obj)
    {
    }

    /// <summary>
    /// Copies the 8-byte pointer value; the source is left unchanged.
    /// </summary>
    internal static void ConstructCharPointer(ushort** _Obj, ushort** e)
    {
        *(ulong*)_Obj = *(ulong*)e;
    }

    internal static void SwapAllocators(std.du* param_0, std.du* _Right)
    {
    }

    internal static ushort* UnfancyPointer(ushort* _Ptr)
    {
        return _Ptr;
    }

    internal static std.ds* MoveStringStorage(std.ds* _Val)
    {
        return _Val;
    }

    internal static std.ds* ForwardStringStorage(std.ds* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Returns long.MaxValue - 1, one below the limit AllocateChars enforces.
    /// </summary>
    internal static ulong GetMaxStringLength(std.di* e)
    {
        return 9223372036854775806L;
    }

    /// <summary>
    /// Counts above long.MaxValue go to bvw first; for counts within that limit, doubling to bytes
    /// stays within ulong, since the largest is 18446744073709551614. Requests of 4096 bytes or
    /// more go through bzg, so 2048 characters (4096 bytes) take that path while 100 characters
    /// (200 bytes) use HeapAllocate. A count of 0 yields null.
    /// </summary>
    internal static ushort* AllocateChars(std.du* e, ulong _Count)
    {
        if (9223372036854775807L < _Count)
        {
            bvw();
        }
        ulong num = _Count * 2UL;
        void* _Bytes;
        if (4096uL <= num)
        {
            _Bytes = bzg(num);
        }
        else
        {
            if (0UL != num)
            {
                _Bytes = HeapAllocate(num);
            }
            else
            {
                _Bytes = null;
            }
        }
        return (ushort*)_Bytes;
    }

    internal static std.du* GetAllocator(std.du* e)
    {
        return e;
    }

    internal static std.du* GetStringAllocatorConst(std.di* e)
    {
        return (std.du*)e;
    }

    /// <summary>
    /// Zeroes the first 8 bytes of the buffer union.
    /// </summary>
    internal static std.ds._Bxty* InitializeStringBuffer(std.ds._Bxty* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static ulong GetAllocatorMaxSize(std.du* A_0)
    {
        return 9223372036854775807L;
    }

    internal static std.du* GetValueAllocatorConst(std.dn* param_0)
    {
        return (std.du*)param_0;
    }

    internal static std.du* ForwardAllocatorArg(std.du* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copies the pointer without clearing the source, so after the move both locations hold the
    /// same value.
    /// </summary>
    internal static void ConstructCharPointerFromMoved(ushort** _Obj, ushort** e)
    {
        *(ulong*)_Obj = *(ulong*)e;
    }

    internal static ushort** ForwardCharPointer(ushort** _Val)
    {
        return _Val;
    }

    internal static void* VoidifyIterator(ushort** _It)
    {
        return (void*)_It;
    }

    internal static ushort** MoveCharPointer(ushort** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// A tie returns _Left, as in MaxPointer: with values 4 and 4 the result is _Left, and with
    /// values 9 and 3 it is _Right.
    /// </summary>
    internal static ulong* MinPointer(ulong* _Left, ulong* _Right)
    {
        ulong* num;
        if ((ulong)(*(long*)_Right) >= (ulong)(*(long*)_Left))
        {
            num = _Left;
        }
        else
        {
            num = _Right;
        }
        return num;
    }

    /// <summary>
    /// Uses the same split as AllocateChars, on a byte count: 4096 or more goes to bzg, 1 to 4095
    /// to HeapAllocate, and 0 returns null without allocating.
    /// </summary>
    internal static void* AllocateBytesChecked(ulong _Bytes)
    {
        if (4096UL <= _Bytes)
        {
            return bzg(_Bytes);
        }
        if (0UL != _Bytes)
        {
            return HeapAllocate(_Bytes);
        }
        return null;
    }

    /// <summary>
    /// Same bound as AllocateChars, so for counts that pass, the doubling cannot wrap; 7 characters
    /// give 14 bytes.
    /// </summary>
    internal static ulong GetCharByteCount(ulong _Count)
    {
        if (9223372036854775807L < _Count)
        {
            bvw();
        }
        return _Count * 2UL;
    }

    internal static ushort** ForwardCharPointerArg(ushort** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Placement new without a tag: returns _Where and ignores the size.
    /// </summary>
    internal static void* @new(ulong _Size, void* _Where)
    {
        return _Where;
    }

    /// <summary>
    /// Returns the BSTR and zeroes the slot, moving ownership to the caller, so a later FreeBstr on
    /// the holder frees nothing of this string.
    /// </summary>
    internal static ushort* DetachBstr(ATL.CComBSTR* e)
    {
        long num = *(long*)e;
        *(long*)e = 0L;
        return (ushort*)num;
    }

    internal static void* @new(ulong param_0, void* e, i.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// RTime's first 8 bytes are a double; this writes t there and returns the object.
    /// </summary>
    internal static RTFxV2.RTime* SetRTimeSeconds(RTFxV2.RTime* param_0, double t)
    {
        *(double*)param_0 = t;
        return param_0;
    }

    /// <summary>
    /// Copy assignment: copies the 8-byte double field from other.
    /// </summary>
    [SpecialName]
    internal static RTFxV2.RTime* CopyRTime(RTFxV2.RTime* param_0, RTFxV2.RTime* other)
    {
        *(double*)param_0 = *(double*)other;
        return param_0;
    }

    /// <summary>
    /// Allocates 24 bytes and constructs the parameter set through cal. A null allocation returns
    /// null, and an exception from cal releases the 24 bytes before rethrowing.
    /// </summary>
    internal static CParameterSetPCLS* CreateParameterSet(Braveren.TaltaNia.IOperatorProperty pParameterCollection)
    {
        CParameterSetPCLS* param_ = (CParameterSetPCLS*)HeapAllocate(24UL);
        CParameterSetPCLS* result;
        try
        {
            if ((CParameterSetPCLS*)param_ != null)
            {
                result = cal(param_, pParameterCollection);
            }
            else
            {
                result = null;
            }
        }
        catch
        {
            delete(param_, 24UL);
            throw;
        }
        return result;
    }

    internal static exporter.IParameterSet* AsParameterSet(exporter.IParameterSet* e)
    {
        return e;
    }

    /// <summary>
    /// Returns the same fixed negative code for every call and does not write *str;
    /// SetParameterString does the same.
    /// </summary>
    internal static int GetParameterString(CParameterSetPCLS* _this, ushort** str)
    {
        return -2147467263;
    }

    internal static int SetParameterString(CParameterSetPCLS* _this, ushort* str)
    {
        return -2147467263;
    }

    /// <summary>
    /// Sets the list pointer to null; ReleaseParameterListPtr is the matching native release.
    /// </summary>
    internal static ATL.jl* InitializeParameterListPtr(ATL.jl* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    /// <summary>
    /// Reads the stored parameter pointer typed as its wrapper.
    /// </summary>
    internal static ATL.jn* GetParameterWrapper(ATL.jm* e)
    {
        return (ATL.jn*)(*(void**)e);
    }

    internal static RTFxV2.IParameter** GetParameterAddress(ATL.jm* e)
    {
        return (RTFxV2.IParameter**)e;
    }

    /// <summary>
    /// Follows the Init/Set/Resolve/Free cycle over an msclr.jo holder: the target is null until
    /// SetOperatorProperty, and a zero slot throws.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.TaltaNia.IOperatorProperty ResolveOperatorProperty(msclr.jo* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.TaltaNia.IOperatorProperty)gCHandle.Target;
    }

    /// <summary>
    /// Same conversion as ResolveOperatorProperty.
    /// </summary>
    [SecuritySafeCritical]
    internal static Braveren.TaltaNia.IOperatorProperty GetOperatorProperty(msclr.jo* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (Braveren.TaltaNia.IOperatorProperty)gCHandle.Target;
    }

    /// <summary>
    /// Retargets the handle created by InitOperatorPropertyHandle.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static msclr.jo* SetOperatorProperty(msclr.jo* p0, Braveren.TaltaNia.IOperatorProperty e)
    {
        IntPtr ptr = new IntPtr(*(void**)p0);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Target = e;
        return p0;
    }

    /// <summary>
    /// Frees the handle and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeOperatorPropertyHandle(msclr.jo* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Creates the target-less handle that SetOperatorProperty fills in later.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static msclr.jo* InitOperatorPropertyHandle(msclr.jo* e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(null);
        *(void**)e = ptr.ToPointer();
        return e;
    }

    internal static ATL.jm* InitializeParameterPtr(ATL.jm* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    internal static void delete(void* A_0, void* A_1, k.__clr_placement_new_t _)
    {
    }

    /// <summary>
    /// A null BSTR copies to null. Otherwise the byte length from SysStringByteLen is reused, so
    /// the copy keeps an odd byte count and any embedded zero characters.
    /// </summary>
    internal static ushort* CopyBstr(ATL.CComBSTR* e)
    {
        long num = *(long*)e;
        ulong num2 = (ulong)num;
        if (0UL == num2)
        {
            return null;
        }
        return SysAllocStringByteLen((sbyte*)(*(long*)e), SysStringByteLen((ushort*)num2));
    }

    /// <summary>
    /// A null destination returns a failure code without copying. A null source writes null and
    /// returns 0, which counts as success. A null copy from a non-null source means the allocation
    /// failed, and the negative code returned is the same one ThrowOutOfMemory passes to bsm.
    /// </summary>
    internal static int CopyBstrTo(ATL.CComBSTR* e, ushort** pbstr)
    {
        if (pbstr == null)
        {
            return -2147467261;
        }
        ushort* param_ = CopyBstr(e);
        *pbstr = param_;
        if (param_ == null && 0L != *(long*)e)
        {
            return -2147024882;
        }
        return 0;
    }

    internal static void* @new(ulong param_0, void* e, k.__clr_placement_new_t _)
    {
        return e;
    }

    internal static void InitializeStringManager6()
    {
        bqr();
    }

    internal static void* @new(ulong param_0, void* e, ah.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// The holder's first field is treated as a CComBSTR, and ccd stores the converted host path
    /// there. The _UMGD conversion object is disposed as soon as ccd returns, and then cck decides
    /// the result.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool InitializeSmartHost(SmartHostHolder* e, string hostPath)
    {
        using (Braveren.TaltaNia._UMGD @_UMGD = new Braveren.TaltaNia._UMGD(hostPath))
        {
            ccd((ATL.CComBSTR*)e, @_UMGD);
        }
        return cck(e);
    }

    internal static ATL.hg* InitializeHostControlBase(ATL.hg* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    /// <summary>
    /// Address of the stored host-control pointer, for native out-parameters.
    /// </summary>
    internal static SmartPluginHostControl.ISmartPluginHostControl** GetHostControlAddress(ATL.hy* e)
    {
        return (SmartPluginHostControl.ISmartPluginHostControl**)e;
    }

    /// <summary>
    /// Current host-control pointer, which may be null, with no added reference.
    /// </summary>
    internal static SmartPluginHostControl.ISmartPluginHostControl* GetHostControl(ATL.hy* e)
    {
        return (SmartPluginHostControl.ISmartPluginHostControl*)(*(void**)e);
    }

    /// <summary>
    /// Swaps the two raw pointer values with no AddRef or Release, so each holder simply takes over
    /// the other's reference.
    /// </summary>
    internal static void SwapHostControl(ATL.hy* e, ATL.hy* other)
    {
        SmartPluginHostControl.ISmartPluginHostControl* smartPluginHostControl = (SmartPluginHostControl.ISmartPluginHostControl*)(*(void**)e);
        *(long*)e = *(long*)other;
        *(void**)other = smartPluginHostControl;
    }

    internal static ATL.hy* InitializeHostControlPtr(ATL.hy* param_0)
    {
        *(long*)param_0 = 0L;
        return param_0;
    }

    /// <summary>
    /// Raises a structured exception carrying only a code and flags, with zero arguments.
    /// </summary>
    internal static void RaiseNativeException(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }

    /// <summary>
    /// Leaves the section uninitialized; InitCriticalSection must run before use and
    /// DestroyCriticalSection when done.
    /// </summary>
    internal static void ConstructCriticalSection(ATL.CComCriticalSection* e)
    {
    }

    /// <summary>
    /// Returns 0 on success. On failure, GetLastError is mapped exactly as HRESULT_FROM_WIN32 does,
    /// so a last error of 8 becomes 0x80070008.
    /// </summary>
    internal static int InitCriticalSection(ATL.CComCriticalSection* e)
    {
        int num = 0;
        if (InitializeCriticalSectionNative((_RTL_CRITICAL_SECTION*)e, 0u, 0u) == 0)
        {
            uint lastError = GetLastError();
            uint num2;
            if ((int)lastError <= 0)
            {
                num2 = lastError;
            }
            else
            {
                uint num3 = lastError & 65535u;
                uint num4 = num3 | 2147942400u;
                num2 = num4;
            }
            num = (int)num2;
        }
        return num;
    }

    /// <summary>
    /// Deletes the section and reports 0 unconditionally.
    /// </summary>
    internal static int DestroyCriticalSection(ATL.CComCriticalSection* e)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)e);
        return 0;
    }

    /// <summary>
    /// Unlike AssignVariant, this returns the VariantCopy result to the caller instead of raising
    /// it, and does no self-assignment check.
    /// </summary>
    internal static int CopyVariant(ATL.CComVariant* e, tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)e, pSrc);
    }

    /// <summary>
    /// Move assignment: takes h's value, zeroes h, and stores the value in param_0. Whatever
    /// param_0 held before is overwritten without being closed, so it should be empty.
    /// </summary>
    [SpecialName]
    internal static ATL.CHandle* MoveHandle(ATL.CHandle* param_0, ATL.CHandle* h)
    {
        void* result = *(void**)h;
        *(long*)h = 0L;
        *(void**)param_0 = result;
        return param_0;
    }

    /// <summary>
    /// Stores the raw handle with no check; whatever was there is overwritten.
    /// </summary>
    internal static void AttachHandle(ATL.CHandle* e, void* h)
    {
        *(void**)e = h;
    }

    /// <summary>
    /// Returns the handle and zeroes the slot, so the caller becomes responsible for closing it.
    /// </summary>
    internal static void* DetachHandle(ATL.CHandle* e)
    {
        long num = *(long*)e;
        *(long*)e = 0L;
        return (void*)num;
    }

    /// <summary>
    /// Returns param_0 unchanged; the object has no fields to set here.
    /// </summary>
    internal static ATL.CAtlReleaseManagedClassFactories* InitializeReleaseManagedClassFactories(ATL.CAtlReleaseManagedClassFactories* param_0)
    {
        return param_0;
    }

    /// <summary>
    /// Registers cew with the managed atexit list, which _initatexit_m set up.
    /// </summary>
    internal static void RegisterAtExit()
    {
        _atexit_m(&cew);
    }

    /// <summary>
    /// Returns e unchanged; the category name is not stored. Every InitializeTraceCategory overload
    /// below behaves the same way.
    /// </summary>
    internal static ATL.ld* InitializeTraceCategory(ATL.ld* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.lf* InitializeTraceCategory(ATL.lf* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.lh* InitializeTraceCategory(ATL.lh* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.lj* InitializeTraceCategory(ATL.lj* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.ll* InitializeTraceCategory(ATL.ll* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.ln* InitializeTraceCategory(ATL.ln* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.lq* InitializeTraceCategory(ATL.lq* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.ls* InitializeTraceCategory(ATL.ls* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.lu* InitializeTraceCategory(ATL.lu* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.lw* InitializeTraceCategory(ATL.lw* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.ly* InitializeTraceCategory(ATL.ly* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.ma* InitializeTraceCategory(ATL.ma* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mc* InitializeTraceCategory(ATL.mc* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.me* InitializeTraceCategory(ATL.me* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mg* InitializeTraceCategory(ATL.mg* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mi* InitializeTraceCategory(ATL.mi* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mk* InitializeTraceCategory(ATL.mk* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mm* InitializeTraceCategory(ATL.mm* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mo* InitializeTraceCategory(ATL.mo* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mq* InitializeTraceCategory(ATL.mq* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.ms* InitializeTraceCategory(ATL.ms* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mu* InitializeTraceCategory(ATL.mu* e, ushort* pszCategoryName)
    {
        return e;
    }

    internal static ATL.mw* InitializeTraceCategory(ATL.mw* e, ushort* pszCategoryName)
    {
        return e;
    }

    /// <summary>
    /// Delegates to cfd.
    /// </summary>
    internal static void CleanupTraceCategory(ATL.kw* e)
    {
        cfd(e);
    }

    /// <summary>
    /// Identity conversion to the job-event-handler pointer.
    /// </summary>
    internal static SmartInterfaces.IJobEventHandler* AsJobEventHandler(SmartInterfaces.IJobEventHandler* e)
    {
        return e;
    }

    /// <summary>
    /// A missing manager instance returns a negative failure code and raises nothing. Otherwise one
    /// event carries the cookie with MinPos and MaxPos and is raised as a Range change, and 0 is
    /// returned.
    /// </summary>
    internal static int RaiseTransformationChangedRange(TransformationEventHandler* e, uint dwCookie, uint dwMin, uint dwMax)
    {
        CEnumeratorSmartManager cEnumeratorSmartManager = CEnumeratorSmartManager.Instance();
        int result;
        if (cEnumeratorSmartManager == null)
        {
            result = -2147467259;
        }
        else
        {
            var transformationChangedEventArgs = new TransformationChangedEventArgs(dwCookie)
            {
                MaxPos = dwMax,
                MinPos = dwMin
            };
            cEnumeratorSmartManager.RaiseChanged(ProgressChangedAction.Range, transformationChangedEventArgs);
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Same flow as the range event, but only Status is set (the enum value converted to uint), and
    /// the action is Status.
    /// </summary>
    internal static int RaiseTransformationStatusChanged(TransformationEventHandler* e, uint dwCookie, SmartInterfaces.Job.Status eStatus)
    {
        CEnumeratorSmartManager cEnumeratorSmartManager = CEnumeratorSmartManager.Instance();
        int result;
        if (cEnumeratorSmartManager == null)
        {
            result = -2147467259;
        }
        else
        {
            var transformationChangedEventArgs = new TransformationChangedEventArgs(dwCookie)
            {
                Status = (uint)eStatus
            };
            cEnumeratorSmartManager.RaiseChanged(ProgressChangedAction.Status, transformationChangedEventArgs);
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Same flow again, with CurrentPos set and the Position action; a null manager returns the
    /// failure code before any event object is created.
    /// </summary>
    internal static int RaiseTransformationPositionChanged(TransformationEventHandler* e, uint dwCookie, uint dwPos)
    {
        CEnumeratorSmartManager cEnumeratorSmartManager = CEnumeratorSmartManager.Instance();

        if (cEnumeratorSmartManager == null)
            return -2147467259;

        TransformationChangedEventArgs transformationChangedEventArgs = new TransformationChangedEventArgs(dwCookie);
        transformationChangedEventArgs.CurrentPos = dwPos;
        cEnumeratorSmartManager.RaiseChanged(ProgressChangedAction.Position, transformationChangedEventArgs);

        return 0;
    }

    internal static void* @new(ulong param_0, void* e, z.__clr_placement_new_t _)
    {
        return e;
    }

    /// <summary>
    /// Carries both the original load failure and the one raised while cleaning up after it.
    /// </summary>
    internal static void ThrowNestedLoadException(Exception innerException, Exception nestedException)
    {
        throw new ModuleLoadExceptionHandlerException("A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n", innerException, nestedException);
    }

    /// <summary>
    /// Both load-exception helpers throw every time, so callers never continue past them.
    /// </summary>
    internal static void ThrowModuleLoadException(string errorMessage)
    {
        throw new ModuleLoadException(errorMessage);
    }

    internal static void ThrowModuleLoadExceptionWithInner(string errorMessage, Exception innerException)
    {
        throw new ModuleLoadException(errorMessage, innerException);
    }

    /// <summary>
    /// Adds the handler to the module uninitializer's list; RegisterUnloadEvents passes
    /// HandleDomainUnload here.
    /// </summary>
    internal static void RegisterUninitializer(EventHandler handler)
    {
        CrtImplementationDetails.ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
    }

    /// <summary>
    /// Reads the native DllMain reason: values 0 and 1 return false and every other value returns
    /// true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool __scrt_is_safe_for_managed_code()
    {
        uint num = (uint)__scrt_native_dllmain_reason;
        return num != 0 && num != 1;
    }

    /// <summary>
    /// Keeps a boxed value alive for the call and returns 0; the cookie is not read.
    /// </summary>
    [SecuritySafeCritical]
    internal static int DoNothing(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }

    /// <summary>
    /// True when cgy() holds while bir is false, or when cgz() holds while bix is false and the
    /// native startup state is still zero.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    [SecuritySafeCritical]
    internal static bool IsNativeStartupPending()
    {
        int num;
        if ((cgy() && !bir) || (cgz() && !bix && 0 == (int)__scrt_current_native_startup_state))
        {
            num = 1;
        }
        else
        {
            num = 0;
        }
        return (byte)num != 0;
    }

    /// <summary>
    /// Reports bip as it stands, without touching it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsModuleInitialized()
    {
        return bip;
    }

    /// <summary>
    /// These Reset* helpers each return one static above to 0, false or default(Progress), one
    /// field per helper.
    /// </summary>
    internal static void ResetExitRegistered()
    {
        ExitRegistered = 0;
    }

    internal static void ResetExitHandled()
    {
        ExitHandled = 0;
    }

    internal static void ResetNativeInitialized()
    {
        NativeInitialized = false;
    }

    internal static void ResetLoadProgress()
    {
        LoadProgress = default(Progress);
    }

    internal static void ResetModuleProgressFirst()
    {
        ModuleProgressFirst = default(Progress);
    }

    internal static void ResetUnloadProgress()
    {
        UnloadProgress = default(Progress);
    }

    internal static void ResetModuleProgressSecond()
    {
        ModuleProgressSecond = default(Progress);
    }

    /// <summary>
    /// The message is set before chc runs, so if chc throws, the load failure reports this stage.
    /// </summary>
    [SecuritySafeCritical]
    internal static void InitializeDefaultAppDomain(LanguageSupport* e)
    {
        SetLoadErrorMessage((qy*)e, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        chc();
    }

    /// <summary>
    /// The message is set first for the same reason, then HandleDomainUnload is added to the
    /// uninitializer list.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void RegisterUnloadEvents(LanguageSupport* e)
    {
        SetLoadErrorMessage((qy*)e, "The C++ module failed to load during registration for the unload events.\n");
        RegisterUninitializer(HandleDomainUnload);
    }

    /// <summary>
    /// Runs the app-level exit callbacks.
    /// </summary>
    [SecurityCritical]
    internal static void RunAppExitCallback()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callbacks and clears bir. When biu is set, it also runs _cexit, resets the
    /// native startup state to default and clears biu. Finally it clears bix and returns 0.
    /// </summary>
    [SecurityCritical]
    internal static int RunExitCallbacks(void* cookie)
    {
        _exit_callback();
        bir = false;
        if (biu)
        {
            _cexit();
            __scrt_current_native_startup_state = default(__scrt_native_startup_state);
            biu = false;
        }
        bix = false;
        return 0;
    }

    /// <summary>
    /// Runs only when exit handling was registered. The exchange lets the first caller through and
    /// turns later calls into no-ops, so the counter is lowered at most once per ExitHandled reset.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    [SecurityCritical]
    internal static void HandleDomainUnload(object sender, EventArgs e)
    {
        if (0 != ExitRegistered && 0 == Interlocked.Exchange(ref ExitHandled, 1))
        {
            // Whether the counter reached zero is decided before the callbacks run, and cht
            // follows them only in that case.
            bool flag = 0 == Interlocked.Decrement(ref bis);
            RunAppExitCallback();
            if (flag)
            {
                cht();
            }
        }
    }

    /// <summary>
    /// Undoes the counter increment from InitializeModuleOrFail: lowers bis, runs the exit
    /// callbacks, and calls cht when the count reaches zero. Any failure during this cleanup is
    /// rethrown as a nested load exception that carries both errors.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ReleaseOnLoadFailure(LanguageSupport* e, Exception innerException)
    {
        try
        {
            bool flag = 0 == Interlocked.Decrement(ref bis);
            RunAppExitCallback();
            if (flag)
            {
                cht();
            }
        }
        catch (Exception nestedException)
        {
            ThrowNestedLoadException(innerException, nestedException);
        }
        catch
        {
            ThrowNestedLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Allocates the GCHandle for the error message. It must run before any SetLoadErrorMessage,
    /// which only retargets an existing handle.
    /// </summary>
    [SecurityCritical]
    internal static LanguageSupport* ConstructLanguageSupport(LanguageSupport* p0)
    {
        AllocateLoadErrorMessage((qy*)p0);
        return p0;
    }

    /// <summary>
    /// Releases the message handle and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    internal static void DestroyLanguageSupport(LanguageSupport* e)
    {
        FreeLoadErrorMessage((qy*)e);
    }

    /// <summary>
    /// Wraps the whole load: the message is set, the counter bis is raised, and chq runs. Any
    /// failure, managed or not, is rethrown as ModuleLoadException carrying the most recently set
    /// message.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void InitializeModuleOrFail(LanguageSupport* e)
    {
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetLoadErrorMessage((qy*)e, "The C++ module failed to load.\n");
            // The increment sits in a finally block inside a constrained region, so the increment
            // and the flag that records it happen together and cannot be separated by an
            // interruption.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref bis);
                flag = true;
            }
            chq(e);
        }
        catch (Exception ex)
        {
            // The counter is undone only if it was actually raised; a failure before the increment
            // skips the cleanup.
            if (flag)
            {
                ReleaseOnLoadFailure(e, ex);
            }
            ThrowModuleLoadExceptionWithInner(GetLoadErrorMessage((qy*)e), ex);
        }
        catch
        {
            if (flag)
            {
                ReleaseOnLoadFailure(e, null);
            }
            ThrowModuleLoadExceptionWithInner(GetLoadErrorMessage((qy*)e), null);
        }
    }

    /// <summary>
    /// Returns the message text held by the handle, or null if none has been set yet.
    /// </summary>
    [SecuritySafeCritical]
    internal static string GetLoadErrorMessage(qy* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        return (string)gCHandle.Target;
    }

    /// <summary>
    /// Retargets the handle created by AllocateLoadErrorMessage; a zero slot throws.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static qy* SetLoadErrorMessage(qy* p0, string e)
    {
        IntPtr ptr = new IntPtr(*(void**)p0);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Target = e;
        return p0;
    }

    /// <summary>
    /// Frees the message handle and zeroes the slot.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void FreeLoadErrorMessage(qy* e)
    {
        IntPtr ptr = new IntPtr(*(void**)e);
        GCHandle gCHandle = (GCHandle)ptr;
        gCHandle.Free();
        *(long*)e = 0L;
    }

    /// <summary>
    /// Creates the handle with no target; SetLoadErrorMessage later fills it.
    /// </summary>
    [DebuggerStepThrough]
    [SecuritySafeCritical]
    internal static qy* AllocateLoadErrorMessage(qy* e)
    {
        IntPtr ptr = (IntPtr)GCHandle.Alloc(null);
        *(void**)e = ptr.ToPointer();
        return e;
    }

    /// <summary>
    /// Widens the int count to ulong and forwards to the ulong overload. A negative count would
    /// become huge, so count must be &gt;= 0.
    /// </summary>
    [SecurityCritical]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
    {
        __ehvec_dtor(ptr, size, (ulong)count, destructor);
    }

    /// <summary>
    /// Returns the boxed GCHandle itself, not its target, or null when no handle is stored.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static ValueType GetManagedStateObject()
    {
        if (ManagedStateHandle != null)
        {
            IntPtr value = new IntPtr(ManagedStateHandle);
            return (ValueType)GCHandle.FromIntPtr(value);
        }
        return null;
    }

    /// <summary>
    /// Clears the stored handle before passing the new object to cig.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void SetManagedStateObject(object value)
    {
        ManagedStateHandle = null;
        cig(value);
    }

    /// <summary>
    /// True when cih() returns a non-null object.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasManagedState()
    {
        int num;
        if (cih() == null)
        {
            num = 0;
        }
        else
        {
            num = 1;
        }
        return (byte)num != 0;
    }

    /// <summary>
    /// Creates a state object and resets the depth to 0 the first time it runs, or again after the
    /// state has gone away. Each call then adds one, so three nested calls give a depth of 3.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void IncrementInitDepth()
    {
        if (!HasManagedState())
        {
            SetManagedStateObject(new object());
            InitDepth = 0;
        }
        InitDepth++;
    }

    /// <summary>
    /// Each decrement should pair with an earlier increment; when the depth returns to 0, cii runs.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void DecrementInitDepth()
    {
        InitDepth--;
        if (InitDepth == 0)
        {
            cii();
        }
    }

    /// <summary>
    /// Monitor.Enter on the state object; UnlockManagedState must then be called on the same
    /// thread.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static void LockManagedState()
    {
        Monitor.Enter(cih());
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void UnlockManagedState()
    {
        Monitor.Exit(cih());
    }

    /// <summary>
    /// Locks only when a state object exists and reports whether it did, so a caller unlocks only
    /// if this returned true.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryLockManagedState()
    {
        bool result = false;
        if (HasManagedState())
        {
            LockManagedState();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Mirror of TryLockManagedState: unlocks only when state exists.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryUnlockManagedState()
    {
        bool result = false;
        if (HasManagedState())
        {
            UnlockManagedState();
            result = true;
        }
        return result;
    }

    /// <summary>
    /// Each call raises InitDepth, so every call needs a matching ExitInitScope.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool EnsureManagedState()
    {
        IncrementInitDepth();
        return HasManagedState();
    }

    [DebuggerStepThrough]
    [SecurityCritical]
    internal static void ExitInitScope()
    {
        DecrementInitDepth();
    }

    /// <summary>
    /// Allocates 256 bytes for 32 slots of 8 bytes, stores the encoded begin pointer, and sets the
    /// end equal to it so the list starts empty. It returns 1 on success and 0 when managed state
    /// is unavailable, in which case nothing is allocated.
    /// </summary>
    [DebuggerStepThrough]
    [SecurityCritical]
    internal static int _initatexit_m()
    {
        bool flag = true;
        int result = 0;
        if (EnsureManagedState() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            blb = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            blf = blb;
            blc = 32UL;
            result = 1;
        }
        return result;
    }

    /// <summary>
    /// Same setup as _initatexit_m for the app-domain exit list, except that it returns 1 even when
    /// the state check fails and nothing was allocated.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static int _initatexit_app_domain()
    {
        bool flag = true;
        if (EnsureManagedState() == flag)
        {
            IntPtr intPtr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(intPtr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32UL;
        }
        return 1;
    }

    /// <summary>
    /// The module is found through the ThisModule type, so tokens resolve against the assembly that
    /// contains it.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The pointer's value is treated as a metadata token, truncated to int and resolved in this
    /// module; the result is the method's native entry point.
    /// </summary>
    [SecurityCritical]
    [DebuggerStepThrough]
    internal static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
    {
        RuntimeMethodHandle runtimeMethodHandle = GetThisModuleHandle().ResolveMethodHandle((int)(nint)methodToken);
        IntPtr functionPointer = runtimeMethodHandle.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
}
