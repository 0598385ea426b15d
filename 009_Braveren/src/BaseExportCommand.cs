/*
 * Abstract base for export commands that act on one export collection, found by id. The native
 * edit hooks from BaseSingleObjectCommand are turned into export-level virtuals that subclasses
 * override. Initialization requires both the base check and the subclass's OnIsInitialized.
 * SetExportCollection must give the target id before the Util helpers can reach the collection
 * through the document manager. SetAsActiveParameterSet and SetMarkInOut pass values to the export
 * manager state held by the transformer service.
 */
using System;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Export;

[Serializable]
abstract partial class BaseExportCommand : BaseSingleObjectCommand, IExportEditCommand
{
  #region overloads
  public unsafe virtual bool OnCanDoEditExport(vfcore.MetricPair* iNGCollection) { return OnDoEditExport(iNGCollection); }
  /// <summary>
  /// By default the edit goes to EditExportCollection, and its bool result decides whether OnDoEdit
  /// reports success.
  /// </summary>
  public unsafe virtual bool OnDoEditExport(vfcore.MetricPair* iNGCollection) { return EditExportCollection(iNGCollection); }
  // The target object resolved by BaseSingleObjectCommand is handed on as this level's native type.
  public unsafe override CPNGObject* OnCanDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnCanDoEditExport((vfcore.MetricPair*)cpTarget) ? cpTarget : null; }
  /// <summary>
  /// If the export hook returns false, the result is a null pointer, which callers read as a failed
  /// edit; on success the same target pointer comes back.
  /// </summary>
  public unsafe override CPNGObject* OnDoEdit(CPNGObject* p0, CPNGObject* cpTarget) { return OnDoEditExport((vfcore.MetricPair*)cpTarget) ? cpTarget : null; }
  /// <summary>
  /// Subclasses put their own readiness rules here; IsInitialized asks this only after the base
  /// check has passed.
  /// </summary>
  public abstract bool OnIsInitialized();
  #endregion

  #region IEditCommand
  /// <summary>
  /// Both contexts are empty here, unlike the document commands, which build a
  /// DocumentCommandContext from their id.
  /// </summary>
  public override CommandContext TargetContext
  {
    get
    {
      return CommandContext.Empty;
    }
  }

  public override CommandContext OperationContext
  {
    get
    {
      return CommandContext.Empty;
    }
  }

  public override bool IsInitialized
  {
    get
    {
      int i;
      // Because && short-circuits, OnIsInitialized is never called when the base check fails; the
      // int and the cast below give the same result as a plain bool.
      if (base.IsInitialized && OnIsInitialized())
        i = 1;
      else
        i = 0;
      return (uint)i > 0u;
    }
  }
  #endregion

  #region SetTargetCmds
  /// <summary>
  /// An invalid id returns false and leaves the current TargetObjectId as it was.
  /// </summary>
  public virtual bool SetExportCollection(ID iD)
  {
    if (iD.IsInvalid())
      return false;
    TargetObjectId = iD as NGID;
    return true;
  }
  #endregion

  #region IExportImportEditCommand

  /// <summary>
  /// Protected, so subclasses can set it during validation; the constructor starts it false and the
  /// property only exposes it.
  /// </summary>
  protected bool _ModifiedByValidation;
  public virtual bool ModifiedByValidation
  {
    get
    {
      return _ModifiedByValidation;
    }
  }
  #endregion

  #region nonOverloaded
  public override bool OnIsSimulateAbsolute()
  {
    return true;
  }
  #endregion

  public BaseExportCommand()
  {
    _ModifiedByValidation = false;
  }

  #region Util
  /// <summary>
  /// Two lookups happen in order: the transformer service from PublicInterface, then the
  /// IExportManagerState from that service. If either is missing the result is false; otherwise it
  /// is the state's own answer.
  /// </summary>
  protected bool SetAsActiveParameterSet(IOperatorProperty parameterSet)
  {
    ITransformerService serviceProvider = PublicInterface.Get<ITransformerService>();
    if (serviceProvider == null)
      return false;

    IExportManagerState state = null;
    bool success = false;
    Type service = typeof(IExportManagerState);
    state = serviceProvider.Get(service) as IExportManagerState;
    if (state != null)
      success = state.SetAsActiveParameterSet(parameterSet);

    return success;
  }
  
 /// <summary>
 /// Same lookup chain as SetAsActiveParameterSet; the result is false unless both the service and
 /// the state exist and the state accepts the marks.
 /// </summary>
 protected bool SetMarkInOut(MTime markIn, MTime markOut)
  {
    ITransformerService serviceProvider = PublicInterface.Get<ITransformerService>();
    if (serviceProvider == null)
      return false;

    IExportManagerState state = null;
    bool success = false;
    Type service = typeof(IExportManagerState);
    state = serviceProvider.Get(service) as IExportManagerState;
    if (state != null)
      success = state.SetMarkInOut(markIn, markOut);

    return success;
  }
  
  /// <summary>
  /// The export collection that is the command's target, found through its document; null when
  /// there is none.
  /// </summary>
  protected IExportCollection GetExportCollection()
  {
    IDocumentManager documentManager = PublicInterface.Get<IDocumentManager>();
    // Each step gives null when the one before it did, so a missing manager, document or snapshot
    // all end in a null collection.
    IDocument document = (documentManager == null) ? null : documentManager.GetDocument(TargetObjectId);
    IObjectSnapshot snapshot = (document == null) ? null : document.GetObject(TargetObjectId);
    return (snapshot == null) ? null : snapshot.As<IExportCollection>();
  }

  /// <summary>
  /// Null when there is no target collection; otherwise the collection's current parameter set.
  /// </summary>
  protected IOperatorProperty GetCurrentParameters()
  {
    IOperatorProperty parameters = null;
    IExportCollection collection = GetExportCollection();
    if (collection != null)
      parameters = collection.ParameterSet;
    return parameters;
  }

  /// <summary>
  /// The caller picks the transformer whose defaults are wanted, which may differ from the
  /// collection's own.
  /// </summary>
  protected IOperatorProperty GetDefaultParameters(OperatorId transformer)
  {
    IOperatorProperty parameters = null;
    IExportCollection collection = GetExportCollection();
    if (collection != null)
      parameters = collection.GetDefaultParameterSet(transformer);
    return parameters;
  }

  /// <summary>
  /// The same as the overload, but it uses the transformer already set on the collection.
  /// </summary>
  protected IOperatorProperty GetDefaultParameters()
  {
    IOperatorProperty parameters = null;
    IExportCollection collection = GetExportCollection();
    if (collection != null)
    {
      OperatorId transformer = collection.Transformer;
      parameters = collection.GetDefaultParameterSet(transformer);
    }
    return parameters;
  }

  protected bool ValidateProperty(IOperatorProperty Property)
  {
    // A new wrapper is built on every call, and its Properties_Validate result is returned as is.
    RTFx2Wrapper rTFx2Wrapper = new RTFx2Wrapper();
    return rTFx2Wrapper.Properties_Validate(Property);
  }

  private bool WriteGlobalParameters(IOperatorProperty parameters)
  {
    return true;
  }
  #endregion
}
