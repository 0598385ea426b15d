/*
 * Exposes two text reports for a DVD project through IDVDProjectDescription by forwarding to the
 * rtiDVDProjectDescription interface cast from the master snapshot; the construct, change and
 * delete handling matches the other proxies here.
 */
using System.Windows.Forms;
#pragma warning disable 1591, 1573

using Braveren.TaltaNia;
using Braveren.AppFramework;



#region auto-generated code. May have been edited.

class CIDVDProjectDescription : CProxyObjectSnapshot, IDVDProjectDescription
{
    #region construction / destruction

    public CIDVDProjectDescription(CObjectSnapshot master) : base(master)
    {
        bool disposeOnError = false;
        try
        {
            _rtiDVDProjectDescription = MasterObject().As<rtiDVDProjectDescription>();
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
        // Once the engine reports the interface invalid, the field is nulled and the proxy
        // invalidated; the base handler runs after either branch.
        if (!_rtiDVDProjectDescription.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 13u))
            {
                DebugLog.Traceln(341u, 13u, "...Proxy '{0}' - INVALID!", new object[] { GetType().FullName });
            }

            _rtiDVDProjectDescription = null;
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
        // Only drops the engine reference; it does not call a base deletion handler.
        _rtiDVDProjectDescription = null;
    }
    #endregion

    #region IDVDProjectDescription Members

    /// <summary>
    /// bExcludeUnlinkedButtons goes to the engine unchanged; neither method here calls CheckState
    /// or logs, and the strings come back as the engine built them.
    /// </summary>
    public string GetDVDProjectDescription(bool bExcludeUnlinkedButtons)
    {
        return _rtiDVDProjectDescription.GetDVDProjectDescription(bExcludeUnlinkedButtons);
    }

    public string GetDVDProjectValidation()
    {
        return _rtiDVDProjectDescription.GetDVDProjectValidation();
    }

    #endregion

    /// <summary>
    /// Nulled on invalidation or deletion; both methods dereference it directly.
    /// </summary>
    rtiDVDProjectDescription _rtiDVDProjectDescription;

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiDVDProjectDescription.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      CreateProxy<rtiDVDProjectDescription>(args, master => new CIDVDProjectDescription(master));
    }
}
#endregion
