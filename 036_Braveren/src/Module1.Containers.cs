/*
 * Low-level helpers over native memory reached through raw pointers. They look up elements at
 * fixed strides, do size-checked allocation for vectors of 32-byte elements, 48-byte list nodes
 * and 4-byte unsigned values, and move ownership of string handles. They also do checked integer
 * arithmetic that reports overflow as an error code, hold time spans as a single count of seconds,
 * and thinly wrap image loading. Most methods reinterpret a struct pointer as its first 8-byte
 * field, so a handle, iterator or container is read and written as one pointer-sized value. The
 * element, list-node and unsigned-value allocators reject a count above the largest one whose byte
 * size fits in 64 bits. Past that check, 4096 bytes or more go through cpz, zero yields null, and
 * the rest use new.
 */
using System;
using ATL;
using vfcore;
using std;
using msclr.interop.details;
using MRImage;

internal unsafe partial class Module1
{
    /// <summary>
    /// Returns its argument unchanged; no factory is read or modified.
    /// </summary>
    internal static CAtlReleaseManagedClassFactories* PassThroughFactories(CAtlReleaseManagedClassFactories* factories)
    {
        return factories;
    }
    internal static void RegisterExitHandler()
    {
        // Hands the address of ctc to _atexit_m so it is called at module exit.
        _atexit_m(&ctc);
    }
    internal static ulong GetWideCharCount(sbyte* _str, ulong _count)
    {
        // The conversion call takes the length as an int, so lengths above int.MaxValue are
        // rejected before the cast below could wrap them.
        if (_count > 2147483647u)
        {
            throw new ArgumentOutOfRangeException("Size of string exceeds INT_MAX.");
        }
        // With a null output buffer and zero capacity, the call writes nothing and only reports
        // how many wide characters the input needs.
        ulong num = (ulong)MultiByteToWideChar(3u, 0u, _str, (int)_count, null, 0);
        // Zero is a failure only for non-empty input; an empty input legitimately needs zero
        // characters.
        if (num == 0u && _count != 0u)
        {
            throw new ArgumentException("Conversion from MultiByte to WideChar failed.  Please check the content of the string and/or locale settings.");
        }
        // Adds one slot for the terminating zero: 5 input bytes that map to 5 wide characters give
        // 6, and an empty input gives 1.
        return num + 1u;
    }
    internal static void* DestroyAssetDbWrapper(Braveren.TaltaNia.AssetDb.AssetDbNotificationWrapper* self, uint flags)
    {
        // cci runs first, then bit 0 of flags decides whether the 16-byte block is also freed; the
        // pointer is returned either way, so after a freeing call it must not be used.
        cci(self);
        if ((flags & 1u) > 0u)
        {
            delete(self, 16u);
        }
        return self;
    }
    internal static void ReleaseVfCoreObject(SmallRef* self)
    {
        dqv((CPRTObject*)self);
    }
    internal static std.cl* GetElementAt(SizedBuffer* self, ulong _Pos)
    {
        // The first field holds the element array pointer and elements are 32 bytes apart, so
        // position 3 is 96 bytes past the start; no bounds check is made.
        return (cl*)(*(long*)self + (long)_Pos * 32L);
    }
    internal static void DestroyContainer(SizedBuffer* self)
    {
        cvr(self);
    }
    /// <summary>
    /// Zeroes the handle's single pointer-sized field in place and returns the same handle.
    /// </summary>
    internal static ji* ResetHandle(ji* self)
    {
        *(long*)self = 0L;
        return self;
    }
    internal static bool IsEmptyHandle(jk* self)
    {
        // A handle is empty exactly when its stored pointer is zero, the state InitNullHandle
        // writes.
        return *(long*)self == 0L;
    }
    internal static jl* GetHandleValue(jk* self)
    {
        return (jl*)(*(long*)self);
    }
    /// <summary>
    /// Passes ownership to the caller: the slot is nulled before returning, so the handle no longer
    /// refers to the string and the caller becomes responsible for it.
    /// </summary>
    internal static sbyte* TakeStringHandle(jm* self)
    {
        sbyte* result = *(sbyte**)self;
        *(sbyte**)self = null;
        return result;
    }
    internal static sbyte* GetStringHandle(jm* self)
    {
        return *(sbyte**)self;
    }
    internal static void FreeStringHandle(jm* self)
    {
        // The slot keeps the freed pointer afterwards, so the handle must not be read or freed
        // again until it is reassigned.
        don(*(sbyte**)self);
    }
    /// <summary>
    /// Overwrites the slot with a fresh dqk block of _size bytes without releasing whatever it held
    /// before.
    /// </summary>
    internal static jm* AllocStringHandle(jm* self, ulong _size)
    {
        *(void**)self = dqk(_size);
        return self;
    }
    internal static ushort* GetWideStringHandle(jn* self)
    {
        return *(ushort**)self;
    }
    internal static void FreeWideStringHandle(jn* self)
    {
        don(*(ushort**)self);
    }
    internal static jn* AllocWideStringHandle(jn* self, ulong _size)
    {
        ulong num;
        // Doubling fits only up to long.MaxValue; larger counts saturate to ulong.MaxValue rather
        // than wrapping, e.g. 2^63 elements would otherwise double to 0 bytes.
        if (_size <= 9223372036854775807u)
        {
            num = _size * 2u;
        }
        else
        {
            num = 18446744073709551615u;
        }
        *(void**)self = dqk(num);
        return self;
    }
    internal static cl* CopyAssignNode(cl* self, cl* _Right)
    {
        // Self-assignment guard: without it the first call would act on the source before the
        // second reads from it.
        if (self != _Right)
        {
            cvv(self);
            cwe(self, _Right);
        }
        return self;
    }
    /// <summary>
    /// The body is empty, so calling it changes nothing; the same holds for the other Clear and
    /// Reset methods with empty bodies below.
    /// </summary>
    internal static void ClearCyState(cy* self)
    {
    }
    internal static void ClearDdState(dd* self)
    {
    }
    internal static kl* AsKlViewOfContainer(SizedBuffer* self)
    {
        return (kl*)self;
    }
    internal static void ResetRange(SizedBuffer* self, cl* first, cl* last)
    {
    }
    internal static jk* InitNullHandle(jk* self)
    {
        *(long*)self = 0L;
        return self;
    }
    internal static df* AsDfView(cl* self)
    {
        return (df*)self;
    }
    internal static df* ToDfView(cl* self)
    {
        return (df*)self;
    }
    internal static df* PassThroughDf(cl* self, df* _Al)
    {
        return _Al;
    }
    /// <summary>
    /// Runs the same two steps as CopyAssignNode but without its self-assignment guard, so self and
    /// _Right must be different nodes.
    /// </summary>
    internal static void MoveAssignNode(cl* self, cl* _Right, _Equal_allocators tag)
    {
        cvv(self);
        cwe(self, _Right);
    }
    internal static void ClearBxtyState(dd._Bxty* self)
    {
    }
    internal static df* SelectAllocator(df* self, df* _Al)
    {
        return self;
    }
    internal static kl* AsKlViewOfKm(km* self)
    {
        return (kl*)self;
    }
    internal static df* AsDfFromCy(cy* self)
    {
        return (df*)self;
    }
    internal static df* ToDfFromCy(cy* self)
    {
        return (df*)self;
    }
    internal static void ClearNodePair(cl* self, cl* _Right)
    {
    }
    internal static ulong GetMaxNodeSize(cl* self)
    {
        // Reports long.MaxValue as the size limit regardless of the node's contents.
        return 9223372036854775807u;
    }
    internal static sbyte* AllocateBuffer(df* self, ulong _Count)
    {
        // Zero bytes yield null without allocating; 4096 bytes or more go through cpz, anything
        // smaller through new, and the path depends only on the byte count.
        return (sbyte*)((_Count >= 4096) ? cpz(_Count) : ((_Count == 0u) ? null : @new(_Count)));
    }
    internal static void CopyByte(sbyte* _Left, sbyte* _Right)
    {
        *_Left = *_Right;
    }
    internal static sbyte* MoveBytes(sbyte* _First1, sbyte* _First2, ulong _Count)
    {
        // memmove handles overlapping source and destination ranges, so shifting bytes within one
        // buffer is allowed here.
        memmove(_First1, _First2, _Count);
        return _First1;
    }
    internal static ulong GetMaxCount(df* allocator)
    {
        // Reports the full ulong range as the limit for byte buffers, since each element is one
        // byte.
        return 18446744073709551615u;
    }
    /// <summary>
    /// This and every following CategoryName overload ignores the name and returns its object
    /// unchanged.
    /// </summary>
    internal static ko* CategoryNameKo(ko* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static kq* CategoryNameKq(kq* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static ks* CategoryNameKs(ks* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static ku* CategoryNameKu(ku* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static kw* CategoryNameKw(kw* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static ky* CategoryNameKy(ky* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static la* CategoryNameLa(la* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lc* CategoryNameLc(lc* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static le* CategoryNameLe(le* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lg* CategoryNameLg(lg* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static li* CategoryNameLi(li* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lk* CategoryNameLk(lk* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lm* CategoryNameLm(lm* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lo* CategoryNameLo(lo* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lr* CategoryNameLr(lr* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lt* CategoryNameLt(lt* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lv* CategoryNameLv(lv* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lx* CategoryNameLx(lx* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static lz* CategoryNameLz(lz* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static mb* CategoryNameMb(mb* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static md* CategoryNameMd(md* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static mf* CategoryNameMf(mf* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static mh* CategoryNameMh(mh* self, ushort* pszCategoryName)
    {
        return self;
    }
    internal static void DisposeKe(ke* self)
    {
        cvg(self);
    }
    internal static bool EqualsString(cl* _Left, sbyte* _Right)
    {
        // Forwards to czr; the comparison rule lives there.
        return czr(_Left, _Right);
    }
    internal static cl* ReturnSameNodeA(cl* self)
    {
        return self;
    }
    internal static cl* ReturnSameNodeB(cl* self)
    {
        return self;
    }
    internal static cl* ReturnSameNodePtr(cl* self)
    {
        return self;
    }
    internal static SizedBuffer* ReturnSameContainer(SizedBuffer* self)
    {
        return self;
    }
    internal static kl* ReturnSameKl(kl* self)
    {
        return self;
    }
    /// <summary>
    /// Stores the new value and returns the one it replaced, so the caller still holds the old
    /// pointer.
    /// </summary>
    internal static cl* ExchangeNodePointer(cl** self, void** _New_val)
    {
        cl* value = *self;
        *self = (cl*)(*_New_val);
        return value;
    }
    internal static cl* ReturnSameCl(cl* self)
    {
        return self;
    }
    internal static df* ReturnSameDf(df* self)
    {
        return self;
    }
    internal static void ClearKlPair(kl* _Left, kl* _Right)
    {
    }
    internal static void ResetStringRef(sbyte** _Obj)
    {
    }
    internal static void AssignStringRef(sbyte** _Obj, sbyte** source)
    {
        *_Obj = *source;
    }
    internal static sbyte* ReturnSameString(sbyte* self)
    {
        return self;
    }
    internal static void CopyStringRef(sbyte** _Obj, sbyte** source)
    {
        *_Obj = *source;
    }
    internal static void ClearDfPair(df* _Left, df* _Right)
    {
    }
    internal static dd* ReturnSameDd(dd* self)
    {
        return self;
    }
    internal static dd* ReturnSameDdAlt(dd* self)
    {
        return self;
    }
    internal static ulong ReturnSameCount(ulong _Count)
    {
        return _Count;
    }
    internal static void UninitializedCopyRange(SizedBuffer* self, cl* _First, cl* _Last, cl* _Dest)
    {
        // Copies the node range into _Dest through dal, passing the container itself as its
        // allocator view; the variant below returns dal's result instead of discarding it.
        dal(_First, _Last, _Dest, (kl*)self);
    }
    internal static cl* UninitializedCopyRangeResult(SizedBuffer* self, cl* _First, cl* _Last, cl* _Dest)
    {
        return dal(_First, _Last, _Dest, (kl*)self);
    }
    internal static ulong GetMaxNodeCount(SizedBuffer* self)
    {
        // 576460752303423487 is ulong.MaxValue / 32 rounded down, the most 32-byte elements whose
        // total byte size still fits in 64 bits.
        return 576460752303423487u;
    }
    internal static cl* AllocateNodes(kl* self, ulong _Count)
    {
        // The count is checked before multiplying so count * 32 cannot wrap; 2^59 elements would
        // otherwise ask for 0 bytes.
        if (_Count > 576460752303423487u)
        {
            cpy();
        }
        ulong num = _Count * 32u;
        // Zero elements give null; 128 or more elements (4096 bytes) use cpz, fewer use new.
        return (cl*)((num >= 4096) ? cpz(num) : ((num == 0u) ? null : @new(num)));
    }
    internal static kl* ReturnSameKlHandle(kl* self)
    {
        return self;
    }
    internal static df* ReturnSameDfHandle(df* self)
    {
        return self;
    }
    internal static kl* AsKlFromEg(SizedBuffer* self)
    {
        return (kl*)self;
    }
    internal static void UninitializedCopyRangeTagged(SizedBuffer* self, cl* _First, cl* _Last, cl* _Dest, iq tag)
    {
        dal(_First, _Last, _Dest, (kl*)self);
    }
    internal static ulong GetMaxKlCount(kl* allocator)
    {
        return 576460752303423487u;
    }
    /// <summary>
    /// Zeroes the first 8 bytes of the buffer union and returns it.
    /// </summary>
    internal static dd._Bxty* InitBxty(dd._Bxty* self)
    {
        *(long*)self = 0L;
        return self;
    }
    internal static kl* AsKlViewAlt(km* self)
    {
        return (kl*)self;
    }
    internal static void* GetVoidPtrCl(cl* _It)
    {
        return _It;
    }
    internal static kl* ReturnSameKlArg(kl* self)
    {
        return self;
    }
    internal static cl** ReturnSameClPtrPtr(cl** self)
    {
        return self;
    }
    internal static df* ReturnSameDfArg(df* self)
    {
        return self;
    }
    internal static sbyte** ReturnSameStringPtrPtr(sbyte** self)
    {
        return self;
    }
    internal static void* GetVoidPtrString(sbyte** _It)
    {
        return _It;
    }
    internal static sbyte** ReturnSameStringRef(sbyte** self)
    {
        return self;
    }
    internal static sbyte** ReturnSameStringRefAlt(sbyte** self)
    {
        return self;
    }
    internal static df* ReturnSameDfTwo(df* self)
    {
        return self;
    }
    internal static cl* DereferenceNode(cl** _It)
    {
        return *_It;
    }
    internal static ulong ComputeNodeBytes(ulong _Count)
    {
        // Same guard as AllocateNodes, then returns the byte size such an allocation would
        // request.
        if (_Count > 576460752303423487u)
        {
            cpy();
        }
        return _Count * 32u;
    }
    internal static void delete(void* pointer, void* place, aj.__clr_placement_new_t tag)
    {
    }
    /// <summary>
    /// Placement form: returns the given address so construction happens in memory the caller
    /// already owns; nothing is allocated.
    /// </summary>
    internal static void* PlacementNew(ulong size, void* _Where, aj.__clr_placement_new_t tag)
    {
        return _Where;
    }
    internal static int HRESULT_FROM_WIN32(uint x)
    {
        // Zero and values negative as int pass through unchanged; positive codes keep their low 16
        // bits under the 0x80070000 prefix, so 5 becomes 0x80070005.
        return (int)(((int)x <= 0) ? x : ((x & 0xFFFF) | 0x80070000u));
    }
    internal static cs* CopyAssignWString(cs* self, cs* _Right)
    {
        // Same self-assignment guard as CopyAssignNode, for wide strings.
        if (self != _Right)
        {
            cfn(self);
            cfs(self, _Right);
        }
        return self;
    }
    internal static qn* InitIteratorFromPointer(qn* self, ushort* _Parg, _Container_base0* _Pstring)
    {
        *(ushort**)self = _Parg;
        return self;
    }
    internal static de* PassThroughDe(cs* self, de* _Al)
    {
        return _Al;
    }
    /// <summary>
    /// Same two steps as CopyAssignWString without the guard, so self and _Right must differ.
    /// </summary>
    internal static void MoveAssignWString(cs* self, cs* _Right, _Equal_allocators tag)
    {
        cfn(self);
        cfs(self, _Right);
    }
    internal static ushort* DereferenceWCharIter(qm* self)
    {
        return *(ushort**)self;
    }
    internal static long ComputeWCharDistance(ushort** _First, ushort** _Last)
    {
        // The byte distance shifted right by one counts 2-byte characters: a 10-byte gap is 5
        // characters.
        return (long)*_Last - (long)*_First >> 1;
    }
    internal static ushort* AdvanceWCharIter(qm* self, long _Off)
    {
        // Pointer arithmetic on ushort* scales _Off by 2 bytes, so an offset of 3 moves 6 bytes.
        return *(ushort**)self + _Off;
    }
    internal static bool EqualsWString(cs* _Left, ushort* _Right)
    {
        return dbx(_Left, _Right);
    }
    internal static ushort* ReturnSameWChar(ushort* self)
    {
        return self;
    }
    internal static cs* ReturnSameWString(cs* self)
    {
        return self;
    }
    internal static void ClearDePair(de* _Left, de* _Right)
    {
    }
    internal static ushort* GetWCharIterValue(qm* self)
    {
        return *(ushort**)self;
    }
    internal static void ResetWCharIter(qn* self, long _Off)
    {
    }
    internal static unsafe bool WCharEquals(ushort* _Left, ushort* _Right)
    {
        // Compares only the single character each pointer addresses.
        return *_Left == *_Right;
    }
    internal static de* ReturnSameDeAlloc(de* self, de* _Al)
    {
        return self;
    }
    internal static void ClearWCharRange(qm* _First, qm* _Last)
    {
    }
    internal static void AssignWCharIter(qm* self, ushort** source)
    {
        *(ushort**)self = *source;
    }
    internal static de* ReturnSameDe(de* self)
    {
        return self;
    }
    internal static ushort* ReturnSameWCharPtr(ushort* self)
    {
        return self;
    }
    internal static unsafe bool CompareWCharSequences(ushort* _Left, ulong _Left_size, ushort* _Right, ulong _Right_size)
    {
        // The length test short-circuits, so cir is only called on ranges of equal size and must
        // return zero for the sequences to count as equal.
        return _Left_size == _Right_size && cir(_Left, _Right, _Left_size) == 0;
    }
    internal static void SetWCharIterPointer(qn* self, ushort* _It)
    {
        *(ushort**)self = _It;
    }
    internal static ushort* ReturnSameWCharPtrAlt(ushort* self)
    {
        return self;
    }
    internal static int MultiplyUIntChecked(uint* piResult, uint iLeft, uint iRight)
    {
        // Widening both factors to 64 bits makes the product exact: 70000 * 70000 = 4,900,000,000
        // exceeds uint.MaxValue, so the fixed error code is returned and *piResult is left
        // untouched.
        ulong num = (ulong)iLeft * (ulong)iRight;
        bool flag = num > 4294967295u;
        int result;
        if (flag)
        {
            result = -2147024362;
        }
        else
        {
            *piResult = checked((uint)num);
            result = 0;
        }
        return result;
    }
    internal static void RegisterShutdownHandler()
    {
        // Hands the address of dds to _atexit_m for module exit.
        _atexit_m(&dds);
    }
    /// <summary>
    /// Writes the manager pointer into the first field of the nil string data.
    /// </summary>
    internal static void SetNilStringManager(CNilStringData* self, IAtlStringMgr* pMgr)
    {
        *(IAtlStringMgr**)self = pMgr;
    }
    internal static IAtlStringMgr* AsStringManagerInterface(CAtlStringMgr* self)
    {
        return (IAtlStringMgr*)self;
    }
    internal static void NoOpStringManagerInit()
    {
    }
    internal static void DisposeStringManager(CAtlStringMgr* self)
    {
    }
    internal static ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* InitializeStringManagerStatics(ATL.ATLImplementationDetails.CAtlStringMgrStaticInitializer* self)
    {
        // Runs deh and returns the initializer unchanged; EnsureStringManagerStatics below makes
        // the same call without an object.
        deh();
        return self;
    }
    internal static void EnsureStringManagerStatics()
    {
        deh();
    }
    internal static CTimeSpan* SetTimeSpan(CTimeSpan* self, long time)
    {
        *(long*)self = time;
        return self;
    }
    /// <summary>
    /// Converts to total seconds: 1 day, 2 hours, 3 minutes and 4 seconds give ((1*24+2)*60+3)*60+4
    /// = 93784. lDays is widened to long first, so the multiplication does not overflow int.
    /// </summary>
    internal static CTimeSpan* SetTimeSpan(CTimeSpan* self, int lDays, int nHours, int nMins, int nSecs)
    {
        *(long*)self = (((long)lDays * 24L + nHours) * 60L + nMins) * 60L + nSecs;
        return self;
    }
    internal static long GetTimeSpanDays(CTimeSpan* self)
    {
        // Truncating division by 86400 seconds per day: 93784 gives 1, and negative spans round
        // toward zero.
        return *(long*)self / 86400L;
    }
    internal static long GetTimeSpanTicks(CTimeSpan* self)
    {
        // Returns the raw stored total, in the same unit SetTimeSpan writes.
        return *(long*)self;
    }
    /// <summary>
    /// Stores the result of _time64 called with a null output pointer, so only its return value is
    /// used.
    /// </summary>
    internal static CTime* SetCurrentTime(CTime* self)
    {
        *(long*)self = _time64(0L);
        return self;
    }
    internal static CTime* SetTimeFromTicks(CTime* self, long time)
    {
        *(long*)self = time;
        return self;
    }
    internal unsafe static CFileTimeSpan* CopyFileTimeSpan(CFileTimeSpan* self, CFileTimeSpan* span)
    {
        *self = *span;
        return self;
    }
    internal static CStringData* GetStringDataHeader(qs* self)
    {
        // The string data header sits 24 bytes before the character pointer held in the first
        // field, so subtracting 24 locates it.
        return (CStringData*)(*(long*)self - 24L);
    }
    internal static void ThrowInvalidArgument()
    {
        // Passes a fixed error code to cqs.
        cqs(-2147024882);
    }
    internal static void CopyWChars(ushort* pchDest, ulong nDestLen, ushort* pchSrc, int nChars)
    {
        // Converts both lengths from characters to bytes before calling dfs: a 10-character
        // destination becomes 20 bytes.
        dfs(pchDest, nDestLen * 2u, pchSrc, (ulong)nChars * 2u);
    }
    internal static int AddUlongChecked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        // Tests for overflow without overflowing: if the room left above tLeft is smaller than
        // tRight, the sum would wrap; tLeft = ulong.MaxValue - 1 with tRight = 2 is rejected.
        bool flag = ulong.MaxValue - tLeft < tRight;
        int result;
        if (flag)
        {
            result = -2147024362;
        }
        else
        {
            *ptResult = tLeft + tRight;
            result = 0;
        }
        return result;
    }
    internal static int MultiplyUlongChecked(ulong* ptResult, ulong tLeft, ulong tRight)
    {
        // A zero left factor returns 0 directly, which also keeps the division in the check below
        // from dividing by zero.
        bool flag = tLeft == 0u;
        int result;
        if (flag)
        {
            *ptResult = 0u;
            result = 0;
        }
        else
        {
            // When MaxValue / tLeft < tRight, the product exceeds MaxValue; for tLeft = 2^32 the
            // largest accepted tRight is 2^32 - 1.
            if (ulong.MaxValue / tLeft < tRight)
            {
                result = -2147024362;
            }
            else
            {
                *ptResult = tLeft * tRight;
                result = 0;
            }
        }
        return result;
    }
    internal static int AddIntChecked(int* ptResult, int tLeft, int tRight)
    {
        // Same headroom test as AddUlongChecked, against int.MaxValue.
        bool flag = int.MaxValue - tLeft < tRight;
        int result;
        if (flag)
        {
            result = -2147024362;
        }
        else
        {
            *ptResult = tLeft + tRight;
            result = 0;
        }
        return result;
    }
    internal static int AlignUp(int n, uint nAlign)
    {
        // Rounds n up to a multiple of nAlign, which must be a power of two for the mask to be
        // correct: n = 13 with nAlign = 8 gives (13+7) & ~7 = 16, and 16 stays 16.
        return n + (int)nAlign - 1 & ~(int)(nAlign - 1u);
    }
    internal static int AddUIntChecked(uint* ptResult, uint tLeft, uint tRight)
    {
        // Same headroom test, against uint.MaxValue.
        bool flag = uint.MaxValue - tLeft < tRight;
        int result;
        if (flag)
        {
            result = -2147024362;
        }
        else
        {
            *ptResult = tLeft + tRight;
            result = 0;
        }
        return result;
    }
    internal unsafe static bool InitFromBuffer(MultiResImage* self, void* imageBytes, int imageBufferSize, int width, int height, int bitsPerPixel, int stride, int lowSize)
    {
        // Calls run in a fixed order: dgh with the size, then dgi with the pixels and layout, then
        // dgk with lowSize. imageBufferSize is not passed on, and true is returned whatever the
        // calls did.
        dgh(self, 0, width, height);
        dgi(self, 0, imageBytes, width, height, bitsPerPixel, stride);
        dgk(self, lowSize);
        return true;
    }
    internal static bool LoadFromFile(MultiResImage* self, ushort* fileName)
    {
        // The two loaders differ only in the values (2, false) or (3, true) passed to dfz.
        return dfz(self, fileName, 2u, false);
    }
    internal static bool LoadFromFileWithFlag(MultiResImage* self, ushort* filename)
    {
        return dfz(self, filename, 3u, true);
    }
    internal static bool GetFileDimensions(MultiResImage* self, ushort* fileName, int byteOffset, int width, int height, int* widthUsed, int* heightUsed)
    {
        // Forwards to dgf with 0 inserted as the third argument.
        return dgf(self, fileName, 0, byteOffset, width, height, widthUsed, heightUsed);
    }
    internal static int ComputeStrideBytes(int width)
    {
        // Rounds width * 3 bytes up to a multiple of 4: width 5 gives 15, 15 * 0.25 = 3.75,
        // ceiling 4, times 4 = 16.
        return (int)(Math.Ceiling((double)(ulong)(width * 3L) * 0.25) * 4.0);
    }
    internal static void ResetRaList(ra* self)
    {
        // Passes the same pointer to dho as two different views.
        dho((re*)self, (rh*)self);
    }
    internal static bool IsNotEqualRb(rb* self, rb* _Right)
    {
        // List iterators compare only by their stored node pointer.
        return *(long*)self != *(long*)_Right;
    }
    internal static PixelBufferPool.PixelBufferDesc* GetPixelDesc(rb* self)
    {
        // The descriptor sits 32 bytes into the 48-byte node the iterator points to.
        return (PixelBufferPool.PixelBufferDesc*)(*(long*)self + 32L);
    }
    internal static PixelBufferPool.PixelBufferDesc* GetPixelDescAlt(rb* self)
    {
        return (PixelBufferPool.PixelBufferDesc*)(*(long*)self + 32L);
    }
    /// <summary>
    /// Copies only the first pointer-sized field into _Where and returns _Where.
    /// </summary>
    internal static rb* CopyRcToRb(rc* self, rb* _Where)
    {
        *(long*)_Where = *(long*)self;
        return _Where;
    }
    internal static void ResetRcList(rc* self)
    {
        dho((re*)self, (rh*)self);
    }
    /// <summary>
    /// Stores only the node pointer; the list argument is not kept.
    /// </summary>
    internal static rb* InitRbFromNode(rb* self, rd* node, re* list)
    {
        *(rd**)self = node;
        return self;
    }
    internal static PixelBufferPool.PixelBufferDesc* ReturnSamePixelDesc(PixelBufferPool.PixelBufferDesc* self)
    {
        return self;
    }
    internal static bool RbEquals(rb* self, rb* _Right)
    {
        return *(long*)self == *(long*)_Right;
    }
    internal unsafe static rb* ClearRbList(rb* self)
    {
        dhj((rg*)self);
        return self;
    }
    internal unsafe static rg* InitRgFromNode(rg* self, rd* _Pnode, re* _Plist)
    {
        *(rd**)self = _Pnode;
        return self;
    }
    internal static re* AsReFromRc(rc* self)
    {
        return (re*)self;
    }
    internal static rh* AsRhFromRc(rc* self)
    {
        return (rh*)self;
    }
    internal static rh* AsRhFromRj(rj* self)
    {
        return (rh*)self;
    }
    /// <summary>
    /// Sets the first field to the node dhs returns for this list's allocator view.
    /// </summary>
    internal static void InitRcHead(rc* self)
    {
        *(rd**)self = dhs((rh*)self);
    }
    internal static PixelBufferPool.PixelBufferDesc* ReturnSamePixelDescAlt(PixelBufferPool.PixelBufferDesc* self)
    {
        return self;
    }
    internal static re* ReturnSameRe(re* self)
    {
        return self;
    }
    internal static rd* AllocateListNodes(rh* self, ulong _Count)
    {
        // 384307168202282325 is ulong.MaxValue / 48 rounded down, so count * 48 cannot wrap.
        if (_Count > 384307168202282325u)
        {
            cpy();
        }
        ulong num = _Count * 48u;
        // Zero nodes give null; 86 or more nodes (4128 bytes) use cpz, while 85 nodes (4080 bytes)
        // still use new.
        return (rd*)((num >= 4096) ? cpz(num) : ((num == 0u) ? null : @new(num)));
    }
    internal static void FreeListNode(rh* _Al, rd* _Ptr)
    {
        // Frees a single node as a 48-byte block, the node size AllocateListNodes uses.
        delete(_Ptr, 48u);
    }
    internal static ri* ReturnSameRi(ri* self)
    {
        return self;
    }
    internal static void AssignListNodeRef(rd** _Obj, rd** source)
    {
        *_Obj = *source;
    }
    internal static ulong ComputeListNodeBytes(ulong _Count)
    {
        // Same guard as AllocateListNodes, then returns the byte size for the count.
        if (_Count > 384307168202282325u)
        {
            cpy();
        }
        return _Count * 48u;
    }
    internal unsafe static void ClearRmList(rm* self)
    {
        // Both this and ClearRqList hand the list to dik through the same view.
        dik((rn*)self);
    }
    internal static rh* ReturnSameRh(rh* self)
    {
        return self;
    }
    internal static PixelBufferPool.PixelBufferDesc* ReturnSamePixelDescTwo(PixelBufferPool.PixelBufferDesc* self)
    {
        return self;
    }
    internal unsafe static void ClearRqList(rq* self)
    {
        dik((rn*)self);
    }
    internal static ulong GetMaxListNodes(rc* self)
    {
        return 384307168202282325u;
    }
    internal static rh* AsRhFromRcView(rc* self)
    {
        return (rh*)self;
    }
    internal static ulong GetMaxListNodesRh(rh* allocator)
    {
        return 384307168202282325u;
    }
    internal static rh* AsRhFromRjView(rj* self)
    {
        return (rh*)self;
    }
    internal static PixelBufferPool.PixelBufferDesc* ReturnSamePixelDescThree(PixelBufferPool.PixelBufferDesc* self)
    {
        return self;
    }
    internal static rd* ExchangeListNodePointer(rd** self, rd** _New_val)
    {
        // Swaps in the new node and returns the previous one.
        rd* value = *self;
        *self = *_New_val;
        return value;
    }
    internal static void FreeListNodeAlt(rh* _Al, rd* _Ptr)
    {
        delete(_Ptr, 48u);
    }
    internal static void ResetListNodeRef(rd** _Obj)
    {
    }
    internal static rd** ReturnSameListNodeRef(rd** self)
    {
        return self;
    }
    internal unsafe static void* GetVoidPtrListNodeRef(rd** _It)
    {
        return _It;
    }
    internal static rd** ReturnSameListNodeRefAlt(rd** self)
    {
        return self;
    }
    internal static PixelBufferPool.PixelBufferDesc* ReturnSamePixelDescFour(PixelBufferPool.PixelBufferDesc* self)
    {
        return self;
    }
    internal static void ClearPixelDescNode(rh* allocator, PixelBufferPool.PixelBufferDesc* _Ptr)
    {
    }
    /// <summary>
    /// Same swap as ExchangeListNodePointer, with the new value given untyped.
    /// </summary>
    internal static rd* ExchangeListNodePointerAlt(rd** self, void** _New_val)
    {
        rd* value = *self;
        *self = (rd*)(*_New_val);
        return value;
    }
    internal static re* AsReFromRcView(rc* self)
    {
        return (re*)self;
    }
    internal static ri* AsRiFromRc(rc* self)
    {
        return (ri*)self;
    }
    internal static ri* AsRiFromRk(rk* self)
    {
        return (ri*)self;
    }
    internal unsafe static void AssignListNodeRefAlt(rd** _Obj, rd** source)
    {
        *_Obj = *source;
    }
    internal unsafe static rd** ReturnSameListNodeRefTwo(rd** self)
    {
        return self;
    }
    internal unsafe static re* ReturnSameReAlt(re* self)
    {
        return self;
    }
    internal unsafe static void* GetVoidPtrPixelDesc(PixelBufferPool.PixelBufferDesc* _It)
    {
        return _It;
    }
    internal unsafe static rd** ReturnSameListNodeRefThree(rd** self)
    {
        return self;
    }
    internal static void delete(void* pointer, void* place, ax.__clr_placement_new_t tag)
    {
    }
    internal static void* PlacementNew(ulong size, void* _Where, ax.__clr_placement_new_t tag)
    {
        return _Where;
    }
    internal static void RegisterVgShutdownHandler()
    {
        // Hands the address of dkg to _atexit_m for module exit.
        _atexit_m(&dkg);
    }
    internal static uint* GetUIntAt(ValueRecord* self, ulong _Pos)
    {
        // Elements are 4 bytes apart from the array pointer in the first field: position 10 is 40
        // bytes in. No bounds check is made.
        return (uint*)(*(long*)self + (long)_Pos * 4L);
    }
    internal static void PushUIntBack(ValueRecord* self, uint* _Val)
    {
        dko(self, _Val);
    }
    internal static void ClearUIntVector(ValueRecord* self)
    {
        dku(self);
    }
    internal static vh* AsVhFromVg(ValueRecord* self)
    {
        return (vh*)self;
    }
    internal static void ClearUIntRange(ValueRecord* self, uint* first, uint* last)
    {
    }
    internal static vh* AsVhFromVi(vi* self)
    {
        return (vh*)self;
    }
    internal static void ClearUIntRangeAlt(ValueRecord* self, uint* _First, uint* _Last)
    {
    }
    internal static uint* ReturnSameUInt(uint* self)
    {
        return self;
    }
    internal static uint* ReturnSameUIntPtr(uint* self)
    {
        return self;
    }
    internal unsafe static void AssignUInt(vh* allocator, uint* _Ptr, uint* _Val)
    {
        *_Ptr = *_Val;
    }
    internal static void ClearUIntRangeWithAlloc(uint* _First, uint* _Last, vh* _Al)
    {
    }
    /// <summary>
    /// Copies the range into _Dest through dlr with the record viewed as its allocator; the Result
    /// variant returns dlr's value.
    /// </summary>
    internal static void UninitializedCopyUInts(ValueRecord* self, uint* _First, uint* _Last, uint* _Dest)
    {
        dlr(_First, _Last, _Dest, (vh*)self);
    }
    internal static uint* UninitializedCopyUIntsResult(ValueRecord* self, uint* _First, uint* _Last, uint* _Dest)
    {
        return dlr(_First, _Last, _Dest, (vh*)self);
    }
    internal static ulong GetMaxUIntCount(ValueRecord* self)
    {
        // ulong.MaxValue / 4 rounded down, the most 4-byte values whose total size fits in 64
        // bits.
        return 4611686018427387903u;
    }
    internal static uint* AllocateUInts(vh* self, ulong _Count)
    {
        // The guard runs before multiplying, so count * 4 cannot wrap.
        if (_Count > 4611686018427387903u)
        {
            cpy();
        }
        ulong num = _Count * 4u;
        // Zero values give null; 1024 or more values (4096 bytes) use cpz, fewer use new.
        return (uint*)((num >= 4096) ? cpz(num) : ((num == 0u) ? null : @new(num)));
    }
    internal static vh* ReturnSameVh(vh* self)
    {
        return self;
    }
    internal static vh* AsVhFromVgView(ValueRecord* self)
    {
        return (vh*)self;
    }
    internal static void UninitializedCopyUIntsTagged(ValueRecord* self, uint* _First, uint* _Last, uint* _Dest, iq tag)
    {
        dlr(_First, _Last, _Dest, (vh*)self);
    }
    internal static ulong GetMaxUIntCountVh(vh* allocator)
    {
        return 4611686018427387903u;
    }
    internal static vh* AsVhFromViView(vi* self)
    {
        return (vh*)self;
    }
    internal static void* GetVoidPtrUInt(uint* _It)
    {
        return _It;
    }
    internal static uint* DereferenceUIntPtr(uint** self)
    {
        return *self;
    }
    internal static ulong ComputeUIntBytes(ulong _Count)
    {
        // Same guard as AllocateUInts, then returns the byte size for the count.
        if (_Count > 4611686018427387903u)
        {
            cpy();
        }
        return _Count * 4u;
    }
    internal static void ClearVlState(vl* self)
    {
    }
    internal static uint* ReturnSameUIntArg(uint* self)
    {
        return self;
    }
    /// <summary>
    /// Reads the element pointer stored at self, like DereferenceUIntPtr.
    /// </summary>
    internal static uint* DereferenceUIntPtrAlt(uint** self)
    {
        return *self;
    }
    internal static uint* ReturnSameUIntArgAlt(uint* self)
    {
        return self;
    }
}
