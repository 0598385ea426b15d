/*
 * Keeps the 3D placement parameters of a mask's linked asset and shape clips in step with edits to
 * a mask shape or group, and holds face-tracking UI state and frame-sampling helpers. The shape
 * and group entry points read the 3D property, rescale, rotate or shift it against the Previous*
 * baseline snapshots, and wrap the result in a STEP-interpolated OperatorInterpolationAction.
 * Linking only applies when IsMaskObjectLink holds and the panel clips resolve to database
 * objects. GetVideoTrackAndClip fills the Tl* timeline fields, and GetPosInClip and both GetSample
 * overloads depend on those values. DeleteFaceKeyframes rewrites face data by deleting one static
 * source and adding a replacement under a new Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using PublicInterface = Braveren.AppFramework.PublicInterface;

using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.TaltaNia.AssetDb;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

using Waf = System.Windows;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class MaskEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        #region Properties

        /// <summary>
        /// Baseline of the shape before the current edit, in the 0-1 units MaskShapeProperty uses;
        /// the link math divides the new size by its size. Like the other three Previous*
        /// properties, its setter only stores the value and raises no change notification.
        /// </summary>
        public MaskShapeProperty PreviousMaskShapeProperty
        {
            get
            {
                return _previousMaskShapeProperty;
            }
            set
            {
                if (_previousMaskShapeProperty != value)
                {
                    _previousMaskShapeProperty = value;
                }
            }
        }
        /// <summary>
        /// Baseline group placement; its position is the group offset added to shape positions when
        /// rotating the linked object, and the origin of the group delta.
        /// </summary>
        public MaskShapeProperty PreviousMaskGroupProperty
        {
            get
            {
                return _previousMaskGroupProperty;
            }
            set
            {
                if (_previousMaskGroupProperty != value)
                {
                    _previousMaskGroupProperty = value;
                }
            }
        }
        /// <summary>
        /// Baseline asset placement read from the 3D property; its size and rotation seed the
        /// recomputed asset values.
        /// </summary>
        public MaskShapeProperty PreviousMaskAssetProperty
        {
            get
            {
                return _previousMaskAssetProperty;
            }
            set
            {
                if (_previousMaskAssetProperty != value)
                {
                    _previousMaskAssetProperty = value;
                }
            }
        }
        /// <summary>
        /// Baseline linked-object placement, used as the starting point for both shape-driven and
        /// group-driven object updates.
        /// </summary>
        public MaskShapeProperty PreviousMaskObjectProperty
        {
            get
            {
                return _previousMaskObjectProperty;
            }
            set
            {
                if (_previousMaskObjectProperty != value)
                {
                    _previousMaskObjectProperty = value;
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Interpolates five 3D parameters at EffectPosition and converts them to a
        /// MaskShapeProperty; returns null when no 3D property exists.
        /// </summary>
        private MaskShapeProperty GetMaskShapeProeprty( int sizeXID,  int sizeYID,  int posXID,  int posYID,  int rotateID)
        {
            IOperatorProperty property3d = Get3DProeprty();
            if (property3d == null)
            {
                return null;
            }

            // Sizes default to 100 (full size) and position and rotation to 0 when a parameter has
            // no value.
            double sizeX = property3d.InterpolatePositions<double>(sizeXID, EffectPosition, 100d);
            double sizeY = property3d.InterpolatePositions<double>(sizeYID, EffectPosition, 100d);
            double posX = property3d.InterpolatePositions(posXID, EffectPosition, 0d);
            double posY = property3d.InterpolatePositions(posYID, EffectPosition, 0d);
            double rotate = property3d.InterpolatePositions(rotateID, EffectPosition, 0d);

            //3DProperty的数据是0-100
            return new MaskShapeProperty(posX / 100, posY / 100, sizeX / 100, sizeY / 100, rotate);
        }
        /// <summary>
        /// Returns the asset placement only when the asset panel resolves to a database object;
        /// otherwise null, so callers treat "no linked asset" and "no 3D property" the same way.
        /// </summary>
        public MaskShapeProperty GetMaskAssetProperty()
        {
            Guid guid = GetPanelSourceDbObjectGuid(PanelAssetType);
            if (guid == Guid.Empty)
            {
                 return null;
            }

            // Position and size are divided by 100 on the way out, so a stored SizeX of 50 becomes
            // 0.5; rotation stays in degrees.
            return GetMaskShapeProeprty(OperatorIDs.Mask3DParameterID_SizeX,
                OperatorIDs.Mask3DParameterID_sizeY,
                OperatorIDs.Mask3DParameterID_PositionX,
                OperatorIDs.Mask3DParameterID_PositionY,
                OperatorIDs.Mask3DParameterID_Rotate);
        }
        /// <summary>
        /// Same as GetMaskAssetProperty, but reads the shape-slot 3D parameter IDs and requires a
        /// clip in the shape-select panel.
        /// </summary>
        public MaskShapeProperty GetMaskObjectProperty()
        {
            Guid guid = GetPanelSourceDbObjectGuid(PanelShapeSelectType);
            if (guid == Guid.Empty)
            {
                return null;
            }

            return GetMaskShapeProeprty(OperatorIDs.Mask3DParameterID_ShapeSizeX,
                OperatorIDs.Mask3DParameterID_ShapeSizeY,
                OperatorIDs.Mask3DParameterID_ShapePositionX,
                OperatorIDs.Mask3DParameterID_ShapePositionY,
                OperatorIDs.Mask3DParameterID_ShapeRotate);
        }

        /// <summary>
        /// Walks panel source, then clip, then database object and record, returning Guid.Empty at
        /// the first missing link; Guid.Empty is the "not linked" signal used by the getters and
        /// IsMaskObjectLink.
        /// </summary>
        private Guid GetPanelSourceDbObjectGuid(int index)
        {
            IMaskPanelSource panelSource = GetMaskPanelSource(index);
            if (panelSource == null)
            {
                return Guid.Empty;
            }

            IBaseClip clip = panelSource.GetClip();
            if (clip == null)
            {
                return Guid.Empty;
            }

            IDbObject dbObject = SequenceHelper.GetClipDbObject(clip);
            if (dbObject == null || dbObject.Record == null)
            {
                return Guid.Empty;
            }

            return dbObject.Record.Guid;
        }

        #endregion

        #region ModifyLinkedAsset

        /// <summary>
        /// Builds an action that replaces the whole 3D property after the current shape was resized
        /// or rotated; returns false and leaves action untouched when nothing changed or
        /// preconditions fail.
        /// </summary>
        public bool GetModifyLinkAssetAction_Shape(MaskShapeProperty curMaskShapeProperty, ref OperatorInterpolationAction action, List<int> modifiedParameterIDs )
        {
            //非当前shape片段不做修改
            if (CurLinkAssetMode <= 0 || GetCurShapeIndex() != (CurLinkAssetMode - 1))
            {
                return false;
            }

            //3DParameter为空，不做修改，在UI层需要遮罩的情况下，初始化3DParameter，所以不会为空
            IOperatorProperty property3d = Get3DProeprty();
            if (property3d == null)
            {
                return false;
            }

            //修改3DParameter
            bool bUserModify = false;
            // First pass updates the asset parameters (isObject false); modifiedParameterIDs must
            // be non-null on this path because the keyframe-state step iterates it.
            IOperatorProperty property3d_Mod = Modify3DProeprty(property3d, PreviousMaskAssetProperty, curMaskShapeProperty, false, modifiedParameterIDs);

            if (property3d_Mod != null)
            {
                property3d = property3d_Mod;
                bUserModify = true;
            }

            if (IsMaskObjectLink)
            {
                // Second pass starts from the asset-updated property, so both changes end up in
                // one property object.
                property3d_Mod = Modify3DProeprty(property3d, PreviousMaskObjectProperty, curMaskShapeProperty, true);
                if (property3d_Mod != null)
                {
                    property3d = property3d_Mod;
                    bUserModify = true;
                }
            }
            

            if (!bUserModify)
            {
                return false;
            }

            // The action carries the modified property as a one-element array at point 0 with STEP
            // interpolation, setting the value without blending toward neighbouring keys.
            IOperatorProperty[] properties3d = new IOperatorProperty[] { property3d };
            
            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            action.ParameterID = OperatorIDs.MaskParameterID_3DProperty;

            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.Bytes_Ptr, properties3d), 0), null, InterpolationTypes.STEP, TimeInterpolation.NONE);

            return true;
        }

        /// <summary>
        /// Computes new asset or linked-object placement from how the shape changed relative to
        /// PreviousMaskShapeProperty; returns null on any missing input or zero resolution, which
        /// callers read as "no change".
        /// </summary>
        private IOperatorProperty Modify3DProeprty( IOperatorProperty property3d, MaskShapeProperty preMaskAssetProperty, MaskShapeProperty curMaskShapeProperty, bool isObject, List<int> modifiedParameterIDs = null)
        {
            if ( property3d == null ||
                 preMaskAssetProperty == null ||
                 curMaskShapeProperty == null ||
                 PreviousMaskShapeProperty == null)
            {
                return null;
            }
            
            //seq为空，不做修改
            if (_seq == null)
            {
                return null;
            }

            //基于sequence分辨率修改3DParameter
            double seqWid = 0;
            double seqHei = 0;
            // Both the sequence and the clip in the relevant panel must report a non-zero width
            // and height before anything is computed.
            if (!SequenceHelper.GetResolutionWidthAndHeight(_seq.As<IResolution>(), ref seqWid, ref seqHei))
            {
                return null;
            }
            if (seqWid == 0 || seqHei == 0)
            {
                return null;
            }

            //分辨率为0，不做修改
            IBaseClip curClip = (GetMaskPanelSource(isObject ? PanelShapeSelectType : PanelAssetType))?.GetClip();
            if (curClip == null)
            {
                return null;
            }
            double clipWid = 0;
            double clipHei = 0;
            if (!SequenceHelper.GetResolutionWidthAndHeight(curClip.As<IResolution>(), ref clipWid, ref clipHei))
            {
                return null;
            }
            if (clipWid == 0 || clipHei == 0)
            {
                return null;
            }

            //基于sequence修改asset的参数，需要修正
            const double c_checkErrorValue = 0.000001;

            //获取asset相对seq的缩放系数
            double rateWid = seqWid / clipWid;
            double rateHei = seqHei / clipHei;
            // Keeps the smaller of the two width and height ratios for both axes, as when fitting
            // a clip inside the sequence frame: a 1920x1080 sequence over a 3840x1080 clip gives
            // 0.5 and 1, so both become 0.5.
            if (rateWid > rateHei)
            {
                rateWid = rateHei;
            }
            else
            {
                rateHei = rateWid;
            }
            clipWid = clipWid * rateWid;
            clipHei = clipHei * rateHei;

            //获取修改后的size
            double scaleX = preMaskAssetProperty.SizeX * (curMaskShapeProperty.SizeX / PreviousMaskShapeProperty.SizeX) * 100;
            double scaleY = preMaskAssetProperty.SizeY * (curMaskShapeProperty.SizeY / PreviousMaskShapeProperty.SizeY) * 100;

            //获取修改后旋转
            double rotateZ = preMaskAssetProperty.Rotate + (curMaskShapeProperty.Rotate - PreviousMaskShapeProperty.Rotate);
            double radians = (PreviousMaskShapeProperty.Rotate - curMaskShapeProperty.Rotate) / 180.0 * Math.PI;

            //将角度调整到-720和720之间
            while (rotateZ > 360 * 2)
            {
                rotateZ -= 360;
            }
            while (rotateZ < -(360 * 2))
            {
                rotateZ += 360;
            }

            double posX, posY;

            List<int> assetNeedUpdateParamIDArray = new List<int>();
            // Asset path: rotation and position stay as stored, and only size IDs whose keyframing
            // or value requires it are queued for update.
            if (isObject == false)
            {
                //修改asset需要将rotate传回
                rotateZ = preMaskAssetProperty.Rotate;

                //线比例换算 获取修改后的position,不修改position
                posX = preMaskAssetProperty.PositionX;
                posY = preMaskAssetProperty.PositionY;

                //更新CKF的状态，抛出需要参与修改的参数
                property3d = Modify3DProeprtyAssetKeyframeState(property3d, modifiedParameterIDs, ref assetNeedUpdateParamIDArray);

                //抛出需要修改的参数
                if (Math.Abs(scaleX - preMaskAssetProperty.SizeX) > c_checkErrorValue && !assetNeedUpdateParamIDArray.Contains(OperatorIDs.Mask3DParameterID_SizeX))
                {
                    //在先前没有包含的情况下增加
                    assetNeedUpdateParamIDArray.Add(OperatorIDs.Mask3DParameterID_SizeX);
                }
                if (Math.Abs(scaleY - preMaskAssetProperty.SizeY) > c_checkErrorValue && !assetNeedUpdateParamIDArray.Contains(OperatorIDs.Mask3DParameterID_sizeY))
                {
                    //在先前没有包含的情况下增加
                    assetNeedUpdateParamIDArray.Add(OperatorIDs.Mask3DParameterID_sizeY);
                }
            }
            else
            {
                //修改SHAPE需要将对应的参数设置到修改列表中
                assetNeedUpdateParamIDArray.Add(OperatorIDs.Mask3DParameterID_ShapePositionX);
                assetNeedUpdateParamIDArray.Add(OperatorIDs.Mask3DParameterID_ShapePositionY);
                assetNeedUpdateParamIDArray.Add(OperatorIDs.Mask3DParameterID_ShapeSizeX);
                assetNeedUpdateParamIDArray.Add(OperatorIDs.Mask3DParameterID_ShapeSizeY);
                assetNeedUpdateParamIDArray.Add(OperatorIDs.Mask3DParameterID_ShapeRotate);

                //旋转pos
                double ptX = preMaskAssetProperty.PositionX * seqWid;
                double ptY = preMaskAssetProperty.PositionY * seqHei;

                double assetX = (PreviousMaskShapeProperty.PositionX + PreviousMaskGroupProperty.PositionX) * seqWid;
                double assetY = (PreviousMaskShapeProperty.PositionY + PreviousMaskGroupProperty.PositionY) * seqHei;

                ptX -= assetX;
                ptY -= assetY;

                // Scales the offset by the shape's size ratio, so an object 100 px right of the
                // pivot ends up 200 px right when the shape doubles in width.
                ptX = ptX * (curMaskShapeProperty.SizeX / PreviousMaskShapeProperty.SizeX);
                ptY = ptY * (curMaskShapeProperty.SizeY / PreviousMaskShapeProperty.SizeY);

                // Standard 2D rotation by radians; with a 90 degree shape turn, radians is -pi/2
                // and offset (100, 0) becomes about (0, -100).
                double resultX = Math.Cos(radians) * ptX - Math.Sin(radians) * ptY;
                double resultY = Math.Cos(radians) * ptY + Math.Sin(radians) * ptX;
                
                //修改pos的值
                posX = (resultX / seqWid + curMaskShapeProperty.PositionX + PreviousMaskGroupProperty.PositionX) * 100;
                posY = (resultY / seqHei + curMaskShapeProperty.PositionY + PreviousMaskGroupProperty.PositionY) * 100;
            }

            IOperatorProperty property3d_Modifed = GetModified3DProperty_Link(property3d, assetNeedUpdateParamIDArray,  posX, posY, scaleX, scaleY, rotateZ, isObject);

            return property3d_Modifed;
        }

        /// <summary>
        /// Mirrors keyframing from the shape onto the asset for size: for each modified shape SizeX
        /// or SizeY whose shape parameter is keyframed, queues the matching 3D size ID in
        /// lstAssetParamID and, if the 3D parameter is not yet keyframed, enables keyframes on it.
        /// </summary>
        private IOperatorProperty Modify3DProeprtyAssetKeyframeState( IOperatorProperty property3d, List<int> modifiedParameterIDs, ref List<int> lstAssetParamID )
        {
            List<int> enableKeyframeArray = new List<int>();
            // The shape is chosen by CurLinkAssetMode minus one, matching the gate in
            // GetModifyLinkAssetAction_Shape.
            IOperatorProperty curShapeProperty = GetShapeProperty(GetCurAreaProperty(), (CurLinkAssetMode - 1));

            //sizeX sizeY
            for (int index = 0; index < modifiedParameterIDs.Count; index++)
            {
                if (modifiedParameterIDs[index] == OperatorIDs.MaskGraphCommonID_SizeX)
                {
                    if (curShapeProperty.GetParameter(OperatorIDs.MaskGraphCommonID_SizeX).KeyframesEnabled)
                    {
                        if (!property3d.GetParameter(OperatorIDs.Mask3DParameterID_SizeX).KeyframesEnabled)
                        {
                            enableKeyframeArray.Add(OperatorIDs.Mask3DParameterID_SizeX);
                        }
                        lstAssetParamID.Add(OperatorIDs.Mask3DParameterID_SizeX);
                    }
                    // Each ID is matched once per entry, and any ID other than the two size IDs is
                    // skipped.
                    continue;
                }
                if (modifiedParameterIDs[index] == OperatorIDs.MaskGraphCommonID_SizeY)
                {
                    if (curShapeProperty.GetParameter(OperatorIDs.MaskGraphCommonID_SizeY).KeyframesEnabled)
                    {
                        if (!property3d.GetParameter(OperatorIDs.Mask3DParameterID_sizeY).KeyframesEnabled)
                        {
                            enableKeyframeArray.Add(OperatorIDs.Mask3DParameterID_sizeY);
                        }
                        lstAssetParamID.Add(OperatorIDs.Mask3DParameterID_sizeY);
                    }
                    continue;
                }
            }

            // Enabling keyframes goes through the operator helper at EffectPosition with absolute
            // time, producing the property returned to the caller.
            if (enableKeyframeArray.Count > 0)
            {
                var phelper = PublicInterface.Get<IOperatorPropertyHelper>();
                property3d = phelper.ModifyOperator(property3d, OperatorParameterAction.EnableKeyframes, enableKeyframeArray.ToArray(), EffectPosition, ParameterPointTimeTypes.PARAMETER_POINT_TIME_ABSOLUTE);
            }

            return property3d;
        }

        /// <summary>
        /// Builds an action that moves the linked object when the mask group moves; it needs the
        /// group and asset baselines and only acts while IsMaskObjectLink is true.
        /// </summary>
        public bool GetModifiedLinkAssetAction_Group(MaskShapeProperty curMaskGroupProerpty, ref OperatorInterpolationAction action)
        {
            if (curMaskGroupProerpty == null)
            {
                return false;
            }

            if (PreviousMaskGroupProperty == null ||
                PreviousMaskAssetProperty == null ||
                curMaskGroupProerpty == null)
            {
                return false;
            }

            //3DParameter为空，不做修改
            IOperatorProperty property3d = Get3DProeprty();
            if (property3d == null)
            {
                return false;
            }


            //修改3DParameter
            bool bUserModify = false;
            // Group moves only change the linked object, never the asset parameters.
            if (IsMaskObjectLink)
            {
                IOperatorProperty property3d_Mod = Modify3DProeprty_Group(property3d, PreviousMaskObjectProperty, curMaskGroupProerpty, true);

                if (property3d_Mod != null)
                {
                    property3d = property3d_Mod;
                    bUserModify = true;
                }
            }

            if (!bUserModify)
            {
                return false;
            }
            // Packaged the same way as the shape action: one property in an array, point 0, STEP
            // interpolation.
            IOperatorProperty[] properties3d = new IOperatorProperty[] { property3d };

            action = new OperatorInterpolationAction();
            action.type = OperatorInterpolationActionType.SetValueAndInterpolation;
            action.ParameterID = OperatorIDs.MaskParameterID_3DProperty;

            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<IOperatorProperty[]>(ParameterType.Bytes_Ptr, properties3d), 0), null, InterpolationTypes.STEP, TimeInterpolation.NONE);

            return true;
        }

        /// <summary>
        /// Shifts the object by the group's position delta and returns it to the 0-100 range:
        /// object 0.3 with the group moving from 0.1 to 0.2 gives (0.3 + 0.2 - 0.1) * 100 = 40.
        /// </summary>
        private IOperatorProperty Modify3DProeprty_Group( IOperatorProperty property3d, MaskShapeProperty preMaskAssetProperty, MaskShapeProperty curMaskGroupProerpty, bool isObject)
        {
            if (property3d == null)
            {
                return null;
            }

            double assetPosX = preMaskAssetProperty.PositionX;
            double assetPosY = preMaskAssetProperty.PositionY;

            double resultX = (assetPosX + curMaskGroupProerpty.PositionX - PreviousMaskGroupProperty.PositionX) *100;
            double resultY = (assetPosY + curMaskGroupProerpty.PositionY - PreviousMaskGroupProperty.PositionY) * 100;

            // Passes double.MaxValue for both sizes and the rotation, and only the computed
            // position.
            return GetModified3DProperty(property3d, resultX, resultY, double.MaxValue, double.MaxValue, double.MaxValue, isObject);
        }

        #endregion

        #region Face Datas

        /// <summary>
        /// 脸部跟踪模式标记
        /// </summary>
        public bool IsFaceToolVis
        {
            // Turning face mode on or off also raises IsNoParameterVis, since that property
            // depends on this flag.
            get
            {
                return _isFaceToolVis;
            }
            set
            {
                if (_isFaceToolVis != value)
                {
                    _isFaceToolVis = value;
                    OnPropertyChanged("IsFaceToolVis");
                    OnPropertyChanged("IsNoParameterVis");
                }
            }
        }

		/// <summary>
		/// 脸部跟踪模式中的RadiusPanel的显示内容
		/// </summary>
        public double FaceRadius
		{
            // Each face property below raises its change notification only when the value actually
            // changes, so repeated writes of the same value cause no UI refresh.
            get
            {
                return _faceRadius;
            }
            set
            {
                if (_faceRadius != value)
                {
                    _faceRadius = value;
                    OnPropertyChanged("FaceRadius");
                }
            }
        }
        public int FaceRadiusRectWid
		{
            get
            {
                return _faceRadiusRectWid;
            }
            set
            {
                if (_faceRadiusRectWid != value)
                {
                    _faceRadiusRectWid = value;
                    OnPropertyChanged("FaceRadiusRectWid");
                }
            }
        }
        public double FaceTolerance
		{
            get
            {
                return _faceTolerance;
            }
            set
            {
                if (_faceTolerance != value)
                {
                    _faceTolerance = value;
                    OnPropertyChanged("FaceTolerance");
                }
            }
        }
        public int FaceToleranceRectWid
		{
            get
            {
                return _faceToleranceRectWid;
            }
            set
            {
                if (_faceToleranceRectWid != value)
                {
                    _faceToleranceRectWid = value;
                    OnPropertyChanged("FaceToleranceRectWid");
                }
            }
        }
        public bool IsFaceEffectVis
		{
            get
            {
                return _isFaceEffectVis;
            }
            set
            {
                if (_isFaceEffectVis != value)
                {
                    _isFaceEffectVis = value;
                    OnPropertyChanged("IsFaceEffectVis");
                }
            }
        }
        public bool IsFaceSmartEdge
        {
            get
            {
                return _isFaceSmartEdge;
            }
            set
            {
                if (_isFaceSmartEdge != value)
                {
                    _isFaceSmartEdge = value;
                    OnPropertyChanged("IsSmartEdge");
                }
            }
        }
        /// <summary>
        /// Derived from FaceToolType, so it has no setter; the FaceToolType setter raises its
        /// notification.
        /// </summary>
        public bool IsFaceBrushTool
        {
            get
            {
                return _faceToolType == MaskShapeToolType.Brush;
            }
        }
        public MaskShapeToolType FaceToolType
        {
            get
            {
                return _faceToolType;
            }
            set
            {
                if (_faceToolType != value)
                {
                    _faceToolType = value;
                    OnPropertyChanged("FaceToolType");
                    OnPropertyChanged("IsFaceBrushTool");
                }
            }
        }

        /// <summary>
        /// Maps a timeline time into source time using the extended ranges from
        /// GetVideoTrackAndClip: TlRecIn 90, TlMarkIn 20 and timeline 100 give 30.
        /// </summary>
        public MTime GetPosInClip(MTime posInTimeline)
        {
            return posInTimeline - TlRecIn + TlMarkIn;
        }

        /// <summary>
        /// Offset from the extended clip start only, without the source mark-in: timeline 100 with
        /// TlRecIn 90 gives 10.
        /// </summary>
        public MTime GetPosInClipRel(MTime posInTimeline)
        {
            return posInTimeline - TlRecIn;
        }

        /// <summary>
        /// True when the shape panel's clip exists, the asset panel is empty or holds the same
        /// database object, a link mode is set, and none of the linked position, size or rotation
        /// parameters is keyframed.
        /// </summary>
        public bool IsMaskObjectLink
        {
            get
            {
                Guid guidShape = GetPanelSourceDbObjectGuid(PanelShapeSelectType);
                if (guidShape == Guid.Empty)
                {
                    return false;
                }

                Guid guidAsset = GetPanelSourceDbObjectGuid(PanelAssetType);
                if (guidAsset != Guid.Empty && guidShape != guidAsset)
                {
                    return false;
                }

                if (CurLinkAssetMode == -1)
                {
                    return false;
                }

                IOperatorProperty operatorProperty = null;
                List<int> parameterIDArray = new List<int>();

                // Mode 0 links the whole area, where only position matters; any higher mode links
                // shape mode minus one and also checks size and rotation.
                if (CurLinkAssetMode == 0)
                {
                    operatorProperty = GetCurAreaProperty();
                    parameterIDArray.AddRange(new int[]
                    {
                        OperatorIDs.MaskGraphCommonID_PositionX,
                        OperatorIDs.MaskGraphCommonID_PositionY
                    });
                }
                else
                {
                    operatorProperty = GetShapeProperty(GetCurAreaProperty(), CurLinkAssetMode - 1);
                    parameterIDArray.AddRange(new int[]
                    {
                        OperatorIDs.MaskGraphCommonID_PositionX,
                        OperatorIDs.MaskGraphCommonID_PositionY,
                        OperatorIDs.MaskGraphCommonID_SizeX,
                        OperatorIDs.MaskGraphCommonID_SizeY,
                        OperatorIDs.MaskGraphCommonID_Rotate
                    });
                }

                if (operatorProperty == null)
                {
                    return false;
                }
                // Any keyframed parameter breaks the link, since a single static offset could not
                // follow animated values.
                foreach (int paramId in parameterIDArray)
                {
                    IParameter parameter = operatorProperty.GetParameter(paramId);
                    if (parameter != null && parameter.KeyframesEnabled)
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        #region TimlineInfo
        /// <summary>
        /// Extended timeline and source ranges of the last clip examined by GetVideoTrackAndClip,
        /// widened by the clip's overlaps; GetPosInClip and the sample methods read them.
        /// </summary>
        public MTime TlRecIn { get; set; }

        public MTime TlRecOut { get; set; }

        public MTime TlMarkIn { get; set; }

        public MTime TlMarkOut { get; set; }

        #endregion

        #endregion
        //=============IMediaEditor-------------------
        #region IMediaEditorKeyframeMunipulatorContorl

        public bool GetVideoTrackAndClip(out ITrack track, out IBaseClip clip)
        {
            // On a false return, track and clip may still hold the last examined values rather
            // than null.
            track = null;
            clip = null;

            IDocumentManager docManager = PublicInterface.Get<IDocumentManager>();
            IDocument document = docManager.GetDocument(Document.DocumentId);
            IObjectSnapshot obj = document.GetObject(Sequence.ObjectId);
            var seq = obj?.As<ISequence>();

            // Avoid null
            if (seq == null)
                return false;

            uint packetSourceTrackIndex;
            uint packetSourceClipIndex;
            // Scanning starts at the selected track, so tracks below it are never considered.
            GetSelectedTrackIndexAndClipIndex(out packetSourceTrackIndex, out packetSourceClipIndex);

            // Look for at most one track at a time, then process it before moving on to the next one.
            for (uint i = packetSourceTrackIndex; i < seq.GetTrackCount(); ++i)
            {
                track = seq.GetTrack(i);
                if (track.GetTrackType() != TrackType.Normal)
                    continue;

                for (uint clipIndex = 0; clipIndex < track.GetClipCount(); ++clipIndex)
                {
                    // Get the new clip
                    clip = track.GetClip(clipIndex);

                    MTime overlapIn = track.GetOverlapIn(clipIndex);
                    MTime overlapOut = track.GetOverlapOut(clipIndex);

                    // Get the mark amounts, extended by the overlaps.
                    var markInPos = track.GetMarkIn(clipIndex);
                    var markOutPos = track.GetMarkOut(clipIndex);
                    // Widens the clip's ranges by its overlaps: rec-in 100, duration 50,
                    // overlap-in 10 and overlap-out 5 give a timeline range of 90 to 155.
                    TlMarkIn = markInPos - overlapIn;
                    TlMarkOut = markOutPos + overlapOut;

                    // Check to see if the clip currently occupies the current timeline position.
                    var tlRecIn = track.GetRecIn(clipIndex);
                    var tlRecOut = track.GetRecIn(clipIndex) + track.GetDuration(clipIndex);
                    TlRecIn = tlRecIn - overlapIn;
                    TlRecOut = tlRecOut + overlapOut;

                    // Computes the same widened range for the selected clip, so a match requires
                    // Position to lie inside both ranges.
                    var track_t = seq.GetTrack(packetSourceTrackIndex); ;
                    var packetRecIn_t = track_t.GetOverlapIn(packetSourceClipIndex);
                    var packetRecOut_t = track_t.GetOverlapOut(packetSourceClipIndex);
                    var tlRecIn_t = track_t.GetRecIn(packetSourceClipIndex);
                    var tlRecOut_t = track_t.GetRecIn(packetSourceClipIndex) + track_t.GetDuration(packetSourceClipIndex);
                    var pacRecIn = tlRecIn_t - packetRecIn_t;
                    var pacRecOut = tlRecOut_t + packetRecOut_t;

                    // Ranges are half-open: with the 90 to 155 example, Position 90 matches and
                    // 155 does not.
                    if (TlRecIn <= Position && Position < TlRecOut && pacRecIn <= Position && Position < pacRecOut)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        #endregion

        /// <summary>
        /// 获取sample
        /// </summary>
        /// <param name="_M_Player"></param>
        /// <param name="dispatcher"></param>
        /// <param name="clip"></param>
        /// <returns></returns>
        public InlaySample GetSample(IBasePlayerModel _M_Player, System.Windows.Threading.Dispatcher dispatcher, IBaseClip clip)
        {
            // Forces full-quality CPU display in editing mode before seeking so a readable frame
            // can be pulled from the player window.
            _M_Player.ForceCPUDisplay = true;
            _M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
            _M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Editing;
            _M_Player.ForceDisplayQuality = RTDisplayQuality.DQ_Full;

            // SetClip runs through the dispatcher synchronously, so the clip is in place before
            // the seek that follows.
            dispatcher.Invoke(() =>
            {
                _M_Player.SetClip(clip);
            });
            // Seeks to Position translated into source time, which relies on the Tl* values
            // already being set.
            _M_Player.Player.Seek(GetPosInClip(this.Position), false, CutEditEffect.None, true);

            //获取sample
            InlaySample sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            DateTime dt = DateTime.Now;
            // Polls without pause for up to five seconds; the result is null if no frame appeared
            // by then, so callers must check it.
            while (sample == null)
            {
                sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
                if (DateTime.Now - dt > new TimeSpan(0, 0, 5))
                {
                    break;
                }
            }

            return sample;
        }
        /// <summary>
        /// 获取sample
        /// </summary>
        /// <param name="_M_Player"></param>
        /// <param name="clip"></param>
        /// <returns></returns>
        public InlaySample GetSample(IBasePlayerModel _M_Player, IBaseClip clip)
        {
            // Unlike the other overload, this one does not call SetClip and seeks whatever clip
            // the player already holds.
            _M_Player.ForceCPUDisplay = true;
            _M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
            _M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Editing;
            _M_Player.ForceDisplayQuality = RTDisplayQuality.DQ_Full;

            _M_Player.Player.Seek(GetPosInClip(this.Position), false, CutEditEffect.None, true);

            //获取sample
            InlaySample sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
            DateTime dt = DateTime.Now;
            while (sample == null)
            {
                sample = InlayConnector.GetCurrentMediaSample(_M_Player.hWnd);
                if (DateTime.Now - dt > new TimeSpan(0, 0, 5))
                {
                    break;
                }
            }

            return sample;
        }

        /// <summary>
        /// 将sample转rgba
        /// </summary>
        /// <param name="sample"></param>
        /// <returns></returns>
        public byte[] ConvertSampleToRGBA(InlaySample sample)
        {
            // Copies the sample into a bitmap of the same size, releases the sample and returns
            // width times height times 4 bytes; a 1920x1080 frame yields 8,294,400 bytes.
            uint wid = sample.GetWidth();
            uint hei = sample.GetHeight();
            IopBitmap mptBmp = new IopBitmap((int)wid, (int)hei, false);

            // Read the sample into the bitmap
            sample.ReadBuffer(mptBmp.RawData, mptBmp.Width, mptBmp.Height, mptBmp.Stride);
            // The sample is released here, so callers must not use it after this call.
            sample.Release();

            byte[] bitmapBytes = new byte[mptBmp.Height * mptBmp.Width * 4];
            // The copy runs before Dispose so the raw buffer is still valid while it is read.
            Marshal.Copy(mptBmp.RawData, bitmapBytes, 0, mptBmp.Height * mptBmp.Width * 4);

            mptBmp.Dispose();

            return bitmapBytes;
        }

        /// <summary>
        /// 创建StaticSource
        /// </summary>
        /// <param name="data"></param>
        public void SetStaticSource(Guid id, byte[] data)
        {
            // Does nothing without data or a command sequence to execute on.
            if (data == null || TimelineModel == null || TimelineModel.CommandSequence == null)
            {
                return;
            }

            // Encodes every byte as two uppercase hex digits, so {0x0A, 0xFF} becomes "0AFF" and
            // the string is twice the data length.
            int sz = data.Length;
            StringBuilder sb = new StringBuilder(sz * 2);
            for (int i = 0; i < sz; ++i)
            {
                string s = string.Format("{0:X2}", data[i]);
                sb.Append(s);
            }
            string hex = sb.ToString();

            // The add command targets this model's track and clip, runs as a sub-command in
            // Replace mode on the current sequence, and executes through the timeline's command
            // sequence.
            var reg = PublicInterface.Get<ICommandRegistry>();
            var command = reg.CreateCommand<ISequenceAddStaticSource>();
            command.ID = id;
            command.Data = hex;
            command.TrackIndex = TrackIndex;
            command.ClipIndex = ClipIndex;
            command.SubCommand = true;

            command.SetSequence(Sequence.ObjectId);
            command.SetEditMode(SequenceEditMode.Replace);

            TimelineModel.CommandSequence.Execute(command);
        }

        /// <summary>
        /// 删除StaticSource
        /// </summary>
        public void DeleteStaticSource(Guid id)
        {
            // Built like SetStaticSource but carries only the ID to remove.
            if (TimelineModel == null || TimelineModel.CommandSequence == null)
            {
                return;
            }

            var reg = PublicInterface.Get<ICommandRegistry>();
            var command = reg.CreateCommand<ISequenceDeleteStaticSource>();
            command.ID = id;
            command.TrackIndex = TrackIndex;
            command.ClipIndex = ClipIndex;
            command.SubCommand = true;

            command.SetSequence(Sequence.ObjectId);
            command.SetEditMode(SequenceEditMode.Replace);

            TimelineModel.CommandSequence.Execute(command);
        }

        /// <summary>
        /// 删除人脸关键帧数据
        /// </summary>
        /// <param name="start"></param>
        /// <param name="duration"></param>
        public void DeleteFaceKeyframes(double start, double duration)
        {
            // Without a subscriber nothing changes, because the new asset ID could not be handed
            // back to whoever holds the old one.
            if (ChangedFacePathGuidEvent == null)
            {
                return;
            }

            IOperatorProperty curShapeProperty = GetShapeProperty(GetCurAreaProperty(), GetCurShapeIndex());
            Guid curAssetId = Guid.Empty;
            // Reads the current shape's face entries and, through the ref argument, the ID of the
            // static source they came from.
            List<MontionFaceInfo> faceInfos = GetShapeFaceInfos(curShapeProperty, ref curAssetId);

            if (faceInfos == null || faceInfos.Count == 0)
                return;

            int i = 0;
            while (i < faceInfos.Count)
            {
                // Removes entries with Time above start + 0.001 and below start + duration +
                // 0.001: with start 1 and duration 2, times 1.0 and 3.5 stay while 1.5 and 3.0 go.
                if ((faceInfos[i].Time - start) > 0.001 && (faceInfos[i].Time - (start + duration)) < 0.001)
                {
                    faceInfos.RemoveAt(i);
                    // The index is not advanced after a removal, because the next entry has
                    // shifted into position i.
                    continue;
                }
                ++i;
            }

            // The remaining entries are serialized with FrameLength for storage as a new static
            // source.
            byte[] dataBytes = GraphFaceHelper.ConvertMontionFaceInfosToArray(faceInfos, FrameLength);

            //创建新的id
            Guid newAssetId = Guid.NewGuid();
            //先删除再创建
            DeleteStaticSource(curAssetId);
            SetStaticSource(newAssetId, dataBytes);
            ChangedFacePathGuidEvent(newAssetId);
        }

        /// <summary>
        /// Raised by DeleteFaceKeyframes with the ID of the replacement static source after each
        /// rewrite.
        /// </summary>
        public event ChangedFacePathGuidHandler ChangedFacePathGuidEvent;
    }
}
