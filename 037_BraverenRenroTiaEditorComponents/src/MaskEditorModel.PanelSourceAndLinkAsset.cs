/*
 * Manages a mask editor's panel sources, its 3D panel asset settings and its link-asset mode.
 * Panel sources are added, replaced or given mark in/out points through sequence commands filtered
 * by the current source. The commit flag decides whether a command runs synchronously or runs
 * asynchronously as a simulation. Link-asset mode is stored as an integer mask parameter and is
 * mapped to a combo box index offset by one. The refresh methods rebuild the name list, the shape
 * tools and the effect editor state from the current mask, area and shape properties, read at time
 * zero.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
  {
    /// <summary>
    /// Returns a modified copy of the mask property whose shapes parameter holds only the shape at
    /// shapeIndex. It returns null when the mask, the shapes parameter or its array is missing, or
    /// when the index is past the end. For example, with three shapes and index 1 the result holds
    /// just the second shape; with index 3 it is null. The copy is only built here and no command
    /// is executed.
    /// </summary>
    private IOperatorProperty GetPanelSourceMaskShapeProperty(int shapeIndex)
    {
      IOperatorProperty property = GetMaskProperty();
      if (property == null)
        return null;
      IParameter shapesParam = property.GetParameter(_maskShapeId);
      if (shapesParam == null)
        return null;
      // The `as` cast yields null when the interpolated value is not a shape array, and the check
      // below catches that case.
      TypedParameterValue<IOperatorProperty[]> shapesPValue = shapesParam.InterpolatedValue(MTime.Zero) as TypedParameterValue<IOperatorProperty[]>;
      if (shapesPValue == null || shapesPValue.Value == null || shapesPValue.Value.Length <= shapeIndex)
        return null;
      IOperatorProperty[] shapes = new IOperatorProperty[1];
      shapes[0] = shapesPValue.Value[shapeIndex];
      OperatorInterpolationAction action = new OperatorInterpolationAction()
      {
        type = OperatorInterpolationActionType.SetKey,
        ParameterID = _maskShapeId,
        key = new Keyframe(new ParameterPoint(
        new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, shapes),
        MTime.Zero),
        null,
        InterpolationTypes.linear,
        TimeInterpolation.linear)
      };
      OperatorInterpolationAction[] actions = new OperatorInterpolationAction[] { action };
      IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
      // ModifyOperator returns the changed property. The caller receives that result, which is not
      // written back to the effect here.
      property = helper.ModifyOperator(property, actions, MTime.Zero);
      return property;
    }

    /// <summary>
    /// Builds a replace command for the panel source of the given type, keyed by record id and
    /// filtered to the current source. It does nothing when GetMaskPanelSource finds no panel
    /// source for that type.
    /// </summary>
    private void ReplacePanelSouceImpl(Guid id, bool bCommit, int type)
    {
      IMaskPanelSource panelSource = GetMaskPanelSource(type);
      if (panelSource == null)
        return;
      // Both time fields receive MTime.Unassigned instead of concrete times.
      var recordInfo = new Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo(id, MTime.Unassigned, MTime.Unassigned);
      var cmd = CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequencePanelSourceCommand_Replace>();
      cmd.AddInsertInfo(recordInfo);
      cmd.SetFilterSourceID(_source.ObjectId);
      cmd.SourceType = type;
      ((Braveren.AppFramework.ICommand)cmd).Simulate = !bCommit;
      if (bCommit)
        this.TimelineModel.CommandSequence.Execute(cmd);
      else
        this.TimelineModel.CommandSequence.ExecuteAsync(cmd, null, null);
    }

    /// <summary>
    /// Appends a new import shape to the current area and commits the result. It copies the area's
    /// shapes, then renames the import operator template with the next number. It creates and
    /// selects a MaskGraphImport on the canvas and adds that graph's property to the list. Finally
    /// it writes the list back and executes a committed effect interpolation command built by
    /// GetModifySelectAreaAction.
    /// </summary>
    private void ApplyImportShapeEffect(Guid dbRecord, uint assertType)
    {
      IOperatorProperty prop = GetCurAreaProperty();
      if (prop == null)
        return;
      OperatorInterpolationAction action;
      List<OperatorInterpolationAction> actions;

      IParameter parameter = prop.GetParameter(OperatorIDs.MaskShapeGroupID_Shapes);
      TypedParameterValue<IOperatorProperty[]> value = parameter.InterpolatedValue(new MTime(0d)) as TypedParameterValue<IOperatorProperty[]>;
      // The count is used twice: to copy the existing shapes and to number the new one.
      int count = value.Value.Count();
      List<IOperatorProperty> ShapeIOPList = new List<IOperatorProperty>();
      for (int i = 0; i < count; i++)
      {
        ShapeIOPList.Add(value.Value[i]);
      }

      IOperatorPropertyHelper iopHelper = PublicInterface.Get<IOperatorPropertyHelper>();
      IOperatorProperty importGraphIOP = iopHelper.GetOperatorByID(MaskShapeGuid.MaskShapeOperatorID_Import);

      ParameterValue paramValue = importGraphIOP.GetParameter(EffectGuidParameterIDs.MaskParameterID_NameID).InterpolatedValue(new MTime(0));
      string name = (paramValue as TypedParameterValue<string>).Value;
      // The template name gets one more than the current shape count. With two existing shapes and
      // a template name "Import", the new shape is called "Import 3".
      name = name + " " + (count + 1);
      action = new OperatorInterpolationAction()
      {
        type = OperatorInterpolationActionType.SetKey,
        ParameterID = EffectGuidParameterIDs.MaskParameterID_NameID,
        key = new Keyframe(
             new ParameterPoint(new TypedParameterValue<string>(ParameterType.String, name),
                                new MTime(0)),
                                null,
                                InterpolationTypes.linear,
                                TimeInterpolation.linear),
      };
      actions = new List<OperatorInterpolationAction>() { action };
      importGraphIOP = iopHelper.ModifyOperator(importGraphIOP, actions.ToArray(), MTime.Zero);

      MaskGraphImport maskGraphImport = new
        MaskGraphImport(DrawingCanvas, importGraphIOP, DrawingCanvas.EffectPosition, DrawingCanvas.EffectDuraiont, dbRecord, assertType);
      DrawingCanvas.AddGraph(maskGraphImport);
      // Selects the graph at index GraphCount - 1 before combining and updating the group
      // position.
      DrawingCanvas.SelectGraph(DrawingCanvas.GraphCount - 1);
      DrawingCanvas.SyncGraphCombination();
      DrawingCanvas.SetUpdateCurGroupPositionIsExpended();
      // The property is read back from the canvas graph after it is constructed. The shape list
      // therefore holds the graph's own property, not the renamed template passed in.
      importGraphIOP = maskGraphImport.IOP;
      ShapeIOPList.Add(importGraphIOP);

      action = new OperatorInterpolationAction()
      {
        type = OperatorInterpolationActionType.SetKey,
        ParameterID = OperatorIDs.MaskShapeGroupID_Shapes,
        key = new Keyframe(
             new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, ShapeIOPList.ToArray()),
                                new MTime(0d)),
                                null,
                                InterpolationTypes.linear,
                                TimeInterpolation.linear),
      };
      actions = new List<OperatorInterpolationAction>() { action };
      // The new area property carries the extended shape list, but it only reaches the effect
      // through the command built below.
      prop = iopHelper.ModifyOperator(prop, actions.ToArray(), MTime.Zero);

      // GetModifySelectAreaAction fills the action by reference. When it returns false, no
      // interpolation command is executed even though the canvas already holds the new graph.
      if (false == GetModifySelectAreaAction(prop, ref action))
        return;
      actions = new List<OperatorInterpolationAction>() { action };
      ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
      IEffectInterpolationCommand cmd_ = cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
      cmd_.EffectId = EffectEditor.TheEffect.ObjectId;
      cmd_.SetActions(actions.ToArray());
      cmd_.Simulate = false;
      cmd_.EffectDuration = EffectEditor.Duration;
      // Key snapping uses one frame of the timeline's video format as its tolerance.
      cmd_.KeySnapTolerance = this.TimelineModel.VideoFormat.FrameLength;
      this.TimelineModel.CommandSequence.Execute(cmd_);
    }

    /// <summary>
    /// Adds a panel source of the given type to the current clip through a sequence add command.
    /// The command carries the track and clip indices, the mask property and the panel property id.
    /// It returns early when there is no mask property. For a panel asset it first resets the link
    /// mode.
    /// </summary>
    private void AddPanelSourceImpl(Guid id, bool bCommit, int type, uint assertType = 0u, bool addShapeEffect = false)
    {
      IOperatorProperty property = GetMaskProperty();
      if (property == null)
        return;
      // Writing 0 links the asset to the group, as GetAssetLinkInfo reads it. It is executed as a
      // sub-command before the add command is built.
      if (type == PanelAssetType)
        ModifyLinkAssetModeIndex(0, true);
      var recordInfo = new Braveren.TaltaNia.Commands.Sequence.RecordInsertInfo(id, MTime.Unassigned, MTime.Unassigned);
      var cmd = CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequencePanelSourceCommand_Add>();
      cmd.AddInsertInfo(recordInfo);
      cmd.SetFilterSourceID(_source.ObjectId);
      // The track and clip indices are stored as signed fields and cast to unsigned for the
      // command.
      cmd.TrackIndex = (uint)_trackIndex;
      cmd.ClipIndex = (uint)_clipIndex;
      cmd.SourceType = type;
      cmd.MaskShapeOp = property;
      cmd.PanelSourcePropertyID = EffectGuidParameterIDs.MaskPanelPropertyID;
      ((Braveren.AppFramework.ICommand)cmd).Simulate = !bCommit;
      if (bCommit)
        this.TimelineModel.CommandSequence.Execute(cmd);
      else
        this.TimelineModel.CommandSequence.ExecuteAsync(cmd, null, null);
      // The shape effect comes after the add command so it refers to a source that already exists.
      // With bCommit false the add is only simulated asynchronously, so this step is skipped.
      if (addShapeEffect && bCommit)
        ApplyImportShapeEffect(id, assertType);
    }

    #region Panel3D
    /// <summary>
    /// Builds a SetKey action for one double parameter at EffectPosition. The point is marked
    /// relative, so the time is taken relative to the effect rather than as an absolute sequence
    /// time.
    /// </summary>
    private OperatorInterpolationAction GetModifyDoubleValueAction(int parameterId, double value)
    {
      return new OperatorInterpolationAction()
      {
        type = OperatorInterpolationActionType.SetKey,
        ParameterID = parameterId,
        key = new Keyframe(
             new ParameterPoint(new TypedParameterValue<double>(ParameterType.DOUBLE, value),
                                EffectPosition)
             {
               ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE
             },
                                null,
                                InterpolationTypes.linear,
                                TimeInterpolation.linear),
      };
    }

    /// <summary>
    /// Turns the requested 3D values into SetKey actions, keeping only values inside their ranges.
    /// Sizes must lie in 0.1..200, positions in -200..200 and rotation in -720..720. The
    /// double.MaxValue defaults fall outside every range, so omitted arguments add no action; NaN
    /// fails every comparison and is dropped too. For example, sizeX 250, positionX -50 and the
    /// other values left at their defaults yield only a position X action. isObject switches to the
    /// shape-level parameter ids.
    /// </summary>
    public List<OperatorInterpolationAction> GetModified3DPropertyAction(double positionX, double positionY, double sizeX = double.MaxValue, double sizeY = double.MaxValue, double rotateDegree = double.MaxValue, bool isObject = false)
    {
      List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
      if (sizeX >= 0.1d && sizeX <= 200d)
        actions.Add(GetModifyDoubleValueAction(isObject ? OperatorIDs.Mask3DParameterID_ShapeSizeX : OperatorIDs.Mask3DParameterID_SizeX, sizeX));
      if (sizeY >= 0.1d && sizeY <= 200d)
        actions.Add(GetModifyDoubleValueAction(isObject ? OperatorIDs.Mask3DParameterID_ShapeSizeY : OperatorIDs.Mask3DParameterID_sizeY, sizeY));
      if (positionX >= -200d && positionX <= 200d)
        actions.Add(GetModifyDoubleValueAction(isObject ? OperatorIDs.Mask3DParameterID_ShapePositionX : OperatorIDs.Mask3DParameterID_PositionX, positionX));
      if (positionY >= -200d && positionY <= 200d)
        actions.Add(GetModifyDoubleValueAction(isObject ? OperatorIDs.Mask3DParameterID_ShapePositionY : OperatorIDs.Mask3DParameterID_PositionY, positionY));
      if (rotateDegree >= -720d && rotateDegree <= 720d)
        actions.Add(GetModifyDoubleValueAction(isObject ? OperatorIDs.Mask3DParameterID_ShapeRotate : OperatorIDs.Mask3DParameterID_Rotate, rotateDegree));
      return actions;
    }

    /// <summary>
    /// Applies every in-range action to the given 3D property and returns the result. This happens
    /// even when the action list is empty; it returns null only for a null input.
    /// </summary>
    public IOperatorProperty GetModified3DProperty(IOperatorProperty property3d, double positionX, double positionY, double sizeX = double.MaxValue, double sizeY = double.MaxValue, double rotateDegree = double.MaxValue, bool isObject = false)
    {
      if (property3d == null)
        return null;
      List<OperatorInterpolationAction> actions = GetModified3DPropertyAction(positionX, positionY, sizeX, sizeY, rotateDegree, isObject);
      IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
      property3d = helper.ModifyOperator(property3d, actions.ToArray(), MTime.Zero, true);
      return property3d;
    }

    /// <summary>
    /// Like GetModified3DProperty, but it keeps only actions whose ParameterID appears in
    /// needUpdateParamIDArray. It returns null when no value was in range or none of the kept
    /// parameters is requested. Callers must therefore handle null for an ordinary input.
    /// </summary>
    public IOperatorProperty GetModified3DProperty_Link(IOperatorProperty property3d, List<int> needUpdateParamIDArray, double positionX, double positionY, double sizeX = double.MaxValue, double sizeY = double.MaxValue, double rotateDegree = double.MaxValue, bool isObject = false)
    {
      if (property3d == null)
        return null;
      List<OperatorInterpolationAction> actions = GetModified3DPropertyAction(positionX, positionY, sizeX, sizeY, rotateDegree, isObject);
      List<OperatorInterpolationAction> linkActions = new List<OperatorInterpolationAction>();
      if (actions.Count == 0)
        return null;
      for (int i = 0; i < actions.Count; i++)
      {
        if (needUpdateParamIDArray.Contains(actions[i].ParameterID))
          linkActions.Add(actions[i]);
      }
      if (linkActions.Count == 0)
        return null;
      IOperatorPropertyHelper helper = PublicInterface.Get<IOperatorPropertyHelper>();
      property3d = helper.ModifyOperator(property3d, linkActions.ToArray(), MTime.Zero, true);
      return property3d;
    }

    /// <summary>
    /// Parameter order here is size, position, rotation, while GetModified3DProperty expects
    /// position first; the call below reorders them. When IsMaskObjectAndAssetSame is true, the
    /// same values are also written to the shape-level ids of the same property before
    /// Set3DProperty applies it with the given commit flag.
    /// </summary>
    public void SetPanelAssetProeprty(double sizeX, double sizeY, double positionX, double positionY, double rotateDegree, bool commit)
    {
      IOperatorProperty property3d = Get3DProeprty();
      if (property3d == null)
        return;
      IOperatorProperty modified = GetModified3DProperty(property3d, positionX, positionY, sizeX, sizeY, rotateDegree, false);
      if (modified == null)
        return;
      if (IsMaskObjectAndAssetSame)
      {
        modified = GetModified3DProperty(modified, positionX, positionY, sizeX, sizeY, rotateDegree, true);
        if (modified == null)
          return;
      }
      Set3DProperty(modified, commit);
    }

    /// <summary>
    /// Sets the panel asset's mark in and out through a command that always runs as a committed,
    /// non-simulated edit. It does nothing when there is no source.
    /// </summary>
    public void SetAssetMarkInOut(MTime markIn, MTime markOut)
    {
      if (_source == null)
        return;
      var cmd = CreateCommand<Braveren.TaltaNia.Commands.Sequence.ISequencePanelSourceCommand_SetMarkInOut>();
      cmd.MarkIn = markIn;
      cmd.MarkOut = markOut;
      cmd.SetFilterSourceID(_source.ObjectId);
      ((Braveren.AppFramework.ICommand)cmd).Simulate = false;
      cmd.SourceType = PanelAssetType;
      this.TimelineModel.CommandSequence.Execute(cmd);
    }
    #endregion

    #region LinkAssetMode
    // map for index change
    public int LinkAssetModeComboBoxIndex
    {
      get { return _linkAssetModeComboBoxIndex; }
      set
      {
        // Change notification is raised only when the index actually changes.
        if (_linkAssetModeComboBoxIndex != value)
        {
          _linkAssetModeComboBoxIndex = value;
          this.OnPropertyChanged("LinkAssetModeComboBoxIndex");
        }
      }
    }
    /// <summary>
    /// Maps the combo index to the stored link mode by subtracting one. Index 0 ("None") becomes
    /// -1, index 1 becomes 0 (the group) and index 2 becomes 1 (the first shape).
    /// </summary>
    public int CurLinkAssetMode
    {
      get
      {
        return LinkAssetModeComboBoxIndex - 1;
      }
    }
    /// <summary>
    /// Writes a link mode into the mask's link-asset parameter and executes the change as a
    /// committed command. Any linkMode below -1, including the default -2, means the current combo
    /// selection is used. An explicit -1 stores "none".
    /// </summary>
    public void ModifyLinkAssetModeIndex(int linkMode = -2, bool isSubCommand = false)
    {
      List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
      OperatorInterpolationAction action = new OperatorInterpolationAction()
      {
        type = OperatorInterpolationActionType.SetKey,
        ParameterID = OperatorIDs.MaskParameterID_LinkAssetModeIndex,
        key = new Keyframe(
             new ParameterPoint(
                                new TypedParameterValue<int>(ParameterType.INTEGER, linkMode < -1 ? CurLinkAssetMode : linkMode),
                                new MTime(0d)),
                                null,
                                InterpolationTypes.linear,
                                TimeInterpolation.linear),
      };
      actions.Add(action);
      ICommandRegistry cmdRegistry = PublicInterface.Get<ICommandRegistry>();
      IEffectInterpolationCommand cmd = cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
      cmd.EffectId = EffectEditor.TheEffect.ObjectId;
      cmd.SetActions(actions.ToArray());
      cmd.Simulate = false;
      cmd.EffectDuration = EffectEditor.Duration;
      cmd.KeySnapTolerance = this.TimelineModel.VideoFormat.FrameLength;
      // The sub-command flag is passed to the command unchanged; AddPanelSourceImpl sets it to
      // true.
      cmd.SubCommand = isSubCommand;
      this.TimelineModel.CommandSequence.Execute(cmd);
    }

    public List<string> LinkAssetModeList
    {
      get { return _linkAssetModeList; }
      set
      {
        // The comparison is by reference. A new list instance with the same contents still raises
        // notification, and Refresh_LinkAsset always supplies a new list.
        if (value != _linkAssetModeList)
        {
          _linkAssetModeList = value;
          this.OnPropertyChanged("LinkAssetModeList");
        }
      }
    }

    /// <summary>
    /// Reads the stored link mode, with -1 as the fallback, and adds one to get the combo index. A
    /// stored 1 becomes index 2. Without a mask property it returns -1, which lies below the "None"
    /// index.
    /// </summary>
    int GetLinkAssetIndex()
    {
      IOperatorProperty maskCollectionProperty = GetMaskProperty();
      if (maskCollectionProperty == null)
        return -1;
      return maskCollectionProperty.InterpolatePositions<int>(OperatorIDs.MaskParameterID_LinkAssetModeIndex, MTime.Zero, -1) + 1;
    }

    /// <summary>
    /// Collects the area name followed by each shape's name, all read at time zero. Shapes with a
    /// null property, or a missing or null name, are skipped. It returns null when the area or its
    /// own name is missing, and returns just the area name when there are no shapes.
    /// </summary>
    List<string> GetGroupShapeNameList()
    {
      IOperatorProperty areaIOP = GetCurAreaProperty();
      if (areaIOP == null)
        return null;
      IParameter nameParam = areaIOP.GetParameter(OperatorIDs.MaskGraphCommonID_Name);
      if (nameParam == null)
        return null;
      TypedParameterValue<string> nameValue = nameParam.InterpolatedValue(MTime.Zero) as TypedParameterValue<string>;
      if (nameValue == null || nameValue.Value == null)
        return null;

      List<string> nameList = new List<string>();
      nameList.Add(nameValue.Value);
      IParameter shapesParam = areaIOP.GetParameter(OperatorIDs.MaskShapeGroupID_Shapes);
      if (shapesParam == null)
        return nameList;
      TypedParameterValue<IOperatorProperty[]> shapesPValue = shapesParam.InterpolatedValue(MTime.Zero) as TypedParameterValue<IOperatorProperty[]>;

      if (shapesPValue == null || shapesPValue.Value == null || shapesPValue.Value.Length == 0)
        return nameList;

      for (int i = 0; i < shapesPValue.Value.Length; ++i)
      {
        IOperatorProperty shapeIOP = shapesPValue.Value[i];
        if (shapeIOP == null)
          continue;

        IParameter parameter = shapeIOP.GetParameter(OperatorIDs.MaskGraphCommonID_Name);
        if (parameter == null)
          continue;
        TypedParameterValue<string> value = parameter.InterpolatedValue(MTime.Zero) as TypedParameterValue<string>;
        if (value == null || value.Value == null)
          continue;
        nameList.Add(value.Value);
      }
      return nameList;
    }

    /// <summary>
    /// Places "None" ahead of the names so that list positions match the combo index mapping of
    /// CurLinkAssetMode. For example, position 2 is the first shape name and link mode 1.
    /// </summary>
    void Refresh_LinkAsset()
    {
      LinkAssetModeComboBoxIndex = GetLinkAssetIndex();
      string noneName = StringTranslator.GetString("MaskEditor.PanelContent.None");
      List<string> list = new List<string>();
      list.Add(noneName);
      List<string> nameList = GetGroupShapeNameList();
      if (nameList != null)
        list.AddRange(nameList);
      LinkAssetModeList = list;
    }
    #endregion
    #region PanelTabRelate
    private void OnSourcePreviewPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case "IsDualMode":
        case "IsPlaying":
        case "OnSeek":
        case "IsAssetLoaded":
        case "M_Player":
        default:
          break;
      }
    }

    /// <summary>
    /// Fills both references from the current link mode. Below 0 both become null. Mode 0 gives the
    /// current area and no shape. Mode 1 or higher gives the area plus the shape at mode - 1, so
    /// mode 2 yields shape index 1.
    /// </summary>
    public void GetAssetLinkInfo(ref IOperatorProperty linkGroupIOP, ref IOperatorProperty linkShapeIOP)
    {
      if (CurLinkAssetMode < 0)
        linkGroupIOP = null;
      else
        linkGroupIOP = GetCurAreaProperty();
      if (CurLinkAssetMode < 1)
        linkShapeIOP = null;
      else
        linkShapeIOP = GetShapeProperty(GetCurAreaProperty(), CurLinkAssetMode - 1);
    }

    /// <summary>
    /// True only when the mask property exists and its shapes parameter holds a non-empty array at
    /// time zero.
    /// </summary>
    public bool HasArea
    {
      get
      {
        IOperatorProperty property = GetMaskProperty();
        if (property == null)
          return false;
        IParameter ioParam = property.GetParameter(OperatorIDs.MaskParameterID_Shapes);
        if (ioParam == null)
          return false;
        TypedParameterValue<IOperatorProperty[]> ioPValue = ioParam.InterpolatedValue(MTime.Zero) as TypedParameterValue<IOperatorProperty[]>;
        if (ioPValue == null || ioPValue.Value == null || ioPValue.Value.Count() == 0)
          return false;
        return true;
      }
    }
    #endregion
    #region EffectDurationPosition
    public MTime EffectDuration
    {
      get { return _effectDuration; }
    }
    public MTime EffectPosition
    {
      get { return _effectPosition; }
    }
    #endregion
    #region LinkAsset
    public ExtendedParameterValueProperty MaskActiveExtendProperty { get { return _maskActiveExtendProperty; } }
    public ValuePropertyBool MaskActiveProperty { get { return _maskActiveProperty; } }

    /// <summary>
    /// Reloads the current source effect into the effect editor, with keyframes allowed. It does so
    /// only while the Shape or Content tab is active.
    /// </summary>
    private void RefreshMaskEffectModel()
    {
      if (CurMaskTab != CurMaskTabType.Shape && CurMaskTab != CurMaskTabType.Content)
        return;

      IEffect effect = CurSourceEffect;
      EditEffect(effect, EffectEditor, true, true);
    }

    /// <summary>
    /// Refreshes the mask sub-models and raises change notifications for the dependent view
    /// properties. The library and bin setup below runs only on the Shape tab, and only with both a
    /// sequence and a source present.
    /// </summary>
    private void RefreshShapes()
    {
      RefreshActive();
      RefreshMaskObject();
      RefreshMaskEffectModel();
      RefreshPanelGroupPositionVisible();
      RefreshFaceTool(false);
      RefreshAutoAdvance();
      this.OnPropertyChanged("HasArea");
      this.OnPropertyChanged("IsMaskToolsVis");
      this.OnPropertyChanged("IsNoParameterVis");
      this.OnPropertyChanged("DeleteButtonContent");
      this.OnPropertyChanged("AddNewGroupEnable");
      this.OnPropertyChanged("IsEnable3DPreviewVisible");
      this.OnPropertyChanged("IsPanelMask");
      this.OnPropertyChanged("PanelGroupBag");
      this.OnPropertyChanged("IsPanelGroupBagEnable");
      if (CurMaskTab != CurMaskTabType.Shape)
        return;
      if (_seq == null || _source == null)
        return;
      UpdateLockRatios();
      RefreshProjectBins();
      // The first time the library state is unknown, project bins are chosen when any exist. The
      // bin remembered in JalreVia is preferred, otherwise the first bin. With no bins the
      // library falls back to Video.
      if (CurPanelSourceType == PanelSourceLibraryState.None)
      {
        if (_projectBins != null && _projectBins.Count > 0)
        {
          CurPanelSourceType = PanelSourceLibraryState.ProjectBins;
          if (JalreVia.ProjectBinSelectTag != string.Empty)
            _curProjectBin = JalreVia.ProjectBinSelectTag;
          else
            _curProjectBin = _projectBins[0].Name;
          SetPanelSourceLibraryFilter(CurPanelSourceType);
        }
        else
        {
          CurPanelSourceType = PanelSourceLibraryState.Video;
          SetPanelSourceLibraryFilter(CurPanelSourceType);
        }
      }
    }

    /// <summary>
    /// The EffectEditor parameter hides the class member of the same name, so every assignment here
    /// targets the passed-in model. Context such as duration, environment and position is set
    /// before TheEffect is assigned. setVirtualFirst only decides whether IsVirtual is cleared
    /// before or after that assignment; both paths end with it false.
    /// </summary>
    protected void EditEffect(IEffect effect, IEffectModel EffectEditor, bool setVirtualFirst = true, bool enableKeyframe = false, bool forceRefresh = false)
    {
      EffectEditor.VirtualProperty = null;
      EffectEditor.ExtendedParameters = true;
      EffectEditor.Duration = (MTime)Duration;
      EffectEditor.Environment = (IConditionEnvironment)GetEnviroment();
      // The editor position is relative to the record-in point: a position of 10s with a record-in
      // of 4s gives 6s.
      EffectEditor.CurrentPos = (MTime)(_position - _recIn);
      // Without enableKeyframe, changes are made in IgnoreChanges mode instead of Allow.
      EffectEditor.AllowKeyframes = enableKeyframe ? EffectModelKeyframeMode.Allow : EffectModelKeyframeMode.IgnoreChanges;
      if (setVirtualFirst)
        EffectEditor.IsVirtual = false;
      EffectEditor.TheEffect = effect;
      if (!setVirtualFirst)
        EffectEditor.IsVirtual = false;
      EffectEditor.ParentSequence = _seq;
      EffectEditor.ParentTrack = _track;
      EffectEditor.ParentClip = (_source == null ? null : _source.As<IBaseClip>());
      EffectEditor.CommandSequence = _timelineModel.CommandSequence;
      // An explicit editor refresh happens only when forceRefresh is set; the keyframe expand
      // state is applied to the bag either way.
      if (forceRefresh)
        EffectEditor.Refresh(forceRefresh);
      SetValuePropertyKeyframeExpand(EffectEditor.TheBag, IsKeyframeExpand);
    }
    #endregion
  }
}
