/*
 * Presents a snapshot object that offers rtiEffect as an IEffect. The constructor fetches the
 * rtiEffect view and computes the unique name once, from the property that matches the object's
 * own categories. The property, inputs, initialization data, editor description and XML lookups
 * query the master's rtiRetrieveProperty again on every call. GetImage builds a preview icon from
 * the primary-preview operator, or from the secondary one when there is no primary. When the
 * master changes and its rtiEffect no longer reports valid, the proxy drops that view and
 * invalidates itself; deletion only drops the view.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

[SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
internal class CIEffect : CProxyObjectSnapshot, IEffect
{
  #region Construction/destruction
  public
  CIEffect(
    CObjectSnapshot master)
    : base(master)
  {
    // cm becomes true only after every step has run. If any step throws, the finally block
    // disposes the partly built proxy before the exception leaves the constructor.
    bool cm=false;
    try
    {
      _rtiEffect=MasterObject().As<rtiEffect>();
      _bExternEffect = false;
      // This runs after the view is set because GetUniqueName reads the master through Categories
      // and GetProperty. The name is fixed here and does not follow later changes to the object.
      _uniqueName=GetUniqueName();
      cm=true;
    }
    finally
    {
      if (!cm) Dispose(true);
    }
  }
  #endregion

  #region Overrides of CProxyObjectSnapshot
  protected override void OnNGObjectChanged()
  {
    // Both branches reach the base call at the end, and only an invalid view is dropped. The trace
    // lines are written only when that debug level is active.
    if (!_rtiEffect.IsValid())
    {
      if (ResDebug.Is_wPrintf_User_Level_Active(341,13))
      {
        object[] parameters=new object[1];
        parameters[0]=GetType().FullName;
        DebugLog.Traceln(341,13,"...Proxy '{0}' - INVALID!",parameters);
      }
      // Master object (surface) was changed, we are now not valid...
      _rtiEffect=null;
      Invalidate();
    }
    else 
    if (ResDebug.Is_wPrintf_User_Level_Active(341,13))
    {
      object[] parameters=new object[1];
      parameters[0]=GetType().FullName;
      DebugLog.Traceln(341,13,"...Proxy '{0}' - Updated.",parameters);
    }
    base.OnNGObjectChanged();
  }

  /// <summary>
  /// Unlike the change handler, this drops the view without calling Invalidate or the base handler.
  /// </summary>
  protected override void OnNGObjectDeleted()
  {
    _rtiEffect=null;
  }
  #endregion
  #region Private properties
  #endregion

  #region Private methods
#pragma warning disable 114
  /*see IEffect interface*/
  public override string UniqueName { get { return _uniqueName; } }
  /// <summary>
  /// Returns null when the object has neither a primary nor a secondary preview property, or when
  /// no icon source is built. Otherwise the request is answered by the icon source created for the
  /// preview operator's ID.
  /// </summary>
  public virtual ICacheRequest GetImage(ICacheDataTarget target, [System.Runtime.InteropServices.InAttribute][System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPStruct)] ImageParameters parameters, ThumbnailRequestOptions options, object state)
  {
    IOperatorProperty prefOperator = GetProperty(SourceCategories.PrimaryPreview);
    if (prefOperator == null)
    {
      prefOperator = GetProperty(SourceCategories.SecondaryPreview);
      if (prefOperator == null) return null;
    }
    IImageSource imageSource = null;
    OperatorId operatorId = prefOperator.ID;
    EffectPiconCreator creator = new EffectPiconCreator();
    imageSource = creator.CreatePicon(operatorId, 0);

    if (imageSource == null) return null;
    return imageSource.GetImage(target, parameters, options, state);
  }
  /// <summary>
  /// Starts as false from the constructor and changes only through this setter.
  /// </summary>
  public virtual bool IsExternEffect { [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] get { return _bExternEffect; } [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] set { _bExternEffect=value; } }

  /// <summary>
  /// Every instance returns the same shared empty array, so no parameter usages are ever reported.
  /// </summary>
  public virtual ImageParameterUsageFlags[] SupportedParameterUsages { get { return _parameterUsages;} }

  /// <summary>
  /// The effect's categories, from its object's IGetCategories; none when it offers that not.
  /// </summary>
  public virtual SourceCategories Categories
  {
    get
    {
      rtiGetCategories categories = MasterObject().As<rtiGetCategories>(true);
      return categories == null ? SourceCategories.None : categories.GetCategories();
    }
  }

  /// <summary>
  /// The effect's property, inputs and descriptions per category come from its object's
  /// IRetrieveProperty; null when it offers that not.
  /// </summary>
  public virtual IOperatorProperty GetProperty(SourceCategories type)
  {
    // The interface is looked up on each call rather than cached, so the result follows the
    // master's current state. The four lookups below work the same way.
    rtiRetrieveProperty retrieve = MasterObject().As<rtiRetrieveProperty>(true);
    return retrieve == null ? null : retrieve.GetProperty(type);
  }

  public virtual IOperatorInputs GetInputs(SourceCategories type)
  {
    rtiRetrieveProperty retrieve = MasterObject().As<rtiRetrieveProperty>(true);
    return retrieve == null ? null : retrieve.GetInputs(type);
  }

  public virtual IOperatorInitializationData GetInitializationData(SourceCategories type)
  {
    rtiRetrieveProperty retrieve = MasterObject().As<rtiRetrieveProperty>(true);
    return retrieve == null ? null : retrieve.GetInitializationData(type);
  }

  public virtual IOperatorEditorDescription GetEditorDescription(SourceCategories type)
  {
    rtiRetrieveProperty retrieve = MasterObject().As<rtiRetrieveProperty>(true);
    return retrieve == null ? null : retrieve.GetEditorDescription(type);
  }

  public virtual System.Xml.XmlDocument GetFullPropertyXML(SourceCategories type)
  {
    rtiRetrieveProperty retrieve = MasterObject().As<rtiRetrieveProperty>(true);
    return retrieve == null ? null : retrieve.GetFullPropertyXML(type);
  }

  /// <summary>
  /// An effect holds no media of its own, so it has no wave form to give.
  /// </summary>
  public virtual bool QueryWaveForm(MTime tcIn, MTime tcDuration, MTime durationPerPixel, WaveFormOptions options)
  {
    return false;
  }

  /// <summary>
  /// Sets the out value to null and reports failure, as QueryWaveForm does.
  /// </summary>
  public virtual bool GetWaveForm(MTime tcIn, MTime tcDuration, out IWaveForm waveForm, uint width, uint height, WaveFormOptions options)
  {
    waveForm = null;
    return false;
  }

  private string GetUniqueName()
  {
    // The object's own categories choose the property that the name is read from.
    string name=Module1.GetNameFromProperty(GetProperty(Categories)); 
    // Keeps this proxy reachable until the name lookup has returned.
    GC.KeepAlive(this);
    return name;
  }    
  #endregion
#pragma warning restore 114
  #region Private fields
  private string _uniqueName;
  private rtiEffect _rtiEffect;
  private bool _bExternEffect;
  private static ImageParameterUsageFlags[] _parameterUsages=new ImageParameterUsageFlags[0];
  #endregion

  /// <summary>
  /// The factory registered for this proxy's interface: built when the object offers rtiEffect.
  /// </summary>
  internal static void FactoryMethod(CFactoryArgs args)
  {
    CreateProxy<rtiEffect>(args, master => new CIEffect(master));
  }
}
