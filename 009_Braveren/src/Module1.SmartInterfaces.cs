internal partial class Module1
{
    /// <summary>
    /// Reads the first eight bytes at b as a GCHandle and points that handle at t, so the handle
    /// now keeps t reachable. The slot must already hold a live handle, and b is returned so calls
    /// can be chained.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe SlotIndex* SetGcHandleTarget(SlotIndex* b, Braveren.TaltaNia.AssetDb.IAssetTypeRegistry t)
    {
        // The slot holds the handle as a raw 64-bit integer. Converting it back through IntPtr to
        // GCHandle rebuilds the same handle rather than allocating a new one.
        nint num = new System.IntPtr(*(long*)b);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)num;
        gCHandle.Target = (object)t;
        return b;
    }

    /// <summary>
    /// Frees the GCHandle stored at b and then writes zero into the slot, so later reads find an
    /// empty slot instead of the freed handle value.
    /// </summary>
    [System.Security.SecurityCritical]
    [System.Diagnostics.DebuggerStepThrough]
    internal static unsafe void FreeGcHandle(SlotIndex* b)
    {
        nint num = new System.IntPtr(*(long*)b);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)num;
        gCHandle.Free();
        *(long*)b = 0L;
    }

    internal static unsafe void ClearCheckParameterRange(std.acz* b, aq.__l2.CheckParameter* _First, aq.__l2.CheckParameter* _Last)
    {
    }

    /// <summary>
    /// Hands both pointers to mgt as CPNGObject and returns b, with b as the target of the
    /// assignment.
    /// </summary>
    internal static unsafe PngEntry* AssignPngObject(PngEntry* b, PngEntry* other)
    {
        mgt((CPNGObject*)b, (CPNGObject*)other);
        return b;
    }

    /// <summary>
    /// Runs mev on the storage at b, viewed as a CPNGObject, and returns the same pointer.
    /// </summary>
    internal static unsafe PngRecord* InitPngObject(PngRecord* b)
    {
        mev((CPNGObject*)b);
        return b;
    }

    /// <summary>
    /// Allocates raw memory for _Count elements of 40 bytes each and casts the result to the
    /// element type.
    /// </summary>
    internal static unsafe __TempMemoryItem* AllocateTempMemoryItems(std.adh* b, ulong _Count)
    {
        // 461168601842738790 is ulong.MaxValue divided by 40 and rounded down, so any larger count
        // would overflow the byte size computed below. Such counts are routed to hyy first.
        if (_Count > 461168601842738790uL)
        {
            hyy();
        }

        ulong num = _Count * 40;
        void* result;
        // Requests of 4096 bytes or more go to hyz, and smaller non-empty ones go to @new. For
        // example, 100 items need 4000 bytes and use @new, while 103 items need 4120 bytes and use
        // hyz. A count of zero returns null without allocating.
        if (num >= 4096)
        {
            result = hyz(num);
        }
        else if (num != 0)
        {
            result = @new(num);
        }
        else
        {
            result = null;
        }

        return (__TempMemoryItem*)result;
    }

    /// <summary>
    /// Uses the same scheme as AllocateTempMemoryItems with 32-byte elements. The limit
    /// 576460752303423487 is ulong.MaxValue / 32, so 128 items (4096 bytes) already take the hyz
    /// path.
    /// </summary>
    internal static unsafe aq.__l2.CheckParameter* AllocateCheckParameters(std.adi* b, ulong _Count)
    {
        if (_Count > 576460752303423487uL)
        {
            hyy();
        }

        ulong num = _Count * 32;
        void* result;
        if (num >= 4096)
        {
            result = hyz(num);
        }
        else if (num != 0)
        {
            result = @new(num);
        }
        else
        {
            result = null;
        }

        return (aq.__l2.CheckParameter*)result;
    }

    /// <summary>
    /// Passes the call straight through to CopyFileW. The int return value and bFailIfExists follow
    /// the Win32 BOOL convention, where nonzero means true.
    /// </summary>
    internal static unsafe int CopyFile(ushort* lpExistingFileName, ushort* lpNewFileName, int bFailIfExists)
    {
        return CopyFileW(lpExistingFileName, lpNewFileName, bFailIfExists);
    }

    /// <summary>
    /// Destroys the object at b by running mfb on it as a CPRTObject. DestroyRtObjectAdw and
    /// DestroyRtObjectAen do the same for their handle types.
    /// </summary>
    internal static unsafe void DestroyRtObject(vfcore.DialogHandle* b)
    {
        mfb((vfcore.CPRTObject*)b);
    }

    /// <summary>
    /// Runs meu on the storage viewed as a CPRTObject and returns the same pointer.
    /// </summary>
    internal static unsafe vfcore.DialogHandle* InitRtObject(vfcore.DialogHandle* b)
    {
        meu((vfcore.CPRTObject*)b);
        return b;
    }

    /// <summary>
    /// Empties the shared CXMLOperatorRecordCache and returns 0 whatever the cache held.
    /// </summary>
    internal static unsafe int ClearOperatorRecordCache(RunTimePluginMangerCallBack* b)
    {
        CXMLOperatorRecordCache.Clear();
        return 0;
    }

    /// <summary>
    /// Finds the lowest level among plugin directories that are not yet initialized and are below
    /// threshold. It then releases every uninitialized directory at exactly that level as one
    /// group, so repeated calls move upward one level at a time. Returns true only when a group was
    /// raised.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool RaisePendingPluginGroups(RunTimePluginMangerCallBack* b, uint threshold, bool* bContinue)
    {
        // Without a manager instance, nothing is scanned and no entry changes state.
        CXMLOperatorManager cXMLOperatorManager = CXMLOperatorManager.Instance();
        if (cXMLOperatorManager == null)
        {
            return false;
        }

        System.Collections.Generic.List<string> list = new System.Collections.Generic.List<string>();
        // Starts at uint.MaxValue so the first qualifying level always becomes the minimum. For
        // example, threshold 3 with uninitialized levels 2, 1, 1 yields 1.
        uint num = uint.MaxValue;
        System.Collections.Generic.List<XMLOperatorDirectory>.Enumerator enumerator = PluginSettings.TheList.GetEnumerator();
        while (enumerator.MoveNext())
        {
            XMLOperatorDirectory current = enumerator.Current;
            if (!current.initialized)
            {
                uint level = current.level;
                // Levels at or above threshold are skipped, so an entry whose level equals
                // threshold waits for a later call with a higher threshold.
                if (level < threshold)
                {
                    uint num2 = ((level >= num) ? num : level);
                    num = num2;
                }
            }
        }

        // This second pass must come after the first, because the target level is only known once
        // every entry has been seen. In the example, both level-1 paths are collected and flagged
        // initialized, while the level-2 entry stays pending.
        System.Collections.Generic.List<XMLOperatorDirectory>.Enumerator enumerator2 = PluginSettings.TheList.GetEnumerator();
        while (enumerator2.MoveNext())
        {
            XMLOperatorDirectory current2 = enumerator2.Current;
            if (!current2.initialized && current2.level == num)
            {
                list.Add(current2.path);
                current2.initialized = true;
            }
        }

        // This also covers the case where no level qualified. In that case num is still
        // uint.MaxValue, and only entries carrying that exact level could have matched.
        if (list.Count == 0)
        {
            return false;
        }

        // Only levels 1 and 2 map to a priority. Entries are flagged initialized before this
        // switch, so a group at any other level is consumed without being raised, and the method
        // returns false.
        Braveren.TaltaNia.OperatorLoadingPriority prio;
        switch (num)
        {
            case 1u:
                prio = Braveren.TaltaNia.OperatorLoadingPriority.High;
                break;
            case 2u:
                prio = Braveren.TaltaNia.OperatorLoadingPriority.Low;
                break;
            default:
                return false;
        }

        // bContinue is passed through unchanged by this method, together with the collected paths.
        cXMLOperatorManager.RaisePrioGroupInitialized(prio, list, bContinue);
        return true;
    }

    /// <summary>
    /// Finds a plugin directory whose folder contains changedfilename. It trims the file's
    /// directory one segment at a time and compares each result case-insensitively with the entry's
    /// folder. On success it writes the entry into settingsentry and the matched folder into
    /// typedir.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool FindPluginDirectoryForFile(RunTimePluginManagerWrapper* b, string changedfilename, XMLOperatorDirectory* settingsentry, ref string typedir)
    {
        // The first entry in list order that matches wins, even if a later entry would match a
        // deeper folder.
        System.Collections.Generic.List<XMLOperatorDirectory>.Enumerator enumerator = PluginSettings.TheList.GetEnumerator();
        while (enumerator.MoveNext())
        {
            XMLOperatorDirectory current = enumerator.Current;
            // When GetDirectoryName returns an empty string, for a bare name with no separator,
            // the name itself is used as the starting folder.
            string text = System.IO.Path.GetDirectoryName(changedfilename);
            if (text == "")
            {
                text = changedfilename;
            }

            // The entry's folder is derived in the same way from its path, falling back to the
            // path itself when the directory part is empty.
            string directoryName = System.IO.Path.GetDirectoryName(current.path);
            if (directoryName == "")
            {
                directoryName = current.path;
            }

            // For example, changed file C:\a\b\c.xml against entry path C:\a\x.xml first compares
            // C:\a\b with C:\a and fails. It then trims to C:\a and matches, so typedir becomes
            // C:\a.
            do
            {
                if (string.Compare(text, directoryName, true) == 0)
                {
                    *(object*)settingsentry = current;
                    typedir = directoryName;
                    return true;
                }

                // The primary separator is tried first, and the alternate one only when no primary
                // is found. A path mixing both is therefore trimmed at its last primary separator.
                int num = text.LastIndexOf(System.IO.Path.DirectorySeparatorChar);
                if (num == -1)
                {
                    num = text.LastIndexOf(System.IO.Path.AltDirectorySeparatorChar);
                    if (num == -1)
                    {
                        // With no separator left, the folder cannot be trimmed further. Setting it
                        // to empty makes the loop condition end the search for this entry, because
                        // continue in a do-while jumps straight to that condition.
                        text = "";
                        continue;
                    }
                }

                // Remove(num) drops the separator and everything after it, moving one folder up.
                text = text.Remove(num);
            }
            while (text != "");
        }

        return false;
    }

    /// <summary>
    /// Compares two track headers through seven accessors and stops at the first difference. The
    /// mpu values are compared through mnu rather than with ==.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool IsCTrackHeaderEqual(CTrackHeader* h1, CTrackHeader* h2)
    {
        int result = ((ndt(h1) == ndt(h2) && nds(h1) == nds(h2) && msh(h1) == msh(h2) && ndr(h1) == ndr(h2) && mnu(mpu(h1), mpu(h2)) && mpq(h1) == mpq(h2) && ndq(h1) == ndq(h2)) ? 1 : 0);
        // The byte cast together with U1 marshalling gives native callers a one-byte bool.
        return (byte)result != 0;
    }

    internal static unsafe void delete(void* A_0, void* A_1, ag.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe void DestroyRtObjectAdw(vfcore.FrameHandle* b)
    {
        mfb((vfcore.CPRTObject*)b);
    }

    internal static unsafe void InitRtObjectAllocatorPool()
    {
        // Creates the pool held in fgm with neq(8). ReleaseRtObjectToPool,
        // AllocateRtObjectFromPool and FreeRtObjectToPool all use fgm, so this must run before any
        // of them.
        fgm = neq(8uL);
    }

    /// <summary>
    /// Runs mfb on the object before its memory goes back to fgm, and the pointer must not be used
    /// afterwards.
    /// </summary>
    internal static unsafe void ReleaseRtObjectToPool(vfcore.CPRTObject* pObject)
    {
        mfb(pObject);
        neo(fgm, pObject);
    }

    /// <summary>
    /// The size argument is not read; each call takes its block from fgm whatever size was
    /// requested.
    /// </summary>
    internal static unsafe void* AllocateRtObjectFromPool(CCPRTObjectAllocator.CCPRTObjectNewDelete* b, ulong size)
    {
        return nep(fgm);
    }

    internal static unsafe void FreeRtObjectToPool(CCPRTObjectAllocator.CCPRTObjectNewDelete* b, void* p)
    {
        neo(fgm, p);
    }

    /// <summary>
    /// Follows the same pattern for fgi: this must run before AllocateRtoFromPool or FreeRtoToPool
    /// touch the pool.
    /// </summary>
    internal static unsafe void InitRtoAllocatorPool()
    {
        fgi = neq(8uL);
    }

    internal static unsafe void* AllocateRtoFromPool(CCPRTOAllocator.CCPRTONewDelete* b, ulong size)
    {
        return nep(fgi);
    }

    internal static unsafe void FreeRtoToPool(CCPRTOAllocator.CCPRTONewDelete* b, void* p)
    {
        neo(fgi, p);
    }

    /// <summary>
    /// Follows the same pattern for fge, which is used by the PNG object allocator pair below.
    /// </summary>
    internal static unsafe void InitPngoAllocatorPool()
    {
        fge = neq(8uL);
    }

    internal static unsafe void* AllocatePngoFromPool(CCPNGOAllocator.CCPNGONewDelete* b, ulong size)
    {
        return nep(fge);
    }

    internal static unsafe void FreePngoToPool(CCPNGOAllocator.CCPNGONewDelete* b, void* p)
    {
        neo(fge, p);
    }

    /// <summary>
    /// Unlike the other three pools, this one is built with neq(16) rather than neq(8).
    /// </summary>
    internal static unsafe void InitRtiAllocatorPool()
    {
        fga = neq(16uL);
    }

    internal static unsafe void* AllocateRtiFromPool(CCPRTIAllocator.CCPRTINewDelete* b, ulong size)
    {
        return nep(fga);
    }

    internal static unsafe void FreeRtiToPool(CCPRTIAllocator.CCPRTINewDelete* b, void* p)
    {
        neo(fga, p);
    }

    /// <summary>
    /// Releases the object at b by running mgy on it as a CPRCObject.
    /// </summary>
    internal static unsafe void ReleaseRcObject(vfcore.GraphNode* b)
    {
        mgy((vfcore.CPRCObject*)b);
    }

    internal static unsafe void ReleaseWatermarkModifier(vfcore.AeaRecord* b)
    {
        nfb((WatermarkModifier*)b);
    }

    internal static unsafe IRTLockedMediaNotify* AssignLockedMediaNotify(IRTLockedMediaNotify* b, IRTLockedMediaNotify* A_0)
    {
        return b;
    }

    /// <summary>
    /// Forwards uFeatureID to the media manager, which is requested with allStartServices false.
    /// When no instance exists, the call is dropped silently.
    /// </summary>
    internal static void CMediaMediaManager_Feature_SetAuthorityCallback(uint uFeatureID)
    {
        CMediaManager cMediaManager = CMediaManager.Instance(allStartServices: false);
        if (cMediaManager != null)
        {
            cMediaManager.Feature_SetAuthorityCallback(uFeatureID);
        }
    }

    /// <summary>
    /// When no manager instance exists this returns true, so callers go on as if the update had
    /// been accepted.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool CMediaMediaManager_AuxInit_RegisterUpdateCallback(ushort* pszFilename, ushort* pszText, double dPercent)
    {
        CMediaManager cMediaManager = CMediaManager.Instance(allStartServices: false);
        if (cMediaManager != null)
        {
            return cMediaManager.AuxInit_RegisterUpdateCallback(pszFilename, pszText, dPercent);
        }

        return true;
    }

    /// <summary>
    /// Reads the handle stored at b and returns its target cast to IMediaLockedCallback. The cast
    /// throws if the target is some other type, and an empty handle yields null.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe IMediaLockedCallback GetLockedCallback(BlockHeader* b)
    {
        nint num = new System.IntPtr(*(long*)b);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)num;
        return (IMediaLockedCallback)gCHandle.Target;
    }

    /// <summary>
    /// Copies the callback object held by r's handle into b's handle. The two slots keep separate
    /// handles, but afterwards both refer to the same callback object.
    /// </summary>
    internal static unsafe BlockHeader* SetLockedCallbackHandle(BlockHeader* b, BlockHeader* r)
    {
        nint num = new System.IntPtr(*(long*)b);
        IMediaLockedCallback target = PeekLockedCallback(r);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)num;
        gCHandle.Target = (object)target;
        return b;
    }

    /// <summary>
    /// Performs the same read as GetLockedCallback; SetLockedCallbackHandle uses it to fetch the
    /// source object.
    /// </summary>
    [System.Security.SecuritySafeCritical]
    internal static unsafe IMediaLockedCallback PeekLockedCallback(BlockHeader* b)
    {
        nint num = new System.IntPtr(*(long*)b);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)num;
        return (IMediaLockedCallback)gCHandle.Target;
    }

    internal static unsafe void delete(void* A_0, void* A_1, m.__clr_placement_new_t A_2)
    {
    }

    internal static unsafe IRTLockedMediaNotify* ReturnLockedMediaNotifyPointer(IRTLockedMediaNotify* b)
    {
        return b;
    }

    /// <summary>
    /// Allocates a GCHandle with no target and stores it in the first pointer-sized field at b.
    /// This must happen before SetLockedCallbackHandle or GetLockedCallback use the slot, and
    /// FreeGcHandleAbs must release it later.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecuritySafeCritical]
    internal static unsafe BlockHeader* AllocateEmptyGcHandle(BlockHeader* b)
    {
        System.IntPtr intPtr = (nint)System.Runtime.InteropServices.GCHandle.Alloc(null);
        *(void**)b = intPtr.ToPointer();
        return b;
    }

    /// <summary>
    /// The counterpart of AllocateEmptyGcHandle: it frees the handle and zeroes the slot so the
    /// freed value cannot be read again.
    /// </summary>
    [System.Diagnostics.DebuggerStepThrough]
    [System.Security.SecurityCritical]
    internal static unsafe void FreeGcHandleAbs(BlockHeader* b)
    {
        nint num = new System.IntPtr(*(long*)b);
        System.Runtime.InteropServices.GCHandle gCHandle = (System.Runtime.InteropServices.GCHandle)num;
        gCHandle.Free();
        *(long*)b = 0L;
    }

    /// <summary>
    /// Hands the BSTR out to the caller. The pointer is returned and the wrapper is zeroed, so the
    /// wrapper no longer holds the string and the caller takes it over.
    /// </summary>
    internal static unsafe ushort* DetachBstrPointer(ATL.CComBSTR* b)
    {
        long num = *(long*)b;
        *(long*)b = 0L;
        return (ushort*)num;
    }

    internal static unsafe void DestroyRtObjectAen(vfcore.DocumentHandle* b)
    {
        mfb((vfcore.CPRTObject*)b);
    }

    /// <summary>
    /// Reference counting for this helper is forwarded to kzj and kzk on its CSmartServiceBase
    /// view.
    /// </summary>
    internal static unsafe uint AddRefFormatterEffectHelper(CFormatterEffectHelper* b)
    {
        return kzj((CSmartServiceBase*)b);
    }

    internal static unsafe uint ReleaseFormatterEffectHelper(CFormatterEffectHelper* b)
    {
        return kzk((CSmartServiceBase*)b);
    }

    internal static unsafe SmartInterfaces.IEffectHelper* ReturnEffectHelperPointer(SmartInterfaces.IEffectHelper* b)
    {
        return b;
    }

    /// <summary>
    /// Parses bstrPropertyXML and builds a property from the document's first child node, using an
    /// empty operator ID.
    /// </summary>
    internal static unsafe Braveren.TaltaNia.IOperatorProperty CreatePropertyFromXml(CFormatterEffectHelper* b, ushort* bstrPropertyXML)
    {
        Braveren.TaltaNia.OperatorId Empty = Braveren.TaltaNia.OperatorId.Empty;
        // The BSTR is read as a null-terminated UTF-16 string.
        string text = new string((char*)bstrPropertyXML);
        System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
        // A null resolver stops the parser from fetching external resources, such as DTDs, that
        // the XML refers to.
        xmlDocument.XmlResolver = null;
        // Malformed text throws XmlException here, and nothing in this method catches it.
        xmlDocument.InnerXml = text;
        Braveren.TaltaNia.IOperatorProperty result = null;
        if (xmlDocument != null)
        {
            Braveren.TaltaNia.RTFx2Wrapper rTFx2Wrapper = new Braveren.TaltaNia.RTFx2Wrapper();
            System.Xml.XmlNodeList childNodes = xmlDocument.ChildNodes;
            if (childNodes == null || childNodes.Count == 0)
            {
                return null;
            }

            // The first child must be an element. Input that starts with an XML declaration or a
            // comment puts that node first, and the cast then throws.
            result = rTFx2Wrapper.Properties_Create((System.Xml.XmlElement)(object)childNodes[0], Empty);
        }

        return result;
    }

    /// <summary>
    /// Frees the storage block by passing b to ksr.
    /// </summary>
    internal static unsafe void FreeStringStorageBlock(std.aep* b)
    {
        ksr(b);
    }

    /// <summary>
    /// Reads the first eight bytes as a pointer and calls ksr only when it is nonzero, so empty
    /// string storage frees nothing.
    /// </summary>
    internal static unsafe void FreeStringStorageIfAllocated(std.aes* b)
    {
        ulong num = (ulong)(*(long*)b);
        if (num != 0)
        {
            ksr(num);
        }
    }

    /// <summary>
    /// Uses the same allocation scheme with 16-byte elements. 1152921504606846975 is ulong.MaxValue
    /// / 16, so 256 rectangles (4096 bytes) already go to hyz.
    /// </summary>
    internal static unsafe tagRECT* AllocateRectArray(std.aeq* b, ulong _Count)
    {
        if (_Count > 1152921504606846975uL)
        {
            hyy();
        }

        ulong num = _Count * 16;
        void* result;
        if (num >= 4096)
        {
            result = hyz(num);
        }
        else if (num != 0)
        {
            result = @new(num);
        }
        else
        {
            result = null;
        }

        return (tagRECT*)result;
    }

    internal static unsafe void NoOpStorageReset(std.aeu* b)
    {
    }

    internal static unsafe SmartInterfaces.IVariantEnumerator* ReturnVariantEnumeratorPointer(SmartInterfaces.IVariantEnumerator* b)
    {
        return b;
    }

    /// <summary>
    /// Runs nhv on the storage with no further arguments and returns b.
    /// </summary>
    internal static unsafe std.aew* ClearBlockStorage(std.aew* b)
    {
        nhv((std.afn*)b);
        return b;
    }

    /// <summary>
    /// Fails with a fixed negative HRESULT and leaves ppVariantEnumerator unwritten.
    /// </summary>
    internal static unsafe int GetVariantEnumeratorNotImplemented(CVariantEnumerator* b, SmartInterfaces.IVariantEnumerator** ppVariantEnumerator)
    {
        return -2147467263;
    }

    internal static unsafe SmartInterfaces.IPropertyAccess* ReturnPropertyAccessPointer(SmartInterfaces.IPropertyAccess* b)
    {
        return b;
    }

    /// <summary>
    /// kwv receives the same pointer twice, viewed as two different types.
    /// </summary>
    internal static unsafe void DestroyListRange(std.afa* b)
    {
        kwv((std.afs*)b, (std.afy*)b);
    }

    /// <summary>
    /// This method and the three below it each return the same negative HRESULT without reading or
    /// writing their arguments.
    /// </summary>
    internal static unsafe int GetPropertyValueRangeNotImplemented(CGenericPropertyStore* b, _GUID* refPropertyGuid, tagVARIANT varPropertyValueMin, tagVARIANT varPropertyValueMax)
    {
        return -2147467263;
    }

    internal static unsafe int SetMetadataXmlNotImplemented(CGenericPropertyStore* b, ushort* bstrMetadataXML)
    {
        return -2147467263;
    }

    internal static unsafe int GetPropertyXmlNotImplemented(CGenericPropertyStore* b, ushort** bstrPropertyXML)
    {
        return -2147467263;
    }

    internal static unsafe int GetPropertyValueBoundsNotImplemented(CGenericPropertyStore* b, _GUID* refPropertyGuid, tagVARIANT* pvarPropertyValueMin, tagVARIANT* pvarPropertyValueMax)
    {
        return -2147467263;
    }

    internal static unsafe SmartInterfaces.ITemporalMetadataAccess* ReturnTemporalMetadataPointer(SmartInterfaces.ITemporalMetadataAccess* b)
    {
        return b;
    }

    internal static unsafe void DestroyTemporalRange(std.afc* b)
    {
        kwt((std.afq*)b, (std.afx*)b);
    }

    /// <summary>
    /// Clears the VARIANT at b in place through VariantClear.
    /// </summary>
    internal static unsafe void ClearVariantStorage(std.afe* b)
    {
        VariantClear((tagVARIANT*)b);
    }

    /// <summary>
    /// Like the property-store methods above, these three temporal methods return the same negative
    /// HRESULT and write nothing.
    /// </summary>
    internal static unsafe int SetTemporalMetadataXmlNotImplemented(CTemporalMetadataAccess* b, ushort* bstrMetadataXML)
    {
        return -2147467263;
    }

    internal static unsafe int GetTemporalMetadataXmlNotImplemented(CTemporalMetadataAccess* b, ushort** bstrMetadataXML)
    {
        return -2147467263;
    }

    internal static unsafe int GetTemporalTimeRangeNotImplemented(CTemporalMetadataAccess* b, tagVARIANT* pvarMinTime, tagVARIANT* pvarMaxTime)
    {
        return -2147467263;
    }

    internal static unsafe SmartInterfaces.IVideoSceneMetadata* ReturnVideoSceneMetadataPointer(SmartInterfaces.IVideoSceneMetadata* b)
    {
        return b;
    }

    internal static unsafe SmartInterfaces.IVideoSceneTimestampMetadata* ReturnVideoSceneTimestampMetadataPointer(SmartInterfaces.IVideoSceneTimestampMetadata* b)
    {
        return b;
    }

    internal static unsafe SmartInterfaces.IAudioBeatMetadata* ReturnAudioBeatMetadataPointer(SmartInterfaces.IAudioBeatMetadata* b)
    {
        return b;
    }

    internal static unsafe SmartInterfaces.IImageROIMetadata* ReturnImageRoiMetadataPointer(SmartInterfaces.IImageROIMetadata* b)
    {
        return b;
    }

    internal static unsafe SmartInterfaces.IImageROISettings* ReturnImageRoiSettingsPointer(SmartInterfaces.IImageROISettings* b)
    {
        return b;
    }

    /// <summary>
    /// Runs the two-argument form of nhv, forwarding A_0 and A_1, and returns b.
    /// </summary>
    internal static unsafe std.aew* InitBlockStorageRange(std.aew* b, std.aft* A_0, std.afu* A_1)
    {
        nhv((std.afn*)b, A_0, A_1);
        return b;
    }

    /// <summary>
    /// Stores only _Pnode in the first eight bytes at b; _Plist is accepted but not stored.
    /// </summary>
    internal static unsafe std.afw* InitListNodePointer(std.afw* b, std.afr* _Pnode, std.afs* _Plist)
    {
        *(long*)b = (long)_Pnode;
        return b;
    }

    /// <summary>
    /// A 40-byte element allocator whose count limit matches the value GetMaxNodeCount reports.
    /// </summary>
    internal static unsafe std.aft* AllocateListNodes(std.afz* b, ulong _Count)
    {
        if (_Count > 461168601842738790uL)
        {
            hyy();
        }

        ulong num = _Count * 40;
        void* result;
        if (num >= 4096)
        {
            result = hyz(num);
        }
        else if (num != 0)
        {
            result = @new(num);
        }
        else
        {
            result = null;
        }

        return (std.aft*)result;
    }

    internal static unsafe std.afz* CastAllocatorToNodeList(std.aga* b)
    {
        return (std.afz*)b;
    }

    internal static unsafe std.afu* ReturnValueReference(std.afu* _Val)
    {
        return _Val;
    }

    internal static unsafe ATL.CComVariant* ReturnComVariantPointer(ATL.CComVariant* _Arg)
    {
        return _Arg;
    }

    /// <summary>
    /// Runs nia on the storage as a value slot and returns b.
    /// </summary>
    internal static unsafe std.aga* InitZeroedNode(std.aga* b, std._Zero_then_variadic_args_t A_0)
    {
        nia((std.afu*)b);
        return b;
    }

    /// <summary>
    /// Copies the eight-byte node pointer from b into _Obj. Note the reversed parameter order: the
    /// destination comes first.
    /// </summary>
    internal static unsafe void CopyNodePointer(std.aft** _Obj, std.aft** b)
    {
        *(long*)_Obj = *(long*)b;
    }

    /// <summary>
    /// Uses 64-byte elements. 288230376151711743 is ulong.MaxValue / 64, so 64 elements (4096
    /// bytes) take the hyz path.
    /// </summary>
    internal static unsafe std.afp* AllocateLargeBlocks(std.afx* b, ulong _Count)
    {
        if (_Count > 288230376151711743uL)
        {
            hyy();
        }

        ulong num = _Count * 64;
        void* result;
        if (num >= 4096)
        {
            result = hyz(num);
        }
        else if (num != 0)
        {
            result = @new(num);
        }
        else
        {
            result = null;
        }

        return (std.afp*)result;
    }

    internal static unsafe std.afr* AllocateWideBlocks(std.afy* b, ulong _Count)
    {
        if (_Count > 256204778801521550uL)
        {
            hyy();
        }

        ulong num = _Count * 72;
        void* result;
        if (num >= 4096)
        {
            result = hyz(num);
        }
        else if (num != 0)
        {
            result = @new(num);
        }
        else
        {
            result = null;
        }

        return (std.afr*)result;
    }

    /// <summary>
    /// Returns the same ceiling that AllocateListNodes enforces, ulong.MaxValue / 40 rounded down.
    /// </summary>
    internal static unsafe ulong GetMaxNodeCount(std.afz* A_0)
    {
        return 461168601842738790uL;
    }

    internal static unsafe std.afz* CastAllocatorToNodeListPointer(std.aga* b)
    {
        return (std.afz*)b;
    }

    internal static unsafe ATL.CComVariant* ReturnComVariantReference(ATL.CComVariant* _Arg)
    {
        return _Arg;
    }

    internal static unsafe void NoOpNodePointerRelease(std.aft** _Obj)
    {
    }

    internal static unsafe void AssignNodePointer(std.aft** _Obj, std.aft** b)
    {
        *(long*)_Obj = *(long*)b;
    }

    internal static unsafe ATL.CComVariant* ReturnComVariantValue(ATL.CComVariant* _Val)
    {
        return _Val;
    }

    /// <summary>
    /// Clears the VARIANT in place; the allocator argument is not read.
    /// </summary>
    internal static unsafe void ClearComVariantAt(std.afz* __unnamed000, ATL.CComVariant* _Ptr)
    {
        VariantClear((tagVARIANT*)_Ptr);
    }

    /// <summary>
    /// Destroys the handle storage by passing it to kye. DestroyJointStorage does the same through
    /// kyf.
    /// </summary>
    internal static unsafe void DestroyHandleStorage(std.agk* b)
    {
        kye((std.agh*)b);
    }

    internal static unsafe void DestroyJointStorage(std.agl* b)
    {
        kyf((std.agj*)b);
    }

    /// <summary>
    /// Two variants are equal when both carry type tag 1. Otherwise their type tags must match, and
    /// kzc then decides, with a return of 1 meaning equal.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    internal static unsafe bool VariantsEqual(ATL.CComVariant* b, tagVARIANT* varSrc)
    {
        // The first two bytes of a VARIANT are its type tag, so types are compared before any
        // values.
        ushort num = *(ushort*)b;
        if (num == 1 && *(ushort*)varSrc == 1)
        {
            return true;
        }

        if (num != *(ushort*)varSrc)
        {
            return false;
        }

        // kzc receives b twice, once as the wrapper and once as the raw VARIANT, plus the flags
        // 1024 and 0.
        return (byte)((kzc(b, (tagVARIANT*)b, varSrc, 1024u, 0u) == 1) ? 1 : 0) != 0;
    }

    internal static unsafe void ClearComVariant(ATL.CComVariant* b)
    {
        VariantClear((tagVARIANT*)b);
    }

    /// <summary>
    /// Zeroes the BSTR pointer without freeing it, so this wrapper no longer holds whatever string
    /// it had.
    /// </summary>
    internal static unsafe ATL.CComBSTR* ClearBstrPointer(ATL.CComBSTR* b)
    {
        *(long*)b = 0L;
        return b;
    }

    /// <summary>
    /// Returns nError unchanged; only the jpb calls differ by case. Codes 0 and 80 call nothing, 12
    /// calls jpb once, 22 and 34 call it twice, and any other value calls it three times. Every
    /// path that calls jpb ends with the same code as case 12.
    /// </summary>
    internal static int MapErrnoToHResult(int nError)
    {
        switch (nError)
        {
            case 0:
            case 80:
                break;
            case 12:
                jpb(-2147024882);
                break;
            case 22:
            case 34:
                jpb(-2147024809);
                jpb(-2147024882);
                break;
            default:
                jpb(-2147467259);
                jpb(-2147024809);
                jpb(-2147024882);
                break;
        }

        return nError;
    }

    /// <summary>
    /// QueryInterface, AddRef and Release for the source list are delegated to the shared
    /// CSmartServiceBase helpers kzi, kzj and kzk.
    /// </summary>
    internal static unsafe int QueryServiceInterface(CSmartSourceList* b, _GUID* riid, void** ppvObject)
    {
        return kzi((CSmartServiceBase*)b, riid, ppvObject);
    }

    internal static unsafe uint AddRefSmartSourceList(CSmartSourceList* b)
    {
        return kzj((CSmartServiceBase*)b);
    }

    internal static unsafe uint ReleaseSmartSourceList(CSmartSourceList* b)
    {
        return kzk((CSmartServiceBase*)b);
    }

    internal static unsafe SmartInterfaces.ISmartSourceList* ReturnSmartSourceListPointer(SmartInterfaces.ISmartSourceList* b)
    {
        return b;
    }

    /// <summary>
    /// Serialises a collection tree as nested List elements. A nested collection recurses with the
    /// child's own ID from GetObjectCollectionID, clips become Source elements, and any other
    /// object adds nothing.
    /// </summary>
    internal static unsafe string BuildCollectionXml(CSmartSourceList* b, Braveren.TaltaNia.ISmartCollection smartCollection, uint collectionID)
    {
        // For example, collection A holding one clip yields the opening List line, then the Source
        // block, then the closing List line, each ending in a newline.
        string text = string.Empty;
        // The name is escaped by WrapAttributeValue before it is inserted as an attribute value.
        string text2 = "<" + "List" + " " + "NAME" + WrapAttributeValue(b, ((Braveren.TaltaNia.IObjectSnapshot)smartCollection).Name) + ">\n";
        text += text2;
        for (uint num = 0u; num < smartCollection.Count; num++)
        {
            string text3 = string.Empty;
            Braveren.TaltaNia.IObjectSnapshot objectSnapshot = smartCollection.GetObject(num);
            if (((Braveren.TaltaNia.IQueryInterface)objectSnapshot).As<Braveren.TaltaNia.ISmartCollection>() != null)
            {
                Braveren.TaltaNia.ISmartCollection smartCollection2 = ((Braveren.TaltaNia.IQueryInterface)objectSnapshot).As<Braveren.TaltaNia.ISmartCollection>();
                uint objectCollectionID = smartCollection.GetObjectCollectionID(num);
                text3 = BuildCollectionXml(b, smartCollection2, objectCollectionID);
            }
            else if (((Braveren.TaltaNia.IQueryInterface)objectSnapshot).As<Braveren.TaltaNia.IBaseClip>() != null)
            {
                text3 = BuildClipSourceXml(b, smartCollection, collectionID, num);
            }

            // Skipped objects return an empty string, and this check leaves them out of the
            // output.
            if (!text3.Equals(string.Empty))
            {
                text += text3;
            }
        }

        string text4 = "<" + "/" + "List" + ">\n";
        return text + text4;
    }

    /// <summary>
    /// Emits one Source element for the clip at clipIndex, with MarkIn taken from ClipIn and
    /// Duration from ClipDuration. Whatever lal produces for that clip is placed inside the
    /// element.
    /// </summary>
    internal static unsafe string BuildClipSourceXml(CSmartSourceList* b, Braveren.TaltaNia.ISmartCollection parentCollection, uint collectionID, uint clipIndex)
    {
        string text = string.Empty;
        Braveren.TaltaNia.IBaseClip baseClip = ((Braveren.TaltaNia.IQueryInterface)parentCollection.GetObject(clipIndex)).As<Braveren.TaltaNia.IBaseClip>();
        if (baseClip == null)
        {
            // An object that does not answer the IBaseClip query contributes nothing, and the
            // caller drops the empty result.
            return string.Empty;
        }

        Braveren.TaltaNia.MTime markIn = baseClip.ClipIn;
        Braveren.TaltaNia.MTime clipDuration = baseClip.ClipDuration;
        // A clip that also exposes ISoundstageVariation reports its DefaultDuration instead of
        // ClipDuration.
        Braveren.TaltaNia.ISoundstageVariation soundstageVariation = ((Braveren.TaltaNia.IQueryInterface)baseClip).As<Braveren.TaltaNia.ISoundstageVariation>();
        if (soundstageVariation != null)
        {
            clipDuration = soundstageVariation.DefaultDuration;
        }

        string text2 = "<" + "Source" + " " + "MarkIn" + WrapAttributeValue(b, markIn.ToString()) + " " + "Duration" + WrapAttributeValue(b, clipDuration.ToString()) + ">\n";
        text += text2;
        string text3 = lal(b, parentCollection, collectionID, clipIndex);
        text += text3;
        string text4 = "<" + "/" + "Source" + ">\n";
        return text + text4;
    }

    internal static unsafe string WrapAttributeValue(CSmartSourceList* b, string value)
    {
        // Produces ="value" with the value escaped for XML.
        string text = "\"";
        // For example, a&b<c becomes ="a&amp;b&lt;c", with both quote characters coming from the
        // same string.
        string text2;
        string text3 = (text2 = text);
        return "=" + text2 + System.Security.SecurityElement.Escape(value) + text3;
    }

    /// <summary>
    /// Wraps lan's output for the clip in CollectionIDPath open and close tags, each followed by a
    /// newline.
    /// </summary>
    internal static unsafe string BuildCollectionIdPathXml(CSmartSourceList* b, Braveren.TaltaNia.ISmartCollection parentCollection, uint collectionID, uint clipIndex)
    {
        string text = string.Empty;
        string text2 = "<" + "CollectionIDPath" + ">\n";
        text += text2;
        string text3 = lan(b, parentCollection, collectionID, clipIndex);
        text += text3;
        string text4 = "<" + "/" + "CollectionIDPath" + ">\n";
        return text + text4;
    }

    /// <summary>
    /// Joins the parent's collectionID and the child's own ID with a dot; collectionID 3 and child
    /// ID 7 give "3.7".
    /// </summary>
    internal static unsafe string BuildCollectionIdString(CSmartSourceList* b, Braveren.TaltaNia.ISmartCollection parentCollection, uint collectionID, uint clipIndex)
    {
        uint objectCollectionID = parentCollection.GetObjectCollectionID(clipIndex);
        uint num = collectionID;
        return num + "." + objectCollectionID;
    }

    /// <summary>
    /// This method and the two below it report no sources and return zero without writing any
    /// output.
    /// </summary>
    internal static unsafe uint GetDefaultSourceCount(CSmartSourceList* b)
    {
        return 0u;
    }

    internal static unsafe uint GetDefaultTrackSourceCount(CSmartSourceList* b, uint trackIndex)
    {
        return 0u;
    }

    internal static unsafe int GetDefaultSourceType(CSmartSourceList* b, uint trackIndex, uint sourceIndex, _GUID* sourceType)
    {
        return 0;
    }

    internal static unsafe SmartInterfaces.ISourceProcessor* ReturnSourceProcessorPointer(SmartInterfaces.ISourceProcessor* b)
    {
        return b;
    }

    internal static unsafe SmartInterfaces.IGenericJob* ReturnGenericJobPointer(SmartInterfaces.IGenericJob* b)
    {
        return b;
    }

    internal static unsafe SmartInterfaces.IJobInfo* ReturnJobInfoPointer(SmartInterfaces.IJobInfo* b)
    {
        return b;
    }

    internal static unsafe exporter.IProcessStatus* ReturnProcessStatusPointer(exporter.IProcessStatus* b)
    {
        return b;
    }

    internal static unsafe exporter.IQueryFilename* ReturnQueryFilenamePointer(exporter.IQueryFilename* b)
    {
        return b;
    }

    /// <summary>
    /// Returns a fixed negative HRESULT that differs from the code returned by the other methods in
    /// this group.
    /// </summary>
    internal static unsafe int GetExporterNotImplemented(CSPExporterBase* b)
    {
        return -2147467259;
    }

    /// <summary>
    /// These three exporter methods return the same negative HRESULT and leave every out-parameter
    /// untouched.
    /// </summary>
    internal static unsafe int GetExportFilenameNotImplemented(CSPExporterBase* b, ushort** pszFilename, ushort* pszDefExt, ushort* pszDefname, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bSave)
    {
        return -2147467263;
    }

    internal static unsafe int LoginNotImplemented(CSPExporterBase* b, exporter.IQueryFilename.tagQueryLoginInfo* pLoginInfo, exporter.IDoLogin* pDoLogin)
    {
        return -2147467263;
    }

    internal static unsafe int ShowExportSettingsNotImplemented(CSPExporterBase* b, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool bShowAfterExportSettings)
    {
        return -2147467263;
    }

    /// <summary>
    /// Each of these Clear methods sets the stored eight-byte value to zero without releasing what
    /// it pointed to.
    /// </summary>
    internal static unsafe ATL.AtlSlotI* ClearAhbHandle(ATL.AtlSlotI* b)
    {
        *(long*)b = 0L;
        return b;
    }

    internal static unsafe ATL.AtlSlotQ* ClearAhaHandle(ATL.AtlSlotQ* b)
    {
        *(long*)b = 0L;
        return b;
    }

    internal static unsafe ATL.AtlSlotJ* ClearAgzHandle(ATL.AtlSlotJ* b)
    {
        *(long*)b = 0L;
        return b;
    }

    internal static unsafe ATL.AtlSlotK* ClearAgyHandle(ATL.AtlSlotK* b)
    {
        *(long*)b = 0L;
        return b;
    }

    internal static unsafe ATL.AtlSlotC* ClearAgwHandle(ATL.AtlSlotC* b)
    {
        *(long*)b = 0L;
        return b;
    }

    internal static unsafe ATL.AtlSlotF* ClearAguHandle(ATL.AtlSlotF* b)
    {
        *(long*)b = 0L;
        return b;
    }

    /// <summary>
    /// Move-assigns a BSTR. When the two pointers differ, b's string is freed with SysFreeString, b
    /// takes src's pointer, and src is zeroed so that only b holds it. When the pointers are
    /// already equal nothing changes, which avoids freeing the string that is meant to be kept.
    /// </summary>
    internal static unsafe ATL.CComBSTR* AssignBstrMove(ATL.CComBSTR* b, ATL.CComBSTR* src)
    {
        ulong num = (ulong)(*(long*)b);
        if ((long)num != *(long*)src)
        {
            SysFreeString(num);
            *(long*)b = *(long*)src;
            *(long*)src = 0L;
        }

        return b;
    }

    internal static unsafe ATL.AtlHandleWrapper* ClearAbrHandle(ATL.AtlHandleWrapper* b)
    {
        *(long*)b = 0L;
        return b;
    }

    /// <summary>
    /// Reference counting for each detector below is forwarded to the shared kzj and kzk helpers.
    /// </summary>
    internal static unsafe uint AddRefVideoSceneDetector(CVideoSceneDetector* b)
    {
        return kzj((CSmartServiceBase*)b);
    }

    internal static unsafe uint ReleaseVideoSceneDetector(CVideoSceneDetector* b)
    {
        return kzk((CSmartServiceBase*)b);
    }

    internal static unsafe uint AddRefAudioBeatDetector(CAudioBeatDetector* b)
    {
        return kzj((CSmartServiceBase*)b);
    }

    internal static unsafe uint ReleaseAudioBeatDetector(CAudioBeatDetector* b)
    {
        return kzk((CSmartServiceBase*)b);
    }

    internal static unsafe uint AddRefImageRoiDetector(CImageROIDetector* b)
    {
        return kzj((CSmartServiceBase*)b);
    }

    internal static unsafe uint ReleaseImageRoiDetector(CImageROIDetector* b)
    {
        return kzk((CSmartServiceBase*)b);
    }

    internal static unsafe uint AddRefMediaMetadataDetector(CMediaMetadataDetector* b)
    {
        return kzj((CSmartServiceBase*)b);
    }

    internal static unsafe uint ReleaseMediaMetadataDetector(CMediaMetadataDetector* b)
    {
        return kzk((CSmartServiceBase*)b);
    }

    /// <summary>
    /// Interface queries for these detectors go through ldi on a CSPExporterBase view rather than
    /// through kzi.
    /// </summary>
    internal static unsafe int QueryVideoSceneDetectorInterface(CVideoSceneDetector* b, _GUID* riid, void** ppvObject)
    {
        return ldi((CSPExporterBase*)b, riid, ppvObject);
    }

    /// <summary>
    /// Rejects a null out-pointer with a negative HRESULT. Otherwise it writes null into the
    /// out-pointer and returns 1, a success code other than zero.
    /// </summary>
    internal static unsafe int GetVideoSceneDetectorSettings(CVideoSceneDetector* b, IUnknown** pSettings)
    {
        if (pSettings == null)
        {
            return -2147467261;
        }

        *(long*)pSettings = 0L;
        return 1;
    }

    internal static unsafe int QueryAudioBeatDetectorInterface(CAudioBeatDetector* b, _GUID* riid, void** ppvObject)
    {
        return ldi((CSPExporterBase*)b, riid, ppvObject);
    }

    internal static unsafe int GetAudioBeatDetectorSettings(CAudioBeatDetector* b, IUnknown** pSettings)
    {
        if (pSettings == null)
        {
            return -2147467261;
        }

        *(long*)pSettings = 0L;
        return 1;
    }

    /// <summary>
    /// Delegates to kvq to fill pMetadataName; the detector object itself is not consulted.
    /// </summary>
    internal static unsafe int GetAudioBeatMetadataName(CAudioBeatDetector* b, ushort** pMetadataName)
    {
        return kvq(pMetadataName);
    }

    internal static unsafe int QueryImageRoiDetectorInterface(CImageROIDetector* b, _GUID* riid, void** ppvObject)
    {
        return ldi((CSPExporterBase*)b, riid, ppvObject);
    }

    /// <summary>
    /// Delegates to kwb in the same way, without reading the detector.
    /// </summary>
    internal static unsafe int GetImageRoiMetadataName(CImageROIDetector* b, ushort** pMetadataName)
    {
        return kwb(pMetadataName);
    }

    internal static unsafe SmartInterfaces.IMediaMetadata* ReturnMediaMetadataPointer(SmartInterfaces.IMediaMetadata* b)
    {
        return b;
    }

    /// <summary>
    /// Always returns zero, whatever state the detector is in.
    /// </summary>
    internal static unsafe int GetMediaMetadataFlags(CMediaMetadataDetector* b)
    {
        return 0;
    }

    internal static unsafe int GetMediaMetadataDetectorSettings(CMediaMetadataDetector* b, IUnknown** pSettings)
    {
        if (pSettings == null)
        {
            return -2147467261;
        }

        *(long*)pSettings = 0L;
        return 1;
    }

    /// <summary>
    /// Both PNG destroy helpers run mfc on their pointer viewed as a CPNGObject.
    /// </summary>
    internal static unsafe void DestroyPngObjectAhn(ahn* b)
    {
        mfc((CPNGObject*)b);
    }

    internal static unsafe void DestroyPngObjectAho(aho* b)
    {
        mfc((CPNGObject*)b);
    }

    internal static unsafe void delete(void* A_0, void* A_1, ae.__clr_placement_new_t A_2)
    {
    }

    /// <summary>
    /// Builds a new flag set from the mode bits: bit 1 clear sets 4, bit 2 clear sets 2, bit 8 maps
    /// to 8, and bit 4 maps to 0x10. For example, _Mode 1 gives 2, _Mode 3 gives 0, _Mode 0 gives 6
    /// and _Mode 12 gives 0x1E.
    /// </summary>
    internal static int ComputeOpenMode(int _Mode)
    {
        int num = 0;
        num = (((_Mode & 1) != 0) ? num : 4);
        if ((_Mode & 2) == 0)
        {
            num |= 2;
        }

        if ((_Mode & 8) != 0)
        {
            num |= 8;
        }

        if ((_Mode & 4) != 0)
        {
            num |= 0x10;
        }

        return num;
    }

    /// <summary>
    /// Releases the storage by passing it to lpk.
    /// </summary>
    internal static unsafe void ClearAhwStorage(std.ahw* b)
    {
        lpk(b);
    }
}
