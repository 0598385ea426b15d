/*
 * Bridges managed mask operator properties and native object lifetimes. Two mask methods walk the
 * nested Shapes parameter at time 0: the mask, then its shape groups, then each group's shapes.
 * One checks stored parameter counts against the operator manager's current definitions. The other
 * rebuilds each level from the bottom up through ModifyOperator and turns on motion tracking for
 * qualifying shapes. The remaining members are thin unsafe wrappers: pointer casts into native
 * destroy and release routines, sized allocators that choose a path by byte count, GCHandle slots
 * kept in the first 8 bytes of native records, BSTR helpers, and enum-to-string mappings that
 * throw on unmapped values.
 */
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using msclr;
using msclr.interop;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;
using System.Security.Principal;
using System.Xml;
using vfcore;

internal partial class Module1
{
  /// <summary>
  /// Returns true when every checked parameter count matches the operator manager's definition for
  /// the same operator ID. A null iop or an unavailable manager also yields true. The U1
  /// marshalling gives native callers a one-byte bool.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool CompareWithLastMaskIOP(IOperatorProperty iop)
  {
    IOperatorManager operatorManager = PublicInterface.Get<IOperatorManager>();
    if (iop == null || operatorManager == null)
      return true;
    OperatorId id = iop.ID;
    // The first gate compares the top-level property's parameter count with the definition
    // registered for its ID. Any difference returns false at once.
    if (operatorManager.GetOperatorProperties(id).Parameters.Count != iop.Parameters.Count)
      return false;
    TypedParameterValue<IOperatorProperty[]> typedParameterValue1 = iop.GetParameter(OperatorIDs.MaskParameterID_Shapes).InterpolatedValue(new MTime(0.0)) as TypedParameterValue<IOperatorProperty[]>;
    if (typedParameterValue1 != null && typedParameterValue1.Value != null && typedParameterValue1.Value.Length > 0)
    {
      // Only the first shape group's own parameter count is compared. Later groups are checked
      // only through the shapes they contain.
      OperatorId operatorId = typedParameterValue1.Value[0].ID;
      if (operatorManager.GetOperatorProperties(operatorId).Parameters.Count != typedParameterValue1.Value[0].Parameters.Count)
        return false;
      // Every shape in every group is compared, and the method returns at the first mismatch. A
      // group whose Shapes value is null or empty adds nothing, so a mask with no shapes passes.
      for (int index = 0; index < typedParameterValue1.Value.Length; ++index)
      {
        TypedParameterValue<IOperatorProperty[]> typedParameterValue2 = typedParameterValue1.Value[index].GetParameter(OperatorIDs.MaskShapeGroupID_Shapes).InterpolatedValue(new MTime(0.0)) as TypedParameterValue<IOperatorProperty[]>;
        if (typedParameterValue2 != null && typedParameterValue2.Value != null)
        {
          for (int i = 0; i < typedParameterValue2.Value.Length; ++i)
          {
            OperatorId ID = typedParameterValue2.Value[i].ID;
            if (operatorManager.GetOperatorProperties(ID).Parameters.Count != typedParameterValue2.Value[i].Parameters.Count)
              return false;
          }
        }
      }
    }
    return true;
  }

