/*
 * Exposes a document object's correction data through ICorrections by forwarding to the
 * rtiCorrections interface cast from the master snapshot at construction. The two list getters ask
 * the engine for an NGID, return null when it is invalid and otherwise resolve it through the
 * document into an IEffectCollection; the clipboard and flag getters return engine results
 * directly. When a change notification finds the interface invalid, the proxy clears its engine
 * reference and invalidates itself, and FactoryMethod is how the proxy gets built.
 */
using System.Windows.Forms;
#pragma warning disable 1591, 1573

using Braveren.TaltaNia;
using Braveren.AppFramework;



#region auto-generated code. May have been edited.

class CICorrections : CProxyObjectSnapshot, Braveren.TaltaNia.ICorrections
{
    #region construction / destruction

    public CICorrections(CObjectSnapshot master) : base(master)
    {
        // Becomes true only after the cast succeeds; if As<rtiCorrections>() throws, the finally
        // block sees false and disposes the half-built proxy before the exception leaves the
        // constructor.
        bool disposeOnError = false;
        try
        {
            _rtiCorrections = MasterObject().As<rtiCorrections>();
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
        // Both branches end in base.OnNGObjectChanged, so when the interface has gone invalid the
        // base runs after the field is nulled and Invalidate has run.
        if (!_rtiCorrections.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 13u))
            {
                DebugLog.Traceln(341u, 13u, "...Proxy '{0}' - INVALID!", new object[] { GetType().FullName });
            }

            _rtiCorrections = null;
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
        _rtiCorrections = null;
    }
    #endregion

    #region ICorrections Members


    public IEffectCollection Corrections
    {
        get
        {
            // Logs at most once: the (341, 4) level wins when active, and (341, 3) is checked only
            // when it is not.
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
            {
                DebugLog.LogFunc(341u, 4u, "CICorrections::Corrections::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
            {
                DebugLog.LogFunc(341u, 3u, "CICorrections::Corrections::get", new object[0]);
            }

            this.CheckState();
            
            // Passes this proxy's ObjectId to the engine; an invalid id comes back as null here
            // rather than going on to a document lookup.
            NGID corrections = _rtiCorrections.GetFilterListId(this.ObjectId);
            if (corrections.IsInvalid())
                return null;

            return GetDocument().GetObject(corrections).As<IEffectCollection>();
        }
    }

    public IClipboardObject CorrectionsClipboard
    {
        get
        {                
            // Unlike the two list getters, this and the two flag getters below go to the engine
            // without CheckState or logging.
            return _rtiCorrections.CorrectionsClipboard();
        }
    }

    public IEffectCollection PropertyOverrides
    {
        get
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 4u))
            {
                DebugLog.LogFunc(341u, 4u, "CICorrections::PropertyOverrides::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341u, 3u))
            {
                DebugLog.LogFunc(341u, 3u, "CICorrections::PropertyOverrides::get", new object[0]);
            }

            this.CheckState();
            
            NGID overrides = _rtiCorrections.GetPropertyOverrideListId(this.ObjectId);
            if (overrides.IsInvalid())
                return null;

            return GetDocument().GetObject(overrides).As<IEffectCollection>();
        }
    }

    public bool HasCorrection
    {
        get
        {
            return _rtiCorrections.HasCorrection();
        }
    }

    public bool HasPropertyOverride
    {
        get
        {
            return _rtiCorrections.HasPropertyOverride();
        }
    }
    #endregion

    rtiCorrections _rtiCorrections;

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiCorrections.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      CreateProxy<rtiCorrections>(args, master => new CICorrections(master));
    }
}
#endregion
