/*
 * Shows a preview of the fill clip held by the bound ValuePropertyFillClip, lets the user set its
 * mark-in by scrubbing, and takes picture or video drops and color picks as new fills. A
 * DataContext change hooks the clip's PropertyChanged and builds the preview through
 * UpdateClipFillControl. Clip changes flow back in two ways: a MarkIn change only moves the player
 * position, and any other change rebuilds the preview. Scrub positions from the player model flow
 * out to MarkIn. OnUnloaded shuts down the model and both views, and OnLoaded rebuilds them if the
 * control is loaded again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for InspectorItemFillClip.xaml
    /// </summary>
    public partial class InspectorItemFillClip : UserControl
    {
        /// <summary>
        /// Looked up once in the constructor and compared with record.AssetType in DataHasPicVideo
        /// to pick out picture and video objects.
        /// </summary>
        private readonly uint _pictureAssetType;       // The type ID for picture files
        private readonly uint _videoAssetType;         // The type ID for video files

        // Our controller...
        private DropManager _dropManager;

        // Our initialization housekeeping...
        private Boolean _isLoaded;

        // These want to be models, but WPF won't permit this without additional controller overhead?

        private IPreviewMediaPlayerModel _previewModel;
        /// <summary>
        /// Both views are built over the same _previewModel and kept across rebuilds, so each is
        /// created once per model; OnUnloaded shuts them down and clears them.
        /// </summary>
        private IView _preview;     
        private IView _scrubber;     

        /// <summary>
        /// The bound property, or null when DataContext is not a ValuePropertyFillClip; the color,
        /// drop and scrub handlers all write back to it.
        /// </summary>
        private ValuePropertyFillClip _fillProp;

        public InspectorItemFillClip()
        {
            InitializeComponent();

            // We need to get model and view control initializations set up... 

            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
            _videoAssetType = AssetDbHelper.GetTypeId("Video");

            DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);
        }
  
        /// <summary>
        /// Each binding hooks its clip; a DataContext change unhooks the previous clip first.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // our datacontext is a FillClip

            if (_fillProp != null && _fillProp.Value != null)
                _fillProp.Value.PropertyChanged -= OnClipPropertyChanged;

            _fillProp = DataContext as ValuePropertyFillClip;

            if (_fillProp != null)
            {
                UpdateBackgroundFill(_fillProp.Value);
            }
        }

        /// <summary>
        /// Update the background with the new FillClip
        /// </summary>
        /// <param name="fill"></param>
        private void UpdateBackgroundFill(FillClip fill)
        {
            if (fill == null) return;

            // Removing before adding keeps exactly one subscription even when the same clip comes
            // through here again, for example when OnLoaded rebuilds after an unload.
            fill.PropertyChanged -= OnClipPropertyChanged;
            fill.PropertyChanged += OnClipPropertyChanged;

            // Set up a new Preview
            UpdateClipFillControl(fill);
        }

        private  void OnClipPropertyChanged(Object sender, PropertyChangedEventArgs  e)
        {
            // A mark-in change only moves the existing player instead of rebuilding the whole
            // preview.
            if (e.PropertyName == "MarkIn")
            {
                var clip = sender as FillClip;

                if (clip == null)
                    return;

                if (_previewModel != null && clip.ClipId != null)
                {
                    // Position is set only when it differs, so a MarkIn that came from scrubbing
                    // (already equal to Position) does not reset the player.
                    if (_previewModel.Position !=  clip.MarkIn)
                    {
                         _previewModel.Position = clip.MarkIn;
                    }
                }

                return;
            }

            // Need to fully replace the control...

            if (_fillProp != null)
            {
                // Any other clip property, such as its id, document or source, may point at
                // different media, so the preview is built again from the current value.
                UpdateClipFillControl(_fillProp.Value);
            }
        }

        /// <summary>
        /// Replace the previously displayed fill control
        /// </summary>
        /// <param name="fill"></param>
        private void UpdateClipFillControl(FillClip fill)
        {
            // Without a valid clip id, a document and a source reference there is nothing to show,
            // so the current preview is left as it is.
            if (fill == null || fill.ClipId == null || fill.ClipId.IsInvalid() || fill.Document == null || fill.SourceRefId == -1) return;


            // The model is created once and reused; on reuse its handler is removed first, so it
            // is attached at most once and only for finite clips.
            if (_previewModel == null)
            {
                _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                _previewModel.Initialize(new MVCInfo());
            }
            else
            {
                _previewModel.PropertyChanged -= OnPreviewModelPropertyChanged;            	
            }

            // set player source clip to show
            bool clipHasInfiniteDuration = false;

            var snapshot = fill.Document.GetObject(fill.ClipId);
            if (snapshot.Is<IBaseClip>())
            {
                var clip = snapshot.As<IBaseClip>();

                _previewModel.SetClip(clip);
                clipHasInfiniteDuration = clip.ClipDuration.IsInfinity;

                // An infinite clip has no timeline, so it gets no start position, no mark-in
                // position and no scrub handler, and the scrubber is removed below.
                if (!clipHasInfiniteDuration)
                {
                    _previewModel.StartPos = (MTime)0.0;
                    _previewModel.Position = fill.MarkIn;

                    _previewModel.PropertyChanged += OnPreviewModelPropertyChanged;
                }

                if (_previewModel.M_Player != null)
                {
                    _previewModel.M_Player.EnableDoubleClick = false;
                }
            }

            // The inlay view is made once per model; later rebuilds only put the same view back
            // into DropZone.
            if (_preview == null && _previewModel != null)
            {
                _preview = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Normal, "Inlay"));
                if (_preview != null)
                {
                    _preview.Initialize(new MVCInfo());
                }
            }

            if (_preview != null)
                DropZone.Child = (UIElement)_preview.UIElement;

            // The transport view is made lazily, the first time a finite clip is shown.
            if (!clipHasInfiniteDuration && _scrubber == null)
            {
                _scrubber = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Expert, "Transport"));
                if (_scrubber != null)
                {
                    _scrubber.Initialize(new MVCInfo());
                }
            }

            if (!clipHasInfiniteDuration && _scrubber != null)
            {
                ScrubberBorder.Child = (UIElement)_scrubber.UIElement;
            }

            // For an infinite clip the scrubber is taken off screen, but _scrubber is kept so a
            // later finite clip can show it again.
            if (clipHasInfiniteDuration)
            {
                ScrubberBorder.Child = null;
            }
        }

         private void OnPreviewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_fillProp == null || _fillProp.Value == null) return;

            switch(e.PropertyName)
            {
                case "Position":
                    {
                        // Only positions set by the user during scrubbing become the new MarkIn;
                        // positions set from code when not scrubbing are not written back.
                        if (_previewModel.IsScrubbing) 
                        {
                            _fillProp.MarkIn = _previewModel.Position;
                        }
                    }
                    break;

                case "IsScrubbing":
                    {
                        // Changing mirrors the scrub state, so the bound property knows when a run
                        // of MarkIn updates starts and ends.
                        _fillProp.Changing = _previewModel.IsScrubbing;
                    }
                    break;
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Loaded can fire more than once without an Unloaded in between; the flag keeps the
            // drop manager from being created twice.
            if (_isLoaded) return;

            _isLoaded = true;

            _dropManager = new DropManager(this) { AllowDropFlags = DropFlags.Media };

            _dropManager.CanDrop += OnCanDrop;
            _dropManager.Dropped += OnDropped;

            // After OnUnloaded _previewModel is null, so a reload rebuilds the preview; if the
            // DataContext change already built it, it is left alone.
            if (_fillProp != null && _previewModel == null)
                UpdateBackgroundFill(_fillProp.Value);
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;

            if (_fillProp != null && _fillProp.Value != null)
            {
                // Removes the handler from the clip it was added to in UpdateBackgroundFill.
                _fillProp.Value.PropertyChanged -= OnClipPropertyChanged;
            }

            if (_dropManager != null)
            {
                _dropManager.CanDrop -= OnCanDrop;
                _dropManager.Dropped -= OnDropped;
                _dropManager = null;
            }

            if (_preview != null)
            {
                _preview.Shutdown();
                _preview = null;
            }

            if (_scrubber != null)
            {
                _scrubber.Shutdown();
                _scrubber = null;
            }

            if (_previewModel != null)
            {
                // The model goes last, after both views that were built on it, and is nulled so
                // OnLoaded knows to rebuild.
                _previewModel.PropertyChanged -= OnPreviewModelPropertyChanged;            	
                _previewModel.Shutdown();
                _previewModel = null;
            }
        }

        /// <summary>
        /// Potential Drop of Dragged Referenced File to the image
        /// </summary>
        /// <param name="sender">sender is DropManager</param>
        /// <param name="e">Drag Event args</param>
        private void OnCanDrop(object sender, DropEventArgs e)
        {
            // Get pic or video file
            IDbObject firstFoundPicVideoObject;
            bool isVideo;
            
            // Copy is offered only when the data holds a picture or video and the bound property
            // allows media drops; otherwise the drop is refused.
            if (DataHasPicVideo(e.DragEventArgs.Data, out firstFoundPicVideoObject, out isVideo) && EnableMediaDrop())
            {
                e.DragEventArgs.Effects = DragDropEffects.Copy;
            }
            else
                e.DragEventArgs.Effects = DragDropEffects.None;
        }

        private bool DataHasPicVideo(IDataObject data, out IDbObject firstFoundPicVideoObject, out bool isVideo)
        {
            // get dragged object
            var draggedObj = DataObjectHelper.GetData(data, DragDropFormats.DbObjectList);
            // Check if is has pic or video
            var draggedObjList = draggedObj as System.Collections.Generic.IList<IDbObject>;
            if (draggedObjList != null)
            {
                // The first match wins: for a list of a text asset, a video and a picture, the
                // video is returned with isVideo true.
                foreach (var obj in draggedObjList)
                {
                    // Only add one ref at a time
                    var record = obj.Record;
                    // Objects without a record cannot be typed and are skipped.
                    if (record == null) continue;
                    if (record.AssetType == _pictureAssetType || record.AssetType == _videoAssetType)
                    {
                        firstFoundPicVideoObject = obj;
                        isVideo = record.AssetType == _videoAssetType;
                        return true;
                    }
                }
            }

            firstFoundPicVideoObject = null;
            isVideo = false;
            return false;
        }

        /// <summary>
        /// Dragged referenced objects dropped
        /// </summary>
        /// <param name="sender">sender is DropManager</param>
        /// <param name="e">Drop Event Args</param>
        private void OnDropped(object sender, DropEventArgs e)
        {
            // Get first pic or video file
            IDbObject firstFoundPicVideoObject;
            bool isVideo;

            if (DataHasPicVideo(e.DragEventArgs.Data, out firstFoundPicVideoObject, out isVideo))
            {
                var fillProp = DataContext as ValuePropertyFillClip;
                // Only the first picture or video found is passed on, through DroppedObject on the
                // current data context.
                fillProp.DroppedObject = firstFoundPicVideoObject;
            }
        }

        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking opens the title editor's color picker through a remote command, and the
            // picker reports picks through the two callbacks below.
            RemoteModelCommand cmd = new RemoteModelCommand();

            // Send the command to open the new color browser
            cmd.RemoteCommandName = "TitleEditor.ShowColorPicker";

            var showMyColorParameters = ClassTypeImplementingInterface.CreateInstance<IShowColorCommandParameter>();

            showMyColorParameters.Color = null;
            showMyColorParameters.ColorChangedCallBack = OnColorChanged; // Callback for when the Color changes
            showMyColorParameters.GradientChangedCallBack = OnGradientChanged;

            cmd.Execute(showMyColorParameters);
        }

        private void OnColorChanged(Braveren.TaltaNia.ISolidColorBrushParameterValue color)
        {
            var fillProp = DataContext as ValuePropertyFillClip;
            // The callbacks write to whatever DataContext is bound when the picker reports, not to
            // the one bound when it was opened.
            fillProp.NewSolidColor = color;
        }

        private void OnGradientChanged(Braveren.TaltaNia.ILinearGradientBrushParameterValue gradient)
        {
            var fillProp = DataContext as ValuePropertyFillClip;
            fillProp.NewGradientColor = gradient;
        }

        private bool EnableMediaDrop()
        {
            var fillProp = DataContext as ValuePropertyFillClip;
            // With no fill clip bound, media drops are always refused.
            return fillProp != null && fillProp.EnableMediaDrop;
        }
    }
}
