/*
 * Declares the native routines this module calls and the small managed helpers that sit between
 * them and the rest of the program. Most helpers cast a typed pointer to the parameter type of one
 * extern and forward to it. Where the call acts as a constructor or an assignment, the helper
 * returns its first argument. A second group keeps managed objects behind GCHandle values written
 * into native memory, and reads, retargets, copies and frees them through a pointer. The rest
 * drives module load and unload: bav stores a failure text, counts the load in akj and calls ban,
 * while bar and bas undo that count and run baq only when it reaches zero. _initatexit_m and
 * _initatexit_app_domain first take a reference on a lock object counted in amo, then allocate
 * their exit-callback lists.
 */
#pragma warning disable 1591
#pragma warning disable 1573

using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;

namespace CrtImplementationDetails
{
    internal partial class Module1
    {
        /// <summary>
        /// Gate for bar. Interlocked.Exchange sets it to 1, and only the caller that saw 0 does the
        /// unload work. bab puts it back to 0, which lets that work run once more.
        /// FixedAddressValueType keeps this static at one address for its whole lifetime, so native
        /// code can hold a pointer to it.
        /// </summary>
        [FixedAddressValueType]
        internal static int akb;

        /// <summary>
        /// bae is the only writer shown here; it resets this field to Progress.None.
        /// </summary>
        [FixedAddressValueType]
        internal static Progress akd;

        /// <summary>
        /// bag is the only writer shown here; it resets this field to Progress.None.
        /// </summary>
        [FixedAddressValueType]
        internal static Progress akf;

        /// <summary>
        /// Read by bar: while it is 0, bar returns without touching akb or akj. baa clears it.
        /// </summary>
        [FixedAddressValueType]
        internal static int akk;

        /// <summary>
        /// bac is the only writer shown here; it sets this flag to false.
        /// </summary>
        [FixedAddressValueType]
        internal static bool akm;

        /// <summary>
        /// bad is the only writer shown here; it resets this field to Progress.None.
        /// </summary>
        [FixedAddressValueType]
        internal static Progress akn;

        /// <summary>
        /// baf is the only writer shown here; it resets this field to Progress.None.
        /// </summary>
        [FixedAddressValueType]
        internal static Progress akp;

        /// <summary>
        /// End of the app-domain exit list. _initatexit_app_domain sets it to the same encoded
        /// value as the begin pointer, so the list starts empty. It holds an EncodePointer result
        /// and must be decoded before it is followed.
        /// </summary>
        [FixedAddressValueType]
        internal static unsafe delegate*<void>* __onexitend_app_domain;

        /// <summary>
        /// Raw GCHandle value read by bba. A null value makes bba return null, and bbb clears it
        /// before handing off to bbc.
        /// </summary>
        [FixedAddressValueType]
        internal static unsafe void* amn;

        /// <summary>
        /// Reference count for the lock object: bbg adds one and bbh subtracts one. When bbh brings
        /// it to 0, bbe runs. bbg restarts it at 0 whenever it has to create a new object.
        /// </summary>
        [FixedAddressValueType]
        internal static int amo;

        /// <summary>
        /// Set to 32 by _initatexit_app_domain, the number of eight-byte slots in its 256-byte
        /// buffer.
        /// </summary>
        [FixedAddressValueType]
        internal static ulong __exit_list_size_app_domain;

        /// <summary>
        /// Start of the app-domain exit list. It holds the EncodePointer form of an AllocHGlobal
        /// buffer, so DecodePointer is needed before any slot is read or written.
        /// </summary>
        [FixedAddressValueType]
        internal static unsafe delegate*<void>* __onexitbegin_app_domain;

        /// <summary>
        /// Reverses EncodePointer. The list pointers stored by _initatexit_m and
        /// _initatexit_app_domain are kept encoded and pass through this before use.
        /// </summary>
        [DllImport("KERNEL32.dll")]
        [SecurityCritical]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SuppressUnmanagedCodeSecurity]
        public static extern unsafe void* DecodePointer(void* _Ptr);

        /// <summary>
        /// Applied to each freshly allocated exit-list buffer. The encoded value is only meaningful
        /// within this process, and only DecodePointer turns it back into an address.
        /// </summary>
        [DllImport("KERNEL32.dll")]
        [SecurityCritical]
        [SuppressUnmanagedCodeSecurity]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        public static extern unsafe void* EncodePointer(void* _Ptr);

        /// <summary>
        /// SetLastError = true makes the marshaler save the thread's last Win32 error right after
        /// each such call, so Marshal.GetLastWin32Error still reports it even if runtime code runs
        /// other APIs later. The Cdecl calling convention has to match how the native routine was
        /// built.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CRTObject* bbq(vfcore.CPRTObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bbr(CPNGObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe ulong bbs(vfcore.CPRTObject* _param_0, _GUID* id);

        /// <summary>
        /// MarshalAs U1 reads the native return as a single byte. The default four-byte BOOL
        /// marshaling would also take in three bytes the native side never set, so a false result
        /// could come back as true.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bbt(_GUID* id, _GUID* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CRTObject* bbu(vfcore.CPRTObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bbv(vfcore.CPRTObject* _param_0, _GUID* id);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bbw(vfcore.CPRTObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRTObject* bbx(vfcore.CPRTObject* _param_0, vfcore.CPRTObject* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bby(vfcore.CPRTObject* _param_0, _GUID* id);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bbz(vfcore.CPPoolString* _param_0, char* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bca(CNGObject* _param_0, vfcore.CPPoolString* name);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcb(vfcore.mtime* left, vfcore.mtime* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcc(vfcore.mtime* left, vfcore.mtime* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcd(vfcore.mtime* src);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bce(CNGClip* _param_0, vfcore.mtime* time);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bcf(CNGClip* _param_0, vfcore.mtime* time);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CPNGObject* bcg(CNGClip* _param_0, CPNGObject* audioTrack);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bch(vfcore.mtime* left, vfcore.mtime* right, vfcore.mtime* time);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bci(vfcore.mtime* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcj(CNGClip* _param_0, vfcore.mtime* start, vfcore.mtime* stop);

        /// <summary>
        /// One of three bck overloads. C# picks among them by the static pointer types at each
        /// call, so changing a cast at a call site can route the call to a different native
        /// routine.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CPNGObject* bck(CPNGObject* left, vfcore.CPRTObject* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcl(CNGClip* _param_0, CPNGObject* track);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CPNGObject* bcm(CPNGObject* _param_0, char* guid);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcn(vfcore.CPRTObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRTObject* bco(vfcore.CPRTObjectList* _param_0, uint* pPos);

        /// <summary>
        /// Raises a breakpoint exception in the calling process. Without an attached debugger it
        /// surfaces as an unhandled exception, so calls are usually guarded by IsDebuggerPresent.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern void DebugBreak();

        /// <summary>
        /// Returns nonzero when a user-mode debugger is attached to this process and zero
        /// otherwise.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern int IsDebuggerPresent();

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcp(sbyte* _param_0, sbyte* _param_1, sbyte* _param_2, int _param_3, sbyte* _param_4);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bcq(vfcore.CPProperty* _param_0, uint _param_1, _GUID* _param_2);

        /// <summary>
        /// The bck overload that takes two pointers of the same type; overload resolution picks it
        /// only when both arguments already have that type.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CPNGObject* bck(CPNGObject* left, CPNGObject* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bcr(vfcore.CXMLDoc* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bcs(char* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bct(vfcore.CXMLObject* left, char* right, vfcore.CXMLObject** found);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bcu(vfcore.CXMLDoc* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bcv(vfcore.CXMLObject* left, vfcore.CXMLObject* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcw(vfcore.CXMLDoc* _param_0, char* id, uint _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bcx(vfcore.CXMLDoc* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLDoc* bcy(vfcore.CXMLDoc* _param_0);

        /// <summary>
        /// Shared target of the void one-argument wrappers such as aos, aup, aur and avm. Each of
        /// them reinterprets its own pointer type as this parameter type.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bcz(vfcore.CPRTObject* _param_0);

