/*
 * Exposes a DVD bucket's link to its sequence through IDVDBucket, reading the sequence id from the
 * rtiDVDBucket interface cast from the master snapshot. GetSequence resolves that id through the
 * document, while GetSequenceID hands it back raw; the construct, change and delete handling
 * matches the other proxies here.
 */
using System.Windows.Forms;
#pragma warning disable 1591, 1573

using Braveren.TaltaNia;
using Braveren.AppFramework;



#region auto-generated code. May have been edited.

class CIDVDBucket : CProxyObjectSnapshot, IDVDBucket
{
    #region construction / destruction

    public CIDVDBucket(CObjectSnapshot master) : base(master)
    {
        bool disposeOnError = false;
        try
        {
            _rtiDVDBucket = MasterObject().As<rtiDVDBucket>();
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
        if (!_rtiDVDBucket.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 13u))
            {
                DebugLog.Traceln(341u, 13u, "...Proxy '{0}' - INVALID!", new object[] { GetType().FullName });
            }

            _rtiDVDBucket = null;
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
        _rtiDVDBucket = null;
    }
    #endregion

    #region IDVDBucket Members


    /// <summary>
    /// Turns an invalid id into null instead of a lookup; a valid id is fetched from the document
    /// and cast with As&lt;ISequence&gt;. Neither method here calls CheckState.
    /// </summary>
    public ISequence GetSequence()
    {
        NGID id = _rtiDVDBucket.GetSequenceId(this.ObjectId);
        if (id.IsInvalid())
            return null;

        return GetDocument().GetObject(id).As<ISequence>();
    }

    public ID GetSequenceID()
    {
        // Returns the engine's NGID converted to ID without checking it, so an invalid id reaches
        // the caller as is, where GetSequence would give null.
        return _rtiDVDBucket.GetSequenceId(this.ObjectId);
    }
    #endregion

    rtiDVDBucket _rtiDVDBucket;

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiDVDBucket.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      CreateProxy<rtiDVDBucket>(args, master => new CIDVDBucket(master));
    }
}
#endregion
