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

  public readonly NativeOtPointer _pIMGInteractive;

  public readonly NativeOuPointer _pRTFxInteractive;

  public int _lCQID;

  public CIRTTitler.ConnectionState _state;

  public uint _instanceId;

  public readonly WCPRTObject _pIMGInstance;

  public enum ConnectionState : int
  {
	None = 0,
	PostRecompileSuccess = 1,
	PostRecompileFailed = 2,
	PostSeekSuccess = 3,
	PostSeekFailed = 4,
  }
	
  static public void Register()
  {
	CIRTInterfaceBase.RegisterClassW<ITitler>(typeof(CIRTTitler));
  }

  static public void Unregister()
  {
	CIRTInterfaceBase.UnregisterClassW<ITitler>();
  }

  private void ReleaseManagedResources()
  {
  }

protected override System.Guid UnmanagedInterfaceGuid
{
  get
  {
	System.Guid guid = new System.Guid("B8217133-CC5D-488f-9406-F8B670EFB8EF");
	return guid;
  }
}


private System.EventHandler<TitleChangedEventArgs> _changed;

public virtual event System.EventHandler<TitleChangedEventArgs> Changed
{
  // Synchronized locks the instance during subscribe and unsubscribe, so concurrent handler
  // changes are not lost.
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

protected virtual void raise_Changed(System.Object value0, TitleChangedEventArgs value1)
{
  // Copying the handler to a local means an unsubscribe racing with the null check cannot cause a
  // null call.
  System.EventHandler<TitleChangedEventArgs> handler = this._changed;
  if(handler != null)
	handler(value0, value1);
}

/// <summary>
/// A seek is requested at most once per batch, and only if some entry is a timing change. Changed
/// is raised for every batch regardless, after that seek request. The list must not be null.
/// </summary>
public virtual void NotifyChanged(List<TitleChangedInfo> changeList)
{
  {
	List<TitleChangedInfo>.Enumerator enumerator = changeList.GetEnumerator();
	try
	{
	  while (enumerator.MoveNext())
	  {
		if(enumerator.Current.ChangeType != TitlerChangeType.TITLER_CHANGE_TYPE_TIMING)
		  continue;

		RequestSeek();
		break;
	  }
	}
	finally
	{
	  enumerator.Dispose();
	}
	
	raise_Changed(this, new CTitleChangedEventArgs(changeList));
	return;
  }


}

public virtual TitlerParameterCollection GetMotionParameter(int objectId, bool isInMotion)
{
	// isInMotion chooses between the in-motion and out-motion behavior parameters of the object.
	if(isInMotion)
		return COperatorPropertyHelper.GetBehaviorParameter(this._instanceId, objectId, "fMotionInCustom");
	else
		return COperatorPropertyHelper.GetBehaviorParameter(this._instanceId, objectId, "fMotionOutCustom");
}

public virtual IOperatorProperty GetMotion3DProperty(int objectId, bool isInMotion)
{
	IOperatorProperty _3dProperty = PublicInterface.Get<IOperatorPropertyHelper>().GetOperatorByID(Braveren.TaltaNia.OperatorIDs.TitlerMotion3DID);
	TitlerParameterCollection motionParameter = GetMotionParameter(objectId, isInMotion);
	return TitlerParameterCollectionToIOperatorProperty(motionParameter, _3dProperty);
}

public virtual IOperatorProperty GetLineLetterSpacing(int objectId, double duration)
{
	IOperatorProperty spacingOperator = PublicInterface.Get<IOperatorPropertyHelper>().GetOperatorByID(OperatorIDs.TitlerSpacingID);
	TitlerParameterCollection spacingParameter = GetSpacingParameter(objectId, duration);
	// Duration is set on the operator before parameters are copied onto it.
	spacingOperator.Duration = (MTime) duration;
	return TitlerParameterCollectionToIOperatorProperty(spacingParameter, spacingOperator);
}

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
	  uint result = 42;
	  return result;
	}
}

public virtual IOperatorProperty GetMotionProperty(int objectId)
{
  IOperatorProperty motionOperator = PublicInterface.Get<IOperatorPropertyHelper>().GetOperatorByID(OperatorIDs.TitlerMotionID);
  TitlerParameterCollection motionParameters = COperatorPropertyHelper.GetBehaviorParameter(this._instanceId, objectId, "fMotionCustom");
  return TitlerParameterCollectionToIOperatorProperty(motionParameters, motionOperator);
}