        /// <summary>
        /// Called by aov, apa, avp, avz, awc, awf, awj and awo. Each of them drops this return
        /// value and returns its own argument instead.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRTObject* bda(vfcore.CPRTObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdb(vfcore.CXMLObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bdc(vfcore.CXMLObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdd(vfcore.CPProperty* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPProperty* bde(vfcore.CPProperty* _param_0);

        /// <summary>
        /// Single-argument bck overload, chosen when only one pointer is passed.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CPNGObject* bck(CPNGObject* _param_0);

        /// <summary>
        /// bdf has three overloads: one takes a double, one a second time pointer, and one only the
        /// target. Each call is bound by its argument types.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bdf(vfcore.mtime* _param_0, double rate);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bdf(vfcore.mtime* left, vfcore.mtime* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bdg(vfcore.mtime* left, vfcore.mtime* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdh(vfcore.CPPoolString* _param_0);

        /// <summary>
        /// aoh uses this to fill its first argument from its second before returning the first.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void __ExceptionPtrCopy(void* _this, void* _rhs);

        /// <summary>
        /// aog's only step; after it, the slot must get a new copy before it is read again.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void __ExceptionPtrDestroy(void* _this);

        /// <summary>
        /// Has no DllImport. MethodImplOptions.Unmanaged binds the declaration to an unmanaged
        /// implementation, and PreserveSig passes the return through without HRESULT translation.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void bdi(void* _Ptr, ulong _Bytes);

        /// <summary>
        /// Sized delete: _Size must equal the size the block was requested with.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void delete(void* _Ptr, ulong _Size);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void __std_exception_destroy(__std_exception_data* _Data);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void __std_exception_copy(__std_exception_data* _From, __std_exception_data* _To);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdj(vfcore.CPFileName* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdk(vfcore.CPXMLProperty* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdl(vfcore.CPRTObjectList* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdm(vfcore.CPWStr* _param_0);

        /// <summary>
        /// avo returns this result unchanged. Like bdi, it is bound through
        /// MethodImplOptions.Unmanaged rather than DllImport.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe CNGArcRestInterface* bdn(vfcore.fw* _param_0);

        /// <summary>
        /// axq reaches this after casting its argument to this parameter type.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdo(CNGArcRestInterface* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPFileName* bdp(vfcore.CPFileName* left, vfcore.CPFileName* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdq(vfcore.CPObjectMemory* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe ulong bdr(vfcore.CPObjectMemory* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bds(vfcore.CPObjectMemory* _param_0, ulong _param_1);

        /// <summary>
        /// Its result is divided to give item counts: by 72 in avw and avx, by 16 (a shift right by
        /// 4) in aww, and by 56 in axb.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe ulong bdt(vfcore.CPObjectMemory* _param_0);

        /// <summary>
        /// avv, avw, aww and axb cast this untyped pointer to their entry types without checking
        /// it.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void* bdu(vfcore.CPObjectMemory* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bdv(vfcore.CPObjectMemory* _param_0, ulong _param_1, vfcore.tagCPOVTABL* _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bdw(vfcore.CPObjectMemory* _param_0, ulong _param_1, vfcore.tagCPOVTABL* _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPObjectMemory* bdx(vfcore.CPObjectMemory* _param_0);

        /// <summary>
        /// Reached from avn, aym and ayn, each after a cast from its own pointer type.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bdy(vfcore.CPRCObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bdz(vfcore.CXMLObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bea(CNGDocument* _param_0, [MarshalAs(UnmanagedType.U1)] bool _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool beb(CNGDocument* _param_0, char* _param_1, [MarshalAs(UnmanagedType.U1)] bool _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bec(CNGDocument* _param_0, CPNGObject* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CPNGObject* bed(CPNGObject* left, CPNGObject* right);

        /// <summary>
        /// Under the Win32 rules, releasing with MEM_RELEASE requires a size of 0 and the exact
        /// address VirtualAlloc returned. A nonzero result means success.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int VirtualFree(void* _param_0, ulong _param_1, uint _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bee(CFileRecord* _param_0, uint* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bef(CFileRecord* _param_0, uint _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint beg(_GUID* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.filetime* beh(vfcore.filetime* _param_0, _FILETIME* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bei(CFileRecord* _param_0, char* fileName, vfcore.filetime* creation, vfcore.filetime* modification, uint attr, uint sizeLo, uint sizeHi, vfcore.CGUID* alternativeID);

        /// <summary>
        /// A null time pointer leaves that timestamp unchanged. The handle needs write-attributes
        /// access, and a zero result means failure.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int SetFileTime(void* _param_0, _FILETIME* _param_1, _FILETIME* _param_2, _FILETIME* _param_3);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe _FILETIME* bej(vfcore.filetime* _param_0, _FILETIME* _param_1);

        /// <summary>
        /// Each handle from CreateFileW needs exactly one CloseHandle. Closing twice fails, or
        /// closes a handle that has been reused for something else.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int CloseHandle(void* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPWStr* bek(vfcore.CPWStr* _param_0, char* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPFileName* bel(CFileRecord* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPWStr* bem(vfcore.CPFileName* _param_0, vfcore.CPWStr* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPWStr* ben(vfcore.CPWStr* _param_0, vfcore.CPWStr* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool beo(CFileRecord* _param_0, vfcore.CGUID* id, uint* pos);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CGUID* bep(vfcore.CGUID* _param_0, char* name, [MarshalAs(UnmanagedType.U1)] bool create);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe _GUID* beq(CMainRecord* _param_0, _GUID* id);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CGUID* ber(vfcore.CGUID* _param_0, _GUID* id);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bes(CFileRecord* _param_0, char* pStr, uint* iData);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bet(vfcore.CPFileName* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool beu(vfcore.CPPoolString* _param_0, vfcore.CPPoolString* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bev(CFileRecord* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bew(vfcore.CGUID* left, vfcore.CGUID* right);

        /// <summary>
        /// Returns the low 32 bits of the new position. 0xFFFFFFFF means failure only when the last
        /// error is also nonzero, because it is a valid low part once a high part is passed.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint SetFilePointer(void* _param_0, int _param_1, int* _param_2, uint _param_3);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bdc(vfcore.CXMLObject* left, vfcore.CPPoolString* right);

        /// <summary>
        /// Returns null on failure, unlike AllocHGlobal, which throws.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void* VirtualAlloc(void* _param_0, ulong _param_1, uint _param_2, uint _param_3);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bey(char* _param_0, uint _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bez(vfcore.CPMemory* _param_0, ulong _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe ulong bfa(vfcore.CPWStr* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfb(vfcore.CPRCObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfc(char* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bfd(vfcore.CPFileName* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPWStr* bfe(vfcore.CPWStr* left, vfcore.CPWStr* right, char* riDest);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPWStr* bff(vfcore.CPWStr* _param_0, vfcore.CPWStr* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfg(vfcore.filetime* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.filetime* bfh(vfcore.filetime* _param_0, vfcore.filetime* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.xmlret* bfi(vfcore.CXMLObject* _param_0, vfcore.xmlret* _param_1, vfcore.CXMLObject* name);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfj(vfcore.CPFileName* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPFileName* bfk(vfcore.CPFileName* _param_0, char* newVal);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfl(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bfm(vfcore.CPWStr* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void* bfn(vfcore.CPMemory* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfo(vfcore.CPWStr* _param_0, ulong _param_1);

        /// <summary>
        /// Failure returns INVALID_HANDLE_VALUE, a pointer-sized -1, not null, so a test against
        /// null does not catch it.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void* CreateFileW(char* _param_0, uint _param_1, uint _param_2, _SECURITY_ATTRIBUTES* _param_3, uint _param_4, uint _param_5, void* _param_6);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfp(char* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfq(char* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfi(vfcore.CXMLObject* _param_0, char* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfr(char* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfs(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* other, vfcore.CPPoolString* third);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bft(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bfu(CNGDocument* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CNGDocument* bfv(CNGDocument* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bfw(CFileRecord* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CFileRecord* bfx(CFileRecord* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPWStr* ben(vfcore.CPWStr* _param_0);

