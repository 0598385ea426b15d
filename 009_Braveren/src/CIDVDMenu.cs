/*
 * Exposes one DVD menu through IDVDMenu by forwarding every member to the rtiDVDMenu interface
 * cast from the master snapshot, with no CheckState or logging of its own. Links are addressed two
 * ways, by position (index) and by UID, and buttons by a page index plus a button index; the
 * engine does every conversion between these forms. The construct, change and delete handling
 * matches the other proxies here.
 */
using System.Windows.Forms;
#pragma warning disable 1591, 1573

using Braveren.TaltaNia;
using Braveren.AppFramework;



#region auto-generated code. May have been edited.

class CIDVDMenu : CProxyObjectSnapshot, IDVDMenu
{
    #region construction / destruction

    public CIDVDMenu(CObjectSnapshot master) : base(master)
    {
        bool disposeOnError = false;
        try
        {
            // If this cast throws, disposeOnError is still false and the finally block disposes
            // the proxy before the exception propagates.
            _rtiDVDMenu = MasterObject().As<rtiDVDMenu>();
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
        if (!_rtiDVDMenu.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 13u))
            {
                DebugLog.Traceln(341u, 13u, "...Proxy '{0}' - INVALID!", new object[] { GetType().FullName });
            }

            _rtiDVDMenu = null;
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
        _rtiDVDMenu = null;
    }
    #endregion

    #region IDVDMenu Members


    public uint UID
    {
        get
        {
            return _rtiDVDMenu.GetUID();
        }
    }

    public uint LinkCount
    {
        get
        {
            return _rtiDVDMenu.GetLinkCount();
        }
    }

    public MTime Duration
    {
        get
        {
            return _rtiDVDMenu.GetDuration();
        }
    }

    public bool Selected
    {
        get
        {
            return _rtiDVDMenu.IsSelected();
        }
    }

    public bool IsSceneSelection
    {
        get
        {
            return _rtiDVDMenu.IsSceneSelection();
        }
    }

    public bool IsAutoSceneLinkingMode
    {
        get
        {
            return _rtiDVDMenu.IsAutoSceneLinkingMode();
        }
    }

    public eNextPreviousButtonState NextButtonState
    {
        get
        {
            return _rtiDVDMenu.GetNextButtonState();
        }
    }

    public eNextPreviousButtonState PreviousButtonState
    {
        get
        {
            return _rtiDVDMenu.GetPreviousButtonState();
        }
    }

    /// <summary>
    /// Takes a link index and returns a UID; GetLinkIndex below takes a link UID and returns an
    /// index.
    /// </summary>
    public uint GetLinkUID(uint uIndex)
    {
        return _rtiDVDMenu.GetLinkUID(uIndex);
    }

    public uint GetLinkIndex(uint linkUID)
    {
        return _rtiDVDMenu.GetLinkIndex(linkUID);
    }

    /// <summary>
    /// Takes a link index (uIndex), like Link_GetTargetUID below, rather than a UID.
    /// </summary>
    public uint Links_GetRenderID(uint uIndex)
    {
        return _rtiDVDMenu.Links_GetRenderID(uIndex);
    }

    public uint Link_GetTargetUID(uint uIndex)
    {
        return _rtiDVDMenu.Link_GetTargetUID(uIndex);
    }

    public ID PageRendererId
    {
        get
        {
            // The only member here that passes this proxy's ObjectId to the engine; the NGID it
            // returns is converted to ID without being checked.
            return _rtiDVDMenu.GetPageRendererId(this.ObjectId);
        }
    }

    public uint PageCount
    {
        get
        {
            return _rtiDVDMenu.GetPageCount();
        }
    }

    public bool Page_Button_IsAutoplay(uint uPageIndex, uint uButtonIndex)
    {
        return _rtiDVDMenu.Page_Button_IsAutoplay(uPageIndex, uButtonIndex);
    }

    public bool Page_Button_IsDefault(uint uPageIndex, uint uButtonIndex)
    {
        return _rtiDVDMenu.Page_Button_IsDefault(uPageIndex, uButtonIndex);
    }

    public bool Page_Button_IsSelected(uint uPageIndex, uint uButtonIndex)
    {
        return _rtiDVDMenu.Page_Button_IsSelected(uPageIndex, uButtonIndex);
    }

    public string Page_Button_GetName(uint uPageIndex, uint uButtonIndex)
    {
        return _rtiDVDMenu.Page_Button_GetName(uPageIndex, uButtonIndex);
    }

    public string Page_Button_GetTemplateName(uint uPageIndex, uint uButtonIndex)
    {
        return _rtiDVDMenu.Page_Button_GetTemplateName(uPageIndex, uButtonIndex);
    }

    /// <summary>
    /// Per-page button count; the Page_Button_ methods above address a button by the same page
    /// index plus a button index.
    /// </summary>
    public uint Page_GetNButtons(uint uPageIndex)
    {
        return _rtiDVDMenu.Page_GetNButtons(uPageIndex);
    }

    /// <summary>
    /// tStart and tEnd are filled through the engine's out arguments, and its bool is returned
    /// alongside them unchanged, so callers read the times together with that result.
    /// </summary>
    public bool Page_GetNonDefaultRange(uint uPageIndex, out MTime tStart, out MTime tEnd)
    {
        return _rtiDVDMenu.Page_GetNonDefaultRange(uPageIndex, out tStart, out tEnd);
    }

    public uint Page_GetLinkIndex(uint uPageIndex, uint uButtonIndex)
    {
        return _rtiDVDMenu.Page_GetLinkIndex(uPageIndex, uButtonIndex);
    }

    public uint Page_GetLinkUID(uint uPageIndex, uint uButtonIndex)
    {
        return _rtiDVDMenu.Page_GetLinkUID(uPageIndex, uButtonIndex);
    }

    /// <summary>
    /// bIncludeUnlinkedButtons is passed through as is; which buttons count as unlinked is decided
    /// by the engine.
    /// </summary>
    public uint Page_GetDefaultLinkUID(uint uPageIndex, bool bIncludeUnlinkedButtons)
    {
        return _rtiDVDMenu.Page_GetDefaultLinkUID(uPageIndex, bIncludeUnlinkedButtons);
    }

    /// <summary>
    /// Takes a link index and hands back a page and button index pair through out arguments, the
    /// opposite direction of Page_GetLinkIndex's inputs and output.
    /// </summary>
    public bool Links_GetPageAndButtonIndex(uint uLinkIndex, out uint uPageIndex, out uint uButtonIndex)
    {
        return _rtiDVDMenu.Links_GetPageAndButtonIndex(uLinkIndex, out uPageIndex, out uButtonIndex);
    }

    #endregion

    
    /// <summary>
    /// Set in the constructor and set to null on invalidation or deletion; every member above
    /// dereferences it directly.
    /// </summary>
    rtiDVDMenu _rtiDVDMenu;

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiDVDMenu.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      CreateProxy<rtiDVDMenu>(args, master => new CIDVDMenu(master));
    }
}
#endregion
