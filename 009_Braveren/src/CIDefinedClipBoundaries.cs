/*
 * Exposes a clip's set in and out times through IDefinedClipBoundaries by reading them from the
 * rtiSetClipBoundaries interface cast from the master snapshot; the construct, change and delete
 * handling matches the other proxies here.
 */
using System.Windows.Forms;
#pragma warning disable 1591, 1573

using Braveren.TaltaNia;
using Braveren.AppFramework;



#region auto-generated code. May have been edited.

class CIDefinedClipBoundaries : CProxyObjectSnapshot, IDefinedClipBoundaries
{
    #region construction / destruction

    public CIDefinedClipBoundaries(CObjectSnapshot master) : base(master)
    {
        bool disposeOnError = false;
        try
        {
            // The engine type differs in name from the interface served: IDefinedClipBoundaries is
            // backed by rtiSetClipBoundaries, and CreateProxy below is keyed on that same type.
            _rtiSetClipBoundaries = MasterObject().As<rtiSetClipBoundaries>();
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
        // An invalid interface leads to a cleared field and Invalidate before the base call; a
        // valid one leads only to a trace.
        if (!_rtiSetClipBoundaries.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 13u))
            {
                DebugLog.Traceln(341u, 13u, "...Proxy '{0}' - INVALID!", new object[] { GetType().FullName });
            }

            _rtiSetClipBoundaries = null;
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
        _rtiSetClipBoundaries = null;
    }
    #endregion

    #region IDefinedClipBoundaries Members


    public MTime DefinedClipIn
    {
        get
        {
            // Each read asks the engine again, with no CheckState or caching; DefinedClipOut does
            // the same through GetsetClipOut.
            return _rtiSetClipBoundaries.GetsetClipIn();
        }
    }

    public MTime DefinedClipOut
    {
        get
        {
            return _rtiSetClipBoundaries.GetsetClipOut();
        }
    }

    #endregion

    /// <summary>
    /// Set in the constructor; nulled on invalidation or deletion.
    /// </summary>
    rtiSetClipBoundaries _rtiSetClipBoundaries;

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiSetClipBoundaries.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      CreateProxy<rtiSetClipBoundaries>(args, master => new CIDefinedClipBoundaries(master));
    }
}
#endregion