public virtual bool IsObjectLayerType(int Id)
{
  switch(GetObjectType(Id))
  {
	case TitlerObjectTypes.TITLER_OBJECT_TYPE_TEXT:
	case TitlerObjectTypes.TITLER_OBJECT_TYPE_SHAPE:
	case TitlerObjectTypes.TITLER_OBJECT_TYPE_IMAGE:
	case TitlerObjectTypes.TITLER_OBJECT_TYPE_VIDEO:
	  return true;

	default:
	  return false;
  }
}

public virtual bool DoesSelectionIncludeNonTextLayerObject()
{
  uint selectedObjectCount = GetSelectedObjectCount();
  // The count is unsigned, so this only catches zero.
  if(selectedObjectCount <= 0u)
  {
	return false;
  }
  uint i = 0u;
  if(i < selectedObjectCount)
  {
	// Returns true as soon as one selected object is not text. A selection made up only of text
	// objects returns false.
	while(GetObjectType(GetSelectedObject(i)) == TitlerObjectTypes.TITLER_OBJECT_TYPE_TEXT)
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

public static eDetailFillMapping ConvertFillSpreadTypeToDetailFillMapping(FillSpreadTypes FillSpreadType)
{
  switch(FillSpreadType)
  {
	case FillSpreadTypes.FS_Layer:
	  return eDetailFillMapping.LayerFillMapping;
	case FillSpreadTypes.FS_Line:
	  return eDetailFillMapping.PerLineFillMapping;
	case FillSpreadTypes.FS_Word:
	  return eDetailFillMapping.PerWordFillMapping;
	case FillSpreadTypes.FS_Letter:
	  return eDetailFillMapping.PerLetterFillMapping;
	case FillSpreadTypes.FS_Detail:
	  return eDetailFillMapping.PerDetailFillMapping;
	// The default spread is treated as a whole-layer mapping. GetStringFromFillSpreadType has no
	// case for FS_Default and throws on it.
	case FillSpreadTypes.FS_Default:
	  return eDetailFillMapping.LayerFillMapping;
	default:
	  // Values outside the known spread types throw instead of falling back to a default.
	  throw new Exception("Unexpected Spread Type received, can not convert: " + Enum.GetName(typeof(FillSpreadTypes), FillSpreadType));
  }
}

public static string GetStringFromFillSpreadType(FillSpreadTypes FillSpreadType)
{
  switch(FillSpreadType)
  {
	case FillSpreadTypes.FS_Layer:
	  return "fmLayer";
	case FillSpreadTypes.FS_Line:
	  return "fmLine";
	case FillSpreadTypes.FS_Word:
	  return "fmWord";
	case FillSpreadTypes.FS_Letter:
	  return "fmLetter";
	case FillSpreadTypes.FS_Detail:
	  return "fmDetail";
  }
  throw new Exception("Unexpected Spread Type received, can not convert: " + Enum.GetName(typeof(FillSpreadTypes), FillSpreadType));
}

public static string GetDetailTypeFromEnum(DetailTypes DetailType)
{
  switch(DetailType)
  {
	case DetailTypes.DT_Face:
	  return "dtFace";
	case DetailTypes.DT_Edge:
	  return "dtEdge";
	case DetailTypes.DT_Shadow:
	  return "dtShadow";
  }
  throw new Exception("Unknown Detail type received: " + DetailType.ToString());
}

public static double ConvertToIMGColor(byte ColorComponent)
{
  // Maps 0..255 onto 0.0..1.0. For example, 128 becomes about 0.502.
  return (uint) ColorComponent / 255.0;
}

public static byte ConvertFromIMGColor(double ColorComponent)
{
  // The product is truncated, not rounded, then masked to the low 8 bits. For example, 0.502 * 255
  // gives 128.01 and so 128. An input of 1.0 gives 255. Inputs above 1.0 wrap around instead of
  // clamping, so 1.2 gives 306 and then 50.
  return (byte)((uint)(ColorComponent * 255.0) & 255u);
}

unsafe public static void ProcessNotifications(ThreadHandle* pIMGTransactionManager, uint TitlerId)
{
  // Overload that treats the notifications as visual changes.
  ProcessNotifications(pIMGTransactionManager, TitlerId, TitlerChangeType.TITLER_CHANGE_TYPE_VISUAL);
}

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
	// Unknown engine types map to one past the last defined value, so they stay distinguishable
	// from TN_Invalid.
	default:
	  return TitlerNotificationTypes.TN_FocusFrame + 1;
  }
}