        /// <summary>
        /// avl calls this with both of its arguments cast to this type and ignores the returned
        /// pointer.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPObjectMemory* bfy(vfcore.CPObjectMemory* left, vfcore.CPObjectMemory* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfz(vfcore.mtime* _param_0, double _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bga(vfcore.mtime* _param_0, double _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bgb(vfcore.mtime* left, vfcore.mtime* right, double _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bch(vfcore.mtime* left, vfcore.mtime* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bgc(vfcore.CPGResult* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint bgd(vfcore.CSearchID* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bge(CNGClip* _param_0, vfcore.mtime* when);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bgf(vfcore.CPObjectMemory* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bgg(vfcore.CPPoolString* _param_0, char* other);

        /// <summary>
        /// Reached from auz, avd and avi.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bgh(vfcore.CPObjectMemory* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPWStr* ben(vfcore.CPWStr* _param_0, char* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bgi(vfcore.CPWStr* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bgj(vfcore.CPRTObjectList* _param_0, vfcore.CPRTObject* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe CPNGObject* bed(CPNGObject* _param_0, vfcore.CPRTObject* property);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bgm(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* name);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bgn(vfcore.CXMLObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bdc(vfcore.CXMLObject* left, vfcore.CXMLObject* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bgo(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* name);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRTObjectList* bgp(vfcore.CPRTObjectList* _param_0, uint _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bgq(vfcore.mtime* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe _GUID* bgr(vfcore.CGUID* _param_0, _GUID* rGUID);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRTObject* bgs(vfcore.CPRTObject* _param_0, _GUID* id, eSourceCategory _param_2, uint _param_3, uint _param_4);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bgt(vfcore.CGUID* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint bgu(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* name, vfcore.tagXMLFLAGMAP* _param_2, uint _param_3, char _param_4);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint bgv(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* name, char* other, char _param_3);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bgw(CNGFaderKeys* _param_0, vfcore.mtime* left, vfcore.mtime* right, vfcore.mtime* newRef);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bgx(vfcore.mtime* left, vfcore.mtime* right, double _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bgy(vfcore.mtime* left, vfcore.mtime* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bgb(vfcore.mtime* left, vfcore.mtime* right, vfcore.mtime* _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bdg(vfcore.mtime* left, double right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint bgz(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* name, uint _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bfz(vfcore.mtime* left, vfcore.mtime* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bha(int _param_0, sbyte* function, sbyte* filename, sbyte* _param_3);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe double bhc(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* name, double _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRTObject* bda(vfcore.CPRTObject* _param_0, vfcore.CPRTObject* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bhd(CNGFilterList* _param_0, CPNGObject* filter, uint subclipID, int _param_3);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bhe(CNGFilterList* _param_0, eFilterContextType filterContext);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe uint bhf(vfcore.CPProperty* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.tagXMLPROPERTY* bhg(vfcore.CPXMLProperty* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bhh(vfcore.CPXMLProperty* _param_0, uint xmlMajor, vfcore.CXMLObject* docPtr, _GUID* FormatGUID, _GUID* ObjectGUID, uint CopyInternalData, uint VersionMinor);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bhi(vfcore.CXMLObject* left, vfcore.CPPoolString* name, char* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bhj(vfcore.CXMLObject* left, vfcore.CPPoolString* name, vfcore.CPPoolString* _param_2, vfcore.CPPoolString* _param_3, vfcore.CXMLObject* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bhk(vfcore.CXMLObject* _param_0, vfcore.CPPoolString* name, vfcore.CXMLObject* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLObject* bhl(vfcore.CXMLDoc* _param_0, vfcore.CXMLObject* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bcw(vfcore.CXMLDoc* _param_0, sbyte* id, uint _param_2);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPXMLProperty* bhm(vfcore.CPXMLProperty* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.filetime* beh(vfcore.filetime* _param_0, vfcore.filetime* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.filetime* beh(vfcore.filetime* _param_0, ulong _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.filetime* bhn(vfcore.filetime* left, vfcore.filetime* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.filetime* beh(vfcore.filetime* _this, uint _param_1, uint _param_2, uint _param_3, uint _param_4, uint _param_5, uint _param_6, uint _param_7);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.filetime* beh(vfcore.filetime* _this);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPFileName* bdp(vfcore.CPFileName* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CGUID* ber(vfcore.CGUID* _param_0, vfcore.CGUID* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int bhp(vfcore.CPPoolString* left, vfcore.CPPoolString* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bhr(char* _param_0, [MarshalAs(UnmanagedType.U1)] bool multiPath);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bhs(char* _param_0, [MarshalAs(UnmanagedType.U1)] bool _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bht(vfcore.CPFileName* _param_0);

        /// <summary>
        /// A nonzero result means the conversion succeeded. The output is in the same time base as
        /// the input, so UTC stays UTC.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int FileTimeToSystemTime(_FILETIME* _param_0, _SYSTEMTIME* _param_1);

        /// <summary>
        /// Applies the current time-zone bias, not the bias that was in effect at the given date.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int FileTimeToLocalFileTime(_FILETIME* _param_0, _FILETIME* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bhu(char* _param_0, _WIN32_FIND_DATAW* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bhv(int _param_0, sbyte* function, sbyte* filename, sbyte* _param_3);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bhw(char* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bhx(char* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bhy(char* _param_0, char _param_1);

        /// <summary>
        /// With a null _OVERLAPPED pointer the read is synchronous. A nonzero return with zero
        /// bytes read means end of file.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int ReadFile(void* _param_0, void* _param_1, uint _param_2, uint* _param_3, _OVERLAPPED* _param_4);

        /// <summary>
        /// Nonzero on success. The written count can still be smaller than the request, so callers
        /// have to compare the two.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int WriteFile(void* _param_0, void* _param_1, uint _param_2, uint* _param_3, _OVERLAPPED* _param_4);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bhz(vfcore.CPPoolString* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bia(vfcore.CPPoolString* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bib(vfcore.CXMLObject* left, vfcore.CPPoolString* name, vfcore.CPPoolString* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bic(vfcore.CPPoolString* _param_0, char* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bbz(vfcore.CPPoolString* _param_0, vfcore.CPPoolString* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.mtime* bdf(vfcore.mtime* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bgg(vfcore.CPPoolString* _param_0, vfcore.CPPoolString* other);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CGUID* bid(vfcore.CGUID* left, vfcore.CGUID* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPPoolString* bbz(vfcore.CPPoolString* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CGUID* ber(vfcore.CGUID* _param_0);

        /// <summary>
        /// Wrapped without change by MoveFile. It fails when the destination already exists.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int MoveFileW(char* _param_0, char* _param_1);

        /// <summary>
        /// Wrapped by DeleteFile. It fails on a read-only file or one that is open without delete
        /// sharing.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int DeleteFileW(char* _param_0);

        /// <summary>
        /// Returns a pointer to the first _c in the null-terminated _string, or null when it is
        /// absent. Searching for '\0' returns the terminator's address.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* wcschr(char* _string, char _c);

        /// <summary>
        /// Copies _size bytes correctly even when source and destination overlap, and returns _dst.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void* memmove(void* _dst, void* _src, ulong _size);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPUIntArray* bie(vfcore.CPUIntArray* _param_0, vfcore.CPUIntArray* other0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPUIntArray* bif(vfcore.CPUIntArray* left, vfcore.CPUIntArray* right);

        /// <summary>
        /// azc returns this result as-is. Bound through MethodImplOptions.Unmanaged like bdi.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe Braveren.TaltaNia.ArcRestCallback* big(vfcore.hn* _param_0);

        /// <summary>
        /// aze returns this result as-is. Bound the same way as big.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe DebugProgress* bih(vfcore.ho* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bii(vfcore.CPRCObject* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRCObject* bij(vfcore.CPRCObject* left, vfcore.CPRCObject* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CRCObject* bik(vfcore.CPRCObject* _param_0, _GUID* id);

        /// <summary>
        /// One-argument form, reached from ayz(i), azb and azd.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRCObject* bil(vfcore.CPRCObject* _param_0);

