/*
 * Gathers static helpers for native interop: it builds and queries an asset type registry, works
 * at pointer level on container nodes, iterators and tuple slots, sizes and frees native blocks,
 * and wraps COM and Win32 calls. InitializeAssetTypeRegistry stores the constructed registry in
 * the shared acb field, and GetAssetTypeRegistry hands that field back. The Has, Count and At
 * queries take a registry pointer and pass one of three options (Service, Asset or Bin) on to cdv,
 * cdl or cdm. Many node and iterator helpers treat the first 8 bytes of a structure as a stored
 * pointer, then copy, compare or exchange it, or offset it by 32 bytes. The allocators share one
 * rule: guard the element count against ulong overflow, send blocks of 4096 bytes or more to cpz
 * and smaller nonzero blocks to @new, and return null for zero.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ATL;

internal partial class Module1
{
    /// <summary>
    /// Turns a negative HRESULT into a thrown .NET exception through Marshal.ThrowExceptionForHR.
    /// Zero and positive codes return silently, so a success code other than zero, such as 1, is
    /// not treated as a failure.
    /// </summary>
    internal static void ThrowIfFailed(int hr)
    {
        if (hr < 0)
        {
            global::System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
        }
    }

    /// <summary>
    /// Forwards the notification unchanged to ccj. The wrapper pointer, reason code and parameter
    /// are not read or checked here.
    /// </summary>
    internal unsafe static void OnAssetDbNotification(global::Braveren.TaltaNia.AssetDb.AssetDbNotificationWrapper* notificationWrapper, uint dwReason, void* lpParam)
    {
        ccj(notificationWrapper, dwReason, lpParam);
    }

    /// <summary>
    /// Ordering predicate for registry name keys: it returns true only when cen reports a negative
    /// result for left against right. Equal keys therefore give false in both directions, as a
    /// strict ordering needs. The first argument is not used.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsTypeNameLess(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless* c, global::std.cs* left, global::std.cs* right)
    {
        return cen(left, right) < 0;
    }

    internal unsafe static void InitializeAssetTypeRegistry(ushort* assetTypeRegDir, ushort* dataFile)
    {
        global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* ptr;
        global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* ptr2 = (global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry*)@new(72uL);
        bool flag = false;
        // flag turns true only after cdb returns. If cdb throws, the finally block still sees
        // false and gives the block back to delete with the same 72-byte size, so a failed
        // construction does not keep the memory. The exception also skips the final assignment, so
        // acb keeps its previous value.
        try
        {
            if (ptr2 != null)
            {
                ptr = cdb(ptr2, assetTypeRegDir, dataFile);
                flag = true;
            }
            else
            {
                // A null block from @new is recorded as a null registry instead of being
                // constructed into.
                ptr = null;
                flag = true;
            }
        }
        finally
        {
            if (!flag)
            {
                delete(ptr2, 72uL);
            }
        }
        acb = ptr;
    }

    /// <summary>
    /// Returns whatever InitializeAssetTypeRegistry last stored in acb, with no null check.
    /// </summary>
    internal unsafe static global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* GetAssetTypeRegistry()
    {
        return acb;
    }

    /// <summary>
    /// The Reset helpers pass one address twice, reinterpreted as two pointer types, to cgy, cgv or
    /// cgr. No offset is added, so both views start at the first byte of c.
    /// </summary>
    internal unsafe static void ResetFirstPair(global::std.ey* c)
    {
        cgy((global::std.fi*)c, (global::std.fq*)c);
    }

    internal unsafe static void ResetSecondPair(global::std.ez* c)
    {
        cgv((global::std.fn*)c, (global::std.fo*)c);
    }

    internal unsafe static void ResetListNode(global::std.fa* c)
    {
        cgr((global::std.fl*)c, (global::std.fm*)c);
    }

    /// <summary>
    /// The three Has helpers differ only in the option they hand to cdv: HasSystemType uses
    /// Service, HasUserType uses Asset and HasLockedType uses Bin. The type id passes through
    /// unchanged.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasSystemType(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c, uint typeId)
    {
        return cdv(c, typeId, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Service);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasUserType(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c, uint typeId)
    {
        return cdv(c, typeId, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Asset);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool HasLockedType(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c, uint typeId)
    {
        return cdv(c, typeId, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Bin);
    }

    /// <summary>
    /// Count and positional lookups come in matching pairs, one pair per option. Each pair gives
    /// the same option to cdl and cdm, so pairing GetSystemTypeCount with GetSystemTypeAt keeps
    /// both calls on Service.
    /// </summary>
    internal unsafe static ulong GetSystemTypeCount(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c)
    {
        return cdl(c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Service);
    }

    internal unsafe static uint GetSystemTypeAt(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c, ulong index)
    {
        return cdm(c, index, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Service);
    }

    internal unsafe static ulong GetUserTypeCount(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c)
    {
        return cdl(c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Asset);
    }

    internal unsafe static uint GetUserTypeAt(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c, ulong index)
    {
        return cdm(c, index, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Asset);
    }

    internal unsafe static ulong GetLockedTypeCount(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c)
    {
        return cdl(c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Bin);
    }

    internal unsafe static uint GetLockedTypeAt(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry* c, ulong index)
    {
        return cdm(c, index, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption.UAssetTypeOption_Bin);
    }

    /// <summary>
    /// Reads the pointer stored in the first 8 bytes of c and returns the address 32 bytes past it.
    /// A stored value of 0x1000 yields 0x1020. Nothing is checked, so an empty slot yields address
    /// 32.
    /// </summary>
    internal unsafe static global::std.fc* GetHeaderNode(global::std.fb* c)
    {
        return (global::std.fc*)(*(long*)c + 32L);
    }

    /// <summary>
    /// Compares only the first 8 bytes of each argument, which hold the stored pointers. The rest
    /// of each structure is ignored.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsIteratorNotEqual(global::std.fd* c, global::std.fd* _Right)
    {
        return !(*(long*)c == *(long*)_Right);
    }

    /// <summary>
    /// Applies the same 32-byte offset from the stored pointer as GetHeaderNode, reading the
    /// pointer from an fd instead of an fb.
    /// </summary>
    internal unsafe static global::std.fc* GetHeaderNodeOf(global::std.fd* c)
    {
        return (global::std.fc*)(*(long*)c + 32L);
    }

    /// <summary>
    /// Passes the same address, viewed as fl and as fm, to cgr, just as ResetListNode does.
    /// </summary>
    internal unsafe static void ResetHashNode(global::std.fe* c)
    {
        cgr((global::std.fl*)c, (global::std.fm*)c);
    }

    internal unsafe static void ResetMapNode(global::std.ff* c)
    {
        cgv((global::std.fn*)c, (global::std.fo*)c);
    }

    /// <summary>
    /// Stores the pointer that cgx returns for _Keyval into the first 8 bytes of e, then returns e.
    /// The caller's buffer therefore becomes the result.
    /// </summary>
    internal unsafe static global::std.fd* AssignKeyedIterator(global::std.fg* c, global::std.fd* e, global::std.cs* _Keyval)
    {
        *(long*)e = (long)cgx(c, _Keyval);
        return e;
    }

    internal unsafe static global::std.fb* AssignKeyedNode(global::std.fg* c, global::std.fb* e, global::std.cs* _Keyval)
    {
        *(long*)e = (long)cgx(c, _Keyval);
        return e;
    }

    /// <summary>
    /// Copies only the 8-byte pointer at the start of c into e; nothing past the first word is
    /// copied.
    /// </summary>
    internal unsafe static global::std.fd* CopyIterator(global::std.fg* c, global::std.fd* e)
    {
        *(long*)e = *(long*)c;
        return e;
    }

    internal unsafe static global::std.fb* CopyNode(global::std.fg* c, global::std.fb* e)
    {
        *(long*)e = *(long*)c;
        return e;
    }

    internal unsafe static void ResetTreeHead(global::std.fg* c)
    {
        cgy((global::std.fi*)c, (global::std.fq*)c);
    }

    /// <summary>
    /// Writes A_0 into the first word of c. A_1 is accepted but not stored, and the node link
    /// helper below does the same.
    /// </summary>
    internal unsafe static global::std.fd* SetIteratorNode(global::std.fd* c, global::std.fh* A_0, global::std.fi* A_1)
    {
        *(long*)c = (long)A_0;
        return c;
    }

    internal unsafe static global::std.fb* SetNodeLink(global::std.fb* c, global::std.fh* A_0, global::std.fi* A_1)
    {
        *(long*)c = (long)A_0;
        return c;
    }

    /// <summary>
    /// Release helpers with empty bodies: nothing is freed or reset here.
    /// </summary>
    internal unsafe static void ReleaseNothingCx(global::std.cx* c)
    {
    }

    internal unsafe static void ReleaseNothingDc(global::std.dc* c)
    {
    }

    /// <summary>
    /// Identity helpers return their argument unchanged and never read through it.
    /// </summary>
    internal unsafe static global::std.fc* IdentityPointer(global::std.fc* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.fc* IdentityPointerCopy(global::std.fc* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Applies the same 32-byte offset from the stored pointer as GetHeaderNode.
    /// </summary>
    internal unsafe static global::std.fc* GetNodeEnd(global::std.fb* c)
    {
        return (global::std.fc*)(*(long*)c + 32L);
    }

    /// <summary>
    /// Equality counterpart of IsIteratorNotEqual: for any pair of arguments, exactly one of the
    /// two returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IteratorEquals(global::std.fd* c, global::std.fd* _Right)
    {
        return *(long*)c == *(long*)_Right;
    }

    /// <summary>
    /// Advances c in place by handing it to cfv as an ev, then returns the same pointer so that
    /// calls can be chained.
    /// </summary>
    internal unsafe static global::std.fd* AdvanceIterator(global::std.fd* c)
    {
        cfv((global::std.ev*)c);
        return c;
    }

    /// <summary>
    /// Applies the 32-byte offset again, this time from the pointer held in an iterator.
    /// </summary>
    internal unsafe static global::std.fc* GetIteratorNode(global::std.fd* c)
    {
        return (global::std.fc*)(*(long*)c + 32L);
    }

    /// <summary>
    /// Stores _Pnode in the first word of c; _Plist is ignored.
    /// </summary>
    internal unsafe static global::std.ev* InitializeListIterator(global::std.ev* c, global::std.fh* _Pnode, global::std.fi* _Plist)
    {
        *(long*)c = (long)_Pnode;
        return c;
    }

    /// <summary>
    /// Cast helpers reinterpret the same address as another type without adjusting it, so every
    /// view begins at the same byte.
    /// </summary>
    internal unsafe static global::std.fl* CastToHashMapBase(global::std.fe* c)
    {
        return (global::std.fl*)c;
    }

    internal unsafe static global::std.fm* CastToHashMapTail(global::std.fe* c)
    {
        return (global::std.fm*)c;
    }

    internal unsafe static global::std.fn* CastToMapBase(global::std.ff* c)
    {
        return (global::std.fn*)c;
    }

    internal unsafe static global::std.fo* CastToMapTail(global::std.ff* c)
    {
        return (global::std.fo*)c;
    }

    internal unsafe static global::std.fi* CastToTreeBase(global::std.fg* c)
    {
        return (global::std.fi*)c;
    }

    internal unsafe static global::std.fi* CastToFiFromTree(global::std.fg* c)
    {
        return (global::std.fi*)c;
    }

    internal unsafe static global::std.fq* CastToTreeTail(global::std.fg* c)
    {
        return (global::std.fq*)c;
    }

    internal unsafe static global::std.de* CastToDeBase(global::std.cs* c)
    {
        return (global::std.de*)c;
    }

    /// <summary>
    /// Empty body; the _Bxty storage is left as it is.
    /// </summary>
    internal unsafe static void ReleaseBxty(global::std.dc._Bxty* c)
    {
    }

    internal unsafe static global::std.fm* CastToFmBase(global::std.fr* c)
    {
        return (global::std.fm*)c;
    }

    /// <summary>
    /// Replaces the first word of c with the result of chq, which is computed from c viewed as an
    /// fm.
    /// </summary>
    internal unsafe static void SetHashNodeHead(global::std.fe* c)
    {
        *(long*)c = (long)chq((global::std.fm*)c);
    }

    internal unsafe static global::std.fo* CastToFoBase(global::std.fs* c)
    {
        return (global::std.fo*)c;
    }

    /// <summary>
    /// Uses the same head-setting pattern for the map form, taking its value from chr.
    /// </summary>
    internal unsafe static void SetMapNodeHead(global::std.ff* c)
    {
        *(long*)c = (long)chr((global::std.fo*)c);
    }

    internal unsafe static global::std.fq* CastToFqBase(global::std.fu* c)
    {
        return (global::std.fq*)c;
    }

    /// <summary>
    /// Uses the same head-setting pattern for the tree form, taking its value from chs.
    /// </summary>
    internal unsafe static void SetTreeHead(global::std.fg* c)
    {
        *(long*)c = (long)chs((global::std.fq*)c);
    }

    internal unsafe static global::std.de* CastToDeFromCx(global::std.cx* c)
    {
        return (global::std.de*)c;
    }

    /// <summary>
    /// Takes two arguments and does nothing with them.
    /// </summary>
    internal unsafe static void NoOpCsCompare(global::std.cs* c, global::std.cs* _Right)
    {
    }

    /// <summary>
    /// Copies a single 16-bit unit from _Right to _Left.
    /// </summary>
    internal unsafe static void AssignChar(ushort* _Left, ushort* _Right)
    {
        *_Left = *_Right;
    }

    /// <summary>
    /// _Count is measured in 16-bit units, so memmove receives twice that many bytes; 5 units move
    /// 10 bytes. memmove allows the two ranges to overlap. The destination pointer is returned.
    /// </summary>
    internal unsafe static ushort* MoveChars(ushort* _First1, ushort* _First2, ulong _Count)
    {
        memmove(_First1, _First2, _Count * 2);
        return _First1;
    }

    /// <summary>
    /// Copies the iterator's stored pointer into c; _Off is not used.
    /// </summary>
    internal unsafe static global::std.ev* CopyListIterator(global::std.ev* c, global::std.fd* _It, ulong _Off)
    {
        *(long*)c = *(long*)_It;
        return c;
    }

    internal unsafe static global::std.cs* IdentityCs(global::std.cs* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* IdentityOption(global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.de* IdentityDe(global::std.de* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.fc* IdentityFc(global::std.fc* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.fc* IdentityFcAlt(global::std.fc* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.fl* IdentityFl(global::std.fl* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.fn* IdentityFn(global::std.fn* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.fi* IdentityFi(global::std.fi* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.fi* IdentityFiAlt(global::std.fi* _Val)
    {
        return _Val;
    }

    internal unsafe static void ReleasePointerSlot(ushort** _Obj)
    {
    }

    /// <summary>
    /// Copies the 8-byte pointer held at c into _Obj. The characters it points to are not
    /// duplicated, so both slots then share one buffer.
    /// </summary>
    internal unsafe static void CopyPointerSlot(ushort** _Obj, ushort** c)
    {
        *(long*)_Obj = *(long*)c;
    }

    internal unsafe static ushort* IdentityCharPointer(ushort* _Ptr)
    {
        return _Ptr;
    }

    internal unsafe static global::std.dc* IdentityDc(global::std.dc* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.dc* IdentityDcAlt(global::std.dc* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Copies the first word of c into e and returns e.
    /// </summary>
    internal unsafe static global::std.ev* CopyIteratorToList(global::std.fd* c, global::std.ev* e)
    {
        *(long*)e = *(long*)c;
        return e;
    }

    /// <summary>
    /// Allocates room for _Count elements of 72 bytes each. c is never read.
    /// </summary>
    internal unsafe static global::std.gb* AllocateFmNodes(global::std.fm* c, ulong _Count)
    {
        // 256204778801521550 is the largest count whose byte size still fits in a ulong, since 72
        // times it is 18446744073709551600. Larger counts are routed to cpy before the unchecked
        // multiply.
        if (_Count > 256204778801521550uL)
        {
            cpy();
        }
        ulong num = unchecked(_Count * 72);
        void* ptr;
        // Blocks of 4096 bytes or more go to cpz, smaller nonzero blocks to @new, and zero gives
        // null. For example, 50 elements make 3600 bytes and go to @new, while 57 elements make
        // 4104 bytes and go to cpz.
        if (num >= 4096)
        {
            ptr = cpz(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = null;
        }
        return (global::std.gb*)ptr;
    }

    /// <summary>
    /// Uses the same count bound, 72-byte element size and 4096-byte split as AllocateFmNodes,
    /// typed for fo.
    /// </summary>
    internal unsafe static global::std.gc* AllocateFoNodes(global::std.fo* c, ulong _Count)
    {
        if (_Count > 256204778801521550uL)
        {
            cpy();
        }
        ulong num = unchecked(_Count * 72);
        void* ptr;
        if (num >= 4096)
        {
            ptr = cpz(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = null;
        }
        return (global::std.gc*)ptr;
    }

    /// <summary>
    /// Uses the same count bound, 72-byte element size and 4096-byte split as AllocateFmNodes,
    /// typed for fq.
    /// </summary>
    internal unsafe static global::std.fh* AllocateFqNodes(global::std.fq* c, ulong _Count)
    {
        if (_Count > 256204778801521550uL)
        {
            cpy();
        }
        ulong num = unchecked(_Count * 72);
        void* ptr;
        if (num >= 4096)
        {
            ptr = cpz(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = null;
        }
        return (global::std.fh*)ptr;
    }

    /// <summary>
    /// Returns a fixed limit of long.MaxValue minus one, whatever c is.
    /// </summary>
    internal unsafe static ulong GetMaxCsSize(global::std.cs* c)
    {
        return 9223372036854775806uL;
    }

    internal unsafe static ushort* AllocateCharBuffer(global::std.de* c, ulong _Count)
    {
        if (_Count > long.MaxValue)
        {
            cpy();
        }
        ulong num = unchecked(_Count * 2);
        void* ptr;
        if (num >= 4096)
        {
            ptr = cpz(num);
        }
        else if (num != 0)
        {
            ptr = @new(num);
        }
        else
        {
            ptr = null;
        }
        return (ushort*)ptr;
    }

    internal unsafe static global::std.de* IdentityDeAlt(global::std.de* c)
    {
        return c;
    }

    /// <summary>
    /// Destroy helpers hand c, reinterpreted without any offset, to civ, ciw or cix.
    /// </summary>
    internal unsafe static void DestroyGj(global::std.gj* c)
    {
        civ((global::std.ge*)c);
    }

    internal unsafe static void DestroyGk(global::std.gk* c)
    {
        ciw((global::std.gg*)c);
    }

    internal unsafe static void DestroyGl(global::std.gl* c)
    {
        cix((global::std.gi*)c);
    }

    /// <summary>
    /// These maximum-size helpers return the same 256204778801521550 bound that the 72-byte
    /// allocators enforce. A size check against them therefore matches what allocation accepts.
    /// </summary>
    internal unsafe static ulong GetMaxHashSize(global::std.fe* c)
    {
        return 256204778801521550;
    }

    internal unsafe static ulong GetMaxMapSize(global::std.ff* c)
    {
        return 256204778801521550;
    }

    internal unsafe static ulong GetMaxTreeSize(global::std.fg* c)
    {
        return 256204778801521550;
    }

    internal unsafe static global::std.de* CastToDeFromCs(global::std.cs* c)
    {
        return (global::std.de*)c;
    }

    /// <summary>
    /// Zeroes the first 8 bytes of c and returns c.
    /// </summary>
    internal unsafe static global::std.dc._Bxty* ClearBxty(global::std.dc._Bxty* c)
    {
        *(long*)c = 0;
        return c;
    }

    /// <summary>
    /// Returns long.MaxValue, the same element bound that AllocateCharBuffer checks.
    /// </summary>
    internal unsafe static ulong GetMaxDeSize(global::std.de* A_0)
    {
        return unchecked((ulong)long.MaxValue);
    }

    internal unsafe static global::std.fm* CastToFmFromHash(global::std.fe* c)
    {
        return (global::std.fm*)c;
    }

    internal unsafe static ulong GetMaxFmSize(global::std.fm* A_0)
    {
        return 256204778801521550;
    }

    internal unsafe static global::std.fo* CastToFoFromMap(global::std.ff* c)
    {
        return (global::std.fo*)c;
    }

    internal unsafe static ulong GetMaxFoSize(global::std.fo* A_0)
    {
        return 256204778801521550;
    }

    internal unsafe static global::std.fq* CastToFqFromTree(global::std.fg* c)
    {
        return (global::std.fq*)c;
    }

    internal unsafe static ulong GetMaxFqSize(global::std.fq* A_0)
    {
        return 256204778801521550;
    }

    internal unsafe static global::std.de* CastToDeFromCxAlt(global::std.cx* c)
    {
        return (global::std.de*)c;
    }

    internal unsafe static global::std.fm* CastToFmFromFr(global::std.fr* c)
    {
        return (global::std.fm*)c;
    }

    internal unsafe static global::std.fo* CastToFoFromFs(global::std.fs* c)
    {
        return (global::std.fo*)c;
    }

    internal unsafe static global::std.fq* CastToFqFromFu(global::std.fu* c)
    {
        return (global::std.fq*)c;
    }

    internal unsafe static global::std.fd* IdentityIterator(global::std.fd* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.ev* IdentityListIterator(global::std.ev* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.cs* IdentityCsAlt(global::std.cs* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the pointer e itself in the first 8 bytes of c and returns c. The slot keeps a
    /// reference, not a copy of the pointee.
    /// </summary>
    internal unsafe static global::BinaryToken* SetTupleFirst(global::BinaryToken* c, global::std.cs* e)
    {
        *(long*)c = (long)e;
        return c;
    }

    internal unsafe static global::NativeRef* IdentityGr(global::NativeRef* c)
    {
        return c;
    }

    /// <summary>
    /// Passes the block to delete with a size argument of 72 bytes. The fo and fq versions below do
    /// the same.
    /// </summary>
    internal unsafe static void FreeFmNodes(global::std.fm* _Al, global::std.gb* _Ptr)
    {
        void* ptr = (void*)_Ptr;
        delete(ptr, 72uL);
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* IdentityOptionAlt(global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores the option pointer in the first word of c, as a reference to the caller's option
    /// rather than a copy of its value.
    /// </summary>
    internal unsafe static global::BinaryKey* SetTupleOption(global::BinaryKey* c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* e)
    {
        *(long*)c = (long)e;
        return c;
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* IdentityOptionAltTwo(global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.gu* SetTupleOptionAlt(global::std.gu* c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* e)
    {
        *(long*)c = (long)e;
        return c;
    }

    internal unsafe static void FreeFoNodes(global::std.fo* _Al, global::std.gc* _Ptr)
    {
        void* ptr = (void*)_Ptr;
        delete(ptr, 72uL);
    }

    internal unsafe static void FreeFqNodes(global::std.fq* _Al, global::std.fh* _Ptr)
    {
        void* ptr = (void*)_Ptr;
        delete(ptr, 72uL);
    }

    /// <summary>
    /// Returns the pointer to the smaller value: when *_Right is at least *_Left it returns _Left.
    /// For values 3 and 5 it returns the pointer to 3, and on a tie _Left is returned.
    /// </summary>
    internal unsafe static ulong* MaxUlongPointer(ulong* _Left, ulong* _Right)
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

    internal unsafe static global::std.de* IdentityDeAltTwo(global::std.de* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless* IdentityTypeName(global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.fp* IdentityFp(global::std.fp* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void CopyPointerSlotAlt(ushort** _Obj, ushort** c)
    {
        *(long*)_Obj = *(long*)c;
    }

    internal unsafe static ushort** IdentityPointerSlot(ushort** _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Returns the slot's own address as void*, not the pointer stored in it.
    /// </summary>
    internal unsafe static void* PointerSlotToVoid(ushort** _It)
    {
        return _It;
    }

    internal unsafe static ushort** IdentityPointerSlotAlt(ushort** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Copy-slot helpers move one 8-byte pointer from c into _Obj; the pointees are left untouched.
    /// </summary>
    internal unsafe static void CopySlotGb(global::std.gb** _Obj, global::std.gb** c)
    {
        *(long*)_Obj = *(long*)c;
    }

    internal unsafe static void CopySlotGc(global::std.gc** _Obj, global::std.gc** c)
    {
        *(long*)_Obj = *(long*)c;
    }

    internal unsafe static void CopySlotFh(global::std.fh** _Obj, global::std.fh** c)
    {
        *(long*)_Obj = *(long*)c;
    }

    internal unsafe static void ReleaseSlotFh(global::std.fh** _Obj)
    {
    }

    /// <summary>
    /// Stores the pointer held at _New_val into _Val and returns the old one, so the caller takes
    /// over the previous pointer. If _Val holds A and _New_val holds B, _Val ends up holding B and
    /// A is returned.
    /// </summary>
    internal unsafe static global::std.fh* ExchangeSlotFh(global::std.fh** _Val, void** _New_val)
    {
        long num = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (global::std.fh*)num;
    }

    internal unsafe static void ReleaseSlotGc(global::std.gc** _Obj)
    {
    }

    internal unsafe static global::std.gw* IdentityGw(global::std.gw* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.gc* ExchangeSlotGc(global::std.gc** _Val, void** _New_val)
    {
        long num = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (global::std.gc*)num;
    }

    internal unsafe static void ReleaseSlotGb(global::std.gb** _Obj)
    {
    }

    internal unsafe static global::std.gx* IdentityGx(global::std.gx* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.gb* ExchangeSlotGb(global::std.gb** _Val, void** _New_val)
    {
        long num = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (global::std.gb*)num;
    }

    /// <summary>
    /// Standalone form of the 72-byte size rule: counts above 256204778801521550 go to cpy, and
    /// other counts return _Count * 72, so 3 gives 216.
    /// </summary>
    internal static ulong GetMaxByteCount72(ulong _Count)
    {
        if (_Count > 256204778801521550uL)
        {
            cpy();
        }
        return unchecked(_Count * 72);
    }

    /// <summary>
    /// Standalone form of the 2-byte size rule: counts above long.MaxValue go to cpy, and other
    /// counts return _Count * 2, so 7 gives 14.
    /// </summary>
    internal static ulong GetMaxByteCountTwo(ulong _Count)
    {
        if (_Count > long.MaxValue)
        {
            cpy();
        }
        return unchecked(_Count * 2);
    }

    internal unsafe static global::std.fl* CastToFlFromHash(global::std.fe* c)
    {
        return (global::std.fl*)c;
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless* CastToTypeNameFromHash(global::std.fe* c)
    {
        return (global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless*)c;
    }

    internal unsafe static global::std.fm* IdentityFm(global::std.fm* c)
    {
        return c;
    }

    /// <summary>
    /// Orders two options by their underlying values; c is not read.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsOptionLess(global::std.fp* c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _Left, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _Right)
    {
        return *_Left < *_Right;
    }

    internal unsafe static global::std.fn* CastToFnFromMap(global::std.ff* c)
    {
        return (global::std.fn*)c;
    }

    internal unsafe static global::std.fp* CastToFpFromMap(global::std.ff* c)
    {
        return (global::std.fp*)c;
    }

    internal unsafe static global::std.fo* IdentityFo(global::std.fo* c)
    {
        return c;
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless* CastToTypeNameFromTree(global::std.fg* c)
    {
        return (global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless*)c;
    }

    internal unsafe static global::std.fq* IdentityFq(global::std.fq* c)
    {
        return c;
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless* CastToTypeNameFromFy(global::std.fy* c)
    {
        return (global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless*)c;
    }

    internal unsafe static global::std.fp* CastToFpFromFz(global::std.fz* c)
    {
        return (global::std.fp*)c;
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless* CastToTypeNameFromGa(global::std.ga* c)
    {
        return (global::Braveren.TaltaNia.AssetDb.CAssetTypeRegistry.stringless*)c;
    }

    internal unsafe static global::std.ev* IdentityEv(global::std.ev* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.cs* CastToCsFromGx(global::std.gx* _Val)
    {
        return (global::std.cs*)_Val;
    }

    internal unsafe static global::std.gb** IdentityGbSlot(global::std.gb** _Arg)
    {
        return _Arg;
    }

    internal unsafe static bool* IdentityBool(bool* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Stores _This_arg in the first word of c, exactly as SetTupleFirst does.
    /// </summary>
    internal unsafe static global::BinaryToken* SetTupleCs(global::BinaryToken* c, global::std.cs* _This_arg)
    {
        *(long*)c = (long)_This_arg;
        return c;
    }

    internal unsafe static global::std.piecewise_construct_t* IdentityPiecewise(global::std.piecewise_construct_t* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::BinaryToken* IdentityGq(global::BinaryToken* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::NativeRef* IdentityGrAlt(global::NativeRef* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void CopySlotGbAlt(global::std.gb** _Obj, global::std.gb** c)
    {
        *(long*)(void*)_Obj = *(long*)c;
    }

    internal unsafe static global::std.gb** IdentityGbSlotAlt(global::std.gb** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Performs the same exchange as ExchangeSlotGb, with the new value passed as a typed slot
    /// instead of void**.
    /// </summary>
    internal unsafe static global::std.gb* ExchangeSlotGbAlt(global::std.gb** _Val, global::std.gb** _New_val)
    {
        long num = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (global::std.gb*)num;
    }

    internal unsafe static global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* CastToOptionFromGw(global::std.gw* _Val)
    {
        return (global::Braveren.TaltaNia.AssetDb.UAssetTypeOption*)_Val;
    }

    internal unsafe static global::std.gc** IdentityGcSlot(global::std.gc** _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::BinaryKey* SetTupleOptionFromT(global::BinaryKey* c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _This_arg)
    {
        *(long*)c = (long)_This_arg;
        return c;
    }

    internal unsafe static global::BinaryKey* IdentityGt(global::BinaryKey* _Arg)
    {
        return _Arg;
    }

    internal unsafe static void CopySlotGcAlt(global::std.gc** _Obj, global::std.gc** c)
    {
        *(long*)(void*)_Obj = *(long*)c;
    }

    internal unsafe static global::std.gc** IdentityGcSlotAlt(global::std.gc** _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.gu* SetTupleOptionFromU(global::std.gu* c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _This_arg)
    {
        *(long*)c = (long)_This_arg;
        return c;
    }

    internal unsafe static global::std.gu* IdentityGu(global::std.gu* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.gc* ExchangeSlotGcAlt(global::std.gc** _Val, global::std.gc** _New_val)
    {
        long num = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (global::std.gc*)num;
    }

    internal unsafe static global::std.cs* CastToCsFromFc(global::std.fc* _Val)
    {
        return (global::std.cs*)_Val;
    }

    internal unsafe static global::std.fh** IdentityFhSlot(global::std.fh** _Arg)
    {
        return _Arg;
    }

    internal unsafe static void CopySlotFhAlt(global::std.fh** _Obj, global::std.fh** c)
    {
        *(long*)(void*)_Obj = *(long*)c;
    }

    internal unsafe static global::std.fh** IdentityFhSlotAlt(global::std.fh** _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.fh* ExchangeSlotFhAlt(global::std.fh** _Val, global::std.fh** _New_val)
    {
        long num = *(long*)_Val;
        *(long*)_Val = *(long*)_New_val;
        return (global::std.fh*)num;
    }

    internal unsafe static ushort** IdentityPointerSlotTwo(ushort** _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.gb** IdentityGbSlotThree(global::std.gb** _Val)
    {
        return _Val;
    }

    internal unsafe static void* SlotGbToVoid(global::std.gb** _It)
    {
        return _It;
    }

    internal unsafe static global::std.gc** IdentityGcSlotThree(global::std.gc** _Val)
    {
        return _Val;
    }

    internal unsafe static void* SlotGcToVoid(global::std.gc** _It)
    {
        return _It;
    }

    internal unsafe static global::std.fh** IdentityFhSlotThree(global::std.fh** _Val)
    {
        return _Val;
    }

    internal unsafe static void* SlotFhToVoid(global::std.fh** _It)
    {
        return _It;
    }

    internal unsafe static global::std.fl* IdentityFlAlt(global::std.fl* _Val)
    {
        return _Val;
    }

    internal unsafe static global::std.fn* IdentityFnAlt(global::std.fn* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Construct helpers store _This_arg in the first word of c. The tag argument carries no data
    /// and is ignored.
    /// </summary>
    internal unsafe static global::BinaryToken* ConstructTupleCs(global::BinaryToken* c, global::std._Exact_args_t __unnamed000, global::std.cs* _This_arg)
    {
        *(long*)c = (long)_This_arg;
        return c;
    }

    internal unsafe static void* SlotGxToVoid(global::std.gx* _It)
    {
        return _It;
    }

    internal unsafe static global::std.gb** IdentityGbSlotFour(global::std.gb** _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::BinaryKey* ConstructTupleOption(global::BinaryKey* c, global::std._Exact_args_t __unnamed000, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _This_arg)
    {
        *(long*)c = (long)_This_arg;
        return c;
    }

    internal unsafe static void* SlotGwToVoid(global::std.gw* _It)
    {
        return _It;
    }

    internal unsafe static global::std.gc** IdentityGcSlotFour(global::std.gc** _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.gu* ConstructTupleOptionAlt(global::std.gu* c, global::std._Exact_args_t __unnamed000, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _This_arg)
    {
        *(long*)c = (long)_This_arg;
        return c;
    }

    internal unsafe static void* SlotFcToVoid(global::std.fc* _It)
    {
        return _It;
    }

    internal unsafe static global::std.fh** IdentityFhSlotFour(global::std.fh** _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Returns c without writing to it, so the memory at c keeps whatever it held.
    /// </summary>
    internal unsafe static global::NativeRef* ConstructGr(global::NativeRef* c, global::std._Exact_args_t A_0)
    {
        return c;
    }

    /// <summary>
    /// Stores the pointer _Arg, not the value it points to, in the first word of c.
    /// </summary>
    internal unsafe static global::std.hb* SetHbFromCs(global::std.hb* c, global::std.cs* _Arg)
    {
        *(long*)c = (long)_Arg;
        return c;
    }

    /// <summary>
    /// Reads back the pointer that SetTupleFirst, SetTupleCs or ConstructTupleCs place in the first
    /// word of a BinaryToken.
    /// </summary>
    internal unsafe static global::std.cs* GetTupleCs(global::BinaryToken* _Tuple)
    {
        return (global::std.cs*)(*(long*)_Tuple);
    }

    internal unsafe static global::std.hc* SetHcFromOption(global::std.hc* c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _Arg)
    {
        *(long*)c = (long)_Arg;
        return c;
    }

    /// <summary>
    /// Reads back the option pointer that SetTupleOption, SetTupleOptionFromT or
    /// ConstructTupleOption place in the first word of a BinaryKey.
    /// </summary>
    internal unsafe static global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* GetTupleOption(global::BinaryKey* _Tuple)
    {
        return (global::Braveren.TaltaNia.AssetDb.UAssetTypeOption*)(*(long*)_Tuple);
    }

    internal unsafe static global::std.hd* SetHdFromOption(global::std.hd* c, global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* _Arg)
    {
        *(long*)c = (long)_Arg;
        return c;
    }

    /// <summary>
    /// Reads back the option pointer held in the first word of a gu, as written by
    /// SetTupleOptionAlt, SetTupleOptionFromU or ConstructTupleOptionAlt.
    /// </summary>
    internal unsafe static global::Braveren.TaltaNia.AssetDb.UAssetTypeOption* GetTupleOptionAlt(global::std.gu* _Tuple)
    {
        return (global::Braveren.TaltaNia.AssetDb.UAssetTypeOption*)(*(long*)_Tuple);
    }

    internal unsafe static global::BinaryToken* IdentityGqAlt(global::BinaryToken* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::BinaryKey* IdentityGtAlt(global::BinaryKey* _Arg)
    {
        return _Arg;
    }

    internal unsafe static global::std.gu* IdentityGuAlt(global::std.gu* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Placement form: no memory is obtained. The given address comes back as is, and the size and
    /// tag are ignored.
    /// </summary>
    internal unsafe static void* PlacementNew(ulong __unnamed000, void* _Where, an.__clr_placement_new_t __unnamed002)
    {
        return _Where;
    }

    /// <summary>
    /// Assignment that returns c without copying anything from A_0.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal unsafe static global::NativeRef* AssignGr(global::NativeRef* c, global::NativeRef* A_0)
    {
        return c;
    }

    internal static long GetLongMax()
    {
        return long.MaxValue;
    }

    /// <summary>
    /// Returns the pointer to the larger value, with _Left winning ties. For values 8 and 2 it
    /// returns _Left.
    /// </summary>
    internal unsafe static ulong* MaxUlongPointerAlt(ulong* _Left, ulong* _Right)
    {
        ulong* result;
        if (*_Left >= *_Right)
        {
            result = _Left;
        }
        else
        {
            result = _Right;
        }
        return result;
    }

    internal unsafe static void* AllocateBytes(ulong _Bytes)
    {
        return @new(_Bytes);
    }

    internal unsafe static void* AllocateBytesChecked(ulong _Bytes)
    {
        if (_Bytes >= 4096)
        {
            return cpz(_Bytes);
        }
        if (_Bytes != 0)
        {
            return @new(_Bytes);
        }
        return null;
    }

    /// <summary>
    /// Always returns null, whatever c holds.
    /// </summary>
    internal unsafe static global::std._Container_base0* NullContainerBase(global::std._Iterator_base0* c)
    {
        return null;
    }

    /// <summary>
    /// Returns _Where unchanged; _Size is ignored.
    /// </summary>
    internal unsafe static void* PlacementNewAlt(ulong _Size, void* _Where)
    {
        return _Where;
    }

    internal unsafe static global::std._Zero_then_variadic_args_t* IdentityZeroThen(global::std._Zero_then_variadic_args_t* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// No-op helpers: these bodies do nothing with their container, iterator, allocator or proxy
    /// arguments.
    /// </summary>
    internal unsafe static void NoOpContainerSwap(global::std._Container_base0* c, global::std._Container_base0* A_0)
    {
    }

    internal static ulong IdentityLength(ulong _Len)
    {
        return _Len;
    }

    internal unsafe static void NoOpContainer(global::std._Container_base0* c)
    {
    }

    internal unsafe static void NoOpIterator(global::std._Iterator_base0* c, void* A_0)
    {
    }

    internal unsafe static void NoOpContainerAlloc(global::std._Container_base0* c, global::std._Fake_allocator* A_0)
    {
    }

    internal unsafe static void NoOpProxy(global::std._Fake_proxy_ptr_impl* c)
    {
    }

    /// <summary>
    /// Returns c; neither A_0 nor A_1 is stored.
    /// </summary>
    internal unsafe static global::std._Fake_proxy_ptr_impl* ProxyInit(global::std._Fake_proxy_ptr_impl* c, global::std._Fake_allocator* A_0, global::std._Container_base0* A_1)
    {
        return c;
    }

    /// <summary>
    /// Raises the exception with an argument count of 0 and a null argument array, so only the code
    /// and flags reach the handler.
    /// </summary>
    internal unsafe static void RaiseSehException(uint dwExceptionCode, uint dwExceptionFlags)
    {
        RaiseException(dwExceptionCode, dwExceptionFlags, 0u, null);
    }

    /// <summary>
    /// Writes hr into the first 4 bytes of c and returns c.
    /// </summary>
    internal unsafe static global::ATL.CAtlException* SetAtlExceptionHr(global::ATL.CAtlException* c, int hr)
    {
        *(int*)c = hr;
        return c;
    }

    internal unsafe static void NoOpCriticalSection(global::ATL.CComCriticalSection* c)
    {
    }

    /// <summary>
    /// Hands c to dpt as a critical section with two zero arguments and treats a zero result as
    /// failure. The last Win32 error is then mapped to an HRESULT: values that are zero or negative
    /// as an int pass through unchanged, and others keep their low 16 bits under 0x80070000, so
    /// error 8 becomes 0x80070008. Success returns 0.
    /// </summary>
    internal unsafe static int EnterCriticalSectionHr(global::ATL.CComCriticalSection* c)
    {
        int result = 0;
        if (dpt((_RTL_CRITICAL_SECTION*)c, 0u, 0u) == 0)
        {
            uint lastError = GetLastError();
            int num;
            if ((int)lastError <= 0)
            {
                num = (int)lastError;
            }
            else
            {
                num = (int)(lastError & 65535u | 0x80070000u);
            }
            result = num;
        }
        return result;
    }

    /// <summary>
    /// Calls DeleteCriticalSection and always returns 0.
    /// </summary>
    internal unsafe static int DeleteCriticalSectionHr(global::ATL.CComCriticalSection* c)
    {
        DeleteCriticalSection((_RTL_CRITICAL_SECTION*)c);
        return 0;
    }

    /// <summary>
    /// Returns null for a null BSTR. Otherwise SysAllocStringByteLen makes a new string of the same
    /// byte length, so embedded nulls and odd byte counts survive the copy. The caller owns the new
    /// string.
    /// </summary>
    internal unsafe static ushort* CopyBstr(global::ATL.CComBSTR* c)
    {
        long num = *(long*)c;
        if (num == 0)
        {
            return null;
        }
        if (num != 0)
        {
            return SysAllocStringByteLen((sbyte*)(*(long*)c), SysStringByteLen((ushort*)(*(long*)c)));
        }
        return SysAllocStringByteLen(null, 0u);
    }

    /// <summary>
    /// Returns true only for a null pointer; an allocated zero-length string does not count as
    /// empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal unsafe static bool IsBstrEmpty(global::ATL.CComBSTR* c)
    {
        return *(long*)c == 0;
    }

    /// <summary>
    /// Calls VariantCopy with c as the destination and returns its HRESULT unchanged.
    /// </summary>
    internal unsafe static int CopyVariant(global::ATL.CComVariant* c, global::tagVARIANT* pSrc)
    {
        return VariantCopy((tagVARIANT*)c, pSrc);
    }

    /// <summary>
    /// Moves ownership: h's value goes to c and h is zeroed, so afterward only c holds the handle.
    /// c's previous value is overwritten, not closed.
    /// </summary>
    [global::System.Runtime.CompilerServices.SpecialName]
    internal unsafe static global::ATL.CHandle* MoveHandle(global::ATL.CHandle* c, global::ATL.CHandle* h)
    {
        void* num = (void*)(*(long*)h);
        *(long*)h = 0;
        *(long*)c = (long)num;
        return c;
    }

    /// <summary>
    /// Stores h in c directly; whatever c held before is not closed.
    /// </summary>
    internal unsafe static void SetHandleValue(global::ATL.CHandle* c, void* h)
    {
        *(long*)c = (long)h;
    }

    /// <summary>
    /// Detaches the handle: it returns the stored value and zeroes the slot, so the caller ends up
    /// holding the only copy.
    /// </summary>
    internal unsafe static void* ReleaseHandle(global::ATL.CHandle* c)
    {
        void* num = (void*)(*(long*)c);
        *(long*)c = 0;
        return num;
    }
}
