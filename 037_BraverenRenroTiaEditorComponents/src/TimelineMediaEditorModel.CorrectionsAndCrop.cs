/*
 * Holds the corrections and crop parts of the timeline clip editor model. CurEditCorrections, the
 * correction type chosen for the current clip, picks the operator ID, the effect collection and
 * the index lookup. RebuildEffectEditor_Corrections uses them to load the matching effect into
 * CurrentEffectModel. Straighten, red-eye and snapshot-cropping state lives in fields that the UI
 * binds through notifying properties. Parameter edits reach the effect only as keyframe actions
 * wrapped in one interpolation command run through CommandSequence.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Media;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        #region Corrections

        /// <summary>
        /// Maps the current correction type to the operator ID its effect carries. Crop and
        /// Straighten both map to the Image2d operator. None, Snipping and any unlisted type fall
        /// to default(OperatorId), which matches no real effect in practice.
        /// </summary>
        private OperatorId GetCurCorrectionID()
        {
            switch(CurEditCorrections)
            {
                case CorrectionsType.LensCorrection:return lensCorrectionID;
                case CorrectionsType.Enhance_Video: return enhanceID;
                case CorrectionsType.Stabilize: return stabilizeID;
                case CorrectionsType.Adjustments_Video: return m_AdjustmentsID;

                case CorrectionsType.Equalize: return equalizerID;
                case CorrectionsType.Compressor: return compressorID;
                case CorrectionsType.Expander: return expanderID;
                case CorrectionsType.DeEsser: return deEsserID;
                case CorrectionsType.NoiseReduction: return denoiseID;
                case CorrectionsType.PitchScaling: return pitchScalingID;
                case CorrectionsType.Adjustments_Audio: return m_AudioAdjustmentsID;

                case CorrectionsType.Crop: return ImageOperator.Image2dID;
                case CorrectionsType.Straighten: return ImageOperator.Image2dID;
                case CorrectionsType.RedEye: return ImageOperator.RedEyeID;
                    
                case CorrectionsType.Rotate: return rotateID;
                default: return default(OperatorId);
            }

        }

        /// <summary>
        /// Picks which of the three effect collections holds the current type's effect. Callers
        /// must index the same collection the index lookup used: Corrections for
        /// GetIndex_Correction types and PropertyOverrides for the two Adjustments types. A null
        /// result makes the lookups below report nothing found.
        /// </summary>
        private IEffectCollection GetCurCorrectionColloction()
        {
            switch (CurEditCorrections)
            {
                case CorrectionsType.Enhance_Video:
                case CorrectionsType.Stabilize:
                case CorrectionsType.LensCorrection:
                case CorrectionsType.Equalize:
                case CorrectionsType.Compressor:
                case CorrectionsType.Expander:
                case CorrectionsType.DeEsser:
                case CorrectionsType.NoiseReduction:
                case CorrectionsType.PitchScaling:
                case CorrectionsType.Crop:
                case CorrectionsType.Straighten:
                case CorrectionsType.RedEye:
                    // Crop shares the Image2d operator with Straighten, so its effect and index
                    // both come from the corrections.
                    return _effects.Corrections;
                case CorrectionsType.Adjustments_Video:
                case CorrectionsType.Adjustments_Audio:
                    return _effects.PropertyOverrides;

                case CorrectionsType.Rotate:
                    return _effects.Effects;

                default: return null;
            }
        }

        /// <summary>
        /// Returns the first effect whose operator property ID equals id, by linear scan. The
        /// result is null when the collection is null or has no match.
        /// </summary>
        private IEffect GetCurrentCorrectionsEffect(OperatorId id, IEffectCollection collection)
        {
            if(collection == null)
            {
                return null;
            }


            foreach (var iE in collection)
            {
                IOperatorProperty op = iE.GetProperty(iE.Categories);
                if (op.ID == id)
                {
                    return iE;
                }

            }

            return null;
        }
        /// <summary>
        /// Reloads the effect editor for the correction type and list entry that are now selected,
        /// then refreshes the effect stack and per-type UI state. This runs while
        /// LastEditCorrections still holds the previous type, so the steps that compare the two
        /// must stay before the update at the end.
        /// </summary>
        protected void RebuildEffectEditor_Corrections()
        {
            if (CurrentEffectModel == null)
            {
                return;
            }

            bool doSelect = false;

            IEffectCollection collection = GetCurCorrectionColloction();

            // A selection index outside FxCorrections clears the editor with a null effect but
            // still falls through to RefreshFxStack and the type bookkeeping below.
            if (SelectedCorrectionsIdx >= FxCorrections.Count || SelectedCorrectionsIdx < 0)
            {
                EditEffect(null, CurrentEffectModel, doSelect, false);
            }
            else
            {
                int effectIndex = -1;

                // Both Adjustments types look up their index in the property overrides.
                // The other types use the corrections index. Rotate and None leave effectIndex at
                // -1, which returns early below.
                switch (CurEditCorrections)
                {
                    case CorrectionsType.Enhance_Video:
                    case CorrectionsType.Stabilize:
                    case CorrectionsType.LensCorrection:
                    case CorrectionsType.Equalize:
                    case CorrectionsType.Compressor:
                    case CorrectionsType.Expander:
                    case CorrectionsType.DeEsser:
                    case CorrectionsType.NoiseReduction:
                    case CorrectionsType.PitchScaling:
                    case CorrectionsType.Crop:
                        effectIndex = _effects.GetIndex_Correction(_effectCategories, FxCorrections[SelectedCorrectionsIdx].EffectId);
                        break;
                    case CorrectionsType.RedEye:
                        effectIndex = _effects.GetIndex_Correction(_effectCategories, FxCorrections[SelectedCorrectionsIdx].EffectId);
                        // Red-eye and Straighten also reload their canvas state from the effect's
                        // stored parameters before the editor opens, so the overlays match the
                        // saved values.
                        InitRedEyeRects();
                        break;
                    case CorrectionsType.Straighten:
                        effectIndex = _effects.GetIndex_Correction(_effectCategories, FxCorrections[SelectedCorrectionsIdx].EffectId);
                        InitStraightenAngle();
                        break;
                    case CorrectionsType.Adjustments_Video:
                    case CorrectionsType.Adjustments_Audio:
                        effectIndex = _effects.GetIndex_PropertyOverrides(_effectCategories, FxCorrections[SelectedCorrectionsIdx].EffectId);
                        break;
                }

                // Returning here skips RefreshFxStack and leaves LastEditCorrections unchanged, so
                // the next rebuild still sees the old type as the last one.
                if (effectIndex < 0)
                {
                    return;
                }

                EditEffect(collection[effectIndex], CurrentEffectModel, doSelect, false);


                // The noise profile UI is refreshed both when entering and when leaving
                // NoiseReduction. For that reason the old LastEditCorrections value is read here,
                // before it is overwritten below.
                if (LastEditCorrections == CorrectionsType.NoiseReduction || CurEditCorrections == CorrectionsType.NoiseReduction)
                {
                    CurrentEffectModel.NoiseProfileModel.UpdateUIProperty();
                }
            }

            RefreshFxStack(FxCorrections, CurrentEffectModel);

            // Each switch to a different correction type turns the red-eye canvas tooltip back on.
            if (LastEditCorrections != CurEditCorrections)
            {
                IsRedEyeCanvasToolTipEnable = true;
                LastEditCorrections = CurEditCorrections;
            }

            if (CurrentEffectModel != null)
            {
                CurrentEffectModel.NotifyUpdateCorrectionPreset();
            }
        }

        /// <summary>
        /// Chooses the correction button set from the source category. For video, a Still clip gets
        /// Picture and any other clip type gets Video, while a source that is not an IBaseClip gets
        /// None. Audio gets Audio, and every other category gets None.
        /// </summary>
        public CorrectionButtonType GetCorrectionButtonType()
        {

            if (this.EffectCategories == SourceCategories.Video)
            {

                var clip = _source?.As<IBaseClip>();
                if (clip == null)
                {
                    return CorrectionButtonType.None;
                }
                var objectType = clip.ObjectType;

                if (objectType == ObjectType.Still)
                {
                    return CorrectionButtonType.Picture;
                }
                else
                {

                    return CorrectionButtonType.Video;
                }

            }
            else if (this.EffectCategories == SourceCategories.Audio)
            {
                return CorrectionButtonType.Audio;
            }
            return CorrectionButtonType.None;
        }

        /// <summary>
        /// Restores the correction type last used for the clip being edited, keyed by _curEditID. A
        /// null ID or an unknown ID resets it to None. The button set is then re-notified because
        /// it depends on the type.
        /// </summary>
        private void InitCorrections()
        {
            if (_curEditID != null && _clipEditCorrectionsDictionary.ContainsKey(_curEditID))
            {
                CurEditCorrections = _clipEditCorrectionsDictionary[_curEditID];
            }
            else
            {
                CurEditCorrections = CorrectionsType.None;
            }
            OnPropertyChanged("CurCorrectionButtons");
        }

        /// <summary>
        /// Wraps a batch of keyframe actions for one effect into a single interpolation command and
        /// executes it. Keys snap within one frame length, and the command gets the operator's
        /// duration. With simulate set, the command's Simulate flag is on. An effect without an
        /// operator property is ignored.
        /// </summary>
        private void OnParameterChanged(IEffect iE, List<OperatorInterpolationAction> actions, bool simulate = false)
        {
            IOperatorProperty op = iE.GetProperty(iE.Categories);

            if (op == null)
            {
                return;
            }
            IEffectInterpolationCommand cmd = _cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
            cmd.EffectId = iE.ObjectId;
            cmd.SetActions(actions.ToArray());
            cmd.KeySnapTolerance = ((MTime)FrameLength);
            cmd.Simulate = simulate;
            cmd.EffectDuration = op.Duration;
            CommandSequence.Execute(cmd);

        }

        /// <summary>
        /// Reads a parameter's value interpolated at time 0, casting by its declared type. With
        /// keyframes, only the value at the start is seen. A null parameter, or a type other than
        /// Integer or Double, yields 0.0.
        /// </summary>
        double GetParameterValue(IParameter par)
        {
            if(par == null)
            {
                return 0.0;
            }
            double value = 0.0;
            if (par.ValueType == ParameterType.Integer)
            {
                value = ((TypedParameterValue<int>)par.InterpolatedValue((MTime)0.0)).Value;
            }
            else if (par.ValueType == ParameterType.Double)
            {
                value = ((TypedParameterValue<double>)par.InterpolatedValue((MTime)0.0)).Value;
            }
            return value;
        }

        /// <summary>
        /// Reports whether the first effect in the current type's collection with operator id is
        /// enabled, using that effect's position for collection.IsActive. A null or empty
        /// collection, or no match, gives false.
        /// </summary>
        bool IsEffectActive(OperatorId id)
        {
            bool isActive = false;

            IEffectCollection collection = GetCurCorrectionColloction();
            if (collection == null ||collection.Count==0)
            {
                return isActive;
            }

            for (int i = 0; i < collection.Count; i++)
            {
                IEffect iE = collection[i];
                if (iE != null)
                {
                    IOperatorProperty op = iE.GetProperty(iE.Categories);

                    if (op.ID == id)
                    {
                        isActive = collection.IsActive(i);
                        return isActive;
                    }
                }

            }
            return isActive;
        }

        #endregion

        /// <summary>
        /// The five flags below are computed from shared editor state and have no setters of their
        /// own, so whatever changes that state calls this to re-notify all of them at once.
        /// </summary>
        private void RefreshCorrectionsCanvasVis()
        {

            OnPropertyChanged("IsSnippingVis");
            OnPropertyChanged("IsStraightenCanvasVis");
            OnPropertyChanged("IsRedEyeCanvasVis");
            OnPropertyChanged("IsRotateVis");
            OnPropertyChanged("IsAccordinVis");
        }

        #region Crops
        /// <summary>
        /// Shows the snipping overlay only while the Snipping correction is chosen, the Corrections
        /// panel is open, a clip is selected and the editor tab is either selected or floating.
        /// </summary>
        public bool IsSnippingVis
        {
            get
            {
                return CurEditCorrections == CorrectionsType.Snipping
                    && CurEditEffect == CurEditEffectType.Corrections
                    && IsSelectClip
                    && (IsSelectedEditorTab || IsEditorTabFloat);
            }
        }

        public bool IsRotateVis
        {
            get
            {
                return CurEditCorrections == CorrectionsType.Rotate
                    && CurEditEffect == CurEditEffectType.Corrections
                    && IsSelectClip
                    && (IsSelectedEditorTab || IsEditorTabFloat); ;
            }
        }

        /// <summary>
        /// The accordion panel shows whenever neither the snipping nor the rotate view is showing.
        /// </summary>
        public bool IsAccordinVis
        {
            get
            {
                return !IsSnippingVis && !IsRotateVis;
            }
        }
        #endregion

        #region Snipping
        /// <summary>
        /// Changing the index also re-notifies IsCustomTextInputVis, since index 0 is the entry
        /// that shows the custom X:Y inputs.
        /// </summary>
        public int SnippingAspectRatioComboBoxIndex
        {
            get { return _snippingAspectRatioComboBoxIndex; }
            set
            {
                if (_snippingAspectRatioComboBoxIndex != value)
                {
                    _snippingAspectRatioComboBoxIndex = value;
                    OnPropertyChanged("SnippingAspectRatioComboBoxIndex");
                    OnPropertyChanged("IsCustomTextInputVis");
                }
            }
        }

        public bool IsCustomTextInputVis { get { return _snippingAspectRatioComboBoxIndex == 0; } }

        /// <summary>
        /// Saves the snipping selection of the current frame as an image file in the importer's
        /// snapshot folder. It stops quietly if any source is missing: the rectangle event, the
        /// grabbed frame, the importer model or its path, the current clip, or the encoding
        /// service. On success it passes the final file name to ImportSnippingImageHandlerEvent.
        /// </summary>
        public void SaveImage()
        {
            if (GetSnippingRectEvent == null)
            {
                return;
            }

            Rect r = GetSnippingRectEvent();
            BitmapSource bmp = GrabFrame(r);
            if (bmp == null)
            {
                return;
            }
            IImporterControlPanelModel importCpModel = PublicInterface.Get<IImporterControlPanelModel>();
            if (importCpModel == null || string.IsNullOrEmpty(importCpModel.SnapshotPath))
            {
                return;
            }

            String path;
            IBaseClip curClip = Sequence?.GetTrack(TrackIndex)?.GetClip(ClipIndex);
            if (curClip == null)
            {
                return;
            }

            string fileName = Path.GetFileNameWithoutExtension(curClip.Name);
            String fileformat = importCpModel.SnapshotFormat;
            // Stereoscopic projects use the separate 3D snapshot format in place of the normal
            // one.
            if (VideoFormat.StereoscopicType != StereoscopicType.None)
            {
                fileformat = importCpModel.Snapshot3DFormat;
            }
            {
                // The name is the clip name without extension, then "_", the default snapshot
                // name, "." and the format. For example, clip "beach.mp4" with default name
                // "Snapshot" and format "png" gives "beach_Snapshot.png" inside SnapshotPath.
                fileName += "_" + importCpModel.SnapshotFileDefaultName + "." + fileformat;

                path = "";
                path = importCpModel.SnapshotPath + "\\";
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }
                fileName = path + fileName;

                //if the file exist
                fileName = FileUtil.AutonameFile(fileName);
            }

            // The WPF frame is encoded to BMP in memory because the encoding service takes a
            // System.Drawing Bitmap. GDI+ needs the stream that a Bitmap was built from to stay
            // open while the Bitmap is in use, which is why the Bitmap's using block sits inside
            // the stream's.
            Bitmap tempBitmap;
            using (var outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                enc.Frames.Add(BitmapFrame.Create(bmp));
                enc.Save(outStream);
                tempBitmap = new Bitmap(outStream);

                using (tempBitmap)
                {
                    var encodingService = PublicInterface.Get<IImageEncodingService>();
                    if (encodingService == null)
                    {
                        return;
                    }

                    if (!encodingService.SaveImage(tempBitmap, fileName))
                        return;

                    if (ImportSnippingImageHandlerEvent != null)
                        ImportSnippingImageHandlerEvent(fileName);
                }
            }

        }

        /// <summary>
        /// Grabs the current clip image and, when a rectangle is given, crops it. The rectangle is
        /// in fractions of the frame, scaled to pixels and rounded up. For example, on a 1920×1080
        /// frame, Left 0.25 and Width 0.5 give X 480 and Width 960. With no rectangle, or no image,
        /// the full image or null is returned.
        /// </summary>
        public BitmapSource GrabFrame(Rect? rc)
        {
            BitmapSource bs = GetClipImage();
            if (bs != null && rc.HasValue)
            {
                Int32Rect rcFrame = new Int32Rect(Convert.ToInt32(Math.Ceiling(bs.PixelWidth * rc.Value.Left)),
                    Convert.ToInt32(Math.Ceiling(bs.PixelHeight * rc.Value.Top)),
                    Convert.ToInt32(Math.Ceiling(bs.PixelWidth * rc.Value.Width)),
                    Convert.ToInt32(Math.Ceiling(bs.PixelHeight * rc.Value.Height)));
                bs = CropOutOfGrabbedImage(bs, rcFrame);
            }

            return bs;
        }
        /// <summary>
        /// Builds a frozen cropped view of bs. Rounding up can push the rectangle one pixel past
        /// the edge, so width and height are clamped to the pixels that remain, with 1 as the
        /// minimum. For example, with PixelWidth 1001, Left 0.5 and Width 0.5, both X and Width
        /// become 501; their sum of 1002 exceeds 1001, so Width becomes 500.
        /// </summary>
        private CroppedBitmap CropOutOfGrabbedImage(BitmapSource bs, Int32Rect s_rc)
        {
            var result = new CroppedBitmap();
            result.BeginInit();

            result.Source = bs;

            // round valuse correct and it up if values lost down to 1
            if (s_rc.X + s_rc.Width > bs.PixelWidth)
            {
                s_rc.Width = Math.Max(1, bs.PixelWidth - (int)s_rc.X);
            }

            if (s_rc.Y + s_rc.Height > bs.PixelHeight)
            {
                s_rc.Height = Math.Max(1, bs.PixelHeight - (int)s_rc.Y);
            }
            result.SourceRect = s_rc;
            result.EndInit();

            // A frozen bitmap can be used from threads other than the one that created it.
            if (result.CanFreeze)
                result.Freeze();

            return result;
        }


        /// <summary>
        /// Resets the snipping tool to the custom ratio entry, sets that ratio from the video
        /// format, then asks the view to reset its rectangle.
        /// </summary>
        public void ClearSelection()
        {
            SnippingAspectRatioComboBoxIndex = 0;

            InitCustomXYValue();

            if (InitSnippingRectEvent != null)
                InitSnippingRectEvent();
        }

        /// <summary>
        /// Sets the default custom aspect ratio from the project's video format: 4:3 for standard,
        /// 2:1 for 21-wide, 1:1 for square and 9:16 for mobile, with 16:9 for everything else. The
        /// fields are written directly, so CustomXValue and CustomYValue raise no change of their
        /// own; only the "InitCustomXYValue" name is raised.
        /// </summary>
        public void InitCustomXYValue()
        {
            if (VideoFormatPresets.IsStandard(VideoFormat))
            {
                _customXValue = 4;
                _customYValue = 3;
            }
            else if (VideoFormatPresets.IsWideScreen21(VideoFormat))
            {
                _customXValue = 2;
                _customYValue = 1;
            }
            else if (VideoFormatPresets.IsSuqare(VideoFormat))
            {
                _customXValue = 1;
                _customYValue = 1;
            }
            else if (VideoFormatPresets.IsMobile(VideoFormat))
            {
                _customXValue = 9;
                _customYValue = 16;
            }
            else
            {
                _customXValue = 16;
                _customYValue = 9;
            }


            OnPropertyChanged("InitCustomXYValue");
        }

        public double CustomXValue
        {
            get { return _customXValue; }
            set
            {
                if (_customXValue != value)
                {
                    _customXValue = value;
                    OnPropertyChanged("CustomXValue");
                }
            }
        }

        public double CustomYValue
        {
            get { return _customYValue; }
            set
            {
                if (_customYValue != value)
                {
                    _customYValue = value;
                    OnPropertyChanged("CustomYValue");
                }
            }
        }


        #endregion

       

        #region Straighten
        public bool IsStraightenCanvasVis
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Setting the angle also re-notifies StraightenAngleText, which formats it.
        /// </summary>
        public double StraightenAngle
        {
            get
            {
                return _straightenAngle;
            }
            set
            {
                if (_straightenAngle != value)
                {
                    _straightenAngle = value;
                    OnPropertyChanged("StraightenAngle");
                    OnPropertyChanged("StraightenAngleText");
                }
            }
        }

        /// <summary>
        /// Formats with two decimals and a degree sign in the current culture; for example, 3.14159
        /// shows as "3.14°".
        /// </summary>
        public string StraightenAngleText
        {
            get
            {
                return _straightenAngle.ToString("F2") + "°";
            }
        }

        /// <summary>
        /// Unlike the other properties here, this flag raises no change notification.
        /// </summary>
        public bool IsStraightenAngleChanging
        {
            get { return _isStraightenAngleChanging; }
            set { if (_isStraightenAngleChanging != value) { _isStraightenAngleChanging = value; } }
        }

        /// <summary>
        /// Changing the mode re-notifies both derived flags, since exactly one of them follows each
        /// mode value.
        /// </summary>
        public StraightenFrameGridMode GridMode
        {
            get { return _gridMode; }
            set
            {
                if (_gridMode != value)
                {
                    _gridMode = value;
                    OnPropertyChanged("GridMode");
                    OnPropertyChanged("IsGridMode");
                    OnPropertyChanged("IsRulerMode");
                }
            }
        }

        public bool IsGridMode
        {
            get { return _gridMode == StraightenFrameGridMode.Grid; }
        }

        public bool IsRulerMode
        {
            get { return _gridMode == StraightenFrameGridMode.Ruler; }
        }

        /// <summary>
        /// Loads the stored straighten angle into StraightenAngle so the Straighten canvas opens at
        /// the saved value. Without an Image2d effect in the corrections, the angle is left as it
        /// was.
        /// </summary>
        private void InitStraightenAngle()
        {
            IEffect straightenEffect = GetCurrentCorrectionsEffect(image2DID, _effects.Corrections);
            if (straightenEffect == null)
            {
                return;
            }
            IOperatorProperty op = straightenEffect.GetProperty(straightenEffect.Categories);

            IParameter param = op.GetParameter(OperatorIDs.Image2D_RotationZ);
            double rotate, straighten;
            GetRotateAndStraightenValue(out rotate, out straighten);

            StraightenAngle = straighten;
        }

        /// <summary>
        /// Writes crop edges and rotation to the Image2d effect as keyframes at relative time 0,
        /// sent in a single command. cropInfos is read in the order top, bottom, left, right. When
        /// it is null or not exactly four entries, only the rotation keyframe is sent. Without an
        /// Image2d effect in the corrections, nothing happens.
        /// </summary>
        public void ApplyStraightenEffect(double[] cropInfos, double rotate, bool simulate)
        {
            IEffect straightenEffect = GetCurrentCorrectionsEffect(image2DID, _effects.Corrections);
            if (straightenEffect == null)
            {
                return;
            }

            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            OperatorInterpolationAction intrState = new OperatorInterpolationAction();
            if (cropInfos != null && (cropInfos.Length == 4))
            {
                intrState.key = (new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, cropInfos[0]),
                    (MTime)0.0)
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE
                }, null, InterpolationTypes.Linear, default(TimeInterpolation)));

                intrState.ParameterID = OperatorIDs.Image2D_Top;
                intrState.type = OperatorInterpolationActionType.InsertKeyFrame;
                actions.Add(intrState);

                intrState = new OperatorInterpolationAction();
                intrState.key = (new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, cropInfos[1]),
                   (MTime)0.0)
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE
                }, null, InterpolationTypes.Linear, default(TimeInterpolation)));

                intrState.ParameterID = OperatorIDs.Image2D_Bottom;
                intrState.type = OperatorInterpolationActionType.InsertKeyFrame;
                actions.Add(intrState);

                intrState = new OperatorInterpolationAction();
                intrState.key = (new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, cropInfos[2]),
                   (MTime)0.0)
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE
                }, null, InterpolationTypes.Linear, default(TimeInterpolation)));

                intrState.ParameterID = OperatorIDs.Image2D_Left;
                intrState.type = OperatorInterpolationActionType.InsertKeyFrame;
                actions.Add(intrState);

                intrState = new OperatorInterpolationAction();
                intrState.key = (new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, cropInfos[3]),
                   (MTime)0.0)
                {
                    ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE
                }, null, InterpolationTypes.Linear, default(TimeInterpolation)));

                intrState.ParameterID = OperatorIDs.Image2D_Right;
                intrState.type = OperatorInterpolationActionType.InsertKeyFrame;
                actions.Add(intrState);

            }
            intrState = new OperatorInterpolationAction();
            intrState.key = (new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, rotate),
                (MTime)0.0)
            {
                ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE
            }, null, InterpolationTypes.Linear, default(TimeInterpolation)));

            intrState.ParameterID = OperatorIDs.Image2D_RotationZ;
            intrState.type = OperatorInterpolationActionType.InsertKeyFrame;
            actions.Add(intrState);

            OnParameterChanged(straightenEffect, actions, simulate);
        }

        /// <summary>
        /// Resets the straighten correction by zeroing all four crop edges and the displayed angle.
        /// The rotate value from GetRotateAndStraightenValue is written back, so a separate
        /// rotation is kept while the straighten crop is removed.
        /// </summary>
        public void ClearStraightenEffect()
        {
            double[] cropNums = new double[4];
            cropNums[0] = 0;
            cropNums[1] = 0;
            cropNums[2] = 0;
            cropNums[3] = 0;
            StraightenAngle = 0;

            double roateAngle, straighten;
            GetRotateAndStraightenValue(out roateAngle, out straighten);

            ApplyStraightenEffect(cropNums, roateAngle, false);
        }

        /// <summary>
        /// Only raises a change under the name "SetStraightenEffect"; whatever listens for that
        /// name does the actual work.
        /// </summary>
        public void SetStraightenEffect()
        {
            OnPropertyChanged("SetStraightenEffect");
        }

        #endregion

        #region RedEye
        /// <summary>
        /// Beyond the usual panel and selection checks, the red-eye canvas needs the red-eye effect
        /// to be enabled. Because of the &amp;&amp; order, IsEffectActive runs only once RedEye is
        /// the current type, so it searches the corrections collection.
        /// </summary>
        public bool IsRedEyeCanvasVis
        {
            get
            {
                return (CurEditCorrections == CorrectionsType.RedEye)
                    && CurEditEffect == CurEditEffectType.Corrections
                    && IsSelectClip
                    && (IsSelectedEditorTab || IsEditorTabFloat)
                    && IsEffectActive(redEyeID);
            }
        }

        public bool IsRedEyeCanvasToolTipEnable
        {
            get
            {
                return _isRedEyeCanvasToolTipEnable;
            }
            set
            {
                if (_isRedEyeCanvasToolTipEnable != value)
                {
                    _isRedEyeCanvasToolTipEnable = value;
                    OnPropertyChanged("IsRedEyeCanvasToolTipEnable");
                }
            }
        }

        /// <summary>
        /// Rebuilds the red-eye rectangle ring from the effect's parameters. Parameters are read
        /// four at a time from index 2: index 2 to 5 form the first rectangle as x, y, w, h, then 6
        /// to 9 the next. Only rectangles with positive width and height are kept, packed from slot
        /// 0, and _CurrentIndex ends after the last one kept. For example, if only the first and
        /// third stored rectangles have size, they fill slots 0 and 1, and _CurrentIndex becomes 2.
        /// </summary>
        private void InitRedEyeRects()
        {
            _rects = new Rect[MaxRect];
            for (int i = 0; i < MaxRect; ++i)
            {
                _rects[i] = new Rect(0, 0, 0, 0);
            }

            _CurrentIndex = 0;
            IEffect redEyeEffect = GetCurrentCorrectionsEffect(redEyeID, _effects.Corrections);

           

            // With no red-eye effect, every slot stays empty and _CurrentIndex stays at 0.
            if (redEyeEffect == null)
            {
                return;
            }

            int redEyeIdIndex = 2;

            IOperatorProperty op = redEyeEffect.GetProperty(redEyeEffect.Categories);
            for (int rectIndex = 0; rectIndex < MaxRect; ++rectIndex)
            {
                IParameter p1 = op.GetParameter(redEyeIdIndex++);
                IParameter p2 = op.GetParameter(redEyeIdIndex++);
                IParameter p3 = op.GetParameter(redEyeIdIndex++);
                IParameter p4 = op.GetParameter(redEyeIdIndex++);
                double x = GetParameterValue(p1);
                double y = GetParameterValue(p2);
                double w = GetParameterValue(p3);
                double h = GetParameterValue(p4);

                if (w > 0 && h > 0)
                {

                    _rects[_CurrentIndex] = new Rect(x, y, w, h);
                    _CurrentIndex = (_CurrentIndex + 1) % (MaxRect);
                }
            }

        }
        /// <summary>
        /// Places r in the first empty slot, searching from _CurrentIndex and wrapping around. A
        /// slot counts as empty when both its width and height are 0. When every slot is full, the
        /// slot at _CurrentIndex is overwritten. _CurrentIndex then moves forward by one whichever
        /// slot was used. For example, with _CurrentIndex 1, slot 1 filled and slot 2 empty, r goes
        /// to slot 2 and _CurrentIndex becomes 2. The ring is then handed to SetRedEyeEffect.
        /// </summary>
        public void SetRedEyeRect(Rect r)
        {
            int firstEmptyRectIndex = -1;
            for (int i = 0; (i < MaxRect) && firstEmptyRectIndex == -1; ++i)
            {
                int index = (i + _CurrentIndex) % MaxRect;
                if (_rects[index].Width == 0 && _rects[index].Height == 0)
                {
                    firstEmptyRectIndex = index;
                }
            }

            if (firstEmptyRectIndex == -1)
            {
                firstEmptyRectIndex = _CurrentIndex;
            }
            _rects[firstEmptyRectIndex] = r;

            _CurrentIndex = (_CurrentIndex + 1) % (MaxRect);
            SetRedEyeEffect();

        }

        /// <summary>
        /// Empties every slot and restarts the ring at 0 before handing the empty set to
        /// SetRedEyeEffect.
        /// </summary>
        public void ClearRedEyeRect()
        {
            _rects = new Rect[MaxRect];
            for (int i = 0; i < MaxRect; ++i)
            {
                _rects[i] = new Rect(0, 0, 0, 0);
            }
            _CurrentIndex = 0;
            SetRedEyeEffect();

        }

        #endregion
    }

}