        /// <summary>
        /// Two-argument form, reached from the two-argument ayz.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPRCObject* bil(vfcore.CPRCObject* left, vfcore.CPRCObject* right);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bim(vfcore.CPUIntArray* _param_0, vfcore.CPPoolString* value);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bin(vfcore.CPPoolString* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CPUIntArray* bie(vfcore.CPUIntArray* left, uint _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void __CxxUnregisterExceptionObject(void* _ExcepObj, int _RethrowException);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern int __CxxQueryExceptionSize();

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int __CxxDetectRethrow(void* _ExceptionPointers);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int __CxxRegisterExceptionObject(void* _ExcepPtr, void* _ExcepObj);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int __CxxExceptionFilter(void* _ExceptionPointers, void* _TypeInfo, int _CatchableObjectCount, void* _CatchableObjectArray);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bio(vfcore.CXMLMemOut* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe char* bip(vfcore.CXMLMemOut* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool biq(vfcore.CXMLOut* _param_0, [MarshalAs(UnmanagedType.U1)] bool _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bir(vfcore.CXMLOut* _param_0, vfcore.CXMLObject* _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool bis(vfcore.CXMLMemOut* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void bit(vfcore.CXMLMemOut* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe vfcore.CXMLMemOut* biu(vfcore.CXMLMemOut* _param_0);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static extern unsafe bool biv(char* _param_0, ulong _param_1);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void biw(vfcore.CPUIntArray* _param_0);

        /// <summary>
        /// _SizeInWords counts characters, including the terminator, not bytes. It returns 0 on
        /// success and nonzero when _Src does not fit.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int wcscpy_s(char* _Dst, ulong _SizeInWords, char* _Src);

        /// <summary>
        /// Wrapped by MessageBox. It returns the ID of the button pressed, or 0 if the box could
        /// not be shown.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int MessageBoxW(HWND__* hWnd, char* lpText, char* lpCaption, uint uType);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* _ExceptionPointers);

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void** __current_exception_context();

        /// <summary>
        /// Ends the process through the C++ terminate handler and never returns.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern void terminate();

        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern unsafe void** __current_exception();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern unsafe void* _getFiberPtrId();

        /// <summary>
        /// Runs CRT exit processing without ending the process. bap calls it only while akl is set.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern void _cexit();

        /// <summary>
        /// Argument in milliseconds; 0 gives up the rest of the current time slice.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern void Sleep(uint _param_0);

        /// <summary>
        /// Ends the process abnormally and never returns.
        /// </summary>
        [DllImport("", EntryPoint = "", CallingConvention = CallingConvention.Cdecl, SetLastError = true)]
        [SuppressUnmanagedCodeSecurity]
        [MethodImpl(MethodImplOptions.Unmanaged)]
        internal static extern void abort();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void __security_init_cookie();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _Init_thread_wait(uint _Msec);

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _Init_thread_notify();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _Init_thread_unlock();

        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.Unmanaged)]
        [SuppressUnmanagedCodeSecurity]
        internal static extern void _Init_thread_lock();

        /// <summary>
        /// Destroys the exception_ptr at i. It pairs with aoh, which fills such a slot from another
        /// one.
        /// </summary>
        internal static unsafe void aog(std.exception_ptr* i)
        {
            __ExceptionPtrDestroy(i);
        }

        /// <summary>
        /// Assignment form: __ExceptionPtrCopy writes _Rhs into i, and i is returned so the result
        /// can be used in a chain like a C++ operator=.
        /// </summary>
        [SpecialName]
        internal static unsafe std.exception_ptr* aoh(std.exception_ptr* i, std.exception_ptr* _Rhs)
        {
            __ExceptionPtrCopy(i, _Rhs);
            return i;
        }

        /// <summary>
        /// Stores into the first eight bytes of the iterator at i either the first eight bytes of
        /// _Parent or 0 when _Parent is null. A null parent therefore leaves the iterator detached
        /// instead of faulting.
        /// </summary>
        internal static unsafe void aom(std._Iterator_base12* i, std._Container_base12* _Parent)
        {
            // The null test has to come first: reading through a null _Parent would fault.
            if (_Parent != null)
            {
                *(long*)i = *(long*)_Parent;
                return;
            }
            *(long*)i = 0L;
            return;
        }

        /// <summary>
        /// Returns i without reading other or writing either value, so a call has no effect besides
        /// yielding i.
        /// </summary>
        [SpecialName]
        internal static unsafe std.ba* aon(std.ba* i, std.ba* other)
        {
            return i;
        }

        /// <summary>
        /// Hands i to bcz after reinterpreting the pointer. The one-line bcz wrappers add no null
        /// check, so i must point to a value laid out as bcz expects.
        /// </summary>
        internal static unsafe void aos(vfcore.bd* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Same forwarding to bcz as aos, for a different pointer type.
        /// </summary>
        internal static unsafe void aot(vfcore.be* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Same forwarding to bcz as aos, for a different pointer type.
        /// </summary>
        internal static unsafe void aou(vfcore.bf* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Runs bda on i and returns the same pointer so the caller can chain on it. bda's own
        /// result is dropped.
        /// </summary>
        internal static unsafe vfcore.be* aov(vfcore.be* i)
        {
            bda((vfcore.CPRTObject*)i);
            return i;
        }

        /// <summary>
        /// Same pattern as aov: bda on i, then i is returned.
        /// </summary>
        internal static unsafe vfcore.bd* apa(vfcore.bd* i)
        {
            bda((vfcore.CPRTObject*)i);
            return i;
        }

        internal static unsafe void delete(void* pointer, void* where, l.__clr_placement_new_t tag) { }

        /// <summary>
        /// Placement form: it ignores the requested size and returns _Where. The caller owns that
        /// storage and must make it large enough for the object built there.
        /// </summary>
        internal static unsafe void* @new(ulong __unnamed000, void* _Where, l.__clr_placement_new_t __unnamed002)
        {
            return _Where;
        }

        /// <summary>
        /// Forwards to DeleteFileW unchanged. Zero means failure, and the cause can be read through
        /// the saved last error.
        /// </summary>
        internal static unsafe int DeleteFile(char* lpFileName)
        {
            return DeleteFileW(lpFileName);
        }

        /// <summary>
        /// Forwards to MoveFileW unchanged. It returns zero, for example, when lpNewFileName
        /// already exists.
        /// </summary>
        internal static unsafe int MoveFile(char* lpExistingFileName, char* lpNewFileName)
        {
            return MoveFileW(lpExistingFileName, lpNewFileName);
        }

        /// <summary>
        /// Tests only the first int of the entry: it returns true for 6 or 7 and false for every
        /// other value, negatives included.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool auc(tagPOETRACKENTRY* i)
        {
            bool r;
            // Reads just the leading four bytes; the rest of the entry never affects the result.
            switch (*(int*)i)
            {
                case 6:
                case 7:
                    r = true;
                    break;
                default:
                    r = false;
                    break;
            }
            return r;
        }

        /// <summary>
        /// Three-way comparator on the first int of each entry, compared as unsigned. It returns 1
        /// when pE1's value is larger, 0 when they are equal and -1 when it is smaller. For example
        /// 3 against 5 gives -1, 5 against 5 gives 0, and -1 (read as 4294967295) against 1 gives
        /// 1, so negative stored values sort after all non-negative ones.
        /// </summary>
        internal static unsafe int _sortByInputIndex(tagIMGINPUTENTRY* pE1, tagIMGINPUTENTRY* pE2)
        {
            int i;
            int t = *(int*)pE1;
            int r = *(int*)pE2;
            // The unsigned casts matter: a signed compare would order -1 before 1 and give a
            // different sort.
            if ((uint)t > (uint)r)
                i = 1;
            else
            {
                // Starts at -1 for the smaller case. Since the greater case was handled above, t
                // >= r below can only mean equal.
                int _Pu = -1;
                // ~(-1) is 0, which turns the default into the equal result.
                if ((uint)t >= (uint)r)
                    _Pu = ~_Pu;
                i = _Pu;
            }
            return i;
        }

        internal static unsafe void aup(vfcore.fi* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        internal static unsafe void auq(vfcore.fj* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Maps a scale factor to a signed value that is 0 at scale 1. Above 1 the result is (100 -
        /// 100/scale)/0.91, and below 1 it is (100 - 100/scale)/1.1. Worked: 2 gives 50/0.91 ≈
        /// 54.95, 0.5 gives -100/1.1 ≈ -90.91, 0.1 gives -900/1.1 ≈ -818.18, and positive infinity
        /// gives 100/0.91 ≈ 109.89.
        /// </summary>
        internal static double _getZoomValue(double scale)
        {
            // Zero and negative scales return 0 before any division. Without this, 0 would take
            // the below-1 branch, 100/0 would be infinity and the result negative infinity, and -1
            // would give (100 + 100)/1.1 ≈ 181.82.
            if (scale <= 0)
            {
                return 0;
            }
            else if (1 < scale)
            {
                // Both branches give exactly 0 at scale 1, so the two divisors only change the
                // slope on each side and leave no jump at 1.
                return (100 - 100 / scale) / 0.91;
            }
            else if (scale < 1)
            {
                return (100 - 100 / scale) / 1.1;
            }
            else
            {
                // Reached for exactly 1 and for NaN, because every comparison with NaN is false;
                // both return 0.
                return 0;
            }
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void aur(vfcore.fk* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void aus(vfcore.fl* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void auv(vfcore.fm* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void auw(vfcore.fn* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void aux(vfcore.fo* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void auy(vfcore.fp* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Forwards to bgh, not bcz. i must point to a value whose layout matches bgh's parameter
        /// type.
        /// </summary>
        internal static unsafe void auz(vfcore.fq* i)
        {
            bgh((vfcore.CPObjectMemory*)i);
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void avc(vfcore.fr* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Forwards to bgh like auz. The entries reached through axb live in values of this type.
        /// </summary>
        internal static unsafe void avd(vfcore.fs* i)
        {
            bgh((vfcore.CPObjectMemory*)i);
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void avg(vfcore.ft* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void avh(vfcore.fu* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Forwards to bgh. It is the release step for the type that avv, avw and avx read from.
        /// </summary>
        internal static unsafe void avi(vfcore.fh* i)
        {
            bgh((vfcore.CPObjectMemory*)i);
        }

        /// <summary>
        /// Runs bfy with i first and other second, then returns i, the shape of a C++ assignment.
        /// bfy's own result is dropped.
        /// </summary>
        internal static unsafe vfcore.fh* avl(vfcore.fh* i, vfcore.fh* other)
        {
            bfy((vfcore.CPObjectMemory*)i, (vfcore.CPObjectMemory*)other);
            return i;
        }

        /// <summary>
        /// Same bcz forwarding as aos for this pointer type.
        /// </summary>
        internal static unsafe void avm(vfcore.fv* i)
        {
            bcz((vfcore.CPRTObject*)i);
        }

        /// <summary>
        /// Forwards to bdy, the same routine aym and ayn call for their own pointer types.
        /// </summary>
        internal static unsafe void avn(vfcore.fw* i)
        {
            bdy((vfcore.CPRCObject*)i);
        }

        /// <summary>
        /// Returns bdn's result for i without checking it for null.
        /// </summary>
        internal static unsafe CNGArcRestInterface* avo(vfcore.fw* i)
        {
            return bdn(i);
        }

        /// <summary>
        /// bda on i, then i is returned, as in aov.
        /// </summary>
        internal static unsafe vfcore.fv* avp(vfcore.fv* i)
        {
            bda((vfcore.CPRTObject*)i);
            return i;
        }

        /// <summary>
        /// Reinterprets bdu's untyped pointer for i as the first manifest entry. Reads must stay
        /// within the count that avx or avw reports.
        /// </summary>
        internal static unsafe stPOEMANIFESTENTRY* avv(vfcore.fh* i)
        {
            return (stPOEMANIFESTENTRY*)bdu((vfcore.CPObjectMemory*)i);
        }

        /// <summary>
        /// Returns the same pointer as avv and writes an item count into uNItems, which must be a
        /// writable, non-null location. The count is bdt's result divided by 72 and truncated, so
        /// 216 gives 3 and 220 also gives 3.
        /// </summary>
        internal static unsafe stPOEMANIFESTENTRY* avw(vfcore.fh* i, uint* uNItems)
        {
            *uNItems = (uint)(bdt((vfcore.CPObjectMemory*)i) / 72ul);
            return (stPOEMANIFESTENTRY*)bdu((vfcore.CPObjectMemory*)i);
        }

        /// <summary>
        /// Same count as avw without the pointer. The ulong quotient is cast to uint, so only its
        /// low 32 bits are kept.
        /// </summary>
        internal static unsafe uint avx(vfcore.fh* i)
        {
            return (uint)(bdt((vfcore.CPObjectMemory*)i) / 72ul);
        }

        /// <summary>
        /// Delegates to axg with uint.MaxValue (4294967295) as the third argument and returns axg's
        /// result unchanged.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool avy(vfcore.fh* i, stPOEMANIFESTENTRY* entry)
        {
            return axg(i, entry, uint.MaxValue);
        }

        /// <summary>
        /// bda on i, then i is returned, as in aov.
        /// </summary>
        internal static unsafe vfcore.fi* avz(vfcore.fi* i)
        {
            bda((vfcore.CPRTObject*)i);
            return i;
        }

        /// <summary>
        /// bda on i, then i is returned, as in aov.
        /// </summary>
        internal static unsafe vfcore.fj* awc(vfcore.fj* i)
        {
            bda((vfcore.CPRTObject*)i);
            return i;
        }

        /// <summary>
        /// bda on i, then i is returned, as in aov.
        /// </summary>
        internal static unsafe vfcore.fk* awf(vfcore.fk* i)
        {
            bda((vfcore.CPRTObject*)i);
            return i;
        }

        /// <summary>
        /// bda on i, then i is returned, as in aov.
        /// </summary>
        internal static unsafe vfcore.fl* awj(vfcore.fl* i)
        {
            bda((vfcore.CPRTObject*)i);
            return i;
        }

        /// <summary>
        /// bda on i, then i is returned, as in aov.
        /// </summary>
        internal static unsafe vfcore.fn* awo(vfcore.fn* i)
        {
            bda((vfcore.CPRTObject*)i);
            return i;
        }

        /// <summary>
        /// Writes bdt's result shifted right by 4, which is division by 16 with truncation (48
        /// gives 3, 50 also gives 3), into uNItems. It returns bdu's pointer typed as the entry
        /// array; _sortByInputIndex compares entries of this type.
        /// </summary>
        internal static unsafe tagIMGINPUTENTRY* aww(vfcore.fq* i, uint* uNItems)
        {
            *uNItems = (uint)(bdt((vfcore.CPObjectMemory*)i) >> 4);
            return (tagIMGINPUTENTRY*)bdu((vfcore.CPObjectMemory*)i);
        }

        /// <summary>
        /// Delegates to axi with uint.MaxValue as the third argument, the same shape as avy and
        /// axc.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool awx(vfcore.fq* i, tagIMGINPUTENTRY* entry)
        {
            return axi(i, entry, uint.MaxValue);
        }

        /// <summary>
        /// Item count is bdt's result divided by 56 and truncated, so 112 gives 2 and 130 also
        /// gives 2. auc tests entries of this type.
        /// </summary>
        internal static unsafe tagPOETRACKENTRY* axb(vfcore.fs* i, uint* uNItems)
        {
            *uNItems = (uint)(bdt((vfcore.CPObjectMemory*)i) / 56ul);
            return (tagPOETRACKENTRY*)bdu((vfcore.CPObjectMemory*)i);
        }

        /// <summary>
        /// Delegates to axk with uint.MaxValue as the third argument and returns its result.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static unsafe bool axc(vfcore.fs* i, tagPOETRACKENTRY* entry)
        {
            return axk(i, entry, uint.MaxValue);
        }

        /// <summary>
        /// Treats i as a track entry and passes it with other to ave, then returns i. The cast
        /// requires i's value to begin with a track entry's layout.
        /// </summary>
        internal static unsafe vfcore.fx* axm(vfcore.fx* i, tagPOETRACKENTRY* other)
        {
            ave((tagPOETRACKENTRY*)i, other);
            return i;
        }

        /// <summary>
        /// Passes i, cast to a manifest entry, together with other to the two-argument aud, then
        /// returns i.
        /// </summary>
        internal static unsafe vfcore.fz* axo(vfcore.fz* i, stPOEMANIFESTENTRY* other)
        {
            aud((stPOEMANIFESTENTRY*)i, other);
            return i;
        }

        /// <summary>
        /// One-argument form: aud runs on i alone, then i is returned.
        /// </summary>
        internal static unsafe vfcore.fz* axo(vfcore.fz* i)
        {
            aud((stPOEMANIFESTENTRY*)i);
            return i;
        }

        /// <summary>
        /// Forwards i to bdo after the cast; no other work.
        /// </summary>
        internal static unsafe void axq(vfcore.ga* i)
        {
            bdo((CNGArcRestInterface*)i);
        }

        /// <summary>
        /// Chosen over the other two-argument axo when other already has this pointer type. Both
        /// overloads end in the same two-argument aud after casts.
        /// </summary>
        [SpecialName]
        internal static unsafe vfcore.fz* axo(vfcore.fz* i, vfcore.fz* other)
        {
            aud((stPOEMANIFESTENTRY*)i, (stPOEMANIFESTENTRY*)other);
            return i;
        }

        /// <summary>
        /// Chosen when other already has this pointer type. Like the other axm, it reaches the
        /// two-argument ave and returns i.
        /// </summary>
        [SpecialName]
        internal static unsafe vfcore.fx* axm(vfcore.fx* i, vfcore.fx* other)
        {
            ave((tagPOETRACKENTRY*)i, (tagPOETRACKENTRY*)other);
            return i;
        }

        internal static unsafe void delete(void* pointer, void* where, n.__clr_placement_new_t tag) { }

        /// <summary>
        /// Placement form for this tag: returns _Where and allocates nothing.
        /// </summary>
        internal static unsafe void* @new(ulong __unnamed000, void* _Where, n.__clr_placement_new_t __unnamed002)
        {
            return _Where;
        }

        /// <summary>
        /// Placement form for a third tag type: also returns _Where unchanged.
        /// </summary>
        internal static unsafe void* @new(ulong __unnamed000, void* _Where, f.__clr_placement_new_t __unnamed002)
        {
            return _Where;
        }

        /// <summary>
        /// Forwards to MessageBoxW unchanged; a result of 0 means the box was not shown.
        /// </summary>
        internal static unsafe int MessageBox(HWND__* hWnd, char* lpText, char* lpCaption, uint uType)
        {
            return MessageBoxW(hWnd, lpText, lpCaption, uType);
        }

        /// <summary>
        /// Forwards to bdy after a cast, like avn and ayn.
        /// </summary>
        internal static unsafe void aym(vfcore.hn* i)
        {
            bdy((vfcore.CPRCObject*)i);
        }

        /// <summary>
        /// Forwards to bdy after a cast, like avn and aym.
        /// </summary>
        internal static unsafe void ayn(vfcore.ho* i)
        {
            bdy((vfcore.CPRCObject*)i);
        }

        /// <summary>
        /// Reads the first eight bytes at i as a GCHandle and returns its target cast to the
        /// progress interface. A null target comes back as null; any other type throws
        /// InvalidCastException.
        /// </summary>
        [SecuritySafeCritical]
        internal static unsafe Braveren.TaltaNia.IPoeImportProgress ayu(hp* i)
        {
            return (Braveren.TaltaNia.IPoeImportProgress)(((GCHandle)(nint)(*(long*)i)).Target);
        }

        /// <summary>
        /// Same body as ayu. ayw uses this one to read the source handle.
        /// </summary>
        [SecuritySafeCritical]
        internal static unsafe Braveren.TaltaNia.IPoeImportProgress ayv(hp* i)
        {
            return (Braveren.TaltaNia.IPoeImportProgress)(((GCHandle)(nint)(*(long*)i)).Target);
        }

        /// <summary>
        /// Assignment that keeps i's own handle and only points it at r's target. Afterwards two
        /// separate handles refer to one object, and each still needs its own ayx.
        /// </summary>
        internal static unsafe hp* ayw(hp* i, hp* r)
        {
            Braveren.TaltaNia.IPoeImportProgress progress = ayv(r);
            // GCHandle only wraps the stored value, so setting Target on this local changes the
            // handle table entry that i refers to, not a copy.
            GCHandle handle = (GCHandle)(nint)(*(long*)i);
            handle.Target = progress;
            return i;
        }

        /// <summary>
        /// Frees the handle stored at i and zeroes the slot, so later reads see 0 rather than a
        /// released handle. Calling it again on the zeroed slot makes GCHandle.Free throw
        /// InvalidOperationException.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe void ayx(hp* i)
        {
            GCHandle handle = (GCHandle)(nint)(*(long*)i);
            handle.Free();
            *(long*)i = 0;
        }

        /// <summary>
        /// Copy construction: allocates a new normal handle to r's target and writes its value into
        /// i, leaving r's handle untouched. i's previous contents are overwritten without being
        /// freed, so i must not already hold a live handle.
        /// </summary>
        [SpecialName]
        internal static unsafe hp* ayy(hp* i, hp* r)
        {
            GCHandle handle = (GCHandle)(nint)(*(long*)r);
            *(long*)i = (long)GCHandle.ToIntPtr(GCHandle.Alloc(handle.Target));
            return i;
        }

        /// <summary>
        /// Stores a newly allocated handle to t at i. t may be null, and then ayu returns null.
        /// </summary>
        internal static unsafe hp* ayy(hp* i, Braveren.TaltaNia.IPoeImportProgress t)
        {
            *(long*)i = (long)GCHandle.ToIntPtr(GCHandle.Alloc(t));
            return i;
        }

        /// <summary>
        /// Two-argument form: bil with i and other cast to the same base type, then i is returned.
        /// </summary>
        [SpecialName]
        internal static unsafe vfcore.fw* ayz(vfcore.fw* i, vfcore.fw* other)
        {
            bil((vfcore.CPRCObject*)i, (vfcore.CPRCObject*)other);
            return i;
        }

        /// <summary>
        /// One-argument form: bil on i, then i is returned.
        /// </summary>
        internal static unsafe vfcore.fw* ayz(vfcore.fw* i)
        {
            bil((vfcore.CPRCObject*)i);
            return i;
        }

        /// <summary>
        /// bil on i after the cast, then i is returned, as in the one-argument ayz.
        /// </summary>
        internal static unsafe vfcore.hn* azb(vfcore.hn* i)
        {
            bil((vfcore.CPRCObject*)i);
            return i;
        }

        /// <summary>
        /// Returns big's result for i unchanged.
        /// </summary>
        internal static unsafe Braveren.TaltaNia.ArcRestCallback* azc(vfcore.hn* i)
        {
            return big(i);
        }

        /// <summary>
        /// bil on i after the cast, then i is returned.
        /// </summary>
        internal static unsafe vfcore.ho* azd(vfcore.ho* i)
        {
            bil((vfcore.CPRCObject*)i);
            return i;
        }

        /// <summary>
        /// Returns bih's result for i unchanged.
        /// </summary>
        internal static unsafe DebugProgress* aze(vfcore.ho* i)
        {
            return bih(i);
        }

        /// <summary>
        /// Default construction: stores a handle with a null target, so ayu returns null until ayw
        /// sets a target. The handle still has to be released with ayx.
        /// </summary>
        [SecuritySafeCritical]
        [DebuggerStepThrough]
        internal static unsafe hp* ayy(hp* i)
        {
            *(long*)i = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
            return i;
        }

        /// <summary>
        /// No-op placement delete for this tag type.
        /// </summary>
        internal static unsafe void delete(void* pointer, void* where, k.__clr_placement_new_t tag) { }

        /// <summary>
        /// Placement form for this tag type: returns _Where unchanged.
        /// </summary>
        internal static unsafe void* @new(ulong __unnamed000, void* _Where, k.__clr_placement_new_t __unnamed002)
        {
            return _Where;
        }

        /// <summary>
        /// Widens count to ulong through long and forwards to the ulong overload. A negative count
        /// becomes a huge value, for example -1 turns into 18446744073709551615, so callers must
        /// pass count &gt;= 0.
        /// </summary>
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical]
        internal static unsafe void __ehvec_dtor(void* ptr, ulong size, int count, delegate*<void*, void> destructor)
        {
            __ehvec_dtor(ptr, size, (ulong)((long)count), destructor);
        }

        /// <summary>
        /// Always throws ModuleLoadExceptionHandlerException carrying both the original load
        /// failure and the exception raised while cleaning up after it. bas calls it from its catch
        /// so neither one is lost.
        /// </summary>
        internal static void azo(Exception innerException, Exception nestedException)
        {
            throw new ModuleLoadExceptionHandlerException
            (
                "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n",
                innerException,
                nestedException
            );
        }

        /// <summary>
        /// Always throws ModuleLoadException. It is declared void but never returns, so code after
        /// a call to it does not run.
        /// </summary>
        internal static void azp(string errorMessage)
        {
            throw new ModuleLoadException(errorMessage);
        }

        /// <summary>
        /// Same as the single-argument azp, but keeps innerException as the cause. bav uses this
        /// form.
        /// </summary>
        internal static void azp(string errorMessage, Exception innerException)
        {
            throw new ModuleLoadException(errorMessage, innerException);
        }

        /// <summary>
        /// Registers handler with the module uninitializer; bam registers bar this way.
        /// </summary>
        internal static void azq(EventHandler handler)
        {
            ModuleUninitializer._ModuleUninitializer.AddHandler(handler);
        }

        /// <summary>
        /// Reads __scrt_native_dllmain_reason: 0 and 1 return false, and any other value, such as 2
        /// or 3, returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool __scrt_is_safe_for_managed_code()
        {
            switch (__scrt_native_dllmain_reason)
            {
                case 0u:
                case 1u:
                    return false;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Ignores cookie and always returns 0. Its only other step is a GC.KeepAlive call on a
        /// boxed int.MaxValue.
        /// </summary>
        [SecuritySafeCritical]
        internal static unsafe int azu(void* cookie)
        {
            GC.KeepAlive(int.MaxValue);

            return 0;
        }

        /// <summary>
        /// True in either of two cases: azv() holds and aki is false, or azw() holds while ako is
        /// false and native startup is still uninitialized. bap clears aki and ako, so after it
        /// runs, only azv, azw and the startup state decide the result.
        /// </summary>
        [SecuritySafeCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool azx()
        {
            return (azv() && !aki)
                || (azw() && !ako && __scrt_current_native_startup_state == __scrt_native_startup_state.uninitialized);
        }

        /// <summary>
        /// Returns akg as stored; nothing here changes it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool azy()
        {
            return akg;
        }

        /// <summary>
        /// Clears akk, so bar does nothing until akk is set nonzero again.
        /// </summary>
        internal static void baa()
        {
            akk = 0;
        }

        /// <summary>
        /// Reopens bar's one-time gate: the next bar call with akk nonzero wins the exchange again.
        /// </summary>
        internal static void bab()
        {
            akb = 0;
        }

        /// <summary>
        /// Resets akm to false.
        /// </summary>
        internal static void bac()
        {
            akm = false;
        }

        /// <summary>
        /// Resets akn to Progress.None.
        /// </summary>
        internal static void bad()
        {
            akn = Progress.None;
        }

        /// <summary>
        /// Resets akd to Progress.None.
        /// </summary>
        internal static void bae()
        {
            akd = Progress.None;
        }

        /// <summary>
        /// Resets akp to Progress.None.
        /// </summary>
        internal static void baf()
        {
            akp = Progress.None;
        }

        /// <summary>
        /// Resets akf to Progress.None.
        /// </summary>
        internal static void bag()
        {
            akf = Progress.None;
        }

        /// <summary>
        /// Writes its failure text into the handle slot that bav's catch reads through baw, then
        /// calls azz. The text has to be stored first so it is in place if azz throws.
        /// </summary>
        [SecuritySafeCritical]
        internal static unsafe void bai(LanguageSupport* pLanguageSupport)
        {
            bax((iu*)pLanguageSupport, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
            azz();
        }

        /// <summary>
        /// Stores its failure text first, then registers bar for the unload events. If registration
        /// throws, the handler that reads this slot reports this text.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe void bam(LanguageSupport* pLanguageSupport)
        {
            bax((iu*)pLanguageSupport, "The C++ module failed to load during registration for the unload events.\n");
            azq(bar);
        }

        /// <summary>
        /// Runs _app_exit_callback. bar and bas both call it, so every unload path does the same
        /// app-domain exit work.
        /// </summary>
        [SecurityCritical]
        internal static void bao()
        {
            _app_exit_callback();
        }

        /// <summary>
        /// Runs _exit_callback and clears aki. _cexit runs only while akl is set; after it, native
        /// startup is marked uninitialized and akl is cleared, so a second call skips _cexit. It
        /// always returns 0 and does not read cookie.
        /// </summary>
        [SecurityCritical]
        internal static unsafe int bap(void* cookie)
        {
            _exit_callback();
            aki = false;

            // akl is what keeps _cexit to a single run: only the call that sees it set reaches
            // _cexit.
            if (akl)
            {
                _cexit();
                __scrt_current_native_startup_state = __scrt_native_startup_state.uninitialized;
                akl = false;
            }

            // Clearing ako, together with the uninitialized state set above, lets azx's second
            // clause become true again.
            ako = false;

            return 0;
        }

        /// <summary>
        /// Unload event handler registered by bam. It does nothing when akk is 0; otherwise only
        /// the caller that swaps akb from 0 to 1 goes on, so repeated unload events do the work
        /// once. That caller decrements akj, runs bao, and runs baq only when the decrement reached
        /// zero.
        /// </summary>
        [PrePrepareMethod]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical]
        internal static void bar(object sender, EventArgs e)
        {
            if (akk != 0 && Interlocked.Exchange(ref akb, 1) == 0)
            {
                // Worked case: with akj at 1, the decrement gives 0 and baq follows bao. With akj
                // at 2, it gives 1 and only bao runs.
                bool finalUnload = Interlocked.Decrement(ref akj) == 0;

                // bao always runs before baq, so app-domain exit work finishes before the
                // last-unload step.
                bao();

                if (finalUnload)
                {
                    baq();
                }
            }
        }

        /// <summary>
        /// Undo path for a failed bav: the same decrement, bao and baq sequence as bar, without the
        /// akk/akb gate. Any exception from it becomes azo's combined exception, with
        /// innerException as the original load failure.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        internal static unsafe void bas(LanguageSupport* _this, Exception innerException)
        {
            try
            {
                // Only the caller whose decrement reaches 0 runs baq, as in bar.
                bool finalUnload = Interlocked.Decrement(ref akj) == 0;

                bao();

                if (finalUnload)
                {
                    baq();
                }
            }
            catch (Exception ex)
            {
                // azo always throws, so an exception here replaces the one bav was about to raise.
                azo(innerException, ex);
            }
        }

        /// <summary>
        /// Constructor form: gives i a new handle with a null target through baz and returns i. bau
        /// releases it.
        /// </summary>
        [SecurityCritical]
        internal static unsafe LanguageSupport* bat(LanguageSupport* i)
        {
            baz((iu*)i);
            return i;
        }

        /// <summary>
        /// Destructor form: frees the handle at i through bay, leaving the slot zeroed.
        /// </summary>
        [SecurityCritical]
        internal static unsafe void bau(LanguageSupport* i)
        {
            bay((iu*)i);
        }

        /// <summary>
        /// Module load sequence: stores a generic failure text, counts the load in akj, then runs
        /// ban. On any exception it undoes the count through bas, but only if the increment
        /// happened, then rethrows as ModuleLoadException with the text the slot holds at that
        /// moment. A stage that stored a more specific text before failing is reported by that
        /// text.
        /// </summary>
        [DebuggerStepThrough]
        [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
        [SecurityCritical]
        internal static unsafe void bav(LanguageSupport* pLanguageSupport)
        {
            // Records whether akj was raised, so the catch never decrements a count that was not
            // added.
            bool didIncrement = false;
            // Called before the try so the runtime prepares the following handlers as a
            // constrained execution region ahead of time.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
                bax((iu*)pLanguageSupport, "The C++ module failed to load.\n");

                RuntimeHelpers.PrepareConstrainedRegions();
                // The work sits in a finally behind an empty try, so a thread abort can arrive
                // before or after the increment and the flag update, but never between them.
                try { }
                finally
                {
                    Interlocked.Increment(ref akj);
                    didIncrement = true;
                }

                // ban runs only once the count is in place, so any failure in it reaches the catch
                // with didIncrement true.
                ban(pLanguageSupport);
            }
            catch (Exception ex)
            {
                // A failure in the first bax arrives with didIncrement false, and bas is skipped
                // because akj was never raised.
                if (didIncrement)
                {
                    bas(pLanguageSupport, ex);
                }
                // azp always throws, so this catch never completes normally. If bas throws first,
                // its combined exception propagates and this line is not reached.
                azp(baw((iu*)pLanguageSupport), ex);
            }
        }

        /// <summary>
        /// Returns the string target of the handle stored at i. It is null after baz until bax
        /// stores a text, and a target that is not a string throws InvalidCastException.
        /// </summary>
        [SecuritySafeCritical]
        internal static unsafe string baw(iu* i)
        {
            return (string)(((GCHandle)(nint)(*(long*)i)).Target);
        }

        /// <summary>
        /// Points the existing handle at i to t without allocating, so the slot must already hold a
        /// handle from baz. A zeroed slot makes the Target setter throw InvalidOperationException.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static unsafe iu* bax(iu* i, string t)
        {
            GCHandle handle = (GCHandle)(nint)(*(long*)i);
            handle.Target = t;
            return i;
        }

        /// <summary>
        /// Frees the handle at i and writes 0 back, so baw and bax afterwards fail instead of
        /// reaching a released handle.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe void bay(iu* i)
        {
            GCHandle handle = (GCHandle)(nint)(*(long*)i);
            handle.Free();
            *(long*)i = 0;
        }

        /// <summary>
        /// Allocates a handle with a null target and stores its value at i, overwriting whatever
        /// was there without freeing it.
        /// </summary>
        [DebuggerStepThrough]
        [SecuritySafeCritical]
        internal static unsafe iu* baz(iu* i)
        {
            *(long*)i = (long)GCHandle.ToIntPtr(GCHandle.Alloc(null));
            return i;
        }

        /// <summary>
        /// Returns the value in amn wrapped as a GCHandle and boxed as ValueType, or null when amn
        /// is null. The handle itself is returned, not its target.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe ValueType bba()
        {
            if (amn != null)
            {
                return (ValueType)GCHandle.FromIntPtr((nint)amn);
            }

            return null;
        }

        /// <summary>
        /// Clears amn before handing value to bbc, so bba returns null until something stores a new
        /// value there.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe void bbb(object value)
        {
            amn = null;
            bbc(value);
        }

        /// <summary>
        /// True when bbd yields a non-null object. bbg, bbk and bbl use it to decide whether the
        /// lock object exists.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool bbf()
        {
            return bbd() != null;
        }

        /// <summary>
        /// Takes a reference on the lock object, creating it first when bbf reports none. The first
        /// call leaves amo at 1 and a second call at 2.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void bbg()
        {
            // Creation happens only when no object exists, so later callers share the one already
            // stored.
            if (!bbf())
            {
                bbb(new object());
                // Restarting at 0 before the increment gives a new object a count of exactly 1.
                amo = 0;
            }

            // Counts every caller, including the one that just created the object.
            amo++;
        }

        /// <summary>
        /// Releases one reference. Every call must match an earlier bbg; an extra call takes amo
        /// below zero without running bbe.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void bbh()
        {
            amo--;

            // Only the step from 1 to 0 runs bbe, so the object stays while any reference remains.
            if (amo == 0)
            {
                bbe();
            }
        }

        /// <summary>
        /// Blocks until this thread holds the monitor of bbd's object. A null object makes
        /// Monitor.Enter throw ArgumentNullException, which is why bbk checks bbf first.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static void bbi()
        {
            Monitor.Enter(bbd());
        }

        /// <summary>
        /// Releases the monitor. It throws SynchronizationLockException if the calling thread does
        /// not hold it, so each call must follow a bbi on the same thread.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void bbj()
        {
            Monitor.Exit(bbd());
        }

        /// <summary>
        /// Locks only when the object exists and reports whether it did, so the caller knows
        /// whether a matching bbl is needed.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool bbk()
        {
            bool didLock = false;
            if (bbf())
            {
                bbi();
                didLock = true;
            }
            return didLock;
        }

        /// <summary>
        /// Unlocks under the same existence check; the result says whether Monitor.Exit ran.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool bbl()
        {
            bool didLock = false;
            if (bbf())
            {
                bbj();
                didLock = true;
            }
            return didLock;
        }

        /// <summary>
        /// Takes a reference through bbg, then reports whether the lock object now exists. The
        /// reference is counted even when the result is false, so bbn must still follow.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        [return: MarshalAs(UnmanagedType.U1)]
        internal static bool bbm()
        {
            bbg();
            return bbf();
        }

        /// <summary>
        /// Drops one reference taken by bbm; bbe runs when this was the last one.
        /// </summary>
        [DebuggerStepThrough]
        [SecurityCritical]
        internal static void bbn()
        {
            bbh();
        }

        /// <summary>
        /// Sets up the first exit-callback list. When bbm reports the lock object, it allocates 256
        /// bytes of unmanaged memory, stores the encoded pointer in aml and the same value in amp
        /// so the list starts empty, sets amm to 32 and returns 1. Otherwise it allocates nothing
        /// and returns 0.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe int _initatexit_m()
        {
            bool flag = true;

            int result = 0;
            // Comparing with flag, which is true, is the same as testing bbm() directly.
            if (bbm() == flag)
            {
                // EncodePointer runs once and amp copies the encoded value, so both ends need
                // DecodePointer before use. AllocHGlobal throws OutOfMemoryException instead of
                // returning null.
                aml = (delegate*<void>*)EncodePointer(Marshal.AllocHGlobal(256).ToPointer());
                amp = aml;
                // 256 bytes hold 32 eight-byte function-pointer slots.
                amm = 32u;
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// Same setup for the app-domain list in __onexitbegin_app_domain, __onexitend_app_domain
        /// and __exit_list_size_app_domain. It returns 1 even when bbm reports no lock object and
        /// nothing was allocated, so callers cannot tell the two cases apart from the result.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe int _initatexit_app_domain()
        {
            bool flag = true;

            // Like _initatexit_m, this takes a bbm reference on every call, allocating or not.
            if (bbm() == flag)
            {
                __onexitbegin_app_domain = (delegate*<void>*)EncodePointer(Marshal.AllocHGlobal(256).ToPointer());
                __onexitend_app_domain = __onexitbegin_app_domain;
                __exit_list_size_app_domain = 32u;
            }

            return 1;
        }

        /// <summary>
        /// Handle of the module that defines ThisModule; bbp resolves tokens against it.
        /// </summary>
        [DebuggerStepThrough]
        internal static ModuleHandle bbo()
        {
            return typeof(ThisModule).Module.ModuleHandle;
        }

        /// <summary>
        /// Treats the bits of methodToken as a metadata token: the pointer is narrowed to int,
        /// resolved to a method in this module and replaced by that method's native entry point.
        /// Only the low 32 bits count, and a value that is not a method token in this module makes
        /// ResolveMethodHandle throw.
        /// </summary>
        [SecurityCritical]
        [DebuggerStepThrough]
        internal static unsafe delegate*<void*> bbp(delegate*<void*> methodToken)
        {
            return (delegate*<void*>)bbo().ResolveMethodHandle((int)(nint)methodToken).GetFunctionPointer().ToPointer();
        }
    }
}