private BackgroundType ConvertBackgroundType(eBackgroundType type)
{
  switch(type)
  {
	case eBackgroundType.BT_Color:
	  return BackgroundType.BT_Color;
	case eBackgroundType.BT_Gradient:
	  return BackgroundType.BT_Gradient;
	case eBackgroundType.BT_Image:
	  return BackgroundType.BT_Image;
	case eBackgroundType.BT_Video:
	  return BackgroundType.BT_Video;
	// Unknown background types, including none, map to BT_None.
	default:
	  return BackgroundType.BT_None;
  }
}

/// <summary>
/// Copies engine values and keyframes onto the matching parameters of iEP and returns the resulting
/// operator. ModifyOperator hands back a new operator, so iEP is reassigned after every change and
/// only the returned value carries the edits. If either argument is null, iEP comes back unchanged.
/// </summary>
private IOperatorProperty TitlerParameterCollectionToIOperatorProperty(TitlerParameterCollection collection, IOperatorProperty iEP)
{
  IOperatorPropertyHelper operatorHelper = PublicInterface.Get<IOperatorPropertyHelper>();
  if(iEP != null && collection != null)
  {
	int count = iEP.Parameters.Count;
	Dictionary<int, List<GroupParameter>> groupParameters = new Dictionary<int, List<GroupParameter>>();
	for(int index = 0; index < count; ++index)
	{
	  int iD = iEP.Parameters[index].ID;
	  TitlerKeyframeParamter parameter = null;
	  {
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
		  // A keyframed parameter with an empty keyframe collection is left untouched. It does not
		  // fall back to the constant value either.
		  if(parameter.KeyframeCollection.Count != 0)
		  { 
			int[] paramEnabled = new int[1];
			paramEnabled[0] = iD;
			MTime? nullable;
			MTime nullableMTime = new MTime(parameter.KeyframeCollection[0].Time);
			nullable = nullableMTime;

			// Interpolation has to be switched on before SET_KEY actions are applied. The first
			// keyframe's time is passed as the reference time for this switch.
			if(!iEP.GetParameter(iD).KeyframesEnabled)
			{
				iEP = operatorHelper.ModifyOperator(iEP, OperatorParameterAction.OPERATOR_PARAM_INTERPOLATION_ENABLED, paramEnabled, nullable, true);
                iEP.GetParameter(iD);
            }
			// Creating keyframes
			List<OperatorInterpolationAction> actionList = new List<OperatorInterpolationAction>();
			List<GroupParameter> list = new List<GroupParameter>();
			for(int keyframeIndex = 0;keyframeIndex < parameter.KeyframeCollection.Count;++keyframeIndex)
			{
			  TitlerValue TitlerInitValue = parameter.KeyframeCollection[keyframeIndex].Value;
			  // Keyframes whose value is null or does not convert are skipped. In that case no
			  // group entry is added, so list stays aligned one to one with actionList.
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
				  action.type = OperatorInterpolationActionType.OPERATOR_INTERPOLATION_SET_KEY;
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
			// All keyframe actions go in as one batch, applied relative to time zero.
			MTime startTime = new MTime(0.0d);
			iEP = operatorHelper.ModifyOperator(iEP, actionList.ToArray(), startTime);
			groupParameters[iD] = list;
		  }
		}
		else
		{
		  ParameterValue parameterValue = Module1.TitlerValueToParameterValue(parameter.ConstValue);
		  if(parameterValue != null)
		  {
			int[] interpolationEnabled = new int[1];
			interpolationEnabled[0] = iD;
			MTime? nullable;
			MTime nullableMTime = new MTime(0d);
			nullable = nullableMTime;
			IParameter iPValue = iEP.GetParameter(iD);
			// A constant value is written only when its type matches the parameter's type. On a
			// mismatch the parameter keeps its current value and no error is raised.
			if(iPValue.ValueType == parameterValue.ValueType)
			{
			  // Turning interpolation off first collapses the parameter to a single value. iPValue
			  // is read again because the operator was replaced.
			  if(iPValue.KeyframesEnabled)
			  {
				iEP = operatorHelper.ModifyOperator(iEP, OperatorParameterAction.OPERATOR_PARAM_INTERPOLATION_DISABLED, interpolationEnabled, nullable);
                iPValue = iEP.GetParameter(iD);
			  }
			  MTime zeroTime = (MTime) 0.0;
			  var currentValue = iPValue.InterpolatedValue(zeroTime);
			  // Writing is skipped when the value at time zero already equals the new one, which
			  // avoids creating a needless operator change.
			  if(!parameterValue.EqualValues(currentValue))
			  {
				MTime aTime = new MTime(0.0d);
				ParameterPoint parameterPointPair = new ParameterPoint(parameterValue, aTime);
				OperatorInterpolationAction action = new OperatorInterpolationAction();
				action.type = OperatorInterpolationActionType.OPERATOR_INTERPOLATION_SET_KEY;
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
	// Group IDs can only be attached after all keyframe edits are done, because each
	// ModifyOperator call replaces iEP. Parameters are therefore read again from the final
	// operator rather than reused from the first pass.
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
  // Keeps this instance reachable until the native-backed calls above have finished.
  GC.KeepAlive(this);
  return iEP;
}

/// <summary>
/// Release order when disposing: managed resources, then the base class, then the instance, the
/// RTFx pointer and the IMG pointer. The nested finally blocks keep releasing the rest even if an
/// earlier step throws. On the finalizer path only the base class is disposed.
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

[Serializable]
internal class CLayerTimeChange : ILayerTimeChange, IPublicInterface
{
	
	/// <summary>
	/// Plain serializable holder of layer timing. All times default to 0 and all motion flags to
	/// false.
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
		  int result = this._objectId;
		  return result;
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
		  double result = this._startTime;
		  return result;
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
		  double result = this._endTime;
		  return result;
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
		  bool result = this._hasBodyMotion;
		  return result;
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
		  double result = this._bodyMotionStartTime;
		  return result;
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
		  bool result = this._hasOpenMotion;
		  return result;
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
		  double result = this._openMotionStartTime;
		  return result;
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
		  bool result = this._hasCloseMotion;
		  return result;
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
		  double result = this._closeMotionStartTime;
		  return result;
		}
		set
		{
		  this._closeMotionStartTime = value;
		}
	}
	
	public virtual string Description
	{
		get
		{
		  string result = "LayerTimeChange";
		  return result;
		}
	}
}

[Serializable]
internal class DoubleParameterValue : IDoubleParameterValue, IPublicInterface
{
	
	/// <summary>
	/// Type stays NoneApplicable and has no setter. Min, Max and Step are stored as given; nothing
	/// checks that Min is at most Max.
	/// </summary>
	public DoubleParameterValue()
	{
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
		  ParameterTypes result = this._type;
		  return result;
		}
	}
	
	public virtual string Name
	{
		get
		{
		  string result = this._name;
		  return result;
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
		  double result = this._min;
		  return result;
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
		  double result = this._max;
		  return result;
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
		  double result = this._step;
		  return result;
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
		  double result = this._value;
		  return result;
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
		  string result = "DoubleParameterValue";
		  return result;
		}
	}
}

[Serializable]
internal class ImageParameterValue : IImageParameterValue, IPublicInterface
{
	
	/// <summary>
	/// Type is always PT_Image. FillSpreadType starts at the enum's zero value.
	/// </summary>
	public ImageParameterValue()
	{
	this._type = ParameterTypes.PT_Image;
	}
	
	
	private ParameterTypes _type;
	
	private string _imageName;
	
	private int _sourceRefID;
	
	private FillSpreadTypes _fillSpreadType;
	
	public virtual ParameterTypes Type
	{
		get
		{
		  ParameterTypes result = this._type;
		  return result;
		}
	}
	
	public virtual string ImageName
	{
		get
		{
		  string result = this._imageName;
		  return result;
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
		  int result = this._sourceRefID;
		  return result;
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
		  FillSpreadTypes result = this._fillSpreadType;
		  return result;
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
		  string result = "ImageParameterValue";
		  return result;
		}
	}
}

internal class LookDetail : ILookDetail
{
	
	/// <summary>
	/// Stores the passed parameter list by reference, so later changes to that list show through
	/// ParameterValues.
	/// </summary>
	public LookDetail(int ID, string Name, bool IsVisible, bool IsExpanded, IList<TitlerKeyframeParamter> ParameterValues)
	{
	this._id = ID;
	this._name = Name;
	this._isVisible = IsVisible;
	this._isExpanded = IsExpanded;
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
		  int result = this._id;
		  return result;
		}
	}
	
	public virtual string Name
	{
		get
		{
		  string result = this._name;
		  return result;
		}
	}
	
	public virtual bool IsVisible
	{
		get
		{
		  bool result = this._isVisible;
		  return result;
		}
	}
	
	public virtual bool IsExpanded
	{
		get
		{
		  bool result = this._isExpanded;
		  return result;
		}
	}
	
	public virtual IList<TitlerKeyframeParamter> ParameterValues
	{
		get
		{
		  IList<TitlerKeyframeParamter> result = this._parameterValues;
		  return result;
		}
	}
}
