/*
 * Exposes one native titler instance, identified by _instanceId, through the ITitler interface,
 * and defines small value classes that carry layer timing, numeric and image parameters, and look
 * details. Most members pass _instanceId to a Module1 call and return its answer unchanged.
 * Notifications travel in two steps: the static ProcessNotifications takes a titler's pending
 * native notifications and queues them with TitlerNotificationManager, and NotifyChanged later
 * receives a batch, requests one seek if any change is about timing, and raises Changed. Operator
 * getters take an operator template by ID, fetch the matching native parameter collection, and
 * copy its constant or keyframed values into the operator. Selection helpers walk the selected
 * objects by index to answer any-of and all-share questions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using vfcore;
using Braveren.TaltaNia;
using Braveren.AppFramework;

internal partial class CIRTTitler : CIRTInterfaceBase, ITitler, ITitlerNotificationClient
{

  /// <summary>
  /// Native interactive handle owned by this object; Dispose disposes it last, after
  /// _pRTFxInteractive.
  /// </summary>
  public readonly NativeOtPointer _pIMGInteractive;

  /// <summary>
  /// Native handle owned by this object; Dispose disposes it between _pIMGInstance and
  /// _pIMGInteractive.
  /// </summary>
  public readonly NativeOuPointer _pRTFxInteractive;

  public int _lCQID;

  public CIRTTitler.ConnectionState _state;

  /// <summary>
  /// Identifies this titler to every Module1 call in the class, and GetTitlerID returns it cast to
  /// int.
  /// </summary>
  public uint _instanceId;

  /// <summary>
  /// Native instance object owned by this titler; both ReleaseIMGInstance and Dispose dispose it.
  /// </summary>
  public readonly WCPRTObject _pIMGInstance;

  /// <summary>
  /// Connection outcomes held in _state; None is 0, so a new instance starts in None.
  /// </summary>
  public enum ConnectionState : int
  {
	None = 0,
	PostRecompileSuccess = 1,
	PostRecompileFailed = 2,
	PostSeekSuccess = 3,
	PostSeekFailed = 4,
  }
	
  /// <summary>
  /// Registers CIRTTitler with the base class as the type to create for ITitler.
  /// </summary>
  static public void Register()
  {
	CIRTInterfaceBase.RegisterClassW<ITitler>(typeof(CIRTTitler));
  }

  /// <summary>
  /// Removes the ITitler registration made by Register; it takes no type, so the type is looked up
  /// through ITitler alone.
  /// </summary>
  static public void Unregister()
  {
	CIRTInterfaceBase.UnregisterClassW<ITitler>();
  }

  /// <summary>
  /// Called first by Dispose(true); it currently releases nothing.
  /// </summary>
  private void ReleaseManagedResources()
  {
  }

/// <summary>
/// Returns the same fixed GUID each time it is read, building a new Guid value from the string on
/// each read.
/// </summary>
protected override System.Guid UnmanagedInterfaceGuid
{
  get
  {
	return new System.Guid("B8217133-CC5D-488f-9406-F8B670EFB8EF");
  }
}


/// <summary>
/// Backing delegate for Changed; add and remove are synchronized on this instance, so concurrent
/// subscribers do not lose each other's handlers.
/// </summary>
private System.EventHandler<TitleChangedEventArgs> _changed;

public virtual event System.EventHandler<TitleChangedEventArgs> Changed
{
  [MethodImpl(MethodImplOptions.Synchronized)]
  add
  {
	this._changed += value;
  }
  [MethodImpl(MethodImplOptions.Synchronized)]
  remove
  {
	this._changed -= value;
  }
}

protected virtual void raise_Changed(System.Object sender, TitleChangedEventArgs e)
{
  // Copying the delegate to a local first means a handler removed on another thread between the
  // null check and the call cannot leave a null delegate to invoke.
  System.EventHandler<TitleChangedEventArgs> handler = this._changed;
  if(handler != null)
	handler(sender, e);
}

/// <summary>
/// Receives a batch of title changes, requests at most one seek for the whole batch, and then
/// passes the full list to Changed subscribers.
/// </summary>
public virtual void NotifyChanged(List<TitleChangedInfo> changeList)
{
  {
	// The enumerator is disposed in the finally block, so it is released even when RequestSeek
	// throws.
	List<TitleChangedInfo>.Enumerator enumerator = changeList.GetEnumerator();
	try
	{
	  while (enumerator.MoveNext())
	  {
		// Only timing changes need a seek; the break stops after the first one, so a batch with
		// three timing changes still seeks once.
		if(enumerator.Current.ChangeType != Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_TIMING)
		  continue;

		RequestSeek();
		break;
	  }
	}
	finally
	{
	  enumerator.Dispose();
	}
	
	// Raised for every batch, whether or not a seek was requested, and it carries the unfiltered
	// change list.
	raise_Changed(this, new CTitleChangedEventArgs(changeList));
	return;
  }


}

/// <summary>
/// The direction flag picks the behavior parameter to read: "fMotionInCustom" when true,
/// "fMotionOutCustom" when false.
/// </summary>
public virtual TitlerParameterCollection GetMotionParameter(int objectId, bool isInMotion)
{
	if(isInMotion)
		return COperatorPropertyHelper.GetBehaviorParameter(this._instanceId, objectId, "fMotionInCustom");
	else
		return COperatorPropertyHelper.GetBehaviorParameter(this._instanceId, objectId, "fMotionOutCustom");
}

/// <summary>
/// Builds the 3D motion operator for one object by filling the TitlerMotion3DID operator template
/// with the in or out motion parameters.
/// </summary>
public virtual IOperatorProperty GetMotion3DProperty(int objectId, bool isInMotion)
{
	IOperatorProperty _3dProperty = PublicInterface.Get<IOperatorPropertyHelper>().GetOperatorByID(Braveren.TaltaNia.OperatorIDs.TitlerMotion3DID);
	TitlerParameterCollection motionParameter = GetMotionParameter(objectId, isInMotion);
	// Null parameters leave the template unchanged, because the copy step does nothing unless both
	// its inputs are non-null.
	return TitlerParameterCollectionToIOperatorProperty(motionParameter, _3dProperty);
}

/// <summary>
/// The spacing operator's duration is set to the requested span before the parameters are copied
/// into it, so keyframe times land inside that span.
/// </summary>
public virtual IOperatorProperty GetLineLetterSpacing(int objectId, double duration)
{
	IOperatorProperty spacingOperator = PublicInterface.Get<IOperatorPropertyHelper>().GetOperatorByID(OperatorIDs.TitlerSpacingID);
	TitlerParameterCollection spacingParameter = GetSpacingParameter(objectId, duration);
	spacingOperator.Duration = (MTime) duration;
	return TitlerParameterCollectionToIOperatorProperty(spacingParameter, spacingOperator);
}

/// <summary>
/// frameLength is passed through to the native opacity query only; the operator's duration comes
/// from the duration argument.
/// </summary>
public virtual IOperatorProperty GetBackgroundOpacity(int objectId, double duration, double frameLength)
{
	IOperatorProperty opacityOperator = PublicInterface.Get<IOperatorPropertyHelper>().GetOperatorByID(OperatorIDs.TitlerOpacityID);
	TitlerParameterCollection opacityParameter = GetBackgroudOpacityParameter(objectId, duration, frameLength);
	opacityOperator.Duration = (MTime) duration;
	return TitlerParameterCollectionToIOperatorProperty(opacityParameter, opacityOperator);
}

public virtual uint SelectedObject
{
	get
	{
	  return 42;
	}
}

/// <summary>
/// Reads the object's "fMotionCustom" behavior parameters into the TitlerMotionID operator
/// template; this is the property GetAllMotionProperty returns.
/// </summary>
public virtual IOperatorProperty GetMotionProperty(int objectId)
{
  IOperatorProperty motionOperator = PublicInterface.Get<IOperatorPropertyHelper>().GetOperatorByID(OperatorIDs.TitlerMotionID);
  TitlerParameterCollection motionParameters = COperatorPropertyHelper.GetBehaviorParameter(this._instanceId, objectId, "fMotionCustom");
  return TitlerParameterCollectionToIOperatorProperty(motionParameters, motionOperator);
}

/// <summary>
/// Counts text, shape and media objects as layers; GetTopLevelLayers uses this test to filter the
/// scene's children.
/// </summary>
public virtual bool IsObjectLayerType(int Id)
{
  switch(GetObjectType(Id))
  {
	case TitlerObjectTypes.Text:
	case TitlerObjectTypes.Shape:
	case TitlerObjectTypes.Media: // image and video layers
	  return true;

	default:
	  return false;
  }
}

/// <summary>
/// True as soon as one selected object is not a text object, false when nothing is selected or
/// every selected object is text.
/// </summary>
public virtual bool DoesSelectionIncludeNonTextLayerObject()
{
  uint selectedObjectCount = GetSelectedObjectCount();
  if(selectedObjectCount <= 0u)
  {
	return false;
  }
  // Example: with three selected objects typed Text, Shape, Text, the loop passes index 0, stops
  // at index 1 because its type is Shape, and returns true; with Text, Text it runs past the last
  // index and returns false.
  uint i = 0u;
  if(i < selectedObjectCount)
  {
	while(GetObjectType(GetSelectedObject(i)) == TitlerObjectTypes.Text)
	{
	  i += 1u;
	  if(i >= selectedObjectCount)
	  {
		return false;
	  }
	}
	return true;
  }
  return false;
}

/// <summary>
/// Maps a fill spread type to the detail fill mapping, with FS_Default treated like Layer; any
/// other value throws with the enum name in the message.
/// </summary>
public static eDetailFillMapping ConvertFillSpreadTypeToDetailFillMapping(FillSpreadTypes FillSpreadType)
{
  switch(FillSpreadType)
  {
	case FillSpreadTypes.Layer:
	  return eDetailFillMapping.LayerFillMapping;
	case FillSpreadTypes.Line:
	  return eDetailFillMapping.PerLineFillMapping;
	case FillSpreadTypes.Word:
	  return eDetailFillMapping.PerWordFillMapping;
	case FillSpreadTypes.Letter:
	  return eDetailFillMapping.PerLetterFillMapping;
	case FillSpreadTypes.Detail:
	  return eDetailFillMapping.PerDetailFillMapping;
	case FillSpreadTypes.FS_Default:
	  return eDetailFillMapping.LayerFillMapping;
	default:
	  throw new Exception("Unexpected Spread Type received, can not convert: " + Enum.GetName(typeof(FillSpreadTypes), FillSpreadType));
  }
}

/// <summary>
/// Unlike ConvertFillSpreadTypeToDetailFillMapping, FS_Default has no case here, so it reaches the
/// throw.
/// </summary>
public static string GetStringFromFillSpreadType(FillSpreadTypes FillSpreadType)
{
  switch(FillSpreadType)
  {
	case FillSpreadTypes.Layer:
	  return "fmLayer";
	case FillSpreadTypes.Line:
	  return "fmLine";
	case FillSpreadTypes.Word:
	  return "fmWord";
	case FillSpreadTypes.Letter:
	  return "fmLetter";
	case FillSpreadTypes.Detail:
	  return "fmDetail";
  }
  throw new Exception("Unexpected Spread Type received, can not convert: " + Enum.GetName(typeof(FillSpreadTypes), FillSpreadType));
}

/// <summary>
/// Maps face, edge and shadow to their detail-type strings; any other value throws and names the
/// value.
/// </summary>
public static string GetDetailTypeFromEnum(DetailTypes DetailType)
{
  switch(DetailType)
  {
	case DetailTypes.Face:
	  return "dtFace";
	case DetailTypes.Edge:
	  return "dtEdge";
	case DetailTypes.Shadow:
	  return "dtShadow";
  }
  throw new Exception("Unknown Detail type received: " + DetailType.ToString());
}

/// <summary>
/// Scales a 0 to 255 byte to the 0.0 to 1.0 range: 255 becomes 1.0 and 128 becomes about 0.502.
/// </summary>
public static double ConvertToIMGColor(byte ColorComponent)
{
  return (uint) ColorComponent / 255.0;
}

/// <summary>
/// Scales back by 255 and truncates: 0.502 gives 128.01 and then 128, 0.5 gives 127.5 and then 127.
/// The mask keeps only the low byte, so 1.2 gives 306 and then 50.
/// </summary>
public static byte ConvertFromIMGColor(double ColorComponent)
{
  return (byte)((uint)(ColorComponent * 255.0) & 255u);
}

/// <summary>
/// Same as the three-argument overload with every notification tagged as a visual change.
/// </summary>
unsafe public static void ProcessNotifications(ThreadHandle* pIMGTransactionManager, uint TitlerId)
{
  ProcessNotifications(pIMGTransactionManager, TitlerId, Braveren.TaltaNia.TitlerChangeType.TITLER_CHANGE_TYPE_VISUAL);
}

/// <summary>
/// Takes the titler's pending notifications from the transaction manager and queues them, as one
/// batch of the given kind of change, for the titler's client; an empty take queues nothing.
/// </summary>
unsafe public static void ProcessNotifications(ThreadHandle* pIMGTransactionManager, uint TitlerId, Braveren.TaltaNia.TitlerChangeType changeType)
{
  // Each native notification becomes one TitleChangedInfo that copies its three object IDs and
  // parameter, converts its type, and takes the caller's change type.
  List<TitleChangedInfo> changes = new List<TitleChangedInfo>();
  foreach(TitlerNotification notification in Module1.TitlerTakeNotifications(pIMGTransactionManager, TitlerId))
  {
	TitleChangedInfo info = new TitleChangedInfo();
	info.type = ConvertNotificationType(notification.Type);
	info.ChangeType = changeType;
	info.ObjectId1 = notification.ObjectId1;
	info.ObjectId2 = notification.ObjectId2;
	info.ObjectId3 = notification.ObjectId3;
	info.Parameter = notification.Parameter;
	changes.Add(info);
  }
  // Skipping the queue call for an empty list means clients are never sent an empty batch.
  if(changes.Count != 0)
	TitlerNotificationManager.Instance().QueueChanges(TitlerId, changes);
}

/// <summary>
/// Maps each native notification type to the titler notification type of the same name, case by
/// case.
/// </summary>
private static TitlerNotificationTypes ConvertNotificationType(eNotificationType type)
{
  switch(type)
  {
	case eNotificationType.NT_Invalid:
	  return TitlerNotificationTypes.TN_Invalid;
	case eNotificationType.NT_TimeChanged:
	  return TitlerNotificationTypes.TN_TimeChanged;
	case eNotificationType.NT_LayerTextChanged:
	  return TitlerNotificationTypes.TN_LayerTextChanged;
	case eNotificationType.NT_LayerStyleChanged:
	  return TitlerNotificationTypes.TN_LayerStyleChanged;
	case eNotificationType.NT_LayerPropertyChanged:
	  return TitlerNotificationTypes.TN_LayerPropertyChanged;
	case eNotificationType.NT_LayerDrawAsOpaqueChanged:
	  return TitlerNotificationTypes.TN_LayerDrawAsOpaqueChanged;
	case eNotificationType.NT_TabStopChanged:
	  return TitlerNotificationTypes.TN_TabStopChanged;
	case eNotificationType.NT_LayerColorChanged:
	  return TitlerNotificationTypes.TN_LayerColorChanged;
	case eNotificationType.NT_TextAlignmentChanged:
	  return TitlerNotificationTypes.TN_TextAlignmentChanged;
	case eNotificationType.NT_VisibilityChanged:
	  return TitlerNotificationTypes.TN_VisibilityChanged;
	case eNotificationType.NT_TextStyleChanged:
	  return TitlerNotificationTypes.TN_TextStyleChanged;
	case eNotificationType.NT_SafeAreaChanged:
	  return TitlerNotificationTypes.TN_SafeAreaChanged;
	case eNotificationType.NT_SelectionChanged:
	  return TitlerNotificationTypes.TN_SelectionChanged;
	case eNotificationType.NT_AddRemoveObject:
	  return TitlerNotificationTypes.TN_AddRemoveObject;
	case eNotificationType.NT_BackgroundChanged:
	  return TitlerNotificationTypes.TN_BackgroundChanged;
	case eNotificationType.NT_PreferencesChanged:
	  return TitlerNotificationTypes.TN_PreferencesChanged;
	case eNotificationType.NT_MarginsChanged:
	  return TitlerNotificationTypes.TN_MarginsChanged;
	case eNotificationType.NT_BoundingBoxSelChanged:
	  return TitlerNotificationTypes.TN_BoundingBoxSelChanged;
	case eNotificationType.NT_ClippingAreaChanged:
	  return TitlerNotificationTypes.TN_ClippingAreaChanged;
	case eNotificationType.NT_DragGrab:
	  return TitlerNotificationTypes.TN_DragGrab;
	case eNotificationType.NT_DragDrop:
	  return TitlerNotificationTypes.TN_DragDrop;
	case eNotificationType.NT_DragEnd:
	  return TitlerNotificationTypes.TN_DragEnd;
	case eNotificationType.NT_ReflowFinish:
	  return TitlerNotificationTypes.TN_ReflowFinish;
	case eNotificationType.NT_ZoomScroll:
	  return TitlerNotificationTypes.TN_ZoomScroll;
	case eNotificationType.NT_ObjectPropertiesDirty:
	  return TitlerNotificationTypes.TN_ObjectPropertiesDirty;
	case eNotificationType.NT_UpdateOneProperty:
	  return TitlerNotificationTypes.TN_UpdateOneProperty;
	case eNotificationType.NT_FocusFrame:
	  return TitlerNotificationTypes.TN_FocusFrame;
	default:
	  // A native type with no case here maps to the value one past TN_FocusFrame rather than to
	  // TN_Invalid.
	  return TitlerNotificationTypes.TN_FocusFrame + 1;
  }
}

/// <summary>
/// Maps the four native background kinds to BackgroundType; the default case is the only way to get
/// None.
/// </summary>
private BackgroundType ConvertBackgroundType(eBackgroundType type)
{
  switch(type)
  {
	case eBackgroundType.BT_Color:
	  return BackgroundType.SolidColor;
	case eBackgroundType.BT_Gradient:
	  return BackgroundType.LinearGradient;
	case eBackgroundType.BT_Image:
	  return BackgroundType.Image;
	case eBackgroundType.BT_Video:
	  return BackgroundType.Video;
	// Unknown background types, including none, map to None.
	default:
	  return BackgroundType.None;
  }
}

/// <summary>
/// Copies a titler parameter collection into an operator property in two passes: the first writes
/// constant or keyframed values for each operator parameter, the second attaches the keyframe group
/// IDs gathered during the first. If either argument is null the operator is returned as passed in.
/// </summary>
private IOperatorProperty TitlerParameterCollectionToIOperatorProperty(TitlerParameterCollection collection, IOperatorProperty iEP)
{
  // ModifyOperator returns an operator that is assigned back to iEP, so every later step, and the
  // return value, uses the latest result rather than the template passed in.
  IOperatorPropertyHelper operatorHelper = PublicInterface.Get<IOperatorPropertyHelper>();
  if(iEP != null && collection != null)
  {
	// The parameter count is read once from the incoming operator, and both passes index up to it.
	int count = iEP.Parameters.Count;
	// Maps a parameter ID to the group IDs of its keyframes, in keyframe order, for the second
	// pass.
	Dictionary<int, List<GroupParameter>> groupParameters = new Dictionary<int, List<GroupParameter>>();
	for(int index = 0; index < count; ++index)
	{
	  int iD = iEP.Parameters[index].ID;
	  TitlerKeyframeParamter parameter = null;
	  {
		// Finds the first collection parameter whose ID equals the operator parameter's ID;
		// operator parameters with no match keep their current values.
		List<TitlerKeyframeParamter>.Enumerator enumerator = collection.Parameters.GetEnumerator();
		try
		{
		  while (enumerator.MoveNext())
		  {
			TitlerKeyframeParamter current = enumerator.Current;
			if(current.ID != iD)
			  continue;

			parameter = current;
			break;
		  }
		}
		finally
		{
		  enumerator.Dispose();
		}
	  }
	  if(parameter != null)
	  {
		if(parameter.IsKeyframeEnabled)
		{
		  // A keyframed parameter with an empty keyframe list is left unchanged, and no group list
		  // is stored for it.
		  if(parameter.KeyframeCollection.Count != 0)
		  { 
			// Enables keyframing on this one parameter when it is not already enabled, anchored at
			// the time of the first keyframe in the list.
			int[] paramEnabled = new int[1];
			paramEnabled[0] = iD;
			MTime? nullable;
			MTime nullableMTime = new MTime(parameter.KeyframeCollection[0].Time);
			nullable = nullableMTime;

			if(!iEP.GetParameter(iD).KeyframesEnabled)
			{
				iEP = operatorHelper.ModifyOperator(iEP, OperatorParameterAction.EnableKeyframes, paramEnabled, nullable, true);
                iEP.GetParameter(iD);
            }
			// Creating keyframes
			List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
			List<GroupParameter> list = new List<GroupParameter>();
			// Each keyframe becomes one SetKey action at its own time, carrying its group ID,
			// blank flag and paste-stage flag. Keyframes with a null value or a value that
			// converts to null are skipped, so the action list and the group list can both be
			// shorter than the keyframe list.
			for(int keyframeIndex = 0;keyframeIndex < parameter.KeyframeCollection.Count;++keyframeIndex)
			{
			  TitlerValue TitlerInitValue = parameter.KeyframeCollection[keyframeIndex].Value;
			  if(TitlerInitValue != null)
			  {
				ParameterValue keyframeValue = Module1.TitlerValueToParameterValue(TitlerInitValue);
				if(keyframeValue != null)
				{
				  GroupParameter groupParameter = new GroupParameter();
				  groupParameter.GroupID = parameter.KeyframeCollection[keyframeIndex].GroupID;
				  list.Add(groupParameter);
				  MTime aTime = new MTime(parameter.KeyframeCollection[keyframeIndex].Time);
				  ParameterPoint parameterPointPair = new ParameterPoint(keyframeValue, aTime);
				  OperatorInterpolationAction action = new OperatorInterpolationAction();
				  action.type = OperatorInterpolationActionType.SetKey;
				  action.ParameterID = iD;
				  Keyframe keyframe = new Keyframe(parameterPointPair, null, default(InterpolationTypes), default(TimeInterpolation));
				  action.key = keyframe;
				  action.key.SetGroupID(parameter.KeyframeCollection[keyframeIndex].GroupID);
				  action.key.SetIsBlank(parameter.KeyframeCollection[keyframeIndex].IsBlank);
				  action.key.SetIsPasteStage(parameter.KeyframeCollection[keyframeIndex].IsPasteStage);
				  actionList.Add(action);
				}
			  }
			}
			// All the keyframe actions are applied in one ModifyOperator call, timed from zero.
			MTime startTime = new MTime(0.0d);
			iEP = operatorHelper.ModifyOperator(iEP, actionList.ToArray(), startTime);
			// Storing by ID replaces any earlier list for the same parameter.
			groupParameters[iD] = list;
		  }
		}
		else
		{
		  // Constant branch: the value is written only when its type matches the operator
		  // parameter's type; a mismatch or a failed conversion leaves the parameter untouched.
		  ParameterValue parameterValue = Module1.TitlerValueToParameterValue(parameter.ConstValue);
		  if(parameterValue != null)
		  {
			int[] interpolationEnabled = new int[1];
			interpolationEnabled[0] = iD;
			MTime? nullable;
			MTime nullableMTime = new MTime(0d);
			nullable = nullableMTime;
			IParameter iPValue = iEP.GetParameter(iD);
			if(iPValue.ValueType == parameterValue.ValueType)
			{
			  // Keyframing is turned off first, and the parameter is fetched again from the new
			  // operator, so the value read at time zero belongs to the operator that will be
			  // modified.
			  if(iPValue.KeyframesEnabled)
			  {
				iEP = operatorHelper.ModifyOperator(iEP, OperatorParameterAction.DisableKeyframes, interpolationEnabled, nullable);
                iPValue = iEP.GetParameter(iD);
			  }
			  MTime zeroTime = (MTime) 0.0;
			  var currentValue = iPValue.InterpolatedValue(zeroTime);
			  // The key is set only when the value differs. Example: a constant opacity of 0.8
			  // against a current value of 0.8 adds no action; against 1.0 it adds one SetKey at
			  // time zero.
			  if(!parameterValue.EqualValues(currentValue))
			  {
				MTime aTime = new MTime(0.0d);
				ParameterPoint parameterPointPair = new ParameterPoint(parameterValue, aTime);
				OperatorInterpolationAction action = new OperatorInterpolationAction();
				action.type = OperatorInterpolationActionType.SetKey;
				action.ParameterID = iD;
				Keyframe keyframe = new Keyframe(parameterPointPair, null, default(InterpolationTypes), default(TimeInterpolation));
				action.key = keyframe;
				OperatorInterpolationAction[] aActionList = new OperatorInterpolationAction[1];
				aActionList[0] = action;
				MTime actionTime = new MTime(0.0d);
				iEP = operatorHelper.ModifyOperator(iEP, aActionList, actionTime);
			  }
			}
		  }
		}
	  }
	}
	// Second pass: each parameter of the final operator that has keyframes and a stored group list
	// gets that list as its GroupParameter array.
	for(int index = 0; index < count; ++index)
	{
	  IParameter iPValue = iEP.Parameters[index];
	  int iD = iPValue.ID;
	  if(iPValue != null && iPValue.Keyframes != null)
	  {
		{
		  Dictionary<int, List<GroupParameter>>.KeyCollection.Enumerator keyEnumerator = groupParameters.Keys.GetEnumerator();
		  try
		  {
			while (keyEnumerator.MoveNext())
			{
			  if(keyEnumerator.Current != iD)
				continue;

			  iPValue.GroupParameter = groupParameters[iD].ToArray();
			  break;
			}
		  }
		  finally
		  {
			keyEnumerator.Dispose();
		  }

		}
	  }
	}
  }
  // Keeps this titler reachable until the copy has finished, so its disposal cannot run while the
  // operator is still being built.
  GC.KeepAlive(this);
  return iEP;
}

// The titler's own queries go to the native titler of this instance (_instanceId), as GetMotionParameter's behavior queries do.

public virtual void RequestSeek()
{
  // A title renders video only.
  OnSeekRequested(new SeekRequestedEventArgs(Braveren.TaltaNia.SourceCategories.Video));
}

/// <summary>
/// Casts the unsigned instance ID to int, so IDs above int.MaxValue come back negative.
/// </summary>
public virtual int GetTitlerID()
{
  return (int) this._instanceId;
}

public virtual uint GetParametersCount(int objectId)
{
  return Module1.TitlerGetParametersCount(this._instanceId, objectId);
}

public virtual TitlerParameter GetParameter(int objectId, uint index)
{
  return Module1.TitlerGetParameter(this._instanceId, objectId, index);
}

public virtual string GetParameterStringValue(int objectId, uint index)
{
  return Module1.TitlerGetParameterStringValue(this._instanceId, objectId, index);
}

public virtual TitlerParameter GetParameter(int objectId, string parameterName)
{
  return Module1.TitlerGetParameter(this._instanceId, objectId, parameterName);
}

public virtual string GetParameterStringValue(int objectId, string parameterName)
{
  return Module1.TitlerGetParameterStringValue(this._instanceId, objectId, parameterName);
}

public virtual int GetMotion3DId(int objectId, bool isInMotion)
{
  return Module1.TitlerGetMotion3DId(this._instanceId, objectId, isInMotion);
}

/// <summary>
/// The motion parameter's constant value, or, when it is keyframed, the value of the last keyframe at
/// or before the time (the first keyframe's before it). Null when the motion has no such parameter.
/// </summary>
public virtual TitlerValue GetMotionValue(int objectId, bool isInMotion, TitlerMotion3DParameterID id, double time)
{
  // The keyframe search below walks the list in order; example with keyframes at times 0, 1 and 2
  // holding a, b and c: time 1.5 returns b, time 5 returns c, and time -1 returns a.
  TitlerParameterCollection motionParameter = GetMotionParameter(objectId, isInMotion);
  if(motionParameter == null)
	return null;
  foreach(TitlerKeyframeParamter parameter in motionParameter.Parameters)
  {
	if(parameter.ID != (int) id)
	  continue;
	// Parameters with keyframing off, or keyframing on but no keyframes, answer with their
	// constant value at any time.
	if(!parameter.IsKeyframeEnabled || parameter.KeyframeCollection.Count == 0)
	  return parameter.ConstValue;
	TitlerValue value = parameter.KeyframeCollection[0].Value;
	foreach(TitlerKeyframe keyframe in parameter.KeyframeCollection)
	{
	  if(keyframe.Time <= time)
		value = keyframe.Value;
	}
	return value;
  }
  return null;
}

public virtual int GetObjectRotationQuadrant(int objectId)
{
  return Module1.TitlerGetObjectRotationQuadrant(this._instanceId, objectId);
}

/// <summary>
/// Unlike the spacing and opacity getters, a missing operator template is checked before its
/// duration is set; the copy step then returns that null unchanged.
/// </summary>
public virtual IOperatorProperty GetBackgroundFill(int objectId, double duration, double frameLength)
{
  IOperatorProperty fillOperator = PublicInterface.Get<IOperatorPropertyHelper>().GetOperatorByID(OperatorIDs.TitlerColorID);
  TitlerParameterCollection fillParameter = Module1.TitlerGetBackgroundFillParameter(this._instanceId, objectId, duration, frameLength);
  if(fillOperator != null)
	fillOperator.Duration = (MTime) duration;
  return TitlerParameterCollectionToIOperatorProperty(fillParameter, fillOperator);
}

public virtual int GetMotionId(int objectId)
{
  return Module1.TitlerGetMotionId(this._instanceId, objectId);
}

/// <summary>
/// The object's motion property, under the granularity its 3D motion is selected by; empty when the
/// object has no motion.
/// </summary>
public virtual Dictionary<Motion3DSelectType, List<IOperatorProperty>> GetAllMotionProperty(int objectId)
{
  // Holds at most one entry: when any enter, emphasis or exit motion exists, the motion property
  // is listed under the object's 3D select type.
  Dictionary<Motion3DSelectType, List<IOperatorProperty>> result = new Dictionary<Motion3DSelectType, List<IOperatorProperty>>();
  if(HasMotion(objectId))
	result[GetMotion3DSelectType(objectId)] = new List<IOperatorProperty> { GetMotionProperty(objectId) };
  return result;
}

/// <summary>
/// The scene ID comes from Module1 and is not tied to this instance's ID.
/// </summary>
public virtual int GetScene()
{
  return Module1.TitlerSceneId;
}

public virtual uint GetSceneWidth()
{
  return Module1.TitlerGetSceneWidth(this._instanceId);
}

public virtual uint GetSceneHeight()
{
  return Module1.TitlerGetSceneHeight(this._instanceId);
}

public virtual double GetSceneDuration()
{
  return Module1.TitlerGetSceneDuration(this._instanceId);
}

public virtual bool GetSceneStereoscopic()
{
  return Module1.TitlerGetSceneStereoscopic(this._instanceId);
}

public virtual double GetTextLayerDepth()
{
  return Module1.TitlerGetTextLayerDepth(this._instanceId);
}

public virtual uint GetChildCount(int objectId)
{
  return Module1.TitlerGetChildCount(this._instanceId, objectId);
}

public virtual int GetChild(int objectId, uint index)
{
  return Module1.TitlerGetChild(this._instanceId, objectId, index);
}

public virtual int GetParent(int objectId)
{
  return Module1.TitlerGetParent(this._instanceId, objectId);
}

public virtual bool IsObjectVisible(int objectId)
{
  return Module1.TitlerIsObjectVisible(this._instanceId, objectId);
}

public virtual string GetObjectName(int ObjectId)
{
  return Module1.TitlerGetObjectName(this._instanceId, ObjectId);
}

public virtual uint GetSelectedObjectCount()
{
  return Module1.TitlerGetSelectedObjectCount(this._instanceId);
}

public virtual int GetSelectedObject(uint index)
{
  return Module1.TitlerGetSelectedObject(this._instanceId, index);
}

// The scene's children that are layers.
public virtual IList<int> GetTopLevelLayers()
{
  List<int> layers = new List<int>();
  int scene = GetScene();
  // Only direct children of the scene are checked; a layer nested inside a group is not returned.
  uint count = GetChildCount(scene);
  for(uint i = 0u; i < count; i++)
  {
	int child = GetChild(scene, i);
	if(IsObjectLayerType(child))
	  layers.Add(child);
  }
  return layers;
}

/// <summary>
/// Builds the whole top-level layer list just to count it.
/// </summary>
public virtual int GetLayerCount()
{
  return GetTopLevelLayers().Count;
}

/// <summary>
/// A group's members are its children, so the group count and member lookups forward to the child
/// queries.
/// </summary>
public virtual uint GetGroupCount(int groupObjectId)
{
  return GetChildCount(groupObjectId);
}

public virtual int GetGroupObject(int groupObjectId, uint index)
{
  return GetChild(groupObjectId, index);
}

/// <summary>
/// Reads the "CanRegroup" flag on the scene object rather than on any one selected object.
/// </summary>
public virtual bool CanRegroup()
{
  return Module1.TitlerGetObjectFlag(this._instanceId, GetScene(), "CanRegroup");
}

public virtual int GetObject(double positionX, double positionY)
{
  return Module1.TitlerGetObject(this._instanceId, positionX, positionY);
}

public virtual bool IsObjectSelected(int objectId)
{
  // Scans the selection by index and stops at the first match; with nothing selected it returns
  // false.
  return AnySelected(selected => selected == objectId);
}

// Whether the test holds for any selected object.
private bool AnySelected(Func<int,bool> test)
{
  // Each test runs in selection order and the loop returns at the first true, so later objects are
  // not queried.
  uint count = GetSelectedObjectCount();
  for(uint i = 0u; i < count; i++)
  {
	if(test(GetSelectedObject(i)))
	  return true;
  }
  return false;
}

public virtual TitlerObjectTypes GetObjectType(int objectId)
{
  return Module1.TitlerGetObjectType(this._instanceId, objectId);
}

public virtual MouseFeedbackTypes GetMouseFeedbackType(double positionX, double positionY, double width, double height)
{
  return Module1.TitlerGetMouseFeedbackType(this._instanceId, positionX, positionY, width, height);
}

public virtual int GetInputStart()
{
  return Module1.TitlerGetInputStart(this._instanceId);
}

public virtual int GetInputCount()
{
  return Module1.TitlerGetInputCount(this._instanceId);
}

public virtual int GetSelectedInputId()
{
  return Module1.TitlerGetSelectedInputId(this._instanceId);
}

/// <summary>
/// Creating and adjusting send the same four coordinates, start point then end point, to the native
/// selection rectangle.
/// </summary>
public virtual void CreateSelectionRectangle(double startx, double starty, double endx, double endy)
{
  Module1.TitlerSetSelectionRectangle(this._instanceId, new double[] { startx, starty, endx, endy });
}

public virtual void AdjustSelectionRectangle(double startx, double starty, double endx, double endy)
{
  Module1.TitlerSetSelectionRectangle(this._instanceId, new double[] { startx, starty, endx, endy });
}

public virtual void DestroySelectionRectangle()
{
  // A null coordinate array removes the selection rectangle.
  Module1.TitlerSetSelectionRectangle(this._instanceId, null);
}

public virtual bool SaveSceneToFile(string filePath)
{
  return Module1.TitlerSaveSceneToFile(this._instanceId, filePath);
}

public virtual string GetTitleData()
{
  return Module1.TitlerGetTitleData(this._instanceId);
}

public virtual void TextLayer_EnterTextEditMode(int ObjectId)
{
  Module1.TitlerEnterTextEditMode(this._instanceId, ObjectId);
}

public virtual void TextLayer_ExitTextEditMode()
{
  Module1.TitlerExitTextEditMode(this._instanceId);
}

public virtual void TextLayer_SetSelect(int selectStart, int selectCount)
{
  Module1.TitlerSetSelect(this._instanceId, selectStart, selectCount);
}

public virtual void TextLayer_SelectWord()
{
  Module1.TitlerSelectAround(this._instanceId, false);
}

public virtual void TextLayer_SelectLine()
{
  Module1.TitlerSelectAround(this._instanceId, true);
}

public virtual void TextLayer_SetCurrentFont(string FontFamily, int FontSize, bool IsItalic, bool IsBold, bool IsUnderline, bool IsStrikeout)
{
  Module1.TitlerSetCurrentFont(this._instanceId, CreateTextFont(FontFamily, FontSize, IsItalic, IsBold, IsUnderline, IsStrikeout));
}

public virtual void TextLayer_InsertText(string Text, int FontId, int LookId, int Kerning, bool DeleteExisting, bool DeleteSelected)
{
  Module1.TitlerInsertText(this._instanceId, Text, FontId, LookId, Kerning, DeleteExisting, DeleteSelected);
}

public virtual void TextLayer_DeleteText(TextDeleteTypes DeleteType)
{
  Module1.TitlerDeleteText(this._instanceId, DeleteType);
}

public virtual void TextLayer_SetCurrentCursor(int currentCursor)
{
  Module1.TitlerSetCurrentCursor(this._instanceId, currentCursor);
}

public virtual int TextLayer_GetCurrentCursor()
{
  return Module1.TitlerGetCurrentCursor(this._instanceId);
}

public virtual int TextLayer_GetSelectStart()
{
  return Module1.TitlerGetSelectStart(this._instanceId);
}

public virtual int TextLayer_GetSelectCount()
{
  return Module1.TitlerGetSelectCount(this._instanceId);
}

/// <summary>
/// Fetches the whole text on each call and returns its length in UTF-16 code units.
/// </summary>
public virtual int TextLayer_GetLetterCount()
{
  return TextLayer_GetText().Length;
}

/// <summary>
/// Fetches the whole text again and returns the UTF-16 code unit at the index; an index outside the
/// text throws IndexOutOfRangeException.
/// </summary>
public virtual int TextLayer_GetLetterCode(int letterIndex)
{
  return TextLayer_GetText()[letterIndex];
}

public virtual string TextLayer_GetText()
{
  return Module1.TitlerGetText(this._instanceId);
}

public virtual string TextLayer_GetWordWrapText()
{
  return Module1.TitlerGetWordWrapText(this._instanceId);
}

public virtual bool TextLayer_GetUseName(int objectID)
{
  return Module1.TitlerGetObjectFlag(this._instanceId, objectID, "UseName");
}

public virtual int TextLayer_GetFont(int LetterIndex)
{
  return Module1.TitlerGetLetterFont(this._instanceId, LetterIndex);
}

/// <summary>
/// Same as TextLayer_SetSelect with a start and a count.
/// </summary>
public virtual void TextLayer_SelectTextLayerText(int start, int count)
{
  TextLayer_SetSelect(start, count);
}

/// <summary>
/// Creates a font without adding a new layer, as the seven-argument overload does with a false last
/// flag.
/// </summary>
public virtual int CreateTextFont(string FontFamily, int FontSize, bool IsItalic, bool IsBold, bool IsUnderline, bool IsStrikeout)
{
  return CreateTextFont(FontFamily, FontSize, IsItalic, IsBold, IsUnderline, IsStrikeout, false);
}

public virtual int CreateTextFont(string FontFamily, int FontSize, bool IsItalic, bool IsBold, bool IsUnderline, bool IsStrikeout, bool IsAddNewLayer)
{
  return Module1.TitlerCreateFont(this._instanceId, FontFamily, FontSize, IsItalic, IsBold, IsUnderline, IsStrikeout, IsAddNewLayer);
}

// The current font's details; the selection in a text layer may hold other fonts beside it.
public virtual IFontDetails CalculateCurrentFont()
{
  // The native font description is a string array; the family is read from index 0 and the size is
  // parsed as an int from index 1, so a malformed size throws FormatException.
  string[] font = Module1.TitlerGetFont(this._instanceId, GetCurrentFont());
  if(font == null)
	return null;
  // Each mixed-selection flag makes its own pass over the selected letters, so this call reads
  // every selected letter's font five times.
  return new FontDetails(font[0], int.Parse(font[1]), bool.Parse(font[3]), bool.Parse(font[2]), bool.Parse(font[4]), bool.Parse(font[5]),
	DoesSelectionIncludeOtherFontFamilies(), DoesSelectionIncludeOtherFontSizes(),
	DoesSelectionIncludeOther(3), DoesSelectionIncludeOther(4), DoesSelectionIncludeOther(2));
}

public virtual int GetCurrentFont()
{
  return Module1.TitlerGetCurrentFont(this._instanceId);
}

/// <summary>
/// Adds one point but never goes above the native maximum; with a maximum of 72, size 72 stays 72
/// and size 20 becomes 21.
/// </summary>
public virtual int GetFontGrowSize(int CurrentSize)
{
  return Math.Min(CurrentSize + 1, GetFontMaxSize());
}

/// <summary>
/// Takes one point off but never goes below the native minimum; with a minimum of 1, size 1 stays
/// 1.
/// </summary>
public virtual int GetFontShrinkSize(int CurrentSize)
{
  return Math.Max(CurrentSize - 1, GetFontMinSize());
}

public virtual int GetFontMinSize()
{
  return Module1.TitlerGetFontMinSize(this._instanceId);
}

public virtual int GetFontMaxSize()
{
  return Module1.TitlerGetFontMaxSize(this._instanceId);
}

// Whether the selected letters differ in one part of their font: family (0), size (1), italic (2),
// bold (3) or underline (4).
private bool DoesSelectionIncludeOther(int part)
{
  // The range runs from the selection start for the selection count, using the native letter
  // indices.
  int start = TextLayer_GetSelectStart();
  int count = TextLayer_GetSelectCount();
  string first = null;
  // With a count of zero or one there is nothing to compare, so the result is false.
  for(int i = start; i < start + count; i++)
  {
	string[] font = Module1.TitlerGetFont(this._instanceId, TextLayer_GetFont(i));
	// A letter whose font cannot be read counts as an empty string, so it differs from any
	// readable letter's value. Example: sizes "24", "24", "18" return true on the third letter.
	string value = font == null ? string.Empty : font[part];
	if(first == null)
	  first = value;
	else if(first != value)
	  return true;
  }
  return false;
}

public virtual bool DoesSelectionIncludeOtherFontFamilies()
{
  return DoesSelectionIncludeOther(0);
}

public virtual bool DoesSelectionIncludeOtherFontSizes()
{
  return DoesSelectionIncludeOther(1);
}

public virtual TextAlignTypes GetObjectTextAlignType(int ObjectId)
{
  return Module1.TitlerGetObjectTextAlignType(this._instanceId, ObjectId);
}

// The selected objects' alignment when they share one, else Unknown.
public virtual TextAlignTypes CalculateTextAlignType()
{
  return CalculateSharedType(GetObjectTextAlignType, TextAlignTypes.Unknown);
}

// The type that all selected objects share, else unknown.
private T CalculateSharedType<T>(Func<int,T> typeOf, T unknown)
{
  // Example: alignments Left, Left, Right give Left after index 1 and unknown at index 2; with
  // nothing selected the loop never runs and the result is unknown.
  T result = unknown;
  uint count = GetSelectedObjectCount();
  for(uint i = 0u; i < count; i++)
  {
	T type = typeOf(GetSelectedObject(i));
	// The first object is never compared; it only sets the value that the later objects must
	// equal.
	if(i != 0u && !EqualityComparer<T>.Default.Equals(type, result))
	  return unknown;
	result = type;
  }
  return result;
}

public virtual TextFlowTypes GetObjectTextFlowType(int ObjectId)
{
  return Module1.TitlerGetObjectTextFlowType(this._instanceId, ObjectId);
}

// The selected objects' text flow when they share one, else Unknown.
public virtual TextFlowTypes CalculateTextFlowType()
{
  return CalculateSharedType(GetObjectTextFlowType, TextFlowTypes.Unknown);
}

public virtual double GetObjectTimeStart(int objectId)
{
  return Module1.TitlerGetObjectTimeStart(this._instanceId, objectId);
}

public virtual double GetObjectTimeEnd(int objectId)
{
  return Module1.TitlerGetObjectTimeEnd(this._instanceId, objectId);
}

public virtual bool HasEnterMotion(int objectId)
{
  return Module1.TitlerHasMotion(this._instanceId, objectId, MotionTypes.Enter, false);
}

public virtual bool HasEmphasisMotion(int objectId)
{
  return Module1.TitlerHasMotion(this._instanceId, objectId, MotionTypes.Emphasis, false);
}

public virtual bool HasExitMotion(int objectId)
{
  return Module1.TitlerHasMotion(this._instanceId, objectId, MotionTypes.Exit, false);
}

public virtual double GetEnterMotionDuration(int objectId)
{
  return Module1.TitlerGetMotionDuration(this._instanceId, objectId, MotionTypes.Enter);
}

public virtual double GetExitMotionDuration(int objectId)
{
  return Module1.TitlerGetMotionDuration(this._instanceId, objectId, MotionTypes.Exit);
}

public virtual string GetEnterMotionName(int objectId)
{
  return Module1.TitlerGetMotionName(this._instanceId, objectId, MotionTypes.Enter);
}

public virtual string GetEmphasisMotionName(int objectId)
{
  return Module1.TitlerGetMotionName(this._instanceId, objectId, MotionTypes.Emphasis);
}

public virtual string GetExitMotionName(int objectId)
{
  return Module1.TitlerGetMotionName(this._instanceId, objectId, MotionTypes.Exit);
}

/// <summary>
/// Checks enter, then emphasis, then exit, and stops at the first motion found; none of these
/// checks looks at 3D motion.
/// </summary>
public virtual bool HasMotion(int objectId)
{
  return HasEnterMotion(objectId) || HasEmphasisMotion(objectId) || HasExitMotion(objectId);
}

/// <summary>
/// The last argument asks for 3D motion, where HasEnterMotion passes false.
/// </summary>
public virtual bool HasEnterMotion3D(int objectId)
{
  return Module1.TitlerHasMotion(this._instanceId, objectId, MotionTypes.Enter, true);
}

public virtual bool HasEmphasisMotion3D(int objectId)
{
  return Module1.TitlerHasMotion(this._instanceId, objectId, MotionTypes.Emphasis, true);
}

public virtual Motion3DSelectType GetMotion3DSelectType(int objectId)
{
  return Module1.TitlerGetMotion3DSelectType(this._instanceId, objectId);
}

public virtual List<int> GetMotion3DSelectIndex(int objectId)
{
  return Module1.TitlerGetMotion3DSelectIndex(this._instanceId, objectId);
}

public virtual bool GetIsFlat(int objectId, Motion3DSelectType type)
{
  return Module1.TitlerGetIsFlat(this._instanceId, objectId, type);
}

public virtual IList<ILookDetail> GetLookDetails(int LookId, double duration)
{
  List<ILookDetail> details = new List<ILookDetail>();
  // Each index is first turned into a detail ID and then read at the given duration; details that
  // read as null are dropped, so the list can be shorter than the count.
  int count = GetLookDetailCount(LookId);
  for(int i = 0; i < count; i++)
  {
	ILookDetail detail = GetLookDetail(GetLookDetail(LookId, i), duration);
	if(detail != null)
	  details.Add(detail);
  }
  return details;
}

public virtual ILookDetail GetLookDetail(int DetailId, double duration)
{
  return Module1.TitlerGetLookDetailValues(this._instanceId, DetailId, duration);
}

// The look the selected objects share, else -1.
public virtual int CalculateCurrentLook()
{
  // Uses the scene-level mixed-looks flag to choose -1 before asking for the current look.
  return DoesSelectionIncludeOtherLooks() ? -1 : GetCurrentLook();
}

public virtual int GetCurrentLook()
{
  return Module1.TitlerGetCurrentLook(this._instanceId);
}

public virtual bool DoesSelectionAcceptLooks()
{
  // True when at least one selected object has the "AcceptLooks" flag.
  return AnySelected(DoesObjectAcceptLooks);
}

public virtual bool DoesObjectAcceptLooks(int objectId)
{
  return Module1.TitlerGetObjectFlag(this._instanceId, objectId, "AcceptLooks");
}

public virtual int GetLookDetailCount(int LookId)
{
  return Module1.TitlerGetLookDetailCount(this._instanceId, LookId);
}

public virtual int GetLookDetail(int LookId, int DetailIndex)
{
  return Module1.TitlerGetLookDetail(this._instanceId, LookId, DetailIndex);
}

/// <summary>
/// Both this flag and "SelectionIncludesOtherLooks" are read from the scene object, not from a
/// selected object.
/// </summary>
public virtual bool IsLookUsedByNonSelectedObjects()
{
  return Module1.TitlerGetObjectFlag(this._instanceId, GetScene(), "LookUsedByNonSelected");
}

public virtual int DuplicateLook(int LookId)
{
  return Module1.TitlerDuplicateLook(this._instanceId, LookId);
}

public virtual int CreateDefaultLook()
{
  return Module1.TitlerCreateLook(this._instanceId);
}

public virtual void ApplyLookToSelected(int LookId, bool resetLookUsedByUnselected)
{
  Module1.TitlerApplyLookToSelected(this._instanceId, LookId, resetLookUsedByUnselected);
}

public virtual bool DoesSelectionIncludeOtherLooks()
{
  return Module1.TitlerGetObjectFlag(this._instanceId, GetScene(), "SelectionIncludesOtherLooks");
}

public virtual void ExpandDetail(int DetailId, bool IsExpanded)
{
  Module1.TitlerExpandDetail(this._instanceId, DetailId, IsExpanded);
}

public virtual BackgroundType GetBackgroundType()
{
  return Module1.TitlerGetBackgroundType(this._instanceId);
}

public virtual ISolidColorBrushParameterValue GetBackgroundColor(double time)
{
  return Module1.TitlerGetBackgroundColor(this._instanceId, time);
}

public virtual ILinearGradientBrushParameterValue GetBackgroundGradient()
{
  return Module1.TitlerGetBackgroundGradient(this._instanceId);
}

public virtual IImageParameterValue GetBackgroundImage()
{
  return Module1.TitlerGetBackgroundImage(this._instanceId);
}

public virtual int GetBackgroundID()
{
  return Module1.TitlerGetBackgroundID(this._instanceId);
}

public virtual double GetBackgroundOpacityValue()
{
  return Module1.TitlerGetBackgroundOpacityValue(this._instanceId);
}

public virtual BackgroundFitModeTypes GetBackgroundFitModeType()
{
  return Module1.TitlerGetBackgroundFitModeType(this._instanceId);
}

public virtual bool HasBackgroundLumaKeyer()
{
  return Module1.TitlerHasBackgroundLumaKeyer(this._instanceId);
}

public virtual double GetBackgroundVideoMarkIn()
{
  return Module1.TitlerGetBackgroundVideoMarkIn(this._instanceId);
}

public virtual double GetFillVideoMarkIn(int DetailId)
{
  return Module1.TitlerGetFillVideoMarkIn(this._instanceId, DetailId);
}

public virtual int GetBackgroundAudioID()
{
  return Module1.TitlerGetBackgroundAudioID(this._instanceId);
}

public virtual int GetBackgroundAudioSourceRefID()
{
  return Module1.TitlerGetBackgroundAudioSourceRefID(this._instanceId);
}

public virtual double GetBackgroundAudioFadeDuration()
{
  return Module1.TitlerGetBackgroundAudioFadeDuration(this._instanceId);
}

/// <summary>
/// Sets the native flag first, and when refresh is true requests a video seek so the new position
/// is drawn.
/// </summary>
public virtual void SetRenderNaturalPosition(bool RenderNaturalPosition, bool refresh)
{
  Module1.TitlerSetRenderNaturalPosition(this._instanceId, RenderNaturalPosition);
  if(refresh)
	RequestSeek();
}

public virtual bool GetRenderNaturalPosition()
{
  return Module1.TitlerGetRenderNaturalPosition(this._instanceId);
}

public virtual void ShowSafeAreas(SafeAreaType showSafeAreas)
{
  Module1.TitlerShowSafeAreas(this._instanceId, showSafeAreas);
}

public virtual SafeAreaType AreSafeAreasShown()
{
  return Module1.TitlerAreSafeAreasShown(this._instanceId);
}

public virtual void ReplaceStringInTitle(string original, string replacement)
{
  Module1.TitlerReplaceString(this._instanceId, original, replacement);
}

public virtual IMGMode GetIMGMode()
{
  return Module1.TitlerGetIMGMode(this._instanceId);
}

public virtual void SetIMGMode(IMGMode NewMode)
{
  Module1.TitlerSetIMGMode(this._instanceId, NewMode);
}

/// <summary>
/// Any button ID other than -1 counts as a button.
/// </summary>
public virtual bool IsDVDButton(int objectId)
{
  return GetDVDButtonID(objectId) != -1;
}

public virtual bool IsDVDButtonMember(int objectId)
{
  return Module1.TitlerGetDVDButtonFlag(this._instanceId, objectId, "Member");
}

public virtual bool IsDVDButtonAutoType(int objectId)
{
  return Module1.TitlerGetDVDButtonFlag(this._instanceId, objectId, "AutoType");
}

public virtual int GetDVDButtonID(int objectId)
{
  return Module1.TitlerGetDVDButtonID(this._instanceId, objectId);
}

public virtual int GetDVDButtonRefID(int objectId)
{
  return Module1.TitlerGetDVDButtonRefID(this._instanceId, objectId);
}

public virtual bool DoesSelectionIncludeDVDMediaLayer()
{
  // True when at least one selected object has the "Media" button flag.
  return AnySelected(IsDVDButtonMedia);
}

public virtual bool IsDVDButtonMedia(int objectId)
{
  return Module1.TitlerGetDVDButtonFlag(this._instanceId, objectId, "Media");
}

public virtual int GetDVDButtonCount()
{
  return Module1.TitlerGetDVDButtonCount(this._instanceId);
}

public virtual int GetDVDButton(int buttonIndex)
{
  return Module1.TitlerGetDVDButton(this._instanceId, buttonIndex);
}

public virtual DVDButtonType GetDVDButtonType(int objectId)
{
  return Module1.TitlerGetDVDButtonType(this._instanceId, objectId);
}

public virtual DVDButtonHighlightType GetDVDButtonHighlightType(int objectId)
{
  return Module1.TitlerGetDVDButtonHighlightType(this._instanceId, objectId);
}

public virtual bool IsDVDButtonDefault(int objectId)
{
  return Module1.TitlerGetDVDButtonFlag(this._instanceId, objectId, "Default");
}

public virtual bool IsDVDButtonAutoPlay(int objectId)
{
  return Module1.TitlerGetDVDButtonFlag(this._instanceId, objectId, "AutoPlay");
}

public virtual bool IsDVDButtonStillThumbnail(int objectId)
{
  return Module1.TitlerGetDVDButtonFlag(this._instanceId, objectId, "StillThumbnail");
}

/// <summary>
/// The three button colors differ only in the state name sent to the native query.
/// </summary>
public virtual ISolidColorBrushParameterValue GetDVDButtonNormalColor()
{
  return Module1.TitlerGetDVDButtonColor(this._instanceId, "Normal");
}

public virtual ISolidColorBrushParameterValue GetDVDButtonActiveColor()
{
  return Module1.TitlerGetDVDButtonColor(this._instanceId, "Active");
}

public virtual ISolidColorBrushParameterValue GetDVDButtonSelectedColor()
{
  return Module1.TitlerGetDVDButtonColor(this._instanceId, "Selected");
}

public virtual void SetButtonLabel(int objectRefId, string newLabel)
{
  Module1.TitlerSetButtonLabel(this._instanceId, objectRefId, newLabel);
}

/// <summary>
/// Disposes the native instance without clearing the field; Dispose(true) disposes the same field
/// again.
/// </summary>
public virtual void ReleaseIMGInstance()
{
  if(this._pIMGInstance != null)
	((IDisposable) this._pIMGInstance).Dispose();
}

public virtual string CopySelectedObjects()
{
  return Module1.TitlerCopySelectedObjects(this._instanceId);
}

public virtual IObjectGeometry GetObjectGeometry(int objectId)
{
  return Module1.TitlerGetObjectGeometry(this._instanceId, objectId);
}

public virtual void Reset()
{
  Module1.TitlerReset(this._instanceId);
}

private TitlerParameterCollection GetSpacingParameter(int objectId, double duration)
{
  return Module1.TitlerGetSpacingParameter(this._instanceId, objectId, duration);
}

private TitlerParameterCollection GetBackgroudOpacityParameter(int objectId, double duration, double frameLength)
{
  return Module1.TitlerGetBackgroundOpacityParameter(this._instanceId, objectId, duration, frameLength);
}

/// <summary>
/// Disposing releases, in this order, managed resources, the base class, the native instance,
/// _pRTFxInteractive and _pIMGInteractive. The nested finally blocks make each later step run even
/// when an earlier one throws. The finalizer path only calls base.Dispose(false).
/// </summary>
protected override void Dispose(bool disposing)
{
  if(disposing)
  {
	try
	{
	  ReleaseManagedResources();
	}
	finally
	{
	  try
	  {
		base.Dispose(true);
	  }
	  finally
	  {
		try
		{
		  ((IDisposable) this._pIMGInstance).Dispose();
		}
		finally
		{
		  try
		  {
			((IDisposable) this._pRTFxInteractive).Dispose();
		  }
		  finally
		  {
			((IDisposable) this._pIMGInteractive).Dispose();
		  }
		}
	  }
	}
  }
  else
  {
	base.Dispose(false);
  }
}

}

/// <summary>
/// Serializable holder for one layer's timing: its start and end times and, for body, open and
/// close motion, whether each exists and when it starts.
/// </summary>
[Serializable]
internal class CLayerTimeChange : ILayerTimeChange, IPublicInterface
{
	
	/// <summary>
	/// Every field starts at its default: zero times, zero object ID and no motions.
	/// </summary>
	public CLayerTimeChange()
	{
	}
	
	
	private int _objectId;
	
	private double _startTime;
	
	private double _endTime;
	
	private bool _hasBodyMotion;
	
	private double _bodyMotionStartTime;
	
	private bool _hasOpenMotion;
	
	private double _openMotionStartTime;
	
	private bool _hasCloseMotion;
	
	private double _closeMotionStartTime;
	
	public virtual int ObjectId
	{
		get
		{
		  return this._objectId;
		}
		set
		{
		  this._objectId = value;
		}
	}
	
	public virtual double StartTime
	{
		get
		{
		  return this._startTime;
		}
		set
		{
		  this._startTime = value;
		}
	}
	
	public virtual double EndTime
	{
		get
		{
		  return this._endTime;
		}
		set
		{
		  this._endTime = value;
		}
	}
	
	public virtual bool HasBodyMotion
	{
		get
		{
		  return this._hasBodyMotion;
		}
		set
		{
		  this._hasBodyMotion = value;
		}
	}
	
	public virtual double BodyMotionStartTime
	{
		get
		{
		  return this._bodyMotionStartTime;
		}
		set
		{
		  this._bodyMotionStartTime = value;
		}
	}
	
	public virtual bool HasOpenMotion
	{
		get
		{
		  return this._hasOpenMotion;
		}
		set
		{
		  this._hasOpenMotion = value;
		}
	}
	
	public virtual double OpenMotionStartTime
	{
		get
		{
		  return this._openMotionStartTime;
		}
		set
		{
		  this._openMotionStartTime = value;
		}
	}
	
	public virtual bool HasCloseMotion
	{
		get
		{
		  return this._hasCloseMotion;
		}
		set
		{
		  this._hasCloseMotion = value;
		}
	}
	
	public virtual double CloseMotionStartTime
	{
		get
		{
		  return this._closeMotionStartTime;
		}
		set
		{
		  this._closeMotionStartTime = value;
		}
	}
	
	/// <summary>
	/// The same fixed string for every instance, whatever the field values are.
	/// </summary>
	public virtual string Description
	{
		get
		{
		  return "LayerTimeChange";
		}
	}
}

/// <summary>
/// Serializable holder for a named numeric parameter with its range, step and current value; the
/// range is stored as given and not enforced when Value is set.
/// </summary>
[Serializable]
internal class DoubleParameterValue : IDoubleParameterValue, IPublicInterface
{
	
	public DoubleParameterValue()
	{
	// The type is fixed here and has no setter, so every instance reports NoneApplicable.
	this._type = ParameterTypes.NoneApplicable;
	}
	
	
	private ParameterTypes _type;
	
	private string _name;
	
	private double _min;
	
	private double _max;
	
	private double _step;
	
	private double _value;
	
	public virtual ParameterTypes Type
	{
		get
		{
		  return this._type;
		}
	}
	
	public virtual string Name
	{
		get
		{
		  return this._name;
		}
		set
		{
		  this._name = value;
		}
	}
	
	public virtual double Min
	{
		get
		{
		  return this._min;
		}
		set
		{
		  this._min = value;
		}
	}
	
	public virtual double Max
	{
		get
		{
		  return this._max;
		}
		set
		{
		  this._max = value;
		}
	}
	
	public virtual double Step
	{
		get
		{
		  return this._step;
		}
		set
		{
		  this._step = value;
		}
	}
	
	public virtual double Value
	{
		get
		{
		  return this._value;
		}
		set
		{
		  this._value = value;
		}
	}
	
	public virtual string Description
	{
		get
		{
		  return "DoubleParameterValue";
		}
	}
}

/// <summary>
/// Serializable holder for an image parameter's name, source reference ID and fill spread type.
/// </summary>
[Serializable]
internal class ImageParameterValue : IImageParameterValue, IPublicInterface
{
	
	public ImageParameterValue()
	{
	// The type is fixed here, so every instance reports Image.
	this._type = ParameterTypes.Image;
	}
	
	
	private ParameterTypes _type;
	
	private string _imageName;
	
	private int _sourceRefID;
	
	private FillSpreadTypes _fillSpreadType;
	
	public virtual ParameterTypes Type
	{
		get
		{
		  return this._type;
		}
	}
	
	public virtual string ImageName
	{
		get
		{
		  return this._imageName;
		}
		set
		{
		  this._imageName = value;
		}
	}
	
	public virtual int SourceRefID
	{
		get
		{
		  return this._sourceRefID;
		}
		set
		{
		  this._sourceRefID = value;
		}
	}
	
	public virtual FillSpreadTypes FillSpreadType
	{
		get
		{
		  return this._fillSpreadType;
		}
		set
		{
		  this._fillSpreadType = value;
		}
	}
	
	public virtual string Description
	{
		get
		{
		  return "ImageParameterValue";
		}
	}
}

/// <summary>
/// Read-only look detail whose values are all given to the constructor.
/// </summary>
internal class LookDetail : ILookDetail
{
	
	public LookDetail(int ID, string Name, bool IsVisible, bool IsExpanded, IList<TitlerKeyframeParamter> ParameterValues)
	{
	this._id = ID;
	this._name = Name;
	this._isVisible = IsVisible;
	this._isExpanded = IsExpanded;
	// The list is stored as passed in, so changes the caller makes to that list later show through
	// ParameterValues.
	this._parameterValues = ParameterValues;
	}
	
	
	private int _id;
	
	private string _name;
	
	private bool _isVisible;
	
	private bool _isExpanded;
	
	private IList<TitlerKeyframeParamter> _parameterValues;
	
	public virtual int ID
	{
		get
		{
		  return this._id;
		}
	}
	
	public virtual string Name
	{
		get
		{
		  return this._name;
		}
	}
	
	public virtual bool IsVisible
	{
		get
		{
		  return this._isVisible;
		}
	}
	
	public virtual bool IsExpanded
	{
		get
		{
		  return this._isExpanded;
		}
	}
	
	public virtual IList<TitlerKeyframeParamter> ParameterValues
	{
		get
		{
		  return this._parameterValues;
		}
	}
}
