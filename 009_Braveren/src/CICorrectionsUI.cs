/*
 * Exposes ICorrectionsUI for a document object by forwarding its single method to the
 * rtiCorrectionsUI interface cast from the master snapshot, with the same construct, change and
 * delete handling as the other proxies here: a failed cast disposes the proxy, an invalid
 * interface clears the reference and invalidates, and deletion drops the reference.
 */
using System.Windows.Forms;
#pragma warning disable 1591, 1573

using Braveren.TaltaNia;
using Braveren.AppFramework;



#region auto-generated code. May have been edited.

class CICorrectionsUI : CProxyObjectSnapshot, Braveren.TaltaNia.ICorrectionsUI
{
    #region construction / destruction

    public CICorrectionsUI(CObjectSnapshot master) : base(master)
    {
        bool disposeOnError = false;
        try
        {
            _rtiCorrectionsUI = MasterObject().As<rtiCorrectionsUI>();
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
        if (!_rtiCorrectionsUI.IsValid())
        {
            if (ResDebug.Is_wPrintf_User_Level_Active(341u, 13u))
            {
                DebugLog.Traceln(341u, 13u, "...Proxy '{0}' - INVALID!", new object[] { GetType().FullName });
            }

            _rtiCorrectionsUI = null;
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
        _rtiCorrectionsUI = null;
    }
    #endregion

    #region ICorrectionsUI Members

    /// <summary>
    /// doc is passed by ref to the engine, so the caller's variable may refer to a different
    /// XmlDocument afterwards; CheckState runs first, and the bool comes straight from the engine.
    /// </summary>
    public bool UpdateCorrectionDescription(ref System.Xml.XmlDocument doc, Braveren.TaltaNia.SourceCategories eCat)
    {
        this.CheckState();
        return _rtiCorrectionsUI.UpdateCorrectionDescription(ref doc, eCat);
    }
    #endregion

    /// <summary>
    /// Set in the constructor and set to null when the interface turns invalid or the object is
    /// deleted.
    /// </summary>
    rtiCorrectionsUI _rtiCorrectionsUI;

    /// <summary>
    /// The factory registered for this proxy's interface: built when the object offers rtiCorrectionsUI.
    /// </summary>
    internal static void FactoryMethod(CFactoryArgs args)
    {
      CreateProxy<rtiCorrectionsUI>(args, master => new CICorrectionsUI(master));
    }
}
#endregion
