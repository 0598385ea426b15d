/*
 * Pan-and-zoom editing for a clip keeps three formatter presets (static, animated and on-the-fly).
 * The preset matching _editMode is loaded into the value-property bag _formatOpBag that drives the
 * editor, and changes raised by that bag become interpolation or parameter actions sent as
 * commands to the clip's formatter effect. RebuildPanAndZoom takes the presets from the clip's own
 * formatter property or from defaults, whose start and end rectangles come from GetRects, and
 * RebuildEffectEditor_PanAndZoom then pushes the selected preset through InitOrUpdateFormat.
 * OnBagChanged handles each later edit, first making sure the clip has the pan-and-zoom effect,
 * and routes actions through ToggleKeyframe, OnEffectParametersChanged, OnEffectParametersChanged2
 * or the ModifyFormatterInterpolationGALROZA methods. Positions sent to the effect are relative to
 * the clip start RecIn, and durations are the clip length RecOut - RecIn.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.Commands.Sequence;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel : EditorModel, IMediaEditorKeyframeContentModel, IMediaEditorKeyframeMunipulatorContorl, IMediaEditorKeyframeGroupContentModel
    {
        /// <summary>
        /// Builds one change-time-interpolation action for each of the parameter IDs 0 through 3 of
        /// the current formatter property. Each action rewrites that parameter's first keyframe
        /// with the current time interpolation and keeps its key, anchor points and value
        /// interpolation. Parameters that are null, not keyframed or without keyframes are skipped.
        /// The collected array is passed on even when it is empty, which includes the case where
        /// there is no formatter property.
        /// </summary>
        private void UpdateTimeInterpolation()
        {
            TimeInterpolation curTimeInterPolation = GetCurTimeInterpolation();
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            if (_FormatterProperty != null)
            {
                int strat_id = 0;
                int end_id = 4;
                for (int i = strat_id; i < end_id; i++)
                {
                    IParameter p = _FormatterProperty.GetParameter(i);
                    if (p != null)
                    {
                        if (p.KeyframesEnabled)
                        {
                            if (p.Keyframes.Count > 0)
                            {
                                // Only the first keyframe is rewritten; later keyframes of the
                                // parameter get no action here.
                                Keyframe old_key = p.Keyframes[0];

                                OperatorInterpolationAction action = new OperatorInterpolationAction();
                                action.ParameterID = i;
                                action.key = old_key;
                                action.ModifiedKey = new Keyframe(old_key.key, old_key.AnchorPoints, old_key.Interpolation, curTimeInterPolation);
                                action.type = OperatorInterpolationActionType.ChangeKeyframeTimeInterpolation;
                                actions.Add(action);
                            }
                        }
                    }
                }
            }
            ModifyFormatterInterpolationGALROZA(actions.ToArray(), true);
        }

        #region code from timeline editor model

        /// <summary>
        /// When the clip already carries a formatter custom property, that property becomes one of
        /// the presets and decides the edit mode. Otherwise all presets are cleared and the mode
        /// falls back to Static. Any preset still null is then filled with a default, and each
        /// non-null preset gets the clip length as its duration; for example, RecIn 2 and RecOut 7
        /// give a duration of 5.
        /// </summary>
        private void RebuildPanAndZoom()
        {
            if (HasIOP())
            {
                RebuildPanAndZoomPresetWithCurClipIOP();
            }
            else
            {
                ResetPreset();
            }

            // Runs after both branches so that presets the clip did not supply, such as the static
            // and on-the-fly presets when the clip is keyframed, still get defaults.
            SetDefaultPreset();

            // In Static mode the pan-and-zoom count-down is switched off.
            if (_editMode == PanAndZoomEditMode.Static) { IsPAZCountDownOn = false; }

            double PAZduration = RecOut - RecIn;
            // SetDefaultAnimationPreset and SetDefaultFlyPreset leave theirs null when GetRects
            // returns null or iCFS is null, so a null preset is skipped here.
            _staticFormat.Duration = (MTime)PAZduration;
            if (_animatedFormat != null) { _animatedFormat.Duration = (MTime)PAZduration; }
            if (_onTheFlyFormat != null) { _onTheFlyFormat.Duration = (MTime)PAZduration; }
        }

        /// <summary>
        /// Fills only the presets that are still null, so a preset taken from the clip is not
        /// replaced here.
        /// </summary>
        private void SetDefaultPreset()
        {
            if (_staticFormat == null)
            {
                SetDefaultStaticPreset();
            }
            if (_animatedFormat == null)
            {
                SetDefaultAnimationPreset();
            }

            if (_onTheFlyFormat == null)
            {
                SetDefaultFlyPreset();
            }
        }

        /// <summary>
        /// The static preset is the helper's default format as is, with no start and end rectangles
        /// applied.
        /// </summary>
        private void SetDefaultStaticPreset()
        {
            IEffectPropertyHelper helper = PublicInterface.Get<IEffectPropertyHelper>();
            _staticFormat = helper.GetDefaultFormat();
        }

        /// <summary>
        /// Builds the on-the-fly preset from a fresh default format and the two rectangles from
        /// GetRects, with rects[0] as the start and rects[1] as the end. If GetRects returns null
        /// or iCFS is null, the field is left as it was, which is null when called from
        /// SetDefaultPreset.
        /// </summary>
        private void SetDefaultFlyPreset()
        {
            IOperatorProperty rndOpProp = PublicInterface.Get<IEffectPropertyHelper>().GetDefaultFormat();
            Rect[] rects = GetRects();
            if ((rects != null) && rects.Length >= 2)
            {
                // sets the on the fly to 0 duration 
                if (iCFS != null)
                {
                    _onTheFlyFormat = iCFS.SetStartEndFrameOnTheFly(rndOpProp, rects[0], rects[1], 0, 0, GetCurTimeInterpolation());
                }
            }
        }

        /// <summary>
        /// Same construction as the on-the-fly preset, but through SetStartEndFrame: a fresh
        /// default format animated from rects[0] to rects[1]. The field is left unchanged when
        /// there are no rectangles or no iCFS.
        /// </summary>
        private void SetDefaultAnimationPreset()
        {
            IOperatorProperty rndOpProp = PublicInterface.Get<IEffectPropertyHelper>().GetDefaultFormat();
            Rect[] rects = GetRects();
            if ((rects != null) && rects.Length >= 2)
            {
                if (iCFS != null)
                {
                    _animatedFormat = iCFS.SetStartEndFrame(rndOpProp, rects[0], rects[1], 0, 0, GetCurTimeInterpolation());
                }
            }
        }

        /// <summary>
        /// Adopts the clip's own formatter property as a preset. If any parameter is keyframed, it
        /// becomes the animated preset and the mode switches to Animated, unless the editor is
        /// already in Fly mode, in which case it becomes the on-the-fly preset. Otherwise it
        /// becomes the static preset and the mode is set to Static. Afterwards the mode display,
        /// bindings and motion selection are refreshed.
        /// </summary>
        private void RebuildPanAndZoomPresetWithCurClipIOP()
        {
            IOperatorProperty cur_iop = _track.GetFormatterCustomProperty(_clipIndex);
            // Only keyframe enablement is checked, not whether keys exist, so a parameter with
            // keyframes enabled but no keys still counts as animated.
            if (IsIOPkefyrameEnable(cur_iop))
            {
                //动画模式
                if (_editMode != PanAndZoomEditMode.Fly)
                {
                    _animatedFormat = cur_iop;
                    _editMode = PanAndZoomEditMode.Animated;
                    LoadCurrentAnimationPresetIndex(cur_iop);
                }
                else
                {
                    _onTheFlyFormat = cur_iop;
                    IsOnTheFlyEditMode(true);
                }
            }
            else
            {
                //静态模式
                _staticFormat = cur_iop;
                _editMode = PanAndZoomEditMode.Static;
                LoadCurrentStaticPresetIndex(cur_iop);
            }

            RefreshPAZEditMode(false);
            OnPropertyChanged("EditMode");
            OnPropertyChanged("CanSmoothInterpolation");
            OnPropertyChanged("TheFormatBag");

            RefreshMotionSelectedIndex();
        }

        /// <summary>
        /// True when the clip at _clipIndex on _track has a formatter custom property; _track is
        /// dereferenced, so it must be set before this is called.
        /// </summary>
        private bool HasIOP()
        {
            return _track.GetFormatterCustomProperty(_clipIndex) != null;
        }

        /// <summary>
        /// Returns true as soon as one parameter has keyframes enabled; a property with no
        /// parameters gives false. iop must not be null.
        /// </summary>
        private bool IsIOPkefyrameEnable(IOperatorProperty iop)
        {
            foreach (var parameter in iop.Parameters)
            {
                if (parameter.KeyframesEnabled == true)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Clears all three presets and both current preset selections and returns to Static mode,
        /// so the SetDefaultPreset call that follows in RebuildPanAndZoom rebuilds every preset
        /// from defaults.
        /// </summary>
        private void ResetPreset()
        {
            _staticFormat = null;
            _animatedFormat = null;
            _onTheFlyFormat = null;
            _editMode = PanAndZoomEditMode.Static;
            RefreshPAZEditMode(false);
            _currentAnimationPreset = null;
            _currentStaticPreset = null;
            OnPropertyChanged("CurrentAnimationPreset");
            OnPropertyChanged("CurrentStaticPreset");
        }


        /// <summary>
        /// Asks each ExtendedParameterValueProperty in the format bag to reload its keyframes;
        /// other value property kinds are skipped, as is a missing bag or list.
        /// </summary>
        private void RefreshPAZKeyframe()
        {
            if (_formatOpBag != null && _formatOpBag.TheBag != null && _formatOpBag.TheBag.ValuePropertyList != null)
            {
                for (int p = 0; p < _formatOpBag.TheBag.ValuePropertyList.Count; p++)
                {
                    ExtendedParameterValueProperty property = _formatOpBag.TheBag.ValuePropertyList[p] as ExtendedParameterValueProperty;
                    if (property != null)
                    {
                        property.RefreshKeyframes();
                    }
                }
            }
        }

        /// <summary>
        /// Computes a default pair of pan-and-zoom rectangles, normalized to the 0..1 range of the
        /// frame, for the animated and on-the-fly presets. The work is done in a fixed reference
        /// frame of 640x480 for standard formats and 1280x720 otherwise. Rect2 is the frame-filling
        /// view and Rect1 the second view, zoomed in for landscape sources. Returns null when the
        /// source has no IResolution, no video source info at time 0, or a missing pixel width or
        /// height.
        /// </summary>
        private Rect[] GetRects()
        {
            // retrieves the video resolution
            IResolution resolution = _source.As<IResolution>();

            if (resolution == null)
                return null;

            VideoSourceInfo videoSourceInfo;
            if (!resolution.GetVideoSourceInfo((MTime)0, out videoSourceInfo))

                return null;
            double fixedHeight = 480;
            double fixedWidth = 640;


            if (videoSourceInfo.VideoFormat.PixelY == null || videoSourceInfo.VideoFormat.PixelX == null)
            {
                return null;
            }
            // Portrait sources (more pixels high than wide) take the first branch; landscape and
            // square sources take the second.
            bool isHighDef = videoSourceInfo.VideoFormat.PixelY > videoSourceInfo.VideoFormat.PixelX;
            // isStandardVideo picks both the reference size and the aspect Scale, so they go
            // together: 640x480 with 4/3, and 1280x720 with 16/9.
            bool isStandardVideo = VideoFormatPresets.IsStandard(videoSourceInfo.VideoFormat);

            fixedWidth = isStandardVideo ? 640 : 1280;
            fixedHeight = isStandardVideo ? 480 : 720;

            Point ptSrcFormatCenter = new Point(fixedWidth / 2.0, fixedHeight / 2.0);
            Point ptPicCenter = new Point(ptSrcFormatCenter.X, ptSrcFormatCenter.Y);

            Rect BaseRect = new Rect(0, 0, Convert.ToDouble(fixedWidth), Convert.ToDouble(fixedHeight));

            double fZoomMax = 10;

            double Scale = isStandardVideo ? (4.0 / 3) : (16.0 / 9);


            MRect Rect1 = new MRect();
            MRect Rect2 = new MRect();
            // Here height holds the reference aspect ratio, about 1.778 for 1280x720 or 1.333 for
            // 640x480. realRectHeight = fixedHeight * ratio then equals fixedWidth for both
            // reference sizes, so Rect1.Left is 0 and Rect1 spans the whole reference frame. Rect2
            // is derived from Rect1.Left and the same ratio, then shifted vertically back inside
            // 0..fixedHeight.
            if (isHighDef)
            {
                double width = fixedWidth;
                double height = 1.0 * (BaseRect.Right - BaseRect.Left) / (BaseRect.Bottom - BaseRect.Top);
                double pollHeight = fixedHeight;
                double realRectHeight = pollHeight * height;
                Rect1.Left = (width - realRectHeight) / 2;
                Rect1.Right = width - Rect1.Left;
                Rect1.Top = 0;
                Rect1.Bottom = pollHeight;

                // With fZoomMax at 10, the fZoomMax < 8 case does not apply and Rect2.Left is two
                // fifths of Rect1.Left.
                Rect2.Left = Rect1.Left * 2 / 5;
                if (fZoomMax < 8)
                {
                    Rect2.Left = fZoomMax < 6 ? Rect1.Left * 4 / 5 : Rect1.Left * 3 / 5;
                }
                Rect2.Right = width - Rect2.Left;
                // ptPicCenter is built from ptSrcFormatCenter's coordinates, so this offset is 0,
                // and the following checks only correct a rectangle that overflows the reference
                // height.
                Rect2.Top = ptPicCenter.Y - ptSrcFormatCenter.Y;
                Rect2.Bottom = 1.0 * (Rect2.Right - Rect2.Left) / height;
                Rect2.Bottom += ptPicCenter.Y - ptSrcFormatCenter.Y;
                if (Rect2.Top < 0)
                {
                    Rect2.Bottom -= Rect2.Top;
                    Rect2.Top = 0;
                }
                else if (Rect2.Bottom > pollHeight)
                {
                    Rect2.Top -= Rect2.Bottom - pollHeight;
                    Rect2.Bottom = pollHeight;
                }
            }
            else
            {

                // Rect2 is the largest rectangle of aspect Scale that fits the reference frame:
                // letterboxed top and bottom when Scale is wider than the frame, pillarboxed left
                // and right when narrower, and the full frame within ±0.05. The full-frame case
                // holds for both reference sizes (640/480 against 4/3, 1280/720 against 16/9).
                double rectRatio = 1.0 * fixedWidth / fixedHeight;
                if (Scale - rectRatio <= 0.05 && Scale - rectRatio >= -0.05)
                {
                    Rect2.Left = 0;
                    Rect2.Right = fixedWidth;
                    Rect2.Top = 0;
                    Rect2.Bottom = fixedHeight;
                }
                else if (Scale > rectRatio)
                {
                    double width = fixedWidth;
                    double height = fixedHeight;
                    double realHeight = 1.0 * width / Scale;
                    Rect2.Top = (height - realHeight) / 2;
                    Rect2.Bottom = height - Rect2.Top;
                    Rect2.Left = 0;
                    Rect2.Right = width;
                }
                else
                {
                    double width = fixedWidth;
                    double height = fixedHeight;
                    double realRectWidth = height * Scale;
                    Rect2.Left = (width - realRectWidth) / 2;
                    Rect2.Right = width - Rect2.Left;
                    Rect2.Top = 0;
                    Rect2.Bottom = height;
                }



                // With fZoomMax at 10, ZoomScale is 28, so Rect1 insets Rect2 by 14% on each side;
                // for 640x480 that gives Left 89.6, Top 67.2, Right 550.4 and Bottom 412.8 before
                // snapping.
                double ZoomScale = (fZoomMax < 8) ? (fZoomMax < 6 ? 8 : 16) : 28;
                double topBottomHeight = Rect2.Bottom - Rect2.Top;
                double leftRightWidth = Rect2.Right - Rect2.Left;
                double rectPtX = Rect2.Left + leftRightWidth / 2;
                double rectPtY = Rect2.Top + topBottomHeight / 2;

                Rect1.Left = leftRightWidth * (ZoomScale / 2.0) / 100;
                Rect1.Top = topBottomHeight * (ZoomScale / 2.0) / 100;
                Rect1.Right = leftRightWidth * (100 - ZoomScale / 2.0) / 100;
                Rect1.Bottom = topBottomHeight * (100 - ZoomScale / 2.0) / 100;

                // Re-centers Rect1 on the picture center; for a centered Rect2 the offset is 0.
                Rect1.Left += ptPicCenter.X - rectPtX;
                Rect1.Top += ptPicCenter.Y - rectPtY;
                Rect1.Right += ptPicCenter.X - rectPtX;
                Rect1.Bottom += ptPicCenter.Y - rectPtY;
                // Each clamp shifts Rect1 without resizing it, first to stay inside the reference
                // frame and then inside Rect2, horizontally and then vertically. Only one side per
                // axis is corrected for each bound.
                if (Rect1.Left < BaseRect.Left)
                {
                    Rect1.Right -= Rect1.Left - BaseRect.Left;
                    Rect1.Left = BaseRect.Left;
                }
                else if (Rect1.Right > BaseRect.Right)
                {
                    Rect1.Left -= Rect1.Right - BaseRect.Right;
                    Rect1.Right = BaseRect.Right;
                }
                if (Rect1.Left < Rect2.Left)
                {
                    Rect1.Right -= Rect1.Left - Rect2.Left;
                    Rect1.Left = Rect2.Left;
                }
                else if (Rect1.Right > Rect2.Right)
                {
                    Rect1.Left -= Rect1.Right - Rect2.Right;
                    Rect1.Right = Rect2.Right;
                }
                if (Rect1.Top < BaseRect.Top)
                {
                    Rect1.Bottom -= Rect1.Top - BaseRect.Top;
                    Rect1.Top = BaseRect.Top;
                }
                else if (Rect1.Bottom > BaseRect.Bottom)
                {
                    Rect1.Top -= Rect1.Bottom - BaseRect.Bottom;
                    Rect1.Bottom = BaseRect.Bottom;
                }
                if (Rect1.Top < Rect2.Top)
                {
                    Rect1.Bottom -= Rect1.Top - Rect2.Top;
                    Rect1.Top = Rect2.Top;
                }
                else if (Rect1.Bottom > Rect2.Bottom)
                {
                    Rect1.Top -= Rect1.Bottom - Rect2.Bottom;
                    Rect1.Bottom = Rect2.Bottom;
                }
            }
            // Snaps edges down to multiples of 4 horizontally and 2 vertically in reference
            // pixels. For 640x480, Rect1 becomes 88, 66, 548, 412, which normalizes to x 0.1375, y
            // 0.1375, width 0.71875 and height about 0.7208.
            Rect1.Left -= Rect1.Left % 4;
            Rect1.Right -= Rect1.Right % 4;
            Rect1.Top -= Rect1.Top % 2;
            Rect1.Bottom -= Rect1.Bottom % 2;

            Rect2.Left -= Rect2.Left % 4;
            Rect2.Right -= Rect2.Right % 4;
            Rect2.Top -= Rect2.Top % 2;
            Rect2.Bottom -= Rect2.Bottom % 2;

            // Which rectangle is the start is picked at random, so a default preset moves from
            // Rect1 to Rect2 or the reverse with roughly equal odds; a new Random is created on
            // every call.
            Random random = new Random();
            bool bRect1IsStart = random.Next() % 2 == 1;
            Rect[] rects = new Rect[2];
            if (bRect1IsStart)
            {
                // Rect takes x, y, width and height, so edges are converted to origin plus size
                // and divided by the reference size to normalize.
                rects[0] = new Rect(Rect1.Left / fixedWidth, Rect1.Top / fixedHeight, (Rect1.Right - Rect1.Left) / fixedWidth, (Rect1.Bottom - Rect1.Top) / fixedHeight);
                rects[1] = new Rect(Rect2.Left / fixedWidth, Rect2.Top / fixedHeight, (Rect2.Right - Rect2.Left) / fixedWidth, (Rect2.Bottom - Rect2.Top) / fixedHeight);
            }
            else
            {
                rects[0] = new Rect(Rect2.Left / fixedWidth, Rect2.Top / fixedHeight, (Rect2.Right - Rect2.Left) / fixedWidth, (Rect2.Bottom - Rect2.Top) / fixedHeight);
                rects[1] = new Rect(Rect1.Left / fixedWidth, Rect1.Top / fixedHeight, (Rect1.Right - Rect1.Left) / fixedWidth, (Rect1.Bottom - Rect1.Top) / fixedHeight);
            }

            return rects;
        }

        /// <summary>
        /// Loads the preset matching the current edit mode into FormatterProperty and pushes
        /// _FormatterProperty into the format bag. It reads the preset fields as they stand, which
        /// RebuildPanAndZoom fills. An edit mode outside the three cases leaves FormatterProperty
        /// unchanged.
        /// </summary>
        private void RebuildEffectEditor_PanAndZoom()
        {
            //Format
            switch (_editMode)
            {
                case PanAndZoomEditMode.Static:
                    FormatterProperty = _staticFormat;
                    break;
                case PanAndZoomEditMode.Animated:
                    FormatterProperty = _animatedFormat;
                    break;
                case PanAndZoomEditMode.Fly:
                    FormatterProperty = _onTheFlyFormat;
                    break;
            }
            InitOrUpdateFormat(_FormatterProperty);
            OnPropertyChanged("TheFormatBag");
            OnPropertyChanged("FormatterProperty");
        }

        #endregion


        #region  code from effect editor model

        /// <summary>
        /// Does nothing while the editor is inactive. The first active call initializes the format
        /// bag from iop and wires the bag and view events; later calls only update the bag's
        /// values. Both paths then apply the keyframe-expand state and refresh the formatter
        /// parameter.
        /// </summary>
        public void InitOrUpdateFormat(IOperatorProperty iop)
        {
            if (IsActive == false)
            {
                return;
            }

            // _isInitFormatOpBag guards the one-time setup, so the BagChanged subscription below
            // is added only on the call that sets the flag.
            if (_isInitFormatOpBag)
            {
                _formatOpBag.UpdateValues(iop);

            }
            else
            {
                _formatOpBag.Init(iop, 0, true, true);
                _isInitFormatOpBag = true;

                //disable the keyframe checkbox in PAZ editor.
                if (_formatOpBag.TheBag != null)
                {
                    // The value property at index 4 has its keyframe checkbox disabled; the count
                    // check keeps that index in range.
                    if (_formatOpBag.TheBag.ValuePropertyList != null && _formatOpBag.TheBag.ValuePropertyList.Count > 4)
                    {
                        ExtendedParameterValueProperty p_EPVP = _formatOpBag.TheBag.ValuePropertyList[4] as ExtendedParameterValueProperty;
                        if (p_EPVP != null) p_EPVP.IsKeyframesEnabled = false;
                    }
                }

                _formatOpBag.BagChanged += OnBagChanged;

                // Removing the handler before adding it keeps OnPAZSetCustom attached only once to
                // PAZSetCustomEvent.
                PAZViewFrame.PAZSetCustomEvent -= OnPAZSetCustom;// when selecting the other clip, set channel of effect 
                PAZViewFrame.PAZSetCustomEvent += OnPAZSetCustom;

                LoadCurrentStaticPresetIndex(iop);
                LoadCurrentAnimationPresetIndex(iop);
                
                //ListBox 选中
                OnPropertyChanged("FormatterPresets");
                OnPropertyChanged("StaticPresets");
                OnPropertyChanged("AnimationPresets");
            }


            SetValuePropertyKeyframeExpand(_formatOpBag.TheBag, IsKeyframeExpand);

            UpdateFormatterParameter();
        }


        /// <summary>
        /// Applies iop to the bag and, unless bSimulate is set, also passes it to
        /// SetPropertyGALROZA; a simulated call stops after the bag update.
        /// </summary>
        public void UpdateProperty(IOperatorProperty iop, bool bSimulate = false)
        {
            InitOrUpdateFormat(iop);

            if (bSimulate) { return; }

            SetPropertyGALROZA(iop, bSimulate);
        }


        /// <summary>
        /// Makes sure the clip has a pan-and-zoom formatter before an edit is applied. When the
        /// clip has no formatter custom property, a committed set-formatter-modes command switches
        /// its scaler mode to DynamicPanZoom and the document is refreshed. It returns without
        /// action when there is no track or the command cannot be created.
        /// </summary>
        private void CheckPanAndZoomEffect()
        {
            if (_track == null)
            {
                return;
            }

            // Add the PanAndZoom effect if has not been added
            IOperatorProperty op_p = _track.GetFormatterCustomProperty(_clipIndex);

            if (op_p == null)
            {
                ISetFormatterModesCommand command = _cmdRegistry.CreateCommand<ISetFormatterModesCommand>();

                if (command == null)
                {
                    return;
                }

                command.SetEditMode(SequenceEditMode.Commit);
                command.SetSequence(_seq.ObjectId);
                command.TrackIndex = _trackIndex;
                command.ClipIndex = _clipIndex;
                command.Simulate = false;
                command.ScalerMode = FormatterScalerModes.DynamicPanZoom;

                CommandSequence.Execute(command);

                Document.Refresh();
            }
        }


        /// <summary>
        /// Handles each change raised by the format bag. Any change other than "Visible" first
        /// ensures the clip has the pan-and-zoom effect. Changes from an
        /// ExtendedParameterValueProperty, the keyframe rows, are dispatched by property name;
        /// changes from other value properties are turned into actions by the bag. Commit flags are
        /// !sender.Changing, so a change still in progress is sent as a simulation and the final
        /// one is committed.
        /// </summary>
        private void OnBagChanged(ValuePropertyBase sender, string propertyName)
        {
            if (propertyName != "Visible")
            {
                CheckPanAndZoomEffect();
            }

            if (sender is ExtendedParameterValueProperty)
            {
                ExtendedParameterValueProperty pro = (ExtendedParameterValueProperty)sender;

                object action;
                object extraData;

                switch (propertyName)
                {
                    case "KeyframesEnabled":

                        // Keyframes are enabled or disabled for the bag's property IDs behind this
                        // row, with the clip length RecOut - RecIn passed as the position.
                        ValuePropertyBase base_property = ((ExtendedParameterValueProperty)sender).ValueProperty;
                        OperatorParameterAction action2 = ((sender as ExtendedParameterValueProperty).KeyframesEnabled == true) ? OperatorParameterAction.EnableKeyframes : OperatorParameterAction.DisableKeyframes;

                        int[] propertyIDs1 = _formatOpBag.GetPropertyIDs(base_property);

                        OnEffectParametersChanged2(action2, (MTime)(RecOut - RecIn), propertyIDs1);

                        break;
                    case "Position":

                        // pro.Position is relative to the clip, so RecIn is added to get the
                        // editor position; RecIn 100 and pro.Position 20 set Position to 120.
                        // Elsewhere, Position - RecIn converts back.
                        Position = pro.Position + RecIn;

                        UpdateFormatterParameter();

                        break;
                    case "GroupSelectedKeyframes":
                        _formatOpBag.CreateMunipulator(PageType.Base).Group(pro, out action);
                        OperatorInterpolationAction[] actions1 = action as OperatorInterpolationAction[];
                        if (actions1 != null && actions1.Length > 0)
                        {
                            OnEffectParametersChanged(actions1, !sender.Changing);
                        }

                        break;
                    case "UnGroupSelectedKeyframes":
                        _formatOpBag.CreateMunipulator(PageType.Base).UnGroup(pro, out action);
                        OperatorInterpolationAction[] actions2 = action as OperatorInterpolationAction[];
                        if (actions2 != null && actions2.Length > 0)
                        {
                            OnEffectParametersChanged(actions2, !sender.Changing);
                        }

                        break;
                    case "ToggleKeyframe":
                    case "DeleteKeyframe":
                        // ToggleKeyframe deletes when a keyframe already sits at the current
                        // position and adds one otherwise; DeleteKeyframe always deletes.
                        if (propertyName == "DeleteKeyframe" || pro.IsCurpositionHasKeyframe())
                        {
                            _formatOpBag.CreateMunipulator(PageType.Base).Delete(pro, out action);
                            UnSelectAllKeyframeControl();
                            OperatorInterpolationAction[] actions3 = action as OperatorInterpolationAction[];
                            if (actions3 != null && actions3.Length > 0)
                            {
                                OnEffectParametersChanged(actions3, !sender.Changing);
                            }

                        }
                        else
                        {
                            // The add path goes through ToggleKeyframe, which applies the
                            // smoothing and keyframe-mode adjustments, instead of
                            // OnEffectParametersChanged.
                            _formatOpBag.GetToggleKeyframeAction(sender
                                    as ExtendedParameterValueProperty, out action, out extraData, true,
                                 OperatorInterpolationActionType.Add);
                            UnSelectAllKeyframeControl();
                            SetNeedSelectChangedKeyframe(sender);
                            OperatorInterpolationAction[] actions3 = action as OperatorInterpolationAction[];
                            if (actions3 != null && actions3.Length > 0)
                            {
                                ToggleKeyframe(actions3);
                            }
                        }
                        break;
                    case "StartDragKeyframe":
                        // Starting a drag on a keyframe that is not selected clears the current
                        // selection first; a drag on an already selected keyframe keeps it.
                        if (pro.IsCurpositionKeyframeSelected() == false)
                        {
                            UnSelectAllKeyframeControl();
                        }
                        break;
                    case "DragKeyframeDelta":
                        // The bag ignores value writes while a drag is in progress;
                        // EndDragKeyframe clears the flag again before building the move actions.
                        _formatOpBag.IgnoreSetValue = true;
                        break;
                    case "EndDragKeyframe":
                        _formatOpBag.IgnoreSetValue = false;
                        _formatOpBag.CreateMunipulator(PageType.Base).Move(pro, out action);
                        OperatorInterpolationAction[] actions4 = action as OperatorInterpolationAction[];
                        if (actions4 != null && actions4.Length > 0)
                        {
                            OnEffectParametersChanged(actions4, !sender.Changing);
                        }
                        break;
                    case "CopyKeyframe":
                        _formatOpBag.CreateMunipulator(PageType.Base).Copy(pro);
                        break;
                    case "PasteKeyframe":
                    case "PasteBlankKeyframe":
                        UnSelectAllKeyframeControl();
                        _formatOpBag.CreateMunipulator(PageType.Base).Paste(pro, out action,
                                                                               propertyName == "PasteBlankKeyframe");
                        OperatorInterpolationAction[] actions5 = action as OperatorInterpolationAction[];
                        if (actions5 != null && actions5.Length > 0)
                        {
                            OnEffectParametersChanged(actions5, !sender.Changing);
                        }
                        break;
                    // The Can... cases only query the manipulator and store the answer on the row;
                    // nothing is sent to the effect.
                    case "CanPasteKeyframe":
                        (sender as ExtendedParameterValueProperty).CanPasteKeyframe =
                            _formatOpBag.CreateMunipulator(PageType.Base).CanPaste(pro);
                        break;
                    case "CanCutKeyframe":
                        pro.CanCutKeyframe = _formatOpBag.CreateMunipulator(PageType.Base).CanCut(pro);
                        break;
                    case "CanDeleteKeyframe":
                        pro.CanDeleteKeyframe = _formatOpBag.CreateMunipulator(PageType.Base).CanDelete(pro);
                        break;
                    default:
                        // Any other property name is converted to actions by the bag.
                        // Interpolation actions are adjusted and applied through
                        // ModifyFormatterInterpolationGALROZA; a single parameter action goes to
                        // OnEffectParametersChanged2 at the current Position.
                        _formatOpBag.GetActionsForModifiedProperty(sender, out action, out extraData);
                        OperatorInterpolationAction[] actions6 = action as OperatorInterpolationAction[];
                        if (actions6 != null)
                        {
                            // Dragging mirrors sender.Changing, which is true while a change is
                            // still in progress.
                            Dragging = sender.Changing;
                            // update keyframes to the current position when the play head is
                            //... displaying non-animated data (i.e. in the middle of a keyframe pair)
                            CalcParameter(ref actions6);
                            // The order is fixed: CalcParameter rewrites keys for the current
                            // state, then the smoothing check uses the current time interpolation,
                            // then the actions are adapted to the edit mode at the clip-relative
                            // position. Each step works on the same array left by the step before.
                            var pazHelper = PublicInterface.Get<IPAZHelper>();
                            pazHelper.CheckOperatorInterpolationActionsForSmooth(actions6, GetCurTimeInterpolation());
                            pazHelper.ChangeOperatorInterpolationActionsForKeyframsMode(EditMode,
                                        (MTime)(Position - RecIn), _FormatterParameter,
                                        _FormatterProperty, GetCurTimeInterpolation(), (MTime)FrameLength, ref actions6);

                            ModifyFormatterInterpolationGALROZA(actions6, true);
                        }
                        else
                        {
                            if (action is OperatorParameterAction)
                            {
                                OnEffectParametersChanged2((OperatorParameterAction)action, (MTime)Position, extraData as int[]);
                            }
                        }
                        break;
                }
            }
            else
            {
                object action;
                object extraData;

                _formatOpBag.GetActionsForModifiedProperty(sender, out action, out extraData);


                if (propertyName == "Value")
                {
                    UnSelectAllKeyframeControl();
                    SetNeedSelectChangedKeyframe(sender);
                }

                if (action is OperatorInterpolationAction[])
                {
                    Dragging = sender.Changing;
                    // update keyframes to the current position when the play head is
                    //... displaying non-animated data (i.e. in the middle of a keyframe pair)
                    OperatorInterpolationAction[] theactions = action as OperatorInterpolationAction[];
                    CalcParameter(ref theactions);
                    var pazHelper = PublicInterface.Get<IPAZHelper>();
                    pazHelper.CheckOperatorInterpolationActionsForSmooth(theactions, GetCurTimeInterpolation());
                    pazHelper.ChangeOperatorInterpolationActionsForKeyframsMode(EditMode,
                                    (MTime)(Position - RecIn), _FormatterParameter,
                                    _FormatterProperty, GetCurTimeInterpolation(), (MTime)FrameLength, ref theactions);

                    // Unlike the default ExtendedParameterValueProperty path, this path applies
                    // through the AndResetPreset variant.
                    ModifyFormatterInterpolationGALROZAAndResetPreset(theactions, true);
                }
                else if (action is OperatorParameterAction)
                {
                    OnEffectParametersChanged2((OperatorParameterAction)action, (MTime)Position, extraData as int[]);
                }
            }
        }

        /// <summary>
        /// Does nothing unless _isStayIn is set. It takes x from the action for parameter ID 1 and
        /// y from the action for ID 2, both expected to carry double values, and combines them with
        /// zoom and r from _FormatterParameter. PAZCreateActionEvent then generates actions for
        /// that state, and the keys of the first two generated actions are copied onto incoming
        /// actions with matching parameter IDs. Other actions and the array length stay unchanged.
        /// </summary>
        private void CalcParameter(ref OperatorInterpolationAction[] interpolationActions)
        {
            if (_isStayIn)
            {
                OperatorInterpolationAction[] actionsModelIn = null;
                PZParameter paraStarty = _FormatterParameter;
                if (null != interpolationActions && interpolationActions.Length > 0)
                {
                    for (int i = 0; i < interpolationActions.Length; i++)
                    {
                        if (interpolationActions[i].ParameterID == 1)
                        {
                            paraStarty.x = ((interpolationActions[i].key.key.Value) as
                              TypedParameterValue<double>).Value;
                        }
                        if (interpolationActions[i].ParameterID == 2)
                        {
                            paraStarty.y = ((interpolationActions[i].key.key.Value) as
                              TypedParameterValue<double>).Value;
                        }
                    }
                }

                // 生成两个Keyframe数据
                PAZCreateActionEvent(ref actionsModelIn, paraStarty.zoom, paraStarty.x, paraStarty.y, paraStarty.r);
                if (actionsModelIn != null && actionsModelIn.Length > 0 && null != interpolationActions && interpolationActions.Length > 0)
                {
                    for (int i = 0; i < interpolationActions.Length; i++)
                    {
                        if (interpolationActions[i].ParameterID == actionsModelIn[0].ParameterID)
                        {
                            interpolationActions[i].key = actionsModelIn[0].key;
                        }
                        if (interpolationActions[i].ParameterID == actionsModelIn[1].ParameterID)
                        {
                            interpolationActions[i].key = actionsModelIn[1].key;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Applies an add or remove produced by a keyframe toggle; only the first action's type
        /// decides the path. Removing the keyframe at the clip end, where time equals RecOut -
        /// RecIn, is applied as is, while any other removal is first rewritten by the helper for
        /// the current clip-relative position. Additions get the same smoothing and keyframe-mode
        /// adjustments as value edits. All paths apply through the reset-preset variant.
        /// </summary>
        private void ToggleKeyframe(OperatorInterpolationAction[] actions)
        {
            if (actions.Length == 0)
            {
                return;
            }
            IPAZHelper pazHelper = PublicInterface.Get<IPAZHelper>();
            if (actions[0].type == OperatorInterpolationActionType.Remove)
            {
                if (actions[0].key.key.Time == RecOut - RecIn)
                {
                    ModifyFormatterInterpolationGALROZAAndResetPreset(actions, true);
                }
                else
                {
                    pazHelper.ChangeOperatorInterpolationActionsForRemoveKeyframe((MTime)(Position - RecIn), _FormatterProperty, ref actions);
                    ModifyFormatterInterpolationGALROZAAndResetPreset(actions.ToArray(), true);
                }
            }
            else
            {
                pazHelper.CheckOperatorInterpolationActionsForSmooth(actions, GetCurTimeInterpolation());
                pazHelper.ChangeOperatorInterpolationActionsForKeyframsMode(EditMode, (MTime)(Position - RecIn),
                    _FormatterParameter, _FormatterProperty, GetCurTimeInterpolation(), (MTime)FrameLength, ref actions);

                ModifyFormatterInterpolationGALROZAAndResetPreset(actions, true);
            }
        }

        /// <summary>
        /// Sends interpolation actions to the clip's formatter effect as an
        /// IEffectInterpolationCommand. Nothing is sent for an empty array, a missing sequence or
        /// track, or a track whose source categories are virtual. Keyframe times snap within one
        /// frame length, and the effect duration is the clip length.
        /// </summary>
        private void OnEffectParametersChanged(OperatorInterpolationAction[] actions, bool commit)
        {
            if (actions.Length == 0)
            {
                return;
            }

            if ((_seq == null) || (_track == null))
            {
                return;
            }

            if (EffectCollectionHandler.IsTrackSourceCategoriesVirtual(_seq, _trackIndex))
            {
                return;
            }

            IEffectInterpolationCommand command = _cmdRegistry.CreateCommand<IEffectInterpolationCommand>();
            command.EffectId = _track.GetFormatterEffectID(_clipIndex);
            command.SetActions(actions);
            command.KeySnapTolerance = (MTime)FrameLength;
            command.Simulate = !commit;
            command.EffectDuration = (MTime)(RecOut - RecIn);

            // If the context lock cannot be taken, the actions are dropped. A commit runs
            // synchronously, and an uncommitted, in-progress change runs asynchronously as a
            // simulation.
            if (CommandSequence.TryLockContext(command, 0))
            {
                if (commit == true)
                {
                    CommandSequence.Execute(command);
                }
                else
                {
                    // needed so that the drag does not lock undoable commands
                    CommandSequence.ExecuteAsync(command, null, null);
                }

            }
        }


        /// <summary>
        /// Enabling keyframes goes to EnablePanAndZoomKeyframe with cur_pos. Any other parameter
        /// action is sent as an IEffectPropertyParameterCommand for the given parameter IDs with
        /// keyframe syncing off. It is dropped when the command cannot be created or the context
        /// lock fails.
        /// </summary>
        private void OnEffectParametersChanged2(OperatorParameterAction action, MTime cur_pos, int[] parameter_ids)
        {
            if (action == OperatorParameterAction.EnableKeyframes)
            {
                EnablePanAndZoomKeyframe(action, cur_pos, parameter_ids);
            }
            else
            {
                ICommandRegistry _commandRegistry4 = PublicInterface.Get<ICommandRegistry>();
                IEffectPropertyParameterCommand command = _commandRegistry4.CreateCommand<IEffectPropertyParameterCommand>();
                if (command != null)
                {
                    command.EffectId = _track.GetFormatterEffectID(_clipIndex);
                    command.SetAction(action);
                    command.SetParameterIDs(parameter_ids);
                    command.EffectDuration = (MTime)(RecOut - RecIn);
                    command.SyncKeyframes = false;
                    if (CommandSequence.TryLockContext(command, 0))
                    {
                        CommandSequence.Execute(command);
                    }
                }
            }
        }

        #endregion
    }
}
