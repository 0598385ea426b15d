/*
 * Exposes a DVD project through IDVDProject by forwarding almost every member to the rtiDVDProject
 * interface cast from the master snapshot. Buckets, menus, menu sequences and program chains are
 * addressed by counts and indexes, anchors, links and program chains also by UIDs, and several
 * methods take a UID and return indexes. GetBucket and GetMenu instead fetch an engine id and
 * resolve it to a document object, and GetImage hands thumbnail work to the base class. The
 * construct, change and delete handling matches the other proxies here.
 */
using System.Collections.Generic;
using System.Windows.Forms;
#pragma warning disable 1591, 1573

using Braveren.TaltaNia;
using Braveren.AppFramework;



#region auto-generated code. May have been edited.

class CIDVDProject : CProxyObjectSnapshot, IDVDProject
{
    #region construction / destruction

    public CIDVDProject(CObjectSnapshot master) : base(master)
    {
        bool disposeOnError = false;
        try
        {
            _rtiDVDProject = MasterObject().As<rtiDVDProject>();
            disposeOnError = true;
        }
        finally  //  manage exceptions
        {
            if (!disposeOnError)
            {
                this.Dispose(true);
            }
        }
    }

    protected override void OnNGObjectChanged()
    {
        // When the engine reports the interface invalid, the field is nulled and Invalidate runs
        // before base.OnNGObjectChanged; otherwise only a trace is written before the base call.
        if (!_rtiDVDProject.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 13u))
            {
                DebugLog.Traceln(341u, 13u, "...Proxy '{0}' - INVALID!", new object[] { GetType().FullName });
            }

