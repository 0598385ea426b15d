/*
 * Provides static glue between managed code and native object layouts. Most methods reinterpret a
 * typed pointer as a shared base type and forward it to a common construct, copy, release or tidy
 * routine. Others allocate element arrays, set up iterators, free linked structures, or relay
 * archive callbacks to the archiver service singleton. Every allocation helper follows one
 * pattern: it bounds the element count so the byte size cannot overflow 64 bits, then uses
 * AllocateAligned for 4096 bytes or more and plain new below that. A few self-contained helpers
 * solve quadratics, order three strings, map open-mode bits and read typed operator parameters.
 */
using System;
using System.Runtime.InteropServices;

internal partial class Module1
{
	/// <summary>
	/// Each DestroyRtObject overload in this class views its handle as the common runtime-object
	/// base and passes it to ReleaseRtObject. The overloads differ only in pointer type, so a new
	/// handle type needs only another identical cast-and-forward overload.
	/// </summary>
	internal static unsafe void DestroyRtObject(vfcore.FrameHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ToolHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.HookHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	/// <summary>
	/// Runs ConstructRtObject on the base view and returns the same pointer, so the call can be
	/// chained with the next use of the constructed object.
	/// </summary>
	internal static unsafe vfcore.HookHandle* InitRtObject(vfcore.HookHandle* self)
	{
		ConstructRtObject((vfcore.CPRTObject*)self);
		return self;
	}

	internal static unsafe vfcore.FrameHandle* InitRtObject(vfcore.FrameHandle* self)
	{
		ConstructRtObject((vfcore.CPRTObject*)self);
		return self;
	}

	/// <summary>
	/// Converts the null-terminated UTF-16 file name into a managed string and asks the archiver
	/// service whether to overwrite. The answer is marshaled back as a one-byte bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool ConfirmOverwrite(ushort* pszwFilename)
	{
		return Braveren.TaltaNia.ArchiverService.Instance().OnOverwrite(new string((char*)pszwFilename));
	}

	/// <summary>
	/// Reports the start of a progress sequence to the archiver singleton. NotifyProgressInfo and
	/// NotifyProgressEnd relay the later steps to the same instance.
	/// </summary>
	internal static void NotifyProgressStart()
	{
		Braveren.TaltaNia.ArchiverService.Instance().OnProgressStart();
	}

	/// <summary>
	/// Passes the current file name and percentage on, and returns the bool from OnProgressInfo to
	/// the native caller as a one-byte value.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool NotifyProgressInfo(ushort* pszwFilename, double dPercent)
	{
		return Braveren.TaltaNia.ArchiverService.Instance().OnProgressInfo(new string((char*)pszwFilename), dPercent);
	}

	internal static void NotifyProgressEnd()
	{
		Braveren.TaltaNia.ArchiverService.Instance().OnProgressEnd();
	}

	/// <summary>
	/// Has the same cast-and-forward shape as DestroyRtObject, but targets the reference-counted
	/// base type and ReleaseRcObject.
	/// </summary>
	internal static unsafe void DestroyRcObject(vfcore.LayerRef* self)
	{
		ReleaseRcObject((vfcore.CPRCObject*)self);
	}

	/// <summary>
	/// Copies other into self through AssignObjectMemory on the shared object-memory base, then
	/// returns self the way an assignment operator does.
	/// </summary>
	internal static unsafe vfcore.SessionHandle* CopyObjectMemory(vfcore.SessionHandle* self, vfcore.SessionHandle* other)
	{
		AssignObjectMemory((vfcore.CPObjectMemory*)self, (vfcore.CPObjectMemory*)other);
		return self;
	}

	internal static unsafe void DestroyRtObject(vfcore.SocketHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.NodeRef* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.TextSpan* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	/// <summary>
	/// Re-initialises self through InitObjectMemory and returns it, so the result can be used
	/// directly.
	/// </summary>
	internal static unsafe vfcore.SessionHandle* ClearObjectMemory(vfcore.SessionHandle* self)
	{
		InitObjectMemory((vfcore.CPObjectMemory*)self);
		return self;
	}

	internal static unsafe void ReleaseProgressCallback(vfcore.ImRecord* self)
	{
		DestroyProgressCallback((ac.ProgressCallback*)self);
	}

	internal static unsafe void ReleaseDocument(void* pObject, ulong sSizeObject)
	{
		DestroyDocument((CNGDocument*)pObject);
	}

	internal static unsafe void DestroyRtObject(vfcore.CameraHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ColorPair* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	/// <summary>
	/// Every DestroyObjectMemory overload casts to the object-memory base and calls
	/// ReleaseObjectMemory. It is the counterpart of InitObjectMemory and AssignObjectMemory above.
	/// </summary>
	internal static unsafe void DestroyObjectMemory(vfcore.SessionHandle* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.BrushHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	/// <summary>
	/// Returns 0 for every parameter id and does not read self.
	/// </summary>
	internal static unsafe int EffectEditorCallbackStub(CIRTEffectEditorCallback* self, int lParamId)
	{
		return 0;
	}

	internal static unsafe void DestroyRtObject(vfcore.JobHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe IUnknown* PassThroughUnknown(IUnknown* self)
	{
		return self;
	}

	/// <summary>
	/// IsEqualGUID reports equality as a nonzero int. Comparing that int with 0 turns it into a
	/// bool, which is marshaled as one byte.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool AreGuidsEqual(_GUID* guidOne, _GUID* guidOther)
	{
		return IsEqualGUID(guidOne, guidOther) != 0;
	}

	internal static unsafe void DestroyRtObject(vfcore.ViewHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyPngObject(PngEntry* self)
	{
		ReleasePngObject((CPNGObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.CursorHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.SequenceHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ReceiverHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.LayoutHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.NativeHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe vfcore.ViewHandle* InitRtObject(vfcore.ViewHandle* self)
	{
		ConstructRtObject((vfcore.CPRTObject*)self);
		return self;
	}

	internal static unsafe vfcore.LayoutHandle* InitRtObject(vfcore.LayoutHandle* self)
	{
		ConstructRtObject((vfcore.CPRTObject*)self);
		return self;
	}

	internal static unsafe void DestroyPngObject(PngHandle* self)
	{
		ReleasePngObject((CPNGObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.MeshHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.MenuHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.MaterialRef* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.PointPair* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.TileRef* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ModelHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ScopeState* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.CommandHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	/// <summary>
	/// These converter queries give fixed answers whatever self is: 0 from GetEncoding and 6 from
	/// GetMaxLength.
	/// </summary>
	internal static unsafe int GetEncoding(std.CharCodecvt* self)
	{
		return 0;
	}

	internal static unsafe int GetMaxLength(std.CharCodecvt* self)
	{
		return 6;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool IsAlwaysNoConversion(std.CharCodecvt* self)
	{
		return false;
	}

	internal static unsafe int ConvertMultibyte(std.CharCodecvt* self, _Mbstatet* _State, sbyte* _First1, sbyte* _Last1, ulong _Count)
	{
		return ConvertMultibyteCore(self, _State, _First1, _Last1, _Count);
	}

	/// <summary>
	/// Writes _First2 into *_Mid2, so the caller's output cursor stays at the start with nothing
	/// written, then returns 3. The input range is never read.
	/// </summary>
	internal static unsafe int ConvertMultibytePartial(std.CharCodecvt* self, _Mbstatet* state, sbyte* _First2, sbyte* last2, sbyte** _Mid2)
	{
		*(long*)_Mid2 = (long)_First2;
		return 3;
	}

	internal static unsafe long ConvertUtf16Length(std.Utf16Traits* self, ushort* _Ptr, long _Count)
	{
		return Utf16Length((std.Utf16TraitsBase*)self, _Ptr, _Count);
	}

	internal static unsafe long ConvertUtf16LengthChecked(std.Utf16Traits* self, ushort* _Ptr, long _Count)
	{
		return Utf16LengthChecked((std.Utf16TraitsBase*)self, _Ptr, _Count);
	}

	internal static unsafe void DeallocateBuffer(std.NativeValue* self)
	{
		DeallocateStorage(self);
	}

	/// <summary>
	/// The address check skips self-assignment. Without it, TidyString would run on the same object
	/// that AssignString then reads from. Returns self for chaining.
	/// </summary>
	internal static unsafe std.NativeString* AssignVector(std.NativeString* self, std.NativeString* _Right)
	{
		if ((nint)self != (nint)_Right)
		{
			TidyString(self);
			AssignString(self, _Right);
		}
		return self;
	}

	/// <summary>
	/// The body is empty, so calling it leaves self untouched. The same holds for the other empty
	/// Reset and Release methods with this shape.
	/// </summary>
	internal static unsafe void ResetMnState(std.LocaleState* self)
	{
	}

	internal static unsafe void ResetMoState(std.FacetState* self)
	{
	}

	/// <summary>
	/// The first eight bytes of self hold the buffer pointer. When that pointer is zero, nothing is
	/// allocated and DeallocateStorage is skipped.
	/// </summary>
	internal static unsafe void DeallocateIfAllocated(std.OwnedBuffer* self)
	{
		long storage = *(long*)self;
		if (storage != 0L)
		{
			DeallocateStorage((std.NativeValue*)storage);
		}
	}

	/// <summary>
	/// Reinterprets the pointer only; no conversion or copy takes place.
	/// </summary>
	internal static unsafe std.BufferBase* CastToMeType(std.NativeValue* self)
	{
		return (std.BufferBase*)self;
	}

	internal static unsafe void ReleaseBxtyBuffer(std.StringStorage._Bxty* self)
	{
	}

	/// <summary>
	/// The count limit is 2^63-1, so multiplying by the 2-byte element size stays within 64 bits.
	/// Byte sizes of 4096 or more go to AllocateAligned, smaller nonzero sizes go to new, and zero
	/// returns null. For example, 2048 elements make 4096 bytes and take the aligned path, while
	/// 2047 make 4094 and use new.
	/// </summary>
	internal static unsafe ushort* AllocateUShortBuffer(std.UShortAllocator* self, ulong _Count)
	{
		if (_Count > 9223372036854775807uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 2;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (ushort*)result;
	}

	internal static unsafe void ReleaseBxtyQueue(std.WideStringStorage._Bxty* self)
	{
	}

	/// <summary>
	/// Builds the result bit by bit: a clear bit 1 gives 4, a clear bit 2 adds 2, bit 8 carries
	/// over as 8, and bit 4 becomes 16. For example, _Mode 1 yields 2, _Mode 3 yields 0, _Mode 0
	/// yields 6, and _Mode 12 yields 4|2|8|16 = 30.
	/// </summary>
	internal static int ConvertOpenMode(int _Mode)
	{
		int num = 0;
		int num2;
		if ((_Mode & 1)!=0)
		{
			num2 = num;
		}
		else
		{
			num2 = 4;
		}
		num = num2;
		if ((_Mode & 2) == 0)
		{
			num |= 2;
		}
		if ((_Mode & 8)!=0)
		{
			num |= 8;
		}
		if ((_Mode & 4)!=0)
		{
			num |= 16;
		}
		return num;
	}

	internal static unsafe void ResetByteRange(std.NativeValue* self, byte* _First, byte* _Last)
	{
	}

	/// <summary>
	/// Returns a fixed limit that ignores self. It is one less than the 2^63-1 returned by
	/// GetMaxSizeLt.
	/// </summary>
	internal static unsafe ulong GetMaxSizeKt(std.NativeString* self)
	{
		return 9223372036854775806uL;
	}

	internal static unsafe ulong GetMaxSizeLt(std.NativeWideString* self)
	{
		return 9223372036854775807uL;
	}

	/// <summary>
	/// Returns the pointer to the smaller of the two pointed-to values, and _Left on ties. For
	/// *_Left = 5 and *_Right = 3 it returns _Right; for 4 and 4 it returns _Left.
	/// </summary>
	internal static unsafe ulong* MaxPointer(ulong* _Left, ulong* _Right)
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

	internal static long GetMaxLong()
	{
		return long.MaxValue;
	}

	internal static unsafe void ReleaseContainerBase(std._Container_base0* self)
	{
	}

	internal static unsafe void ReleaseIteratorBase(std._Iterator_base0* self, void* container)
	{
	}

	internal static unsafe void ReleaseFakeProxy(std._Fake_proxy_ptr_impl* self)
	{
	}

	/// <summary>
	/// Returns self without storing the allocator or the container, in line with the empty
	/// ReleaseFakeProxy.
	/// </summary>
	internal static unsafe std._Fake_proxy_ptr_impl* InitFakeProxy(std._Fake_proxy_ptr_impl* self, std._Fake_allocator* allocator, std._Container_base0* container)
	{
		return self;
	}

	internal static unsafe void DestroyObjectMemory(vfcore.CacheKey2* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.StatusHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ObserverHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.RecordKey* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.WidgetHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.PenHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.NativeTrackList* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ParserState* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ResultHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.MapperEntry* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.WriterHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.StyleRef* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ReaderHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.FilterRule* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyPiStorage(std.IntVector* self)
	{
		TidyIntVector(self);
	}

	internal static unsafe std.IntAllocator* CastToPlType(std.IntVector* self)
	{
		return (std.IntAllocator*)self;
	}

	internal static unsafe void ResetPiRange(std.IntVector* self, int* _First, int* _Last)
	{
	}

	/// <summary>
	/// Follows the AllocateUShortBuffer pattern with 4-byte ints. The limit 2^62-1 keeps _Count*4
	/// in range, and 1024 ints (4096 bytes) is the smallest count that takes AllocateAligned.
	/// </summary>
	internal static unsafe int* AllocateIntBuffer(std.IntAllocator* self, ulong _Count)
	{
		if (_Count > 4611686018427387903uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 4;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (int*)result;
	}

	/// <summary>
	/// Handles the linear case first. With A and B both zero it returns 0 whatever C is; otherwise
	/// both outputs get -C/B and it returns 1 (A=0, B=2, C=-4 gives 2). In the quadratic case, a
	/// negative discriminant returns 0 and leaves the outputs unwritten, and a zero discriminant
	/// returns 1 with equal roots. Example A=1, B=-3, C=2: the discriminant is 1, res1 = (1+3)/2 =
	/// 2, res2 = (3-1)/2 = 1, and the result is 2.
	/// </summary>
	internal static unsafe int SolveQuadratic(double A, double B, double C, double* res1, double* res2)
	{
		if (A == 0.0)
		{
			if (B == 0.0)
			{
				return 0;
			}
			double root = -C / B;
			*res2 = root;
			*res1 = root;
			return 1;
		}
		double num3 = B * B - A * 4.0 * C;
		if (num3 < 0.0)
		{
			return 0;
		}
		double d = Math.Sqrt(num3);
		*res1 = (d - B) * 0.5 / A;
		*res2 = (0.0 - B - d) * 0.5 / A;
		return (num3 != 0.0) ? 2 : 1;
	}

	internal static unsafe void DestroyObjectMemory(vfcore.RegionMark* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyListContainer(std.EdgeList* self)
	{
		DestroyListProxy((std.ListProxy*)self);
	}

	internal static unsafe void DestroyListNodes(std.NodeList* self)
	{
		DestroyListNodeStorage(self);
	}

	internal static unsafe void DestroyListHeads(std.HeadList* self)
	{
		DestroyListHeadStorage(self);
	}

	/// <summary>
	/// Orphans the proxies first. Then it reads the proxy pointer and zeroes the field, so self no
	/// longer refers to the block, and finally deletes the 16-byte block, the same size
	/// AllocateContainerProxies uses per element.
	/// </summary>
	internal static unsafe void DestroyListProxy(std.ListProxy* self)
	{
		OrphanProxies(self);
		std._Container_proxy* proxy = *(std._Container_proxy**)self;
		*(long*)self = 0L;
		delete((void*)proxy, 16uL);
	}

	internal static unsafe void ReleasePoStorage(std.PointStorage* self)
	{
		TidyPointStorage(self);
	}

	/// <summary>
	/// Stores only _Pnode in the iterator's first eight bytes, so the iterator keeps no link to
	/// _Plist. The other Init*Iterator helpers here work the same way.
	/// </summary>
	internal static unsafe std.NodeIterator* InitListIterator(std.NodeIterator* self, std.ListNode* _Pnode, std.NodeListData* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	internal static unsafe std.HeadIterator* InitListIteratorFromNode(std.HeadIterator* self, std.HeadNode* _Pnode, std.HeadListData* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	/// <summary>
	/// The list's first field is its head node. FreeListNodes releases the chain reached from it,
	/// then the head itself is deleted with 24 bytes, the element size AllocateListNodes uses.
	/// </summary>
	internal static unsafe void DestroyListNodeStorage(std.NodeList* self)
	{
		FreeListNodes((std.NodeAllocator*)self, *(std.ListNode**)self);
		delete(*(void**)self, 24uL);
	}

	/// <summary>
	/// Works like DestroyListNodeStorage, but with 32-byte head nodes to match AllocateListHeads.
	/// </summary>
	internal static unsafe void DestroyListHeadStorage(std.HeadList* self)
	{
		FreeListHeads((std.HeadAllocator*)self, *(std.HeadNode**)self);
		delete(*(void**)self, 32uL);
	}

	internal static unsafe std.SegmentIterator* InitListIteratorWithList(std.SegmentIterator* self, std.SegmentNode* _Pnode, std.SegmentListData* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	internal static unsafe void ResetPolyEdgeRange(std.EdgePointerVector* self, PolyEdge** _First, PolyEdge** _Last)
	{
	}

	/// <summary>
	/// 768614336404564650 is the largest count whose 24-byte product fits in 64 bits. 170 nodes
	/// (4080 bytes) still use new; 171 nodes (4104 bytes) take AllocateAligned.
	/// </summary>
	internal static unsafe std.ListNode* AllocateListNodes(std.NodeAllocator* self, ulong _Count)
	{
		if (_Count > 768614336404564650uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 24;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std.ListNode*)result;
	}

	internal static unsafe std.HeadNode* AllocateListHeads(std.HeadAllocator* self, ulong _Count)
	{
		if (_Count > 576460752303423487uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 32;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std.HeadNode*)result;
	}

	/// <summary>
	/// DestroyRcNodes, DestroyRdNodes and DestroyReNodes each cast their container to its data view
	/// and tidy it.
	/// </summary>
	internal static unsafe void DestroyRcNodes(std.PointList* self)
	{
		TidyPointList((std.PointListData*)self);
	}

	internal static unsafe void DestroyRdNodes(std.EdgeTable* self)
	{
		TidyEdgeTable((std.EdgeTableData*)self);
	}

	internal static unsafe void DestroyReNodes(std.ScanList* self)
	{
		TidyScanList((std.ScanListData*)self);
	}

	/// <summary>
	/// With 16-byte proxies, 255 stay under the 4096-byte threshold (4080 bytes) and 256 take
	/// AllocateAligned.
	/// </summary>
	internal static unsafe std._Container_proxy* AllocateContainerProxies(std.ProxyAllocator* self, ulong _Count)
	{
		if (_Count > 1152921504606846975uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 16;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std._Container_proxy*)result;
	}

	internal static unsafe PolygonPoint* AllocatePolygonPoints(std.PointAllocator* self, ulong _Count)
	{
		if (_Count > 1152921504606846975uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 16;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (PolygonPoint*)result;
	}

	/// <summary>
	/// With 8-byte elements, the limit 2^61-1 keeps the product in range, and 512 elements reach
	/// the 4096-byte aligned path.
	/// </summary>
	internal static unsafe vfcore.RegionMark* AllocatePnArray(std.MarkAllocator* self, ulong _Count)
	{
		if (_Count > 2305843009213693951uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 8;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (vfcore.RegionMark*)result;
	}

	internal static unsafe PolyEdge** AllocatePolyEdgePointers(std.EdgePointerAllocator* self, ulong _Count)
	{
		if (_Count > 2305843009213693951uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 8;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (PolyEdge**)result;
	}

	internal static unsafe PolygonPoint** AllocatePolygonPointerArray(std.PointPointerAllocator* self, ulong _Count)
	{
		if (_Count > 2305843009213693951uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 8;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (PolygonPoint**)result;
	}

	/// <summary>
	/// Like every other Release*Block method in this class, the body is empty and touches neither
	/// pObject nor its size.
	/// </summary>
	internal static unsafe void ReleaseSegmentBlock(void* pObject, ulong sSizeObject)
	{
	}

	/// <summary>
	/// With 64-byte nodes the limit is 2^58-1. 63 nodes (4032 bytes) use new; 64 nodes (4096 bytes)
	/// take AllocateAligned.
	/// </summary>
	internal static unsafe std.SegmentNode* AllocateQsNodes(std.SegmentAllocator* self, ulong _Count)
	{
		if (_Count > 288230376151711743uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 64;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std.SegmentNode*)result;
	}

	internal static unsafe void ReleaseNodeBlock(void* pObject, ulong sSizeObject)
	{
	}

	internal static unsafe std.TreeIterator* InitSaIterator(std.TreeIterator* self, std.TreeNode* _Pnode, std.TreeData* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	/// <summary>
	/// With 56-byte nodes, 73 nodes (4088 bytes) use new and 74 (4144 bytes) take AllocateAligned.
	/// The limit is the largest count whose product fits in 64 bits.
	/// </summary>
	internal static unsafe std.TreeNode* AllocateRyNodes(std.TreeNodeAllocator* self, ulong _Count)
	{
		if (_Count > 329406144173384850uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 56;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std.TreeNode*)result;
	}

	internal static unsafe void DestroySjStorage(std.MapStorage* self)
	{
		TidyMapData((std.MapData*)self);
	}

	internal static unsafe void DestroyShStorage(std.SetStorage* self)
	{
		TidySetData((std.SetData*)self);
	}

	/// <summary>
	/// With 48-byte nodes, 85 nodes (4080 bytes) use new and 86 (4128 bytes) take AllocateAligned.
	/// </summary>
	internal static unsafe std.RangeNode* AllocateRvNodes(std.RangeAllocator* self, ulong _Count)
	{
		if (_Count > 384307168202282325uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 48;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std.RangeNode*)result;
	}

	/// <summary>
	/// Sets counterValue from counterBase rather than from its own value, so repeated calls give
	/// the same result: a base of 10 yields 12 every time.
	/// </summary>
	internal static void AdvanceCounter()
	{
		counterValue = counterBase + 2uL;
	}

	/// <summary>
	/// Accepts ASCII digits 48–57 and lowercase 97–122. The third test adds 65471 with 16-bit
	/// wraparound, which equals subtracting 65, so only 65–90 (uppercase) land in 0–25. For
	/// example, 'A' (65) maps to 0, while '@' (64) wraps to 65535 and fails.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsAsciiAlphanumeric(ushort ch)
	{
		return ((ch >= 48 && ch <= 57) || (ch >= 97 && ch <= 122) || (ushort)(ch + 65471) <= 25) ? true : false;
	}

	internal static unsafe void DestroySyStorage(std.NameVector* self)
	{
		TidyNameVector(self);
	}

	internal static unsafe void DestroySxStorage(std.PathVector* self)
	{
		TidyPathVector(self);
	}

	internal static unsafe std.StringIterator* InitSzIterator(std.StringIterator* self, std.NativeString* _Parg, std._Container_base0* _Pvector)
	{
		*(long*)self = (long)_Parg;
		return self;
	}

	/// <summary>
	/// With 32-byte string objects, 127 fit below 4096 bytes (4064) and 128 take AllocateAligned.
	/// </summary>
	internal static unsafe std.NativeString* AllocateKtArray(std.StringAllocator* self, ulong _Count)
	{
		if (_Count > 576460752303423487uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 32;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std.NativeString*)result;
	}

	internal static unsafe utils.NetDeviceInfo* AllocateNetDeviceInfos(std.DeviceInfoAllocator* self, ulong _Count)
	{
		if (_Count > 288230376151711743uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 64;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (utils.NetDeviceInfo*)result;
	}

	/// <summary>
	/// Sorts three strings in place with at most three swaps, so that by CompareStrings *_First
	/// &lt;= *_Mid &lt;= *_Last. For "c","a","b", the first swap gives "a","c","b", the second
	/// gives "a","b","c", and the last check swaps nothing.
	/// </summary>
	internal static unsafe void MedianOfThreeSort(std.NativeString* _First, std.NativeString* _Mid, std.NativeString* _Last, std.StringLess _Pred)
	{
		if (CompareStrings(_Mid, _First) < 0)
		{
			SwapStrings(_Mid, _First);
		}
		if (CompareStrings(_Last, _Mid) < 0)
		{
			SwapStrings(_Last, _Mid);
			if (CompareStrings(_Mid, _First) < 0)
			{
				SwapStrings(_Mid, _First);
			}
		}
	}

	/// <summary>
	/// Releases the data pointer held in the first field and zeroes it, so a second call finds zero
	/// and does nothing.
	/// </summary>
	internal static unsafe void FreeBstr(_bstr_t* self)
	{
		long data = *(long*)self;
		if (data != 0L)
		{
			ReleaseBstrData((void*)data);
			*(long*)self = 0L;
		}
	}

	internal static unsafe void DestroyPngObject(PngResource* self)
	{
		ReleasePngObject((CPNGObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.GatewayHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyUbStorage(std.ItemList* self)
	{
		DestroyUbNodes(self);
	}

	internal static unsafe std.ItemIterator* InitUaIterator(std.ItemIterator* self, std.ItemNode* _Pnode, std.ItemListData* _Plist)
	{
		*(long*)self = (long)_Pnode;
		return self;
	}

	/// <summary>
	/// Frees the item chain from the head stored in the first field, then deletes the 32-byte head,
	/// matching the element size of AllocateUcNodes.
	/// </summary>
	internal static unsafe void DestroyUbNodes(std.ItemList* self)
	{
		FreeItemNodes((std.ItemAllocator*)self, *(std.ItemNode**)self);
		delete(*(void**)self, 32uL);
	}

	internal static unsafe std.ItemNode* AllocateUcNodes(std.ItemAllocator* self, ulong _Count)
	{
		if (_Count > 576460752303423487uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 32;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std.ItemNode*)result;
	}

	internal static unsafe void DestroyUfStorage(std.ItemMap* self)
	{
		TidyItemMap((std.ItemMapData*)self);
	}

	internal static unsafe void DestroyObjectMemory(vfcore.SlotIndex* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ProxyHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void ReleaseBufferBlock(void* pObject, ulong sSizeObject)
	{
	}

	internal static unsafe void ReleaseIndexBlock(void* pObject, ulong sSizeObject)
	{
	}

	internal static unsafe void DestroyRtObject(vfcore.BoundsPair* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyObjectMemory(vfcore.QueueCursor* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyObjectMemory(vfcore.WindowTicket* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyObjectMemory(vfcore.BufferTag* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	/// <summary>
	/// Treats a missing file as success and returns true. Otherwise it returns DeleteFileW's
	/// nonzero-on-success result as a bool.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static unsafe bool DeleteXmlfile(ushort* pszwFilename)
	{
		if (!FileExists(pszwFilename))
		{
			return true;
		}
		return DeleteFileW(pszwFilename) != 0;
	}

	internal static unsafe void DestroyObjectMemory(vfcore.StreamOffset* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	/// <summary>
	/// Asks the asset database query service for a record keyed by the file path. If the service is
	/// unavailable or no record matches, it returns Guid.Empty; otherwise it returns the record's
	/// Guid.
	/// </summary>
	internal static unsafe Guid FindAssetGuidByPath(MultiCamProjectConvertEngine* self, string filePath)
	{
		Guid result = default(Guid);
		Braveren.TaltaNia.AssetDb.IAssetDbQuery assetDbQuery = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetDbQuery>();
		if (assetDbQuery != null && assetDbQuery.FindRecord((Braveren.TaltaNia.AssetDb.DbRecordKeyPattern)new Braveren.TaltaNia.AssetDb.DbFileRecordKeyPattern(filePath), out result))
		{
			return result;
		}
		return Guid.Empty;
	}

	internal static unsafe void DestroyRtObject(vfcore.SpriteHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.MenuBinding* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.TrackHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ShaderRef* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyPngObject(PngLayer* self)
	{
		ReleasePngObject((CPNGObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.PacketHeader* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	/// <summary>
	/// Passes the same pointer to ClearVectorContents as both the vector base and its data view.
	/// </summary>
	internal static unsafe void ClearVo(std.TrackVector* self)
	{
		ClearVectorContents((std.TrackVectorBase*)self, (std.TrackVectorData*)self);
	}

	internal static unsafe void DestroyObjectMemory(vfcore.TimerStamp* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyPngObject(PngQueueItem* self)
	{
		ReleasePngObject((CPNGObject*)self);
	}

	/// <summary>
	/// Points the iterator at the vector's first element by writing GetVectorFirst's result into
	/// the iterator's first field.
	/// </summary>
	internal static unsafe void InitVrFromVv(std.TrackIterator* self)
	{
		*(long*)self = (long)GetVectorFirst((std.TrackVectorData*)self);
	}

	internal static unsafe void DestroyVzStorage(std.ValueVector* self)
	{
		TidyValueVector((std.ValueVectorData*)self);
	}

	/// <summary>
	/// With 48-byte entries, 85 (4080 bytes) use new and 86 (4128 bytes) take AllocateAligned.
	/// </summary>
	internal static unsafe std.TrackEntry* AllocateVtArray(std.TrackVectorData* self, ulong _Count)
	{
		if (_Count > 384307168202282325uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 48;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (std.TrackEntry*)result;
	}

	internal static unsafe void DestroyWbStorage(std.ValueVectorAlt* self)
	{
		TidyValueVector((std.ValueVectorData*)self);
	}

	internal static unsafe void DestroyObjectMemory(vfcore.ListAnchor* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyObjectMemory(vfcore.TableRef* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void ReleaseWorkBlock(void* pObject, ulong sSizeObject)
	{
	}

	internal static unsafe void ReleaseScratchBlock(void* pObject, ulong sSizeObject)
	{
	}

	internal static unsafe void ReleaseTempBlock(void* pObject, ulong sSizeObject)
	{
	}

	internal static unsafe void ReleaseCacheBlock(void* pObject, ulong sSizeObject)
	{
	}

	internal static unsafe void DestroyRtObject(vfcore.BridgeHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.ThreadHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	/// <summary>
	/// Frees the tree bottom-up. Each node's children at offsets 8 and 16 are released recursively
	/// before the node itself, and each freed link is set to zero, so a second call on the same
	/// root does nothing. Recursion depth equals the tree's height.
	/// </summary>
	internal static unsafe void FreeScanningTree(ScanningTree** sbtree)
	{
		long node = *(long*)sbtree;
		if (node != 0L)
		{
			FreeScanningTree((ScanningTree**)(node + 8));
			FreeScanningTree((ScanningTree**)(*(long*)sbtree + 16L));
			node = *(long*)sbtree;
			if (node != 0L)
			{
				free((void*)node);
				*(long*)sbtree = 0L;
			}
		}
	}

	internal static unsafe void DestroyObjectMemory(vfcore.NativeHandle2* self)
	{
		ReleaseObjectMemory((vfcore.CPObjectMemory*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.DispatchHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyPngObject(PngWrapper* self)
	{
		ReleasePngObject((CPNGObject*)self);
	}

	internal static unsafe void DestroyRtObject(vfcore.AdapterHandle* self)
	{
		ReleaseRtObject((vfcore.CPRTObject*)self);
	}

	internal static unsafe void DestroyWyStorage(std.IntBuffer* self)
	{
		TidyIntBuffer(self);
	}

	internal static unsafe void AssignWwValue(std.NativeBuffer* self, double* _Val)
	{
		AppendDouble(self, _Val);
	}

	internal static unsafe void DestroyWwStorage(std.NativeBuffer* self)
	{
		TidyDoubleStorage(self);
	}

	internal static unsafe void DestroyQgStorage(std.SegmentList* self)
	{
		DestroyQgNodes(self);
	}

	/// <summary>
	/// Tidies the double storage that the first field points to, skipping a zero pointer. The field
	/// itself is left unchanged.
	/// </summary>
	internal static unsafe void ReleaseWzStorage(std.BufferHolder* self)
	{
		long buffer = *(long*)self;
		if (buffer != 0L)
		{
			TidyDoubleStorage((std.NativeBuffer*)buffer);
		}
	}

	/// <summary>
	/// Releases the segment chain from the stored head, then deletes the 64-byte head, the element
	/// size AllocateQsNodes uses.
	/// </summary>
	internal static unsafe void DestroyQgNodes(std.SegmentList* self)
	{
		FreeSegmentNodes((std.SegmentAllocator*)self, *(std.SegmentNode**)self);
		delete(*(void**)self, 64uL);
	}

	internal static unsafe void ResetWyRange(std.IntBuffer* self, int* _First, int* _Last)
	{
	}

	internal static unsafe void ResetWwRange(std.NativeBuffer* self, double* _First, double* _Last)
	{
	}

	internal static unsafe double* AllocateDoubleBuffer(std.DoubleAllocator* self, ulong _Count)
	{
		if (_Count > 2305843009213693951uL)
		{
			ThrowLengthError();
		}
		ulong num = _Count * 8;
		void* result;
		if (num >= 4096)
		{
			result = AllocateAligned(num);
		}
		else
		{
			result = ((num != 0) ? ((void*)@new(num)) : null);
		}
		return (double*)result;
	}

	/// <summary>
	/// Reads the value of parameterID interpolated at time and unwraps it as a byte-array value. If
	/// the stored value is of another type, the as cast yields null and reading Value throws
	/// NullReferenceException. GetDoubleParameter and GetIntParameter follow the same rule for
	/// their own types.
	/// </summary>
	internal static byte[] GetByteArrayParameter(Braveren.TaltaNia.IOperatorProperty iEP, int parameterID, Braveren.TaltaNia.MTime time)
	{
		return (iEP.GetParameter(parameterID).InterpolatedValue(time) as Braveren.TaltaNia.TypedParameterValue<byte[]>).Value;
	}

	internal static double GetDoubleParameter(Braveren.TaltaNia.IOperatorProperty iEP, int parameterID, Braveren.TaltaNia.MTime time)
	{
		return (iEP.GetParameter(parameterID).InterpolatedValue(time) as Braveren.TaltaNia.TypedParameterValue<double>).Value;
	}

	internal static int GetIntParameter(Braveren.TaltaNia.IOperatorProperty iEP, int parameterID, Braveren.TaltaNia.MTime time)
	{
		return (iEP.GetParameter(parameterID).InterpolatedValue(time) as Braveren.TaltaNia.TypedParameterValue<int>).Value;
	}
}