  /// <summary>
  /// Walks the same nesting that CompareWithLastMaskIOP checks, replacing each shape with its
  /// updated properties. It then writes the new shape lists back into each group and the new group
  /// list back into the mask, all as keyframes at time 0.
  /// </summary>
  internal static void UpdateMaskSourceIOPToLast(ref IOperatorProperty iop)
  {
    IOperatorPropertyHelper propertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();
    // With a null iop or no helper, the caller's reference is left exactly as passed in.
    if (iop == null || propertyHelper == null)
      return;
    IOperatorProperty operatorProperty = iop;
    IParameter parameter = operatorProperty.GetParameter(OperatorIDs.MaskParameterID_Shapes);
    MTime lowerBound1 = (MTime)0.0;
    TypedParameterValue<IOperatorProperty[]> typedParameterValue1 = parameter.InterpolatedValue(lowerBound1) as TypedParameterValue<IOperatorProperty[]>;
    if (typedParameterValue1 == null || typedParameterValue1.Value == null)
      return;
    // operatorPropertyList1 collects the rebuilt groups. The single interpolationAction is reused
    // at all three levels, and its type, ParameterID and key are set again right before each
    // ModifyOperator call.
    List<IOperatorProperty> operatorPropertyList1 = new List<IOperatorProperty>();
    OperatorInterpolationAction interpolationAction = new OperatorInterpolationAction();
    for (int index = 0; index < typedParameterValue1.Value.Length; ++index)
    {
      IParameter parameter1 = typedParameterValue1.Value[index].GetParameter(OperatorIDs.MaskShapeGroupID_Shapes);
      MTime lowerBound2 = (MTime)0.0;
      TypedParameterValue<IOperatorProperty[]> typedParameterValue2 = parameter1.InterpolatedValue(lowerBound2) as TypedParameterValue<IOperatorProperty[]>;
      if (typedParameterValue2 != null && typedParameterValue2.Value != null)
      {
        List<IOperatorProperty> operatorPropertyList2 = new List<IOperatorProperty>();
        for (int i = 0; i < typedParameterValue2.Value.Length; ++i)
        {
          // The updated properties are written back into the array slot before the motion-track
          // check reads the shape. The check therefore sees the updated ID and parameters.
          IOperatorProperty operatorProperty1 = CXMLOperatorManager.Instance().GetUpdatedOperatorProperties(typedParameterValue2.Value[i]);
          typedParameterValue2.Value[i] = operatorProperty1;
          IOperatorProperty operatorProperty2 = typedParameterValue2.Value[i];
          bool enableMotionTrack;
          // Motion tracking is enabled for multi-polygon shapes whose graph type is neither 2 nor
          // 1000, and for face shapes. For example, a multi-polygon with graph type 2 is kept as
          // updated, while one with type 5 gets the flag. Any other operator ID is never flagged.
          if (operatorProperty2.ID == OperatorIDs.MaskShapeOperatorID_MultiPolygon)
          {
            // This is a direct cast rather than the as casts used elsewhere, so a graph-type value
            // that is not TypedParameterValue<int> throws InvalidCastException.
            int num = ((TypedParameterValue<int>) operatorProperty2.GetParameter(OperatorIDs.MaskGraphCommonID_GraphType).InterpolatedValue(new MTime(0.0))).Value;
            enableMotionTrack = num != 2 && num != 1000;
          }
          else
            enableMotionTrack = operatorProperty2.ID == OperatorIDs.MaskShapeOperatorID_Face;
          if (enableMotionTrack)
          {
            // Builds a time-0 keyframe holding the int value 1 for the motion-track-enable
            // parameter. ModifyOperator returns a new property, which replaces operatorProperty2.
            interpolationAction.type = (OperatorInterpolationActionType) 6;
            interpolationAction.ParameterID = OperatorIDs.MaskGraphCommonID_IsMotionTrackEnable;
            MTime time = new MTime(0.0);
            ParameterPoint point = new ParameterPoint((ParameterValue) new TypedParameterValue<int>((ParameterType) 3, 1), time);
            Keyframe keyframe = new Keyframe(point, (ParameterPoint[]) null, (InterpolationTypes) 2, (TimeInterpolation) 0);
            interpolationAction.key = keyframe;
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[1]
            {
              interpolationAction
            };
            MTime lowerBound3 = (MTime)0.0;
            operatorProperty2 = propertyHelper.ModifyOperator(operatorProperty2, actions, lowerBound3, true);
          }
          // Every shape is added, whether flagged or not, so the rebuilt list keeps the group's
          // original count and order.
          operatorPropertyList2.Add(operatorProperty2);
        }
        // A group whose shape array is empty, or whose Shapes value is null, is not added to
        // operatorPropertyList1. The rebuilt top-level list then holds only groups that had at
        // least one shape.
        if (operatorPropertyList2.Count > 0)
        {
          interpolationAction.type = (OperatorInterpolationActionType) 6;
          interpolationAction.ParameterID = OperatorIDs.MaskShapeGroupID_Shapes;
          MTime lowerBound3 = (MTime)0.0;
          ParameterPoint point = new ParameterPoint((ParameterValue) new TypedParameterValue<IOperatorProperty[]>((ParameterType) 8, operatorPropertyList2.ToArray()), lowerBound3);
          Keyframe keyframe = new Keyframe(point, (ParameterPoint[]) null, (InterpolationTypes) 2, (TimeInterpolation) 0);
          interpolationAction.key = keyframe;
          OperatorInterpolationAction[] actions = new OperatorInterpolationAction[1]
          {
            interpolationAction
          };
          MTime lowerBound4 = (MTime)0.0;
          // The modified group is derived from the group element at the same index. ModifyOperator
          // receives the new shape array as that group's Shapes keyframe.
          operatorPropertyList1.Add(propertyHelper.ModifyOperator(typedParameterValue1.Value[index], actions, lowerBound4, true));
        }
      }
    }
    // When no group qualified, the method returns before touching iop.
    if (operatorPropertyList1.Count <= 0)
      return;
    interpolationAction.type = (OperatorInterpolationActionType) 6;
    interpolationAction.ParameterID = OperatorIDs.MaskParameterID_Shapes;
    MTime lowerBound5 = (MTime)0.0;
    ParameterPoint point1 = new ParameterPoint((ParameterValue) new TypedParameterValue<IOperatorProperty[]>((ParameterType) 8, operatorPropertyList1.ToArray()), lowerBound5);
    Keyframe keyframe1 = new Keyframe(point1, (ParameterPoint[]) null, (InterpolationTypes) 2, (TimeInterpolation) 0);
    interpolationAction.key = keyframe1;
    OperatorInterpolationAction[] actions1 = new OperatorInterpolationAction[1]
    {
      interpolationAction
    };
    MTime lowerBound6 = (MTime)0.0;
    // The result replaces the caller's variable, which is why iop is passed by ref.
    iop = propertyHelper.ModifyOperator(iop, actions1, lowerBound6, true);
  }

