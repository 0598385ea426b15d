/*
 * Previews a mask track of a sequence: the constructor stores the video format and display flags,
 * and a sync call passes the sequence and track to the native layer, which takes over the track's
 * panel asset. The class can also build a mask shape operator itself. CreatePath packs one
 * four-point polygon, sized to the video format, into bytes. GetShapeOpertorProperty puts that
 * path and default offset, size, rotation and type values on a multi-polygon operator.
 * GetNewAreaOperatorProerpty then wraps that shape as the only entry of a mask shape group
 * operator; each operator is modified at time zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.TaltaNia;
using Braveren.AppFramework;

internal class CNGSequencePlayee_MaskObjectPreview : CNGSequencePlayee, IPanelAssetPreviewSequencePlayee
{
	//
	//	Protected Members
	protected VideoFormat _videoFormat;
	protected UInt32 _tragetTrackIndex;

	protected bool _isShowWholeObject;
	protected bool _isPanelAssetSemiTransparent;

	/// <summary>
	/// A preview of a mask track of a sequence, the mask's object shown whole or cut out,
	/// semi-transparent and in 3D as asked.
	/// </summary>
	public CNGSequencePlayee_MaskObjectPreview(ID seqID, ID trackID, VideoFormat videoFormat, bool isShowWholeObject, bool isMaskObjectSemiTransparent, bool is3DPreview)
		: base(seqID, trackID, videoFormat)
	{
		_videoFormat = videoFormat;
		_isShowWholeObject = isShowWholeObject;
		_isPanelAssetSemiTransparent = isMaskObjectSemiTransparent;
		// _isMask3DPreview is a base-class field; the other flags are kept in this class.
		_isMask3DPreview = is3DPreview;
	}

	protected IOperatorProperty GetNewAreaOperatorProerpty()
	{
		IOperatorPropertyHelper operatorPropertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();
		IOperatorProperty rootOperatorProperty = operatorPropertyHelper.GetOperatorByID(OperatorIDs.MaskShapeGroupID);

		List<OperatorInterpolationAction> operatorInterpolationActionList = new List<OperatorInterpolationAction>();

		OperatorInterpolationAction operatorInterpolationAction = new OperatorInterpolationAction();
		operatorInterpolationAction.type = OperatorInterpolationActionType.SetValue;
		operatorInterpolationAction.ParameterID = OperatorIDs.MaskShapeGroupID_Shapes;
		List<IOperatorProperty> propertList = new List<IOperatorProperty>();

		//2d
		propertList.Add(GetShapeOpertorProperty());

		// The shapes parameter takes an array of sub-properties; here it holds exactly one shape,
		// so the group carries a single polygon.
		ParameterPoint parameterPoint = new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.SubProp, propertList.ToArray()), 0);

		// A hold keyframe keeps the value constant instead of interpolating toward any later key.
		Keyframe keyframe = new Keyframe(parameterPoint, null, InterpolationTypes.hold, default(TimeInterpolation));
		operatorInterpolationAction.key = keyframe;
		operatorInterpolationActionList.Add(operatorInterpolationAction);

		MTime pTime = MTime.Zero;
		// ModifyOperator applies the action list to the group operator, and its result is returned
		// unchanged.
		IOperatorProperty Result = operatorPropertyHelper.ModifyOperator(rootOperatorProperty, operatorInterpolationActionList.ToArray(), pTime);

		return Result;
	}


	protected byte[] CreatePath()
	{
		// Width is pixel aspect times horizontal pixel count, both converted to uint; for example,
		// aspect 1 with 1920 by 1080 pixels gives width 1920 and height 1080.
		Int32 sizeX = (Int32)(Convert.ToUInt32(_videoFormat.PixelAspect.Value) * Convert.ToUInt32(_videoFormat.PixelX.Value));
		Int32 sizeY = (Int32)Convert.ToUInt32(_videoFormat.PixelY.Value);

		// The path is a flat byte buffer: eight 4-byte integers from BitConverter in the machine's
		// byte order, then four points as pairs of 4-byte floats, 64 bytes in all.
		List<byte> path = new List<byte>();
		//width
		path.AddRange(BitConverter.GetBytes(sizeX));
		//height
		path.AddRange(BitConverter.GetBytes(sizeY));


		//number of polygons
		path.AddRange(BitConverter.GetBytes(1));

		//version number of the polygon
		path.AddRange(BitConverter.GetBytes(1));

		//valid for animation
		path.AddRange(BitConverter.GetBytes(1));

		//inverted
		path.AddRange(BitConverter.GetBytes(1));

		//closed
		path.AddRange(BitConverter.GetBytes(1));

		//number of points
		path.AddRange(BitConverter.GetBytes(4));

		//point 1
		path.AddRange(BitConverter.GetBytes(Convert.ToSingle(0)));
		path.AddRange(BitConverter.GetBytes(Convert.ToSingle(0)));

		// Corners run (0,0), (1,0), (1,1), (0,1), tracing a square in order, so the closed polygon
		// does not cross itself.
		path.AddRange(BitConverter.GetBytes(Convert.ToSingle(1)));
		path.AddRange(BitConverter.GetBytes(Convert.ToSingle(0)));

		path.AddRange(BitConverter.GetBytes(Convert.ToSingle(1)));
		path.AddRange(BitConverter.GetBytes(Convert.ToSingle(1)));

		path.AddRange(BitConverter.GetBytes(Convert.ToSingle(0)));
		path.AddRange(BitConverter.GetBytes(Convert.ToSingle(1)));


		return path.ToArray();
	}

	protected IOperatorProperty GetShapeOpertorProperty()
	{
		IOperatorPropertyHelper operatorPropertyHelper = PublicInterface.Get<IOperatorPropertyHelper>();

		// Each action sets one parameter of the multi-polygon operator, chosen by its numeric id,
		// to a fixed default value.
		List<OperatorInterpolationAction> operatorInterpolationActionList = new List<OperatorInterpolationAction>();

		// offset x

		operatorInterpolationActionList.Add(Module1.CreateDoubleInterpolationAction(0.0, 1, ParameterType.Double
			, OperatorInterpolationActionType.SetValue));

		// offset y

		operatorInterpolationActionList.Add(Module1.CreateDoubleInterpolationAction(0.0, 2, ParameterType.Double
			, OperatorInterpolationActionType.SetValue));

		// size x

		operatorInterpolationActionList.Add(Module1.CreateDoubleInterpolationAction(100.0, 3, ParameterType.Double
			, OperatorInterpolationActionType.SetValue));


		// size y 

		operatorInterpolationActionList.Add(Module1.CreateDoubleInterpolationAction(100.0, 4, ParameterType.Double
			, OperatorInterpolationActionType.SetValue));

		// rotation

		operatorInterpolationActionList.Add(Module1.CreateDoubleInterpolationAction(0.0, 5, ParameterType.Double
			, OperatorInterpolationActionType.SetValue));


		// type

		operatorInterpolationActionList.Add(Module1.CreateIntInterpolationAction(0, 6, ParameterType.Int32
			, OperatorInterpolationActionType.SetValue));



		// points

		operatorInterpolationActionList.Add(Module1.CreateBytesInterpolationAction(this.CreatePath(), 10, ParameterType.Binary, OperatorInterpolationActionType.SetValue));

		IOperatorProperty rootOperatorProperty = operatorPropertyHelper.GetOperatorByID(OperatorIDs.MaskShapeOperatorID_MultiPolygon); //multi polygon

		MTime pTime = MTime.Zero;
		// All seven values are applied together at time zero, and the path bytes are built anew on
		// each call.
		IOperatorProperty Result = operatorPropertyHelper.ModifyOperator(rootOperatorProperty, operatorInterpolationActionList.ToArray(), pTime);

		// keep 'this' alive after calling intops for this.createpath
		GC.KeepAlive(this);

		return Result;
	}

	/// <summary>
	/// The mask track's panel asset is taken over into the preview the playee's sequence renders;
	/// bResetPanelObj builds the panel object anew.
	/// </summary>
	public virtual unsafe void AsycMaskProperty_MaskPanelAssetPreview(ID seqID, ID trackID, bool bResetPanelObj)
	{
		// A null ID, or one that is not an NGID, becomes null here, so the method returns without
		// syncing.
		NGID sequence = seqID as NGID;
		NGID track = trackID as NGID;
		if ((sequence == null) || (track == null))
		{
			return;
		}
		NativeMethods.SyncMaskPanelAssetPreview(_viewObjectFrozen.W(), sequence, track, bResetPanelObj);
	}
}
