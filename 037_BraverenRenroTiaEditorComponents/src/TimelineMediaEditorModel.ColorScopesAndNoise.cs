/*
 * Drives the color-correction and correction panels of the timeline media editor and produces its
 * video scope images. The selected type lives in CurEditColor and CurEditCorrections. The rebuild
 * methods look up the effect matching that type in _effects and then either update the single
 * TimelineFxItem held in _fxColor or _fxCorrections, or replace it; when nothing matches they fall
 * back to the None type. Scope frames arrive through two mutually exclusive entry points:
 * CompositionTarget_Rendering pulls frames from the playback window while the color-grading
 * preview is off, and RenderScopeImage receives pushed frames while it is on. Both feed
 * CalcCurrentVideoScope, which caches the bitmap in oldBmpResult and raises VideoScopeImage. The
 * noise section only forwards to the noise profile model of the current effect model or correction
 * editor.
 */
using Braveren.TaltaNia;
using System;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using System.Windows;
using System.Windows.Resources;
using Braveren.AppFramework.WPF;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public partial class TimelineMediaEditorModel
    {
        /// <summary>
        /// Keeps _fxColor holding at most one item, the one for the effect that matches
        /// CurEditColor, or empties it and resets the type to None when no such effect exists.
        /// </summary>
        private void RebuildColor()
        {
            // With no color type chosen yet, Basic_Video is picked automatically only when there
            // is a clip being edited and its video color collection already contains the enhance
            // effect; otherwise the list is emptied and the method stops.
            if (CurEditColor == ColorType.None)
            {
                if (_curEditID != null && _effects != null && _effects.GetIndex_Colors(SourceCategories.Video, enhanceID) >= 0)
                {
                    CurEditColor = ColorType.Basic_Video;
                }
                else
                {
                    _fxColor.Clear();
                    CurEditColor = ColorType.None;
                    return;
                }
            }
            // From here CurEditColor is never None, so effId is a real operator ID and effs is
            // _effects.Colors, which is shared by all four color types.
            OperatorId effId = GetCurColorID();
            IEffectCollection effs = GetCurColorColloction();
            if (effs == null || effs.Count == 0)
            {
                _fxColor.Clear();
                CurEditColor = ColorType.None;
                return;
            }
            // Only the first effect whose property ID equals effId is used; the loop returns as
            // soon as that effect has been handled.
            for (int i = 0; i < effs.Count; i++)
            {
                IEffect fx = effs[i];
                IOperatorProperty property = fx.GetProperty(fx.Categories);
                if (property.ID == effId)
                {
                    IEffectManager mgr = AppFramework.PublicInterface.Get<IEffectManager>();
                    bool hasEditor = mgr.GetEditorDescription(property.ID) != null;
                    bool isActive = effs.IsActive(i);
                    // Any effect whose categories include the Video bit counts as video and
                    // everything else counts as audio, so an effect flagged both video and audio
                    // is treated as video.
                    SourceCategories category = (fx.Categories & SourceCategories.Video) != SourceCategories.None ? SourceCategories.Video : SourceCategories.Audio;
                    string name = GetCorrectionEffectName(property);

                    // Video Color correction only has one opType.
                    EffectUsage opType = EffectUsage.Replace;

                    // Reusing the existing item when it already stands for the same effect keeps
                    // its EffectEditor, which is passed back into Update. A new item would start
                    // with a null editor.
                    if (_fxColor.Count == 1 && _fxColor[0].EffectId == effId)
                    {
                        _fxColor[0].Update(_fxColor, _source, _seq, _track, _source.As<IBaseClip>(), fx.ObjectId, CommandSequence, property.ID, opType, category, name, isActive, hasEditor, false, false, _fxColor[0].EffectEditor, true);
                        _fxColor[0].NotifyPropertyChanged("IsActive");
                    }
                    else
                    {
                        _fxColor.Clear();
                        // A fresh item copies the panel's current keyframe-expand and
                        // expand-enable states so it matches what the UI already shows.
                        TimelineFxItem fxItem = new TimelineFxItem(_fxColor, _source, _seq, _track, _source.As<IBaseClip>(), fx.ObjectId, CommandSequence, property.ID, opType, category, name, isActive, hasEditor, false, false, null, true);
                        fxItem.IsKeyframeExpand = IsKeyframeExpand;
                        fxItem.IsExpandEnable = IsExpandEnable;
                        _fxColor.Add(fxItem);
                    }
                    return;
                }
            }
            // Reached when the collection holds no effect with the wanted ID, for example after
            // that effect has been removed from the clip.
            _fxColor.Clear();
            CurEditColor = ColorType.None;
        }

        /// <summary>
        /// Maps the color type to the operator ID of its effect. None and any unlisted type give
        /// default(OperatorId), which matches no effect.
        /// </summary>
        private OperatorId GetCurColorID()
        {
            switch (CurEditColor)
            {
                case ColorType.Basic_Video:
                    return enhanceID;
                case ColorType.ToneCurve_Video:
                    return ToneCurveID;
                case ColorType.HSLTuning:
                    return HSLTuningID;
                case ColorType.ColorWheel:
                    return ColorWheelID;
            }
            return default(OperatorId);
        }

        /// <summary>
        /// All four color types read the same _effects.Colors collection. A null result for None or
        /// any other type is handled by the callers in the same way as an empty collection.
        /// </summary>
        private IEffectCollection GetCurColorColloction()
        {
            switch (CurEditColor)
            {
                case ColorType.Basic_Video:
                case ColorType.ToneCurve_Video:
                case ColorType.HSLTuning:
                case ColorType.ColorWheel:
                    {
                        return _effects.Colors;
                    }
            }
            return null;
        }


        /// <summary>
        /// Unlike GetCurColorColloction, this returns the color collection whatever the current
        /// color type is.
        /// </summary>
        public IEffectCollection Get_effects_Colors()
        {
            return _effects.Colors;
        }

        /// <summary>
        /// Points the effect editor at the selected color correction, refreshes the effect stack
        /// and tells the model to update its color presets.
        /// </summary>
        protected void RebuildEffectEditor_Color()
        {
            // During undo or redo a None type is left alone rather than switched back to
            // Basic_Video, so the restored state is not overwritten.
            if (CurEditColor == ColorType.None && !_isUndoRedo)
            {
                ExecuteColor("Basic_Video");
                return;
            }
            // Without an effect model there is nothing to edit, so only the list refresh is
            // raised.
            if (CurrentEffectModel == null)
            {
                OnPropertyChanged("RebuildColor");  // Refresh correction list item
                return;
            }

            bool ignoreKeyframe = false; 
            bool updateIndex = true;


            IEffectCollection editEffs = GetCurColorColloction();
            // An out-of-range selection, including -1 or any index when FxColor is empty, clears
            // the editor by passing a null effect.
            if (SelectedColorsIdx >= FxColor.Count || SelectedColorsIdx < 0)
            {
                EditEffect(null, CurrentEffectModel, ignoreKeyframe, updateIndex);
                OnPropertyChanged("RebuildColor");  // Refresh correction list item
            }
            else
            {
                // Find selected correction
                int idx = -1;
                switch (CurEditColor)
                {
                    case ColorType.Basic_Video:
                    case ColorType.ToneCurve_Video:
                    case ColorType.HSLTuning:
                    case ColorType.ColorWheel:
                        {
                            // The index is looked up in _effects.Colors, which is the same
                            // collection as editEffs for these four types, so it can index
                            // editEffs directly.
                            idx = _effects.GetIndex_Colors(_effectCategories, FxColor[SelectedColorsIdx].EffectId);
                        }
                        break;
                }
                // When the selected item's effect is no longer in the collection, the method
                // returns here and skips the stack refresh and the preset notification below.
                if (idx < 0)
                {
                    return;
                }

                // Update selected correction
                EditEffect(editEffs[idx], CurrentEffectModel, ignoreKeyframe, updateIndex);
                OnPropertyChanged("RebuildColor");  // Refresh correction list item
            }

            RefreshFxStack(FxColor, CurrentEffectModel);

            if (CurrentEffectModel != null)
            {
                CurrentEffectModel.NotifyUpdateColorPreset();
            }
        }

        /// <summary>
        /// Finds the color effect with the given ID in the editor's categories and returns its
        /// property stamped with this model's Duration. It returns null when the effect is absent.
        /// </summary>
        public IOperatorProperty GetColorProperty(OperatorId ID)
        {
            IEffectCollection effs = GetCurColorColloction();
            int idx = _effects.GetIndex_Colors(_effectCategories, ID);
            if (idx < 0)
            {
                return null;
            }
            IOperatorProperty property = effs[idx].GetProperty(effs[idx].Categories);
            // This assigns Duration onto the property object returned by GetProperty, so that
            // object is changed as a side effect.
            property.Duration = Duration;
            return property;
        }

        /// <summary>
        /// Same lookup as GetColorProperty, but for the effect of the first, and normally only,
        /// FxColor item. It returns null when the list is empty, when CurEditColor is None (idx
        /// stays -1) or when the effect is gone.
        /// </summary>
        public IOperatorProperty GetCurColorProperty()
        {
            if (FxColor.Count == 0)
                return null;

            IEffectCollection effs = GetCurColorColloction();
            int idx = -1;

            switch (CurEditColor)
            {
                case ColorType.Basic_Video:
                case ColorType.ToneCurve_Video:
                case ColorType.HSLTuning:
                case ColorType.ColorWheel:
                    {
                        idx = _effects.GetIndex_Colors(_effectCategories, FxColor[0].EffectId);
                    }
                    break;
            }
            if (idx < 0)
            {
                return null;
            }

            IOperatorProperty property = effs[idx].GetProperty(effs[idx].Categories);
            property.Duration = Duration;
            return property;
        }

        /// <summary>
        /// Restores the color type remembered for the clip being edited. A null edit ID or a clip
        /// with no stored entry starts at None.
        /// </summary>
        private void InitColor()
        {
            if (_curEditID != null && _clipEditColorDictionary.ContainsKey(_curEditID))
            {
                CurEditColor = _clipEditColorDictionary[_curEditID];
            }
            else
            {
                CurEditColor = ColorType.None;
            }
        }


        /// <summary>
        /// Copies every pixel row into one tightly packed array. For example, a 1920-pixel-wide
        /// Bgr32 source gives a stride of 1920 * 32 / 8 = 7680 bytes, and at 1080 rows the array
        /// holds 8,294,400 bytes.
        /// </summary>
        private static byte[] ConvertBitmapSourceToByteArray(BitmapSource bitmapSource)
        {
            int stride = bitmapSource.PixelWidth * bitmapSource.Format.BitsPerPixel / 8;
            var pixels = new byte[bitmapSource.PixelHeight * stride];
            bitmapSource.CopyPixels(pixels, stride, 0);
            return pixels;
        }

        /// <summary>
        /// Requests a single frame of the current clip at the playhead. The frame uses the
        /// project's full pixel size with square pixels and is taken at this model's track index,
        /// position and clip index.
        /// </summary>
        private BitmapSource GetClipImage()
        {
            var sequence = SequenceHelper.GetSequence(Document);
            IImageSource imgsrc = sequence.As<IImageSource>();
            // A sequence that does not expose an image source cannot produce a frame, so null is
            // returned.
            if (imgsrc == null)
                return null;

            ImageParameters imgparam = new ImageParameters();
            imgparam.TrackIndex = TrackIndex;
            imgparam.Position = Position;
            imgparam.ClipIndex = ClipIndex;
            imgparam.Width = VideoFormat.PixelX.Value;
            imgparam.Height = VideoFormat.PixelY.Value;
            imgparam.SquarePixels = true;

            DelayLoadedMrThumbnail thumbnail = new DelayLoadedMrThumbnail();
            var request = imgsrc.GetImage(thumbnail, imgparam, ThumbnailRequestOptions.None, null);

            // The thumbnail's bitmap is used only when the request reports Success; any other
            // state returns null.
            if (request.State != CacheRequestState.Success)
            {
                return null;
            }

            return thumbnail.BitmapSource;
        }


        /// <summary>
        /// Handle of the playback window whose current media sample CompositionTarget_Rendering
        /// reads for the scopes.
        /// </summary>
        public nint hWnd { get; set; }

        /// <summary>
        /// Per-frame WPF rendering handler that feeds live playback frames into the scope while the
        /// scope is visible and the color-grading preview is off.
        /// </summary>
        public unsafe void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            // While the color-grading preview is on, frames come through RenderScopeImage instead,
            // so this path stays idle and the two paths never both draw.
            if (!IsShowVideoScope || IsShowColorGradingPreview)
                return;

            // WPF can raise Rendering more than once for the same frame; comparing RenderingTime
            // skips these repeats. A null argument is treated as time zero.
            TimeSpan currentRenderingTime = e != null ? ((RenderingEventArgs)e).RenderingTime : new TimeSpan(0);
            if (mLastWPFRender == currentRenderingTime)
                return;


            var mediaSample = InlayConnector.GetCurrentMediaSample(hWnd);

            if (mediaSample != null)
            {
                try
                {
                    // The same display tick count means the sample has not changed since the last
                    // scope. ForceUpdateOneFrame allows exactly one redraw of it and is then
                    // cleared.
                    uint newSampleDisplayTime = mediaSample.GetDisplayTickCount();
                    if (mLastSampleDisplayTime == newSampleDisplayTime)
                    {
                        if (!ForceUpdateOneFrame)
                            return;
                        else
                            ForceUpdateOneFrame = false;
                    }


                    InlaySample.BufferType bufferFormat = mediaSample.GetType();
                    // Only 32-bit BGRA and BGRx samples are processed. Other formats are still
                    // released, and the render time is still recorded, but the scope is not
                    // updated.
                    if (bufferFormat == InlaySample.BufferType.BT_BGRA32 || bufferFormat == InlaySample.BufferType.BT_BGRx32)
                    {
                        int width = System.Convert.ToInt32(mediaSample.GetWidth());
                        int height = System.Convert.ToInt32(mediaSample.GetHeight());

                        // The reused buffer is resized only when the frame size changes. For
                        // example, a 1280x720 frame needs 1280 * 720 * 4 = 3,686,400 bytes.
                        if (pImageData.GetLength(0) != (width * height * 4))
                        {
                            System.Array.Resize(ref pImageData, width * height * 4);
                        }

                        // Pinning the managed array keeps the garbage collector from moving it
                        // while native code writes rows of width * 4 bytes into it.
                        fixed (byte* pBuffer = pImageData)
                        {
                            IntPtr ptr = (IntPtr)pBuffer;
                            mediaSample.ReadBuffer(ptr, width, height, width * 4);
                        }

                        if (null != pImageData)
                        {
                            CalcCurrentVideoScope(ref pImageData, width, height);
                        }

                        // The tick count is stored only after a scope has been computed, so an
                        // unsupported sample does not block the next supported one.
                        mLastSampleDisplayTime = newSampleDisplayTime;
                    }
                }
                finally
                {
                    // The sample is released in finally so it is given back even if reading or
                    // scope calculation throws.
                    mediaSample.Release();
                }

                // The render time is recorded only when a sample was obtained. With no sample, a
                // later Rendering call at the same time will try again.
                mLastWPFRender = currentRenderingTime;
            }
        }

        /// <summary>
        /// Entry point for frames pushed in from outside. It only acts while both the color-grading
        /// preview and the scope are shown, which is the opposite of the
        /// CompositionTarget_Rendering gate.
        /// </summary>
        public void RenderScopeImage(byte[] data, int width, int height)
        {
            if (!IsShowColorGradingPreview || !IsShowVideoScope)
                return;

            if (null != data)
            {
                CalcCurrentVideoScope(ref data, width, height);
            }
        }

        /// <summary>
        /// Turns a BGRA frame into the selected scope type and publishes it. Each branch allocates
        /// a Bgr32 output buffer sized for its scope, fills it with the matching native calculation
        /// and caches it as a 96-dpi bitmap.
        /// </summary>
        public void CalcCurrentVideoScope(ref byte[] pImageData, int nWidth, int nHeight)
        {
            if (IsWaveFormType)
            {
                // The waveform is 256 rows tall and as wide as the frame; a 1920-wide frame gives
                // 1920 * 256 * 4 = 1,966,080 output bytes.
                int outlineHeight = 256;
                int outlineWidth = nWidth;

                int outbufferLength = outlineWidth * outlineHeight * 4;
                byte[] outBufferData = new byte[outbufferLength];

                int[] maxValue = new int[1];
                int intensivityService = 24;

                // The expression 20000 / 2000 is integer division and passes 10. The result
                // replaces the cached image only when the call does not return 1.
                int nSampleValue = GraphCalculate_RGBWaveform_Transform(pImageData, nHeight, nWidth, intensivityService, 20000 / 2000, ref outBufferData[0], outbufferLength, maxValue);
                if (nSampleValue != 1)
                {
                    int bmpstride = outlineWidth * 4;
                    System.Windows.Media.PixelFormat hisPixelFormats = System.Windows.Media.PixelFormats.Bgr32;

                    BitmapSource bmpsrctemp = BitmapSource.Create(outlineWidth, outlineHeight, 96, 96, hisPixelFormats, null, outBufferData, bmpstride);
                    oldBmpResult = bmpsrctemp;
                    OnPropertyChanged("VideoScopeImage");
                }
            }
            else if (IsVectorColorType)
            {
                // The vectorscope is a fixed 512 x 512 image whatever the frame size.
                int outlineHeight = 512;
                int outlineWidth = 512;

                int outbufferLength = outlineWidth * outlineHeight * 4;
                byte[] outBufferData = new byte[outbufferLength];

                int intensivityService = 24;
                // Masking only happens with the color-grading preview on, which means only for
                // frames arriving through RenderScopeImage. While drawing, the temporary brush
                // mask is used; otherwise the stored mask is used.
                if (HasArea && IsShowColorGradingPreview)
                {
                    if (IsDrawing)
                    {
                        if (TempVectorColorBrushMask != null && TempVectorColorBrushMask.Length != 0)
                        {
                            // The mask is applied to pImageData in place, so the caller's frame
                            // buffer is blacked out where the mask is zero.
                            ImageDoSpecialMask(ref pImageData, nWidth, nHeight, TempVectorColorBrushMask);
                        }
                    }
                    else
                    {
                        byte[] bmpArray = VectorColorBrushMask;
                        if (bmpArray != null && bmpArray.Length != 0)
                        {
                            ImageDoSpecialMask(ref pImageData, nWidth, nHeight, bmpArray);
                        }
                    }
                }

                GraphCalculate_VectorColor_Transform(pImageData, nHeight, nWidth, intensivityService, 20000 / 2000, ref outBufferData[0]);

                int bmpstride = outlineHeight * 4;
                System.Windows.Media.PixelFormat hisPixelFormats = System.Windows.Media.PixelFormats.Bgr32;

                // Width and height are passed in swapped order compared with the other branches,
                // but both are 512, so the 2048-byte stride still matches.
                BitmapSource bmpsrctemp = BitmapSource.Create(outlineHeight, outlineWidth, 96, 96, hisPixelFormats, null, outBufferData, bmpstride);
                oldBmpResult = bmpsrctemp;
                OnPropertyChanged("VideoScopeImage");
            }
            else if (IsHistogramType)
            {
                // The histogram is 256 columns wide and three times the frame height tall; a
                // 1080-row frame gives 3240 rows and 256 * 3240 * 4 = 3,317,760 bytes.
                int outlineHeight = nHeight * 3;
                int outlineWidth = 256;

                int outbufferLength = outlineWidth * outlineHeight * 4;
                byte[] outBufferData = new byte[outbufferLength];

                int intensivityService = 24;

                GraphCalculate_Histogram_Transform(pImageData, nHeight, nWidth, intensivityService, 20000 / 2000, ref outBufferData[0]);

                int bmpstride = outlineWidth * 4;
                System.Windows.Media.PixelFormat hisPixelFormats = System.Windows.Media.PixelFormats.Bgr32;

                BitmapSource bmpsrctemp = BitmapSource.Create(outlineWidth, outlineHeight, 96, 96, hisPixelFormats, null, outBufferData, bmpstride);
                oldBmpResult = bmpsrctemp;
                OnPropertyChanged("VideoScopeImage");
            }
            else if (IsRGBParadeType)
            {
                int outlineHeight = 256;
                // The RGB parade places three frame-width columns side by side at 256 rows; a
                // 1920-wide frame gives 5760 columns.
                int outlineWidth = nWidth * 3;

                int outbufferLength = outlineWidth * outlineHeight * 4;
                byte[] outBufferData = new byte[outbufferLength];

                int intensivityService = 24;

                GraphCalculate_RGBParade_Transform(pImageData, nHeight, nWidth, intensivityService, 20000 / 2000, ref outBufferData[0]);

                int bmpstride = outlineWidth * 4;
                System.Windows.Media.PixelFormat hisPixelFormats = System.Windows.Media.PixelFormats.Bgr32;

                BitmapSource bmpsrctemp = BitmapSource.Create(outlineWidth, outlineHeight, 96, 96, hisPixelFormats, null, outBufferData, bmpstride);
                oldBmpResult = bmpsrctemp;
                OnPropertyChanged("VideoScopeImage");
            }
            else
            {
                // With no scope type selected, the cached image is dropped.
                oldBmpResult = null;
            }
        }


        /// <summary>
        /// Zeroes all four bytes of each pixel whose mask byte is 0. Mask bytes map one per pixel:
        /// byte offset i belongs to pixel i / 4, so offset 8 is checked against pMask[2].
        /// </summary>
        private void ImageDoSpecialMask(ref byte[] pImageData, int nWidth, int nHeight, byte[] pMask)
        {
            int tem = nHeight * nWidth * 4;
            for (int i = 0; i < tem; i += 4)
            {
                // Pixels beyond the end of the mask are left unchanged, so a short mask only
                // affects the leading pixels.
                if ((i / 4 < pMask.Length) && (0 == pMask[i / 4]))
                {
                    pImageData[i] = 0;
                    pImageData[i + 1] = 0;
                    pImageData[i + 2] = 0;
                    pImageData[i + 3] = 0;
                }
            }
        }

        public BitmapSource VideoScopeImage
        {
            get
            {
                // The cached bitmap is kept even while the scope is hidden. The getter simply
                // reports null then, so showing the scope again can display the last result.
                if (IsShowVideoScope)
                {
                    return oldBmpResult;
                }
                else
                    return null;
            }
        }

        public bool NotChangeColor
        {
            get { return _notChangeColor; }
            set
            {
                // Notification is raised only when the value actually changes.
                if (_notChangeColor != value)
                {
                    _notChangeColor = value;
                    OnPropertyChanged("NotChangeColor");
                }
            }
        }

        /// <summary>
        /// 目前只检测第一组颜色数据。
        /// </summary>
        private void CheckChangeColor(DocumentChangedEventArgs e)
        {
            // Nothing is checked when there is no color item or while _notChangeColor is set.
            if (FxColor.Count == 0 || _notChangeColor)
                return;

            foreach (ObjectChangedInfo objInfo in e.ChangedObjectIds)
            {
                // A change to the first color item's object turns on the color-grading preview.
                // That switches scope input from the rendering loop to RenderScopeImage.
                if (objInfo.ObjectId == FxColor[0].ObjectID)
                {
                    IsShowColorGradingPreview = true;
                    break;
                }
            }
        }
        #region Noise reduce
        /// <summary>
        /// True only when the current effect model has a noise profile model that reports a noise
        /// profile; a missing model gives false.
        /// </summary>
        public bool IsApplyNoiseReduction
        {
            get
            {
                if (null == CurrentEffectModel || null == CurrentEffectModel.NoiseProfileModel)
                    return false;

                return CurrentEffectModel.NoiseProfileModel.HasNosieProfile;
            }
        }

        /// <summary>
        /// Reflects whether the noise profile model is showing its generate-noise grid; false
        /// without an effect model or noise profile model.
        /// </summary>
        public bool IsGeneratingNoiseProfile
        {
            get
            {
                if (null == CurrentEffectModel || null == CurrentEffectModel.NoiseProfileModel)
                    return false;

                return CurrentEffectModel.NoiseProfileModel.IsGenerateNoiseGridVisible;
            }
        }

        /// <summary>
        /// Passes through the profile-generate control visibility of the noise profile model; false
        /// when either model is missing.
        /// </summary>
        public bool IsProfileGenerateControlVisible
        {
            get
            {
                if (null == CurrentEffectModel || null == CurrentEffectModel.NoiseProfileModel)
                    return false;

                return CurrentEffectModel.NoiseProfileModel.IsProfileGenerateControlVisible;
            }
        }

        /// <summary>
        /// Start of the noise sample range. It is read from the correction effect editor's noise
        /// profile model, not from CurrentEffectModel as the properties above are.
        /// </summary>
        public double NoiseSelectStartTime
        {
            get
            {
                // A missing editor or noise profile model gives zero.
                if (null == CorrectionEffectEditor || null == CorrectionEffectEditor.NoiseProfileModel)
                    return 0.0;

                return CorrectionEffectEditor.NoiseProfileModel.NoiseStartTime;
            }
            set
            {
                // Without an editor or noise profile model, the assignment is silently dropped and
                // nothing is notified.
                if (null == CorrectionEffectEditor || null == CorrectionEffectEditor.NoiseProfileModel)
                    return;

                // The change notification is raised after every assignment, even when the value is
                // the same.
                CorrectionEffectEditor.NoiseProfileModel.NoiseStartTime = value;
                OnPropertyChanged("NoiseSelectStartTime");
            }
        }

        /// <summary>
        /// End of the noise sample range. It uses the same source and the same null handling as
        /// NoiseSelectStartTime.
        /// </summary>
        public double NoiseSelectEndTime
        {
            get
            {
                if (null == CorrectionEffectEditor || null == CorrectionEffectEditor.NoiseProfileModel)
                    return 0.0;

                return CorrectionEffectEditor.NoiseProfileModel.NoiseEndTime;
            }
            set
            {
                if (null == CorrectionEffectEditor || null == CorrectionEffectEditor.NoiseProfileModel)
                    return;

                CorrectionEffectEditor.NoiseProfileModel.NoiseEndTime = value;
                OnPropertyChanged("NoiseSelectEndTime");
            }
        }

        /// <summary>
        /// Asks the noise profile model to reload its start and end times from the effect property.
        /// It does nothing when the editor or model is missing.
        /// </summary>
        private void SetNoiseStartEndTimeByProperty()
        {
            if (null == CorrectionEffectEditor || null == CorrectionEffectEditor.NoiseProfileModel)
                return;

            CorrectionEffectEditor.NoiseProfileModel.SetNoiseStartEndTimeByProperty();
        }
        #endregion
    }

    public partial class TimelineMediaEditorModel
    {
        /// <summary>
        /// Selected correction type. A change records the previous value in LastEditCorrections,
        /// stores the new one for the clip being edited, notifies, and updates canvas visibility.
        /// </summary>
        public CorrectionsType CurEditCorrections
        {
            get { return _curEditCorrections; }
            set
            {
                if (_curEditCorrections != value)
                {
                    LastEditCorrections = _curEditCorrections;
                    _curEditCorrections = value;
                    // With no clip being edited, the new value is kept only in this model and is
                    // not remembered per clip.
                    if (_curEditID != null)
                    {
                        if (_clipEditCorrectionsDictionary.ContainsKey(_curEditID))
                        {
                            _clipEditCorrectionsDictionary[_curEditID] = value;
                        }
                        else
                        {
                            _clipEditCorrectionsDictionary.Add(_curEditID, value);
                        }
                    }
                    OnPropertyChanged("CurEditCorrections");
                    RefreshCorrectionsCanvasVis();
                }
            }
        }

        public string CorrectionsText
        {
            get { return _correctionsText; }
            set
            {
                if (_correctionsText != value)
                {
                    _correctionsText = value;
                    OnPropertyChanged("CorrectionsText");
                }
            }
        }

        public ICommand CorrectionCommand
        {
            get { return _correctionCommand; }
        }
        /// <summary>
        /// Command handler that maps a correction name to the toggle for its effect. Corrections go
        /// through ToggleCorrection, adjustments through TogglePropertyOverrides and rotation
        /// through ToggleEffect.
        /// </summary>
        private void ExecuteCorrection(object parameter)
        {
            // Non-string parameters are ignored entirely, including the noise UI refresh at the
            // end.
            if (!(parameter is string)) { return; }
            string type = parameter as string;
            switch (type)
            {
                case "Enhance_Video": // Video Correction
                    ToggleCorrection(enhanceID, SourceCategories.Video, CorrectionsType.Enhance_Video);
                    break;
                case "Adjustments_Video":
                    TogglePropertyOverrides(m_AdjustmentsID, SourceCategories.Video, CorrectionsType.Adjustments_Video);
                    break;
                case "Stabilize":
                    ToggleCorrection(stabilizeID, SourceCategories.Video, CorrectionsType.Stabilize);
                    break;
                case "LensCorrection":
                    ToggleCorrection(LesID, SourceCategories.Video, CorrectionsType.LensCorrection);
                    break;
                case "Equalize": // Audio Correction
                    ToggleCorrection(equalizerID, SourceCategories.Audio, CorrectionsType.Equalize);
                    break;
                case "Adjustments_Audio":
                    TogglePropertyOverrides(m_AudioAdjustmentsID, SourceCategories.Audio, CorrectionsType.Adjustments_Audio);
                    break;
                case "Compressor":
                    ToggleCorrection(compressorID, SourceCategories.Audio, CorrectionsType.Compressor);
                    break;
                case "Expander":
                    ToggleCorrection(expanderID, SourceCategories.Audio, CorrectionsType.Expander);
                    break;
                case "DeEsser":
                    ToggleCorrection(deEsserID, SourceCategories.Audio, CorrectionsType.DeEsser);
                    break;
                case "NoiseReduction":
                    ToggleCorrection(denoiseID, SourceCategories.Audio, CorrectionsType.NoiseReduction);
                    break;
                case "PitchScaling":
                    ToggleCorrection(pitchScalingID, SourceCategories.Audio, CorrectionsType.PitchScaling);
                    break;
                case "Crop":
                    ToggleCrop();
                    break;
                case "Straighten":
                    ToggleCorrection(ImageOperator.Image2dID, SourceCategories.Video, CorrectionsType.Straighten);
                    break;
                case "RedEye":
                    ToggleCorrection(ImageOperator.RedEyeID, SourceCategories.Video, CorrectionsType.RedEye);
                    break;
                // Snipping adds no effect; it only resets the aspect-ratio choice to its first
                // entry and selects the snipping type.
                case "Snipping":
                    SnippingAspectRatioComboBoxIndex = 0;
                    CurEditCorrections = CorrectionsType.Snipping;
                    break;
                case "Rotate":
                    ToggleEffect(rotateID, SourceCategories.Video, CorrectionsType.Rotate);
                    break;
                // An unknown name changes nothing, but the noise profile UI below is still
                // refreshed.
                default:
                    break;
            }

            // Runs after every recognized or unrecognized string so the noise profile controls
            // match the new selection.
            if (CurrentEffectModel != null)
            {
                if (CurrentEffectModel.NoiseProfileModel != null)
                {
                    CurrentEffectModel.NoiseProfileModel.UpdateUIProperty();
                }
            }
        }

        /// <summary>
        /// Deselects any correction. RebuildCorrections then clears the correction list and raises
        /// the button refresh.
        /// </summary>
        public void ClearCorrection()
        {
            CurEditCorrections = CorrectionsType.None;
            RebuildCorrections();
        }

        /// <summary>
        /// Adds the property-override effect and selects it when it is missing. When it exists, the
        /// call deselects it if it is already selected, or switches to it otherwise, and then
        /// rebuilds the editor.
        /// </summary>
        protected void TogglePropertyOverrides(OperatorId EffId, SourceCategories category, CorrectionsType type)
        {
            int idx = _effects.GetIndex_PropertyOverrides(category, EffId);
            if (idx < 0)
            {
                // The type is selected before the effect is added. The add path calls neither
                // RebuildCorrections nor RebuildEffectEditor here.
                CurEditCorrections = type;
                _effects.Add_PropertyOverrides(EffId, 0, 1);
            }
            else
            {
                // Choosing the already-selected type acts as an off switch: the selection returns
                // to None and the list is emptied.
                if (type == _curEditCorrections)
                {
                    CurEditCorrections = CorrectionsType.None;
                    _fxCorrections.Clear();
                }
                else
                {
                    CurEditCorrections = type;
                    RebuildCorrections();
                }
                RebuildEffectEditor();
            }
        }


        /// <summary>
        /// Same toggle logic as TogglePropertyOverrides, but applied to the clip's correction
        /// collection.
        /// </summary>
        protected void ToggleCorrection(OperatorId EffId, SourceCategories category, CorrectionsType type)
        {
            int idx = _effects.GetIndex_Correction(category, EffId);
            if (idx < 0)
            {
                CurEditCorrections = type;
                _effects.Add_Correction(EffId, 0, 1, true, null);
            }
            else
            {
                if (type == _curEditCorrections)
                {
                    CurEditCorrections = CorrectionsType.None;
                    _fxCorrections.Clear();
                }
                else
                {
                    CurEditCorrections = type;
                    RebuildCorrections();
                }
                RebuildEffectEditor();
            }
        }

        /// <summary>
        /// Same toggle logic for the clip's effect collection, except that switching to this type
        /// does not call RebuildCorrections.
        /// </summary>
        protected void ToggleEffect(OperatorId EffId, SourceCategories category, CorrectionsType type)
        {
            int idx = _effects.GetIndex_Effect(category, EffId);
            if (idx < 0)
            {
                CurEditCorrections = type;
                _effects.Add_Effect(EffId, 0, true);
            }
            else
            {
                if (type == _curEditCorrections)
                {
                    CurEditCorrections = CorrectionsType.None;
                    _fxCorrections.Clear();
                }
                else
                {
                    CurEditCorrections = type;
                }
                RebuildEffectEditor();
            }
        }


        /// <summary>
        /// Counterpart of RebuildColor for corrections. It keeps _fxCorrections at one item for the
        /// effect matching CurEditCorrections, and the usage type depends on which correction is
        /// selected.
        /// </summary>
        private void RebuildCorrections()
        {
            OnPropertyChanged("CurCorrectionButtons");
            if (CurEditCorrections == CorrectionsType.None)
            {
                _fxCorrections.Clear();
                // Here the type is already None, so the setter sees no change and raises nothing.
                CurEditCorrections = CorrectionsType.None;
                return;
            }
            OperatorId effId = GetCurCorrectionID();
            IEffectCollection effs = GetCurCorrectionColloction();
            if (effs == null || effs.Count == 0)
            {
                _fxCorrections.Clear();
                CurEditCorrections = CorrectionsType.None;
                return;
            }
            // Only the first effect with a matching property ID is used. On a match, canvas
            // visibility is refreshed before returning.
            for (int i = 0; i < effs.Count; i++)
            {
                IEffect fx = effs[i];
                IOperatorProperty property = fx.GetProperty(fx.Categories);
                if (property.ID == effId)
                {
                    IEffectManager mgr = AppFramework.PublicInterface.Get<IEffectManager>();
                    bool hasEditor = mgr.GetEditorDescription(property.ID) != null;
                    bool isActive = effs.IsActive(i);
                    SourceCategories category = (fx.Categories & SourceCategories.Video) != SourceCategories.None ? SourceCategories.Video : SourceCategories.Audio;
                    string name = GetCorrectionEffectName(property);

                    // Video Correction has two opTypes, which are duplicate and reset based on whether there already exists
                    // an correction or not.
                    EffectUsage opType = GetUsage();

                    // As with colors, reusing the matching item keeps its EffectEditor. The flag
                    // arguments differ from the color list: true where the color list passes
                    // false, and false in the last position.
                    if (_fxCorrections.Count == 1 && _fxCorrections[0].EffectId == effId)
                    {
                        _fxCorrections[0].Update(_fxCorrections, _source, _seq, _track, _source.As<IBaseClip>(), fx.ObjectId, CommandSequence, property.ID, opType, category, name, isActive, hasEditor, true, false, _fxCorrections[0].EffectEditor, false);
                        _fxCorrections[0].NotifyPropertyChanged("IsActive");
                    }
                    else
                    {
                        _fxCorrections.Clear();
                        TimelineFxItem fxItem = new TimelineFxItem(_fxCorrections, _source, _seq, _track, _source.As<IBaseClip>(), fx.ObjectId, CommandSequence, property.ID, opType, category, name, isActive, hasEditor, true, false, null, false);
                        fxItem.IsKeyframeExpand = IsKeyframeExpand;
                        fxItem.IsExpandEnable = IsExpandEnable;
                        _fxCorrections.Add(fxItem);
                    }

                    RefreshCorrectionsCanvasVis();
                    return;
                }
            }
            // No effect in the collection matched the selected correction, so the list is cleared
            // and the selection returns to None.
            _fxCorrections.Clear();
            CurEditCorrections = CorrectionsType.None;
        }

        /// <summary>
        /// Chooses the usage passed to the correction item. Rotate gives None, the adjustments and
        /// Crop give Reset, and every other type, including Snipping and None through the default
        /// branch, gives Duplicate.
        /// </summary>
        private EffectUsage GetUsage()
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
                case CorrectionsType.Straighten:
                case CorrectionsType.RedEye:
                    return EffectUsage.Duplicate;
                case CorrectionsType.Adjustments_Video:
                case CorrectionsType.Adjustments_Audio:
                case CorrectionsType.Crop:
                    return EffectUsage.Reset;
                case CorrectionsType.Rotate:
                    return EffectUsage.None;
                default:
                    return EffectUsage.Duplicate;
            }
        }
    }
}