  /// <summary>
  /// Reinterprets the creator pointer as CNGObjCreatorBase* and passes it to muh. ReleaseImgCreator
  /// does the same for its own pointer type.
  /// </summary>
  internal static unsafe void ReleaseEffectCreator(EffectCreator* b) => Module1.muh((CNGObjCreatorBase*) b);

  /// <summary>
  /// Each DestroyPrt* wrapper reinterprets its record pointer as CPRTObject* and passes it to mfb.
  /// The parameter type is the only difference between them.
  /// </summary>
  internal static unsafe void DestroyPrtHandle(TextRange* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtRecord(TaskHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtEntry(LoaderKey* b) => Module1.mfb((CPRTObject*) b);

  /// <summary>
  /// Forwards the list pointer unchanged to jkv.
  /// </summary>
  internal static unsafe void DestroyKeyframeList(std.StdKeyframeList* b) => Module1.jkv(b);

  internal static unsafe void ResetKeyframeRange(
    std.StdKeyframeList* b,
    IMGAdapter.MotionKeyframeShiftTimeParameter* _First,
    IMGAdapter.MotionKeyframeShiftTimeParameter* _Last)
  {
  }

  internal static unsafe IMGAdapter.MotionKeyframeShiftTimeParameter* AllocateKeyframeShiftTimes(std.StdKeyframeBuffer* b, ulong _Count)
  {
    if (_Count > ulong.MaxValue / 32UL)
      Module1.hyy();
    ulong byteCount = _Count * 32UL;
    void* memory;
    if (byteCount >= 4096UL)
      memory = Module1.hyz(byteCount);
    else
      memory = byteCount == 0UL ? (void*) 0L : Module1.@new(byteCount);
    return (IMGAdapter.MotionKeyframeShiftTimeParameter*) memory;
  }

  internal static unsafe void DestroyPrtFrame(MatrixCell* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtEffectRef(RectPair* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void delete(void* A_0, void* A_1, PlacementRuntimeA.__clr_placement_new_t A_2)
  {
  }

  internal static unsafe void DestroyPrtFilter(LightHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtNode(LexerToken* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtSlot(SorterKey* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtCursor(QueryKey* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtBlock(EventSource* b) => Module1.mfb((CPRTObject*) b);

  /// <summary>
  /// Passes the same address twice, once as std.aaa* and once as std.StdAabBuffer*, to jmq.
  /// </summary>
  internal static unsafe void DestroyJeList(std.StdJeList* b) => Module1.jmq((std.aaa*) b, (std.StdAabBuffer*) b);

  internal static unsafe std.StdAaeBuffer* AllocateAaeBuffer(std.StdAabBuffer* b, ulong _Count)
  {
    if (_Count > 384307168202282325UL)
      Module1.hyy();
    ulong byteCount = _Count * 48UL;
    void* memory;
    if (byteCount >= 4096UL)
      memory = Module1.hyz(byteCount);
    else
      memory = byteCount == 0UL ? (void*) 0L : Module1.@new(byteCount);
    return (std.StdAaeBuffer*) memory;
  }

  /// <summary>
  /// Reinterprets the list as std.aag* for jmw.
  /// </summary>
  internal static unsafe void DestroyAahList(std.StdAahList* b) => Module1.jmw((std.aag*) b);

  internal static unsafe void DestroyPrtLayer(ContextHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtGroup(PipeHandle* b) => Module1.mfb((CPRTObject*) b);

  /// <summary>
  /// Values 0 through 13 map to the same numeric eHandleType. Every other value, including
  /// negatives, maps to 0, so inputs 14 and 0 both give 0.
  /// </summary>
  internal static IMGAdapter.eHandleType ConvertHandleType(HandleTypes type)
  {
    switch ((int) type)
    {
      case 0:
        return (IMGAdapter.eHandleType) 0;
      case 1:
        return (IMGAdapter.eHandleType) 1;
      case 2:
        return (IMGAdapter.eHandleType) 2;
      case 3:
        return (IMGAdapter.eHandleType) 3;
      case 4:
        return (IMGAdapter.eHandleType) 4;
      case 5:
        return (IMGAdapter.eHandleType) 5;
      case 6:
        return (IMGAdapter.eHandleType) 6;
      case 7:
        return (IMGAdapter.eHandleType) 7;
      case 8:
        return (IMGAdapter.eHandleType) 8;
      case 9:
        return (IMGAdapter.eHandleType) 9;
      case 10:
        return (IMGAdapter.eHandleType) 10;
      case 11:
        return (IMGAdapter.eHandleType) 11;
      case 12:
        return (IMGAdapter.eHandleType) 12;
      case 13:
        return (IMGAdapter.eHandleType) 13;
      default:
        return (IMGAdapter.eHandleType) 0;
    }
  }

  /// <summary>
  /// Only the three listed motion types have names. Any other value throws, with the enum's
  /// ToString text in the message.
  /// </summary>
  internal static string ConvertMotionTypeToString(MotionTypes MotionType)
  {
    switch (MotionType)
    {
      case MotionTypes.ENTER:
        return "fMotionEnter";
      case MotionTypes.EMPHASIS:
        return "fMotionEmphasis";
      case MotionTypes.EXIT:
        return "fMotionExit";
      default:
        throw new Exception("Invalid MotionType: " + ((Enum) MotionType).ToString());
    }
  }

  /// <summary>
  /// Maps the four alignment values to their names and throws for anything else.
  /// </summary>
  internal static string ConvertTextAlignTypeToString(TextAlignTypes AlignType)
  {
    switch (AlignType)
    {
      case TextAlignTypes.TEXT_ALIGN_LEFT:
        return "tjhLeft";
      case TextAlignTypes.TEXT_ALIGN_CENTER:
        return "tjhCenter";
      case TextAlignTypes.TEXT_ALIGN_RIGHT:
        return "tjhRight";
      case TextAlignTypes.TEXT_ALIGN_FULL:
        return "tjhFull";
      default:
        throw new Exception("Invalid AlignType: " + ((Enum) AlignType).ToString());
    }
  }

  /// <summary>
  /// Maps all eight flow directions to their names and throws for any other value.
  /// </summary>
  internal static string ConvertTextFlowTypeToString(TextFlowTypes FlowType)
  {
    switch (FlowType)
    {
      case TextFlowTypes.TEXT_FLOW_LEFT_RIGHT_TOP_BOTTOM:
        return "tfLeftRightTopBottom";
      case TextFlowTypes.TEXT_FLOW_RIGHT_LEFT_TOP_BOTTOM:
        return "tfRightLeftTopBottom";
      case TextFlowTypes.TEXT_FLOW_LEFT_RIGHT_BOTTOM_TOP:
        return "tfLeftRightBottomTop";
      case TextFlowTypes.TEXT_FLOW_RIGHT_LEFT_BOTTOM_TOP:
        return "tfRightLeftBottomTop";
      case TextFlowTypes.TEXT_FLOW_TOP_BOTTOM_LEFT_RIGHT:
        return "tfTopBottomLeftRight";
      case TextFlowTypes.TEXT_FLOW_BOTTOM_TOP_LEFT_RIGHT:
        return "tfBottomTopLeftRight";
      case TextFlowTypes.TEXT_FLOW_TOP_BOTTOM_RIGHT_LEFT:
        return "tfTopBottomRightLeft";
      case TextFlowTypes.TEXT_FLOW_BOTTOM_TOP_RIGHT_LEFT:
        return "tfBottomTopRightLeft";
      default:
        throw new Exception("Invalid FlowType: " + ((Enum) FlowType).ToString());
    }
  }

  internal static unsafe void DestroyPrtEvent(GlyphRef* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void delete(void* A_0, void* A_1, PlacementRuntimeB.__clr_placement_new_t A_2)
  {
  }

  internal static unsafe void DestroyPrtStream(PaletteRef* b) => Module1.mfb((CPRTObject*) b);

  /// <summary>
  /// Reads the BSTR pointer from the first 8 bytes of the wrapper and passes it to SysFreeString.
  /// </summary>
  internal static unsafe void FreeComBstr(ATL.CComBSTR* b) => Module1.SysFreeString(*(long*) b);

  /// <summary>
  /// Stores hr in the first 4 bytes of the exception object and returns the same pointer so calls
  /// can be chained.
  /// </summary>
  internal static unsafe ATL.CAtlException* SetAtlExceptionHResult(ATL.CAtlException* b, int hr)
  {
    *(int*) b = hr;
    return b;
  }

  internal static unsafe void DestroyPrtFeed(MetricPair* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyAauList(std.StdAauList* b) => Module1.jri(b);

  /// <summary>
  /// Forwards _Ptr and b to mev.
  /// </summary>
  internal static unsafe void CopyPngObjectAt(std.StdPngList* list, CPNGObject* _Ptr, CPNGObject* b)
  {
    Module1.mev(_Ptr, b);
  }

  /// <summary>
  /// Elements are 8 bytes each, and 2305843009213693951 equals ulong.MaxValue / 8, so larger counts
  /// call hyy. The allocation path is chosen by size as in AllocateKeyframeShiftTimes.
  /// </summary>
  internal static unsafe CPNGObject* AllocatePngObjectArray(std.StdPngList* b, ulong _Count)
  {
    if (_Count > 2305843009213693951UL)
      Module1.hyy();
    ulong byteCount = _Count * 8UL;
    void* memory;
    if (byteCount >= 4096UL)
      memory = Module1.hyz(byteCount);
    else
      memory = byteCount == 0UL ? (void*) 0L : Module1.@new(byteCount);
    return (CPNGObject*) memory;
  }

  internal static unsafe void DestroyPrtBinding(EmitterHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtItem(ImageRef* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtSetting(AudioHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void delete(void* A_0, void* A_1, PlacementRuntimeC.__clr_placement_new_t A_2)
  {
  }

  /// <summary>
  /// Forwards all five arguments to NotificationManager.DocStateNotify and returns its result as a
  /// one-byte bool.
  /// </summary>
  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool WinDocStateNotify(
    uint dwDocumentID,
    uint uDocVersion,
    uint uReason,
    CPNGObject* DocRoot,
    CPObjectMemory* cpUserData)
  {
    return NotificationManager.DocStateNotify(dwDocumentID, uDocVersion, uReason, DocRoot, cpUserData);
  }

  /// <summary>
  /// The record's first 8 bytes act as a GCHandle slot. This method allocates a handle with a null
  /// target and stores its raw value there. The Set and Get methods go through that value, and the
  /// Free method releases it and writes 0, so allocation must come first and the slot must not be
  /// used after freeing.
  /// </summary>
  [DebuggerStepThrough]
  [SecuritySafeCritical]
  internal static unsafe SizedRecord* AllocateGcHandle(SizedRecord* b)
  {
    IntPtr num = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) b = (long) num.ToPointer();
    return b;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeGcHandle(SizedRecord* b)
  {
    IntPtr intPtr = new IntPtr(*(long*) b);
    ((GCHandle) intPtr).Free();
    *(long*) b = 0L;
  }

  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe SizedRecord* SetGcHandleTarget(SizedRecord* b, IObjectChangedCallback t)
  {
    // Assigning Target on this GCHandle copy updates the shared handle entry, because the struct
    // only wraps the handle value.
    IntPtr intPtr = new IntPtr(*(long*) b);
    GCHandle handle = (GCHandle) intPtr;
    handle.Target = (object) t;
    return b;
  }

  [SecuritySafeCritical]
  internal static unsafe IObjectChangedCallback GetGcHandleTarget(SizedRecord* b)
  {
    IntPtr intPtr = new IntPtr(*(long*) b);
    // A null target returns null. A target of any other type than IObjectChangedCallback throws
    // InvalidCastException.
    return (IObjectChangedCallback) ((GCHandle) intPtr).Target;
  }

  internal static unsafe void DestroyPrtMarker(ProviderHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtToken(NativeSize16* b) => Module1.mfb((CPRTObject*) b);

  /// <summary>
  /// A null BSTR yields null. Otherwise a new BSTR is allocated from the same byte length, so odd
  /// byte counts and embedded null characters are kept.
  /// </summary>
  internal static unsafe ushort* CopyComBstr(ATL.CComBSTR* b)
  {
    return (ulong) *(long*) b == 0UL ? (ushort*) null : Module1.SysAllocStringByteLen(*(long*) b, Module1.SysStringByteLen((ulong) *(long*) b));
  }

  /// <summary>
  /// Hands the address of kdw to _atexit_m.
  /// </summary>
  internal static unsafe void RegisterExitHandler() => Module1._atexit_m((delegate*<void>) &Module1.kdw);

  internal static unsafe void DestroyPrtCommand(ChannelHandle* b) => Module1.mfb((CPRTObject*) b);

  /// <summary>
  /// Reinterprets the PNG node as CPNGObject* and passes it to mfc. DestroyPngSlot and
  /// DestroyPngRecord use the same call.
  /// </summary>
  internal static unsafe void DestroyPngNode(PngNode* b) => Module1.mfc((CPNGObject*) b);

  internal static unsafe void DestroyPngSlot(PngSlot* b) => Module1.mfc((CPNGObject*) b);

  /// <summary>
  /// Passes the value held in the first 8 bytes of the handle reference to mhk.
  /// </summary>
  internal static unsafe void ReleaseMsclrHandle(msclr.interop.details.MsclrHandleRef* b) => Module1.mhk(*(long*) b);

  internal static unsafe void DestroyPrtVertex(TextureRef* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtSurface(VoiceHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtPatch(IconHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtLine(ActionHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtTrack(SizePair* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtPoint(VectorPair* b) => Module1.mfb((CPRTObject*) b);

  /// <summary>
  /// Passes b as CPNGObject* to mev and returns the same pointer.
  /// </summary>
  internal static unsafe PngEntry* CopyPngEntry(PngEntry* b)
  {
    Module1.mev((CPNGObject*) b);
    return b;
  }

  internal static unsafe void ReleaseImgCreator(IMGHandling.CIMGCreator* b) => Module1.muh((CNGObjCreatorBase*) b);

  internal static unsafe void DestroyPrtCache(CallbackHandle* b) => Module1.mfb((CPRTObject*) b);

  internal static unsafe void DestroyPrtChannel(ConnectorHandle* b) => Module1.mfb((CPRTObject*) b);

  /// <summary>
  /// The bodies of ReadProgressCallback and PeekProgressCallback are identical. Both cast the
  /// target of the handle stored in the first 8 bytes, so a null target gives null.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe PlayerProgressCallback ReadProgressCallback(MarkerPair* b)
  {
    IntPtr intPtr = new IntPtr(*(long*) b);
    return (PlayerProgressCallback) ((GCHandle) intPtr).Target;
  }

  [SecuritySafeCritical]
  internal static unsafe PlayerProgressCallback PeekProgressCallback(MarkerPair* b)
  {
    IntPtr intPtr = new IntPtr(*(long*) b);
    return (PlayerProgressCallback) ((GCHandle) intPtr).Target;
  }

  /// <summary>
  /// Progress callbacks use the same slot pattern as the SizedRecord handles: allocate, set, read,
  /// then free. Freeing zeroes the slot.
  /// </summary>
  [SecurityCritical]
  [DebuggerStepThrough]
  internal static unsafe MarkerPair* SetProgressCallbackTarget(MarkerPair* b, PlayerProgressCallback t)
  {
    IntPtr intPtr = new IntPtr(*(long*) b);
    GCHandle handle = (GCHandle) intPtr;
    handle.Target = (object) t;
    return b;
  }

  [DebuggerStepThrough]
  [SecurityCritical]
  internal static unsafe void FreeProgressHandle(MarkerPair* b)
  {
    IntPtr intPtr = new IntPtr(*(long*) b);
    ((GCHandle) intPtr).Free();
    *(long*) b = 0L;
  }

  /// <summary>
  /// Allocates the progress handle with a null target and stores its raw value for later Set and
  /// Read calls.
  /// </summary>
  [DebuggerStepThrough]
  [SecuritySafeCritical]
  internal static unsafe MarkerPair* AllocateProgressHandle(MarkerPair* b)
  {
    IntPtr num = (IntPtr) GCHandle.Alloc((object) null);
    *(long*) b = (long) num.ToPointer();
    return b;
  }

  internal static unsafe void delete(void* A_0, void* A_1, PlacementRuntimeD.__clr_placement_new_t A_2)
  {
  }

  /// <summary>
  /// Reinterprets the path root as CPRCObject* and passes it to mgy.
  /// </summary>
  internal static unsafe void DestroyPrcObject(PathRoot* b) => Module1.mgy((CPRCObject*) b);

  /// <summary>
  /// Reinterprets the block as BiCOMModifier* and passes it to nad.
  /// </summary>
  internal static unsafe void ReleaseBiCOMModifier(AcrBlock* b) => Module1.nad((BiCOMModifier*) b);

  internal static unsafe void DestroyPngRecord(PngRecord* b) => Module1.mfc((CPNGObject*) b);

  /// <summary>
  /// Forwards the list pointer unchanged to klo.
  /// </summary>
  internal static unsafe void DestroyAdaList(std.StdAdaList* b) => Module1.klo(b);

  /// <summary>
  /// Reads the registry from the handle stored in the first 8 bytes. PeekAssetTypeRegistry has the
  /// same body, and a target of another type throws InvalidCastException.
  /// </summary>
  [SecuritySafeCritical]
  internal static unsafe IAssetTypeRegistry ReadAssetTypeRegistry(SlotIndex* b)
  {
    IntPtr intPtr = new IntPtr(*(long*) b);
    return (IAssetTypeRegistry) ((GCHandle) intPtr).Target;
  }

  [SecuritySafeCritical]
  internal static unsafe IAssetTypeRegistry PeekAssetTypeRegistry(SlotIndex* b)
  {
    IntPtr intPtr = new IntPtr(*(long*) b);
    return (IAssetTypeRegistry) ((GCHandle) intPtr).Target;
  }
}
