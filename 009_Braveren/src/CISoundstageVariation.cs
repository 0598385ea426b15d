/*
 * Wraps a soundstage variation's native object and answers ISoundstageVariation queries by
 * forwarding each one to it. The constructor fetches the rtiNGSoundstageVariation view of the
 * master object, and each property getter traces its call, runs CheckState and then reads from
 * that view. OnNGObjectChanged drops the view and invalidates the proxy when the native object
 * reports itself invalid. FactoryMethod hands construction to CreateProxy.
 */
using System;
using Braveren.TaltaNia;
using Braveren.AppFramework;
/// <summary>
/// This object is a proxy object that implements the Object Model ISoundstageVariation 
/// interface.  It exposes the underlying data of the current ngObject via
/// interface calls.
/// </summary>
internal class CISoundstageVariation : CProxyObjectSnapshot, ISoundstageVariation
{
    /// <summary>
    /// Constructor that takes the master object
    /// 
    /// </summary>
    /// <param name="master">The master NG object that this proxy encapsulates</param>
    public CISoundstageVariation(CObjectSnapshot master) : base(master)
    {
        // failed becomes false only once the lookup returns, so the finally block disposes the
        // half-built proxy only when the lookup throws, and the exception still leaves the
        // constructor.
        bool failed = true;
        try
        {
            _rtiNGSoundstageVariation = MasterObject().As<rtiNGSoundstageVariation>();
            failed = false;
        }
        finally
        {
            if(failed)
            {
                Dispose(true);
            }
        }
    }

    #region CProxyObject Overrides

    /// <summary>
    /// Called after the underlying NG object has been changed
    /// 
    /// </summary>
    protected override void OnNGObjectChanged()
    {
        // This runs before the base handler, so by the time base.OnNGObjectChanged is reached an
        // invalid object has already had its reference cleared and the proxy invalidated.
        if(!_rtiNGSoundstageVariation.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 13))
            {
                DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!",
                                GetType().FullName);
            }
            // The reference is cleared before Invalidate so that nothing reached from the
            // invalidation can still use the native view.
            _rtiNGSoundstageVariation = null;
            Invalidate();
        }
        else
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341, 13))
            {
                DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.",
                                GetType().FullName);
            }
        }
        base.OnNGObjectChanged();
    }

    /// <summary>
    /// Called after the underlying NG object has been deleted
    /// 
    /// </summary>
    protected override void OnNGObjectDeleted()
    {
        // Set our native pointer to null and we'll fail gracefully after this.
        _rtiNGSoundstageVariation = null;
    }

    #endregion

    #region ISoundstageVariation Members
    public virtual System.Guid ProviderID
    {
        get 
        {
            // The checks form an else-if chain, so a getter writes at most one LogFunc entry, at
            // the first active level of the two.
            if(ResDebug.Is_wPrintf_User_Level_Active(341, 4))
            {
              DebugLog.LogFunc(341, 4, "CISoundstageVariation::ProviderID::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
            {
              DebugLog.LogFunc(341, 3, "CISoundstageVariation::ProviderID::get", new object[0]);
            }
            // CheckState runs before the native view is used, and this is the same order in every
            // getter of this class.
            CheckState();
            return _rtiNGSoundstageVariation.GetProviderID();
        }
    }

    public virtual string Organization
    {
        get 
        {
            if(ResDebug.Is_wPrintf_User_Level_Active(341, 4))
            {
              DebugLog.LogFunc(341, 4, "CISoundstageVariation::Organization::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
            {
              DebugLog.LogFunc(341, 3, "CISoundstageVariation::Organization::get", new object[0]);
            }
            CheckState();
            return _rtiNGSoundstageVariation.GetOrganization();
        }
    }

    public virtual string SelectionCookie
    {
        get 
        {
            if(ResDebug.Is_wPrintf_User_Level_Active(341, 4))
            {
              DebugLog.LogFunc(341, 4, "CISoundstageVariation::SelectionCookie::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
            {
              DebugLog.LogFunc(341, 3, "CISoundstageVariation::SelectionCookie::get", new object[0]);
            }
            CheckState();
            return _rtiNGSoundstageVariation.GetCookie();
        }
    }

    public virtual MTime DefaultDuration
    {
        get 
        {
            if(ResDebug.Is_wPrintf_User_Level_Active(341, 4))
            {
              DebugLog.LogFunc(341, 4, "CISoundstageVariation::DefaultDuration::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
            {
              DebugLog.LogFunc(341, 3, "CISoundstageVariation::DefaultDuration::get", new object[0]);
            }
            CheckState();
            return _rtiNGSoundstageVariation.GetDefaultDuration();
        }
    }

    public virtual bool IsNewVariation
    {
        get 
        {
            if(ResDebug.Is_wPrintf_User_Level_Active(341, 4))
            {
              DebugLog.LogFunc(341, 4, "CISoundstageVariation::IsNewVariation::get", new object[0]);
            }
            else if (ResDebug.Is_wPrintf_User_Level_Active(341, 3))
            {
              DebugLog.LogFunc(341, 3, "CISoundstageVariation::IsNewVariation::get", new object[0]);
            }
            CheckState();
            return _rtiNGSoundstageVariation.IsNewVariation();
        } // end get
    } // end IsNewVariation

    #endregion

    #region Members

    /// <summary>
    /// Set once in the constructor, then cleared when a change finds the object invalid or when the
    /// object is deleted; getters read it without a null check of their own.
    /// </summary>
    private rtiNGSoundstageVariation _rtiNGSoundstageVariation;

    #endregion

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiNGSoundstageVariation.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      // CreateProxy receives the lambda that builds the proxy from the master snapshot.
      CreateProxy<rtiNGSoundstageVariation>(args, master => new CISoundstageVariation(master));
    }
}
