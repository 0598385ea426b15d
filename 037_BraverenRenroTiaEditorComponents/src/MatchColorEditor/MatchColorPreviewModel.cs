/*
 * Drives one Match Color preview pane. It holds a media player model and a pan-and-zoom model, and
 * points the player at a single clip's time range. SetDocument works out where the clip starts and
 * how long it runs. It records the clip's rec-in and mark-in, then sets the player's window, its
 * marks and its position to that range. CreateInlayView and CreateTransportButtonsView build and
 * cache the views that the preview control reads on load. GetFrameBufferArray spins up a separate
 * CPU player, uses the cached rec-in and mark-in to map the current position to a source frame,
 * and copies that frame's pixels out.
 */
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;

using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.MatchColorEditor
{
    internal class MatchColorPreviewModel : Model, IPublicInterface
    {
        #region Fields

        private IPreviewMediaPlayerModel _previewModel;
        private IPanZoomModel _panZoomModel;
        private double _visibleTimespan;
        private double _visibleStartTime;
        private IBaseClip _clip;
        /// <summary>
        /// Timeline start of the clip. Together with _clipMarkin it converts a player position into
        /// a position in the source media.
        /// </summary>
        private MTime _clipRecin;
        private MTime _clipMarkin;

        private IView _inlay;
        private IView _transportButtonsView;

        #endregion


        #region Constructor

        private string _previewName = string.Empty;

        /// <summary>
        /// The player is set to render quality and watched for size changes. Both models are nested
        /// so that they follow this model's lifecycle.
        /// </summary>
        public MatchColorPreviewModel(string previewName)
        {
            _previewName = previewName;

            // create the IPreviewMediaPlayerModel
            _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
            if (_previewModel != null)
            {
                _previewModel.M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Render;
                _previewModel.PropertyChanged += OnPreviewModelChanged;
            }
            AddNestedModel(_previewModel);

            // create the IPanZoomModel
            _panZoomModel = ClassTypeImplementingInterface.CreateInstance<IPanZoomModel>();
            AddNestedModel(_panZoomModel);
        }

        #endregion


        #region Model Overrides

        public string Description
        {
            get
            {
                return "Match Color Preview Model";
            }
        }

        /// <summary>
        /// Unhooking before the base shutdown stops size updates from reaching the pan-and-zoom
        /// model while it is being torn down.
        /// </summary>
        public override bool Shutdown()
        {
            if (_previewModel != null)
            {
                _previewModel.PropertyChanged -= OnPreviewModelChanged;
            }

            base.Shutdown();
            return true;
        }

        #endregion


        #region Models

        public IPreviewMediaPlayerModel PreviewModel { get { return _previewModel; } }

        public IPanZoomModel PanZoomModel { get { return _panZoomModel; } }

        #endregion


        #region Event Handlers

        private void OnPreviewModelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "OriginalSize")
            {
                // Keeps pan and zoom in step with the media's native size each time the player
                // reports a new one.
                _panZoomModel.OriginalContentSize = _previewModel.OriginalSize;
            }
        }

        #endregion


        #region Properties

        public double VisibleTimespan
        {
            get { return _visibleTimespan; }
            set
            {
                // Raises a change notice only when the value really changes, so setting the same
                // value again does not trigger listeners.
                if (_visibleTimespan != value)
                {
                    _visibleTimespan = value;
                    OnPropertyChanged("VisibleTimespan");
                }
            }
        }

        public double VisibleStartTime
        {
            get { return _visibleStartTime; }
            set
            {
                if (_visibleStartTime != value)
                {
                    _visibleStartTime = value;
                    OnPropertyChanged("VisibleStartTime");
                }
            }
        }

        #endregion


        #region Implementation

        /// <summary>
        /// A null input clears the player's document. An input that lacks a document or a clip is
        /// ignored and leaves the earlier state in place.
        /// </summary>
        public void SetDocument(InputValueProperty inputValueProperty, Braveren.TaltaNia.ISequence parentSequence)
        {
            if (inputValueProperty == null)
            {
                _previewModel.SetDocument(null);
            }
            else if (inputValueProperty.Document != null && inputValueProperty.Clip != null)
            {
                _clip = inputValueProperty.Clip;
                if(_clip == null)
                    return;

                
                MTime startTime;
                MTime duration;

                if (parentSequence == null)
                {
                    // A clip on its own plays from its own ClipIn. Mark-in and rec-in are set
                    // equal, so the later position mapping adds no offset.
                    startTime = _clip.ClipIn;
                    duration = _clip.ClipDuration;

                    _clipMarkin = _clipRecin = _clip.ClipIn;
                }
                else
                {
                    uint trackIndex, clipIndex;
                    // Inside a sequence, the clip's track and slot give its timeline start
                    // (rec-in), its source start (mark-in) and its length.
                    parentSequence.GetTrackAndIndex(_clip.ObjectId, out trackIndex, out clipIndex);
                    ITrack track = parentSequence.GetTrack(trackIndex);

                    _clipRecin = startTime = track.GetRecIn(clipIndex);
                    _clipMarkin = track.GetMarkIn(clipIndex);
                    duration = track.GetDuration(clipIndex);
                }

                setPreviewModelClipAndTime(_clip, startTime, duration);

            }
        }

        /// <summary>
        /// Sets the clip first, then every window, mark and position to the same range. For
        /// example, start 10 and duration 5 give an end of 15 for the player, its inner player and
        /// the transport marks, and both positions are parked at 10.
        /// </summary>
        private void setPreviewModelClipAndTime(IBaseClip clip, Braveren.TaltaNia.MTime startTime, Braveren.TaltaNia.MTime duration)
        {
            _previewModel.SetClip(clip, startTime);

            VisibleStartTime = startTime;
            VisibleTimespan = duration;

            _previewModel.M_Player.StartPos = startTime;
            _previewModel.M_Player.EndPos = startTime + duration;
            _previewModel.M_Player.Player.Start = startTime;
            _previewModel.M_Player.Player.End = startTime + duration;

            _previewModel.M_Transport.MarkIn = startTime;
            _previewModel.M_Transport.MarkOut = startTime + duration;

            _previewModel.M_Player.Position = startTime;//MarkIn
            _previewModel.M_Transport.Position = startTime;//MarkIn
        }

        #endregion

        public IView Inlay { get { return _inlay; } }

        /// <summary>
        /// Builds the view again on every call and caches the latest one in Inlay, which the
        /// preview control reads.
        /// </summary>
        public IView CreateInlayView()
        {
            _inlay = ModelViewManager.GetView(_previewModel, new MvViewHint(default(MvExpertLevel), "Inlay"));
            return _inlay;
        }

        public IView TransportButtonsView { get { return _transportButtonsView; } }

        public IView CreateTransportButtonsView()
        {
          
            IModel trbModel = _previewModel.M_Transport;

            // Asks for the elementary transport-controls view of the player's transport model and
            // caches it for the control.
            _transportButtonsView = ModelViewManager.GetView(trbModel, new MvViewHint(MvExpertLevel.Elementary, "TransportControls"));

            return _transportButtonsView;
        }

        /// <summary>
        /// Uses a separate player forced onto CPU display, so the preview player is not disturbed.
        /// It is shut down in the finally block on every path.
        /// </summary>
        public void GetFrameBufferArray(ref byte[] rgbaArray, ref int pixelWidth, ref int pixelHeight)
        {
            Braveren.TaltaNia.AssetDb.IDbObject dbObject = SequenceHelper.GetClipDbObject(_clip);
            IPreviewMediaPlayerModel previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
            try
            {

            previewModel.M_Player.ForceCPUDisplay = true;
            previewModel.Initialize(new MVCInfo());
            previewModel.M_Player.PlaybackQualityMode = PlaybackQuality.PQ_Preview;
            previewModel.M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Default;
            // SetClip runs synchronously through the current thread's dispatcher at the highest
            // priority, so the clip is loaded before the next line reads it.
            Dispatcher.CurrentDispatcher.Invoke(DispatcherPriority.Send, new System.Action(() => { previewModel.SetClip(dbObject); })); 

            IImageSource clipImageSource = (previewModel.M_Player.Clip != null && previewModel.M_Player.Clip.Valid ? previewModel.M_Player.Clip.As<IImageSource>() : null);
            if (clipImageSource != null)
            {
                
                ImageParameters imageParameters = new ImageParameters();
                // Maps the preview position to a source position. For example, rec-in 10, mark-in
                // 2 and position 13 give 13 − 10 + 2 = 5.
                imageParameters.Position = _previewModel.Position - _clipRecin + _clipMarkin;
                DelayLoadedMrThumbnail thumbRequest = new DelayLoadedMrThumbnail();
                ICacheRequest request = clipImageSource.GetImage(thumbRequest, imageParameters, ThumbnailRequestOptions.FullFrame | ThumbnailRequestOptions.Exact, null);

                BitmapSource bitmap = null;
                if (request.State == Braveren.AppFramework.CacheRequestState.Finished)
                {
                    bitmap = thumbRequest.BitmapSource;
                }
                // If the image request has not finished, or returns no bitmap, the method returns
                // and leaves all three ref arguments unchanged.
                if (bitmap == null)
                    return;
                pixelWidth = bitmap.PixelWidth;
                pixelHeight = bitmap.PixelHeight;
                // Bytes per row. For example, 1920 pixels at 32 bits per pixel give 7680, so the
                // buffer holds height × 7680 bytes.
                int stride = bitmap.PixelWidth * bitmap.Format.BitsPerPixel / 8;
                rgbaArray = new byte[bitmap.PixelHeight * stride];
                bitmap.CopyPixels(rgbaArray, stride, 0);
            }
            }
            finally
            {
                previewModel.Shutdown();
            }
        }
        public string PreviewName
        {
            get { return _previewName; }
            set
            {
                if (_previewName != value)
                {
                    _previewName = value;
                    OnPropertyChanged("PreviewName");
                }
            }
        }
    }
}