            _rtiDVDProject = null;
            Invalidate();
        }
        else
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 13u))
            {
                DebugLog.Traceln(341u, 13u, "...Proxy '{0}' - Updated.", new object[] { GetType().FullName });
            }
        }

        base.OnNGObjectChanged();
    }

    protected override void OnNGObjectDeleted()  //  override if your proxy needs special behavior
    {
        _rtiDVDProject = null;
    }
    #endregion

    #region IDVDProject Members


    public uint BucketCount
    {
        get
        {
            // BucketCount, MenuCount and ProgramChainCount ask the engine on every access; nothing
            // is cached in the proxy.
            return _rtiDVDProject.GetNBuckets();
        }
    }

    public uint MenuCount
    {
        get
        {
            return _rtiDVDProject.GetNMenus();
        }
    }

    public uint ProgramChainCount
    {
        get
        {
            // Same engine call as PGC_GetNItems further down, so both give the same count at the
            // time of the call.
            return _rtiDVDProject.PGC_GetNItems();
        }
    }


    public uint GetMenuIndex(ID menuId)
    {
        // The explicit cast turns the interface's ID into the engine's NGID; GetBucketIndex does
        // the same.
        return _rtiDVDProject.GetMenuIndex((NGID)menuId);
    }

    public uint Menu_GetMenuSequenceIndex(uint menuIndex)
    {
        // Maps a menu index to a menu sequence index, the kind of index MenuSequence_GetFirst and
        // MenuSequence_GetLast take as input.
        return _rtiDVDProject.Menu_GetMenuSequenceIndex(menuIndex);
    }

    public uint MenuSequenceCount
    {
        get
        {
            return _rtiDVDProject.GetNMenuSequences();
        }
    }

    public uint MenuSequence_GetFirst(uint sequenceIndex)
    {
        return _rtiDVDProject.MenuSequence_GetFirst(sequenceIndex);
    }

    public uint MenuSequence_GetLast(uint sequenceIndex)
    {
        return _rtiDVDProject.MenuSequence_GetLast(sequenceIndex);
    }

    public uint MenuSequence_GetActive()
    {
        return _rtiDVDProject.MenuSequence_GetActive();
    }


    /// <summary>
    /// The UID_Is methods and the UID lookups below forward straight to the engine with no local
    /// check, so pairing a kind test with its matching lookup is up to the caller.
    /// </summary>
    public bool UID_IsPGC(uint pgcUID)
    {
        return _rtiDVDProject.UID_IsPGC(pgcUID);
    }

    public uint PGC_GetIndex(uint pgcUID)
    {
        return _rtiDVDProject.PGC_GetIndex(pgcUID);
    }

    public bool UID_IsAnchor(uint anchorUID)
    {
        return _rtiDVDProject.UID_IsAnchor(anchorUID);
    }

    /// <summary>
    /// Produces a bucket index and an anchor index, the same pair of inputs that
    /// Anchor_GetPosition, Anchor_IsSelected and Anchor_GetUID take.
    /// </summary>
    public bool AnchorUID_GetBucketAndAnchorIndex(uint anchorUID, out uint bucketIndex, out uint anchorIndex)
    {
        return _rtiDVDProject.AnchorUID_GetBucketAndAnchorIndex(anchorUID, out bucketIndex, out anchorIndex);
    }

    public bool UID_IsMenuLink(uint linkUID)
    {
        return _rtiDVDProject.UID_IsMenuLink(linkUID);
    }

    public bool UID_IsMenu(uint menuUID)
    {
        return _rtiDVDProject.UID_IsMenu(menuUID);
    }

    public bool MenuLinkUID_GetMenuAndLinkIndex(uint linkUID, out uint menuIndex, out uint linkIndex)
    {
        return _rtiDVDProject.MenuLinkUID_GetMenuAndLinkIndex(linkUID, out menuIndex, out linkIndex);
    }

    /// <summary>
    /// Takes a menu index plus a render ID and hands back both the link UID and the link index
    /// through out arguments.
    /// </summary>
    public bool MenuRenderID_GetLink(uint uMenuIndex, uint renderID, out uint linkUID, out uint uLinkIndex)
    {
        return _rtiDVDProject.MenuRenderID_GetLink(uMenuIndex, renderID, out linkUID, out uLinkIndex);
    }

    public bool Menu_IsUnreachable(uint uMenuIndex)
    {
        return _rtiDVDProject.Menu_IsUnreachable(uMenuIndex);
    }

    /// <summary>
    /// The Link_ methods in this class take a link UID, while CIDVDMenu's Link_GetTargetUID takes a
    /// link index.
    /// </summary>
    public bool Link_IsSelected(uint linkUID)
    {
        return _rtiDVDProject.Link_IsSelected(linkUID);
    }

    public uint Link_GetRenderID(uint linkUID)
    {
        return _rtiDVDProject.Link_GetRenderID(linkUID);
    }

    public uint Link_GetTargetUID(uint linkUID)
    {
        return _rtiDVDProject.Link_GetTargetUID(linkUID);
    }

    public string Link_GetName(uint linkUID)
    {
        return _rtiDVDProject.Link_GetName(linkUID);
    }

    public eMenuButtonType Link_GetType(uint linkUID)
    {
        return _rtiDVDProject.Link_GetType(linkUID);
    }

    public uint PGC_GetNItems()
    {
        return _rtiDVDProject.PGC_GetNItems();
    }

    /// <summary>
    /// Most PGC_ methods here take a program-chain index; PGC_GetIndex and PGC_GetMenuSequenceIndex
    /// take a pgcUID instead.
    /// </summary>
    public bool PGC_IsStartSelected(uint uPGCIndex)
    {
        return _rtiDVDProject.PGC_IsStartSelected(uPGCIndex);
    }

    public bool PGC_IsEndSelected(uint uPGCIndex)
    {
        return _rtiDVDProject.PGC_IsEndSelected(uPGCIndex);
    }

    public uint PGC_GetNPrograms(uint uPGCIndex)
    {
        return _rtiDVDProject.PGC_GetNPrograms(uPGCIndex);
    }

    /// <summary>
    /// Two indexes select a program: the chain index and a program index, with PGC_GetNPrograms
    /// giving the program count for that chain; the end variant below takes the same pair.
    /// </summary>
    public uint PGC_Program_GetStartUID(uint uPGCIndex, uint uPGIndex)
    {
        return _rtiDVDProject.PGC_Program_GetStartUID(uPGCIndex, uPGIndex);
    }

    public uint PGC_Program_GetEndUID(uint uPGCIndex, uint uPGIndex)
    {
        return _rtiDVDProject.PGC_Program_GetEndUID(uPGCIndex, uPGIndex);
    }

    public uint PGC_GetMenuSequenceIndex(uint pgcUID)
    {
        return _rtiDVDProject.PGC_GetMenuSequenceIndex(pgcUID);
    }

    /// <summary>
    /// The lists are out arguments: the engine hands back lists of its own.
    /// </summary>
    public bool Anchor_GetLinks(uint uAnchorUID, out List<uint> StartLinkUIDs, out List<uint> EndLinkUIDs)
    {
        return _rtiDVDProject.Anchor_GetLinks(uAnchorUID, out StartLinkUIDs, out EndLinkUIDs);
    }

    public bool Anchor_GetProgramChains(uint uAnchorUID, out List<uint> StartProgramChainUIDs, out List<uint> EndProgramChainUIDs)
    {
        // Same shape as Anchor_GetLinks but for start and end program-chain UIDs; the Topmost
        // variant below has the same signature.
        return _rtiDVDProject.Anchor_GetProgramChains(uAnchorUID, out StartProgramChainUIDs, out EndProgramChainUIDs);
    }

    public bool Anchor_GetTopmostProgramChains(uint uAnchorUID, out List<uint> StartProgramChainUIDs, out List<uint> EndProgramChainUIDs)
    {
        return _rtiDVDProject.Anchor_GetTopmostProgramChains(uAnchorUID, out StartProgramChainUIDs, out EndProgramChainUIDs);
    }

    /// <summary>
    /// Infos is an out argument: the list comes back from the engine.
    /// </summary>
    public bool AnchorList_GetInfo(out List<IAnchorInfo> Infos)
    {
        return _rtiDVDProject.AnchorList_GetInfo(out Infos);
    }


    /// <summary>
    /// Returns the engine's list directly as the result rather than through out arguments, as does
    /// Anchor_FindPGEnd.
    /// </summary>
    public List<uint> Anchor_FindPGStart(uint uAnchorUID)
    {
        return _rtiDVDProject.Anchor_FindPGStart(uAnchorUID);
    }

    public List<uint> Anchor_FindPGEnd(uint uAnchorUID)
    {
        return _rtiDVDProject.Anchor_FindPGEnd(uAnchorUID);
    }

    /// <summary>
    /// The start flag is passed through to the engine; Anchor_GetTopmostMenuSequenceIndex takes the
    /// same flag.
    /// </summary>
    public string Anchor_GetLabel(uint uAnchorUID, bool start)
    {
        return _rtiDVDProject.Anchor_GetLabel(uAnchorUID, start);
    }

    public uint Anchor_GetTopmostMenuSequenceIndex(uint uAnchorUID, bool start)
    {
        return _rtiDVDProject.Anchor_GetTopmostMenuSequenceIndex(uAnchorUID, start);
    }

    /// <summary>
    /// Anchor_GetPosition, Anchor_IsSelected and Anchor_GetUID take a bucket index and an anchor
    /// index within it; Anchor_GetIndex takes the bucket index with a UID instead.
    /// </summary>
    public uint Anchor_GetCount(uint uBucketIndex)
    {
        return _rtiDVDProject.Anchor_GetCount(uBucketIndex);
    }

    public MTime Anchor_GetPosition(uint uBucketIndex, uint uIndex)
    {
        return _rtiDVDProject.Anchor_GetPosition(uBucketIndex, uIndex);
    }

    public bool Anchor_IsSelected(uint uBucketIndex, uint uIndex)
    {
        return _rtiDVDProject.Anchor_IsSelected(uBucketIndex, uIndex);
    }

    public uint Anchor_GetUID(uint uBucketIndex, uint uIndex)
    {
        return _rtiDVDProject.Anchor_GetUID(uBucketIndex, uIndex);
    }

    public uint Anchor_GetIndex(uint uBucketIndex, uint uAnchorUID)
    {
        return _rtiDVDProject.Anchor_GetIndex(uBucketIndex, uAnchorUID);
    }

    public ImageParameterUsageFlags[] SupportedParameterUsages
    {
        // Returns the one shared static array, which has no elements, on every read.
        get { return _parameterUsages; }
    }

    /// <summary>
    /// The bucket at the index, as the document's object; null when the project has none there.
    /// </summary>
    public IDVDBucket GetBucket(uint index)
    {
        return GetDocumentObjectOrNull<IDVDBucket>(_rtiDVDProject.GetBucketId(ObjectId, index));
    }

    public uint GetBucketIndex(ID bucketId)
    {
        return _rtiDVDProject.GetBucketIndex((NGID)bucketId);
    }

    /// <summary>
    /// The menu at the index, as the document's object; null when the project has none there.
    /// </summary>
    public IDVDMenu GetMenu(uint index)
    {
        return GetDocumentObjectOrNull<IDVDMenu>(_rtiDVDProject.GetMenuId(ObjectId, index));
    }

    public uint PGC_GetTargetUID(uint uPGCIndex)
    {
        return _rtiDVDProject.PGC_GetTargetUID(uPGCIndex);
    }

    /// <summary>
    /// Returns a UID and also hands back a menu index and link index through out arguments.
    /// </summary>
    public uint PGC_GetOriginUID(uint uPGCIndex, out uint uMenuIndex, out uint uLinkIndex)
    {
        return _rtiDVDProject.PGC_GetOriginUID(uPGCIndex, out uMenuIndex, out uLinkIndex);
    }

    /// <summary>
    /// Asks the thumbnail cache for the project's picture at the parameters' position and marks,
    /// made from its compile interface.
    /// </summary>
    public ICacheRequest GetImage(ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, object state)
    {
        // Delegates to the base class's RequestThumbnail with all four arguments unchanged and
        // returns its request object.
        return RequestThumbnail(target, parameters, options, state);
    }

    #endregion

    /// <summary>
    /// Empty and static, so every project proxy shares it.
    /// </summary>
    static readonly ImageParameterUsageFlags[] _parameterUsages = new ImageParameterUsageFlags[]
    {
    };

    /// <summary>
    /// Set in the constructor and nulled on invalidation or deletion; members read it directly
    /// without CheckState.
    /// </summary>
    rtiDVDProject _rtiDVDProject;
    ICache _thumbnailCache;

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiDVDProject.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      CreateProxy<rtiDVDProject>(args, master => new CIDVDProject(master));
    }
}
#endregion
