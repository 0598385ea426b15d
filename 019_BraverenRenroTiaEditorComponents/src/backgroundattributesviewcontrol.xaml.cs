/*
 * Shows and edits a title background: a drop zone previews the fill (solid colour, gradient,
 * prompt text, or image/video clip), a second zone takes background audio, and a scrubber appears
 * for video. InitUI attaches to the BackgroundAttributesModel found in the DataContext, and the
 * model's PropertyChanged events drive the Update methods. Dropped assets and scrubbing are
 * written back through the model's commands. Loaded builds the drop managers and Unloaded removes
 * them, detaches the zone contents and closes the preview. The preview model, preview view and
 * scrubber are created lazily and released together by ClosePreviewModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;



namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public partial class BackgroundAttributesViewControl : UserControl
    {
        /// <summary>
        /// Watches DropZone and accepts drops that SetBackgroundMediaCommand can execute.
        /// </summary>
        private DropManager             _dropManager;
        /// <summary>
        /// Watches AudioDropZone; it uses the same drop flags as the image zone, and acceptance is
        /// decided by SetBackgroundAudioCommand.
        /// </summary>
        private DropManager             _dropManagerAudio;
        /// <summary>
        /// Null whenever the DataContext is not a BackgroundAttributesModel, in which case every
        /// update and command path returns without acting.
        /// </summary>
        private BackgroundAttributesModel _backgroundModel;

        private uint _pictureAssetType;
        private uint _videoAssetType;
        private uint _audioAssetType;
        private uint _soundStageAssetType;

        /// <summary>
        /// Set by OnLoaded and cleared by OnUnloaded, so a repeated Loaded event does not create a
        /// second pair of drop managers.
        /// </summary>
        private bool                    _isLoaded;

        /// <summary>
        /// The preview player model, its inlay view and its transport scrubber are built in
        /// UpdateBackgroundMedia and released only by ClosePreviewModel.
        /// </summary>
        IPreviewMediaPlayerModel        _previewModel;
        IView                           _preview;
        IView                           _scrubber;


        public BackgroundAttributesViewControl(IModel model)
        {
            // The DataContext is set before DataContextChanged is subscribed, so this first
            // assignment does not reach InitUI; the explicit InitUI call at the end of the
            // constructor covers it.
            DataContext = model;

            InitializeComponent();

            DropZone.SizeChanged += new SizeChangedEventHandler(DropZone_SizeChanged);

            Loaded += new RoutedEventHandler(OnLoaded);
            Unloaded += new RoutedEventHandler(OnUnloaded);
            _pictureAssetType = AssetDbHelper.GetTypeId("Picture");
            _videoAssetType = AssetDbHelper.GetTypeId("Video");
            _audioAssetType = AssetDbHelper.GetTypeId("Audio");
            _soundStageAssetType = AssetDbHelper.GetTypeId("SoundStage");

            DataContextChanged += OnDataContextChanged;
            InitUI();
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            InitUI();
        }

        /// <summary>
        /// Unsubscribing from the previous model first means a replaced model can no longer push
        /// updates into this control.
        /// </summary>
        private void InitUI()
        {
            if (_backgroundModel != null)
            {
                _backgroundModel.PropertyChanged -= OnModelPropertyChanged;
            }

            _backgroundModel = DataContext as BackgroundAttributesModel;

            if (_backgroundModel != null)
            {
                _backgroundModel.PropertyChanged += OnModelPropertyChanged;

                // Hosts the model's colour picker view inside this control's content presenter.
                colorPickerContent.Content = _backgroundModel.ColorPickerView.UIElement;

                UpdateBackgroundFill();
                UpdateBackgroundMedia();
            }
        }

        private void DropZone_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Returns only when both dimensions changed from a non-zero previous size. The height
            // is recomputed on the first layout (previous size 0) or when only one dimension
            // changes. Because the zone's own Height is then set, the follow-up height-only change
            // recomputes the same height and the sizing settles.
            if (e.WidthChanged && e.HeightChanged &&
                e.PreviousSize.Height != 0 && e.PreviousSize.Width != 0)
            {
                return;
            }

            UpdateAspectRatio(e.NewSize.Width);
        }

        /// <summary>
        /// A second Loaded event while already loaded returns at once, so drop managers are not
        /// duplicated.
        /// </summary>
        private void OnLoaded(Object sender, RoutedEventArgs e)
        {
            if (_isLoaded == true)
            {
                return;
            }

            _isLoaded = true;

            _dropManager = new DropManager(DropZone);
            _dropManager.AllowDropFlags = DropFlags.BackgroundImage;
            _dropManager.CanDrop += new CanDropEventHandler(OnCanDrop);
            _dropManager.Dropped += new DroppedEventHandler(OnDropped);

            _dropManagerAudio = new DropManager(AudioDropZone);

            _dropManagerAudio.AllowDropFlags = DropFlags.BackgroundImage;
            _dropManagerAudio.CanDrop += new CanDropEventHandler(OnCanDropAudio);
            _dropManagerAudio.Dropped += new DroppedEventHandler(OnDroppedAudio);

            // Refreshes both fill and media, so a control that is loaded again after Unloaded
            // rebuilds the preview that OnUnloaded closed.
            UpdateBackgroundFill();
            UpdateBackgroundMedia();
        }

        private void OnUnloaded(Object sender, RoutedEventArgs e)
        {
            if (_dropManager != null)
            {
                // A new delegate over the same target and method compares equal, so this removes
                // the handler that OnLoaded added.
                _dropManager.CanDrop -= new CanDropEventHandler(OnCanDrop);
                _dropManager.Dropped -= new DroppedEventHandler(OnDropped);
            }

            if (_dropManagerAudio != null)
            {
                _dropManagerAudio.CanDrop -= new CanDropEventHandler(OnCanDropAudio);
                _dropManagerAudio.Dropped -= new DroppedEventHandler(OnDroppedAudio);
            }

            // Detaching the zone contents and closing the preview leaves the control empty until
            // the next Loaded rebuilds it.
            DropZone.Child = null;
            ScrubberBorder.Child = null;
            
            ClosePreviewModel();

            _isLoaded = false;
        }

        private void OnModelPropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case TitleEditorConstants.SceneAspectRatioProperty:
                    {
                        // Uses the zone's current width, so a change to the scene aspect ratio
                        // only recomputes the zone's height.
                        UpdateAspectRatio(DropZone.ActualWidth);
                    }
                    break;

                case BackgroundAttributesModel.BackgroundFillProperty:
                    {
                        UpdateBackgroundFill();
                    }
                    break;

                // A new clip ID reloads the preview clip; a MarkIn change only seeks the existing
                // preview.
                case "ClipID":
                    {
                        UpdateBackgroundMedia();
                    }
                    break;

                case "MarkIn":
                    {
                        UpdateBackgroundMediaMarkIn();
                    }
                    break;
                // Update Audio
                case BackgroundAttributesModel.HasBackgroundAudioProperty:
                    {
                        UpdateBackgroundAudio();
                   }
                    break;
            }
        }

        private void UpdateBackgroundAudio()
        {
            if (_backgroundModel == null)
            {
                return;
            }
            if (_backgroundModel.HasBackgroundAudio)
            {
                // The audio zone takes its brush from this control's resources when audio is set,
                // and from the application-wide checkerboard brush when it is not.
                var brush = Resources["AudioDropZoneBrush"] as Brush;
                AudioDropZone.Background = brush;
            }         
            else 
            {
                var brush = Application.Current.Resources["Skin02_TitlerCheckerboard_Brush"] as System.Windows.Media.Brush;
                AudioDropZone.Background = brush;
            }

        }

        private void UpdateBackgroundMediaMarkIn()
        {
            if (_backgroundModel == null)
            {
                return;
            }

            BackgroundType type = _backgroundModel.BackgroundFill;
            // Seeks only for image or video fills, and only when a preview and a clip exist;
            // otherwise the new mark-in takes effect the next time UpdateBackgroundMedia builds
            // the preview.
            if (type == BackgroundType.Image || type == BackgroundType.Video)
            {
                if (_previewModel != null && _backgroundModel.ClipID != null)
                {
                    _previewModel.Position = _backgroundModel.MarkIn;
                }
            }
        }

        private void UpdateBackgroundFill()
        {
            if (_backgroundModel == null)
            {
                return;
            }

            BackgroundType type = _backgroundModel.BackgroundFill;
            UIElement content;

            // Every non-media fill closes any media preview and clears the scrubber. Image and
            // Video are left untouched here because UpdateBackgroundMedia owns that content.
            switch (type)
            {
                case BackgroundType.SolidColor:
                    {
                        ClosePreviewModel();

                        content = Resources["SolidColorRect"] as UIElement;

                        // If the resource is missing, the previous zone content and scrubber are
                        // kept.
                        if (content != null)
                        {
                            DropZone.Child = content;
                            ScrubberBorder.Child = null;
                        }
                    }
                    break;

                case BackgroundType.LinearGradient:
                    {
                        ClosePreviewModel();

                        content = Resources["LinearGradientRect"] as UIElement;

                        if (content != null)
                        {
                            DropZone.Child = content;
                            ScrubberBorder.Child = null;
                        }
                    }
                    break;

                // Particle backgrounds and any unlisted fill type show the drop prompt text.
                case BackgroundType.BgMedia_Particle:
                default:
                    {
                        ClosePreviewModel();

                        content = Resources["BackgroundDropZoneText"] as UIElement;

                        DropZone.Child = content;
                        ScrubberBorder.Child = null;
                    }
                    break;

                case BackgroundType.Image:
                case BackgroundType.Video:
                    break;
            }
        }

        /// <summary>
        /// The views are shut down before the player model they display. The PropertyChanged
        /// handler is removed before the model shuts down, so late position events no longer write
        /// mark-in commands.
        /// </summary>
        private void ClosePreviewModel()
        {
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
                _previewModel.PropertyChanged -= OnPreviewModel_PropertyChanged;
                _previewModel.Shutdown();
                _previewModel = null;
            }
        }

        private void UpdateBackgroundMedia()
        {
            if (_backgroundModel == null)
            {
                return;
            }

            BackgroundType type = _backgroundModel.BackgroundFill;

            if (type == BackgroundType.Image || type == BackgroundType.Video)
            {
                // Check for a background image change...
                if (_backgroundModel.Document == null || _backgroundModel.ClipID == null || _backgroundModel.ClipID.IsInvalid())
                {
                    return;
                }

                bool isStill = false;

                // The player model is created once and reused for later clip changes; if no
                // implementation is available, nothing is previewed.
                if (_previewModel == null)
                {
                    _previewModel = ClassTypeImplementingInterface.CreateInstance<IPreviewMediaPlayerModel>();
                    if (_previewModel == null)
                        return;
                    _previewModel.Initialize(new MVCInfo());

                    if (_previewModel.M_Player != null)
                        _previewModel.M_Player.PlaybackDisplayMode = PlaybackDisplayMode.PS_Inlay; // No mouse interactivity, no scrubbing, etc.
                }

                IObjectSnapshot snapshot = _backgroundModel.Document.GetObject(_backgroundModel.ClipID);

                // Set the background clip and duration
                if (snapshot != null && snapshot.Is<IBaseClip>())
                {
                    IBaseClip baseClip = snapshot.As<IBaseClip>();
                    // A clip with infinite duration is treated as a still image. It is loaded at
                    // time 0 and gets no scrubber; a video clip starts at the model's MarkIn.
                    isStill = baseClip.ClipDuration.IsInfinity;

                    _previewModel.SetClip(
                        baseClip,
                        isStill ? new MTime(0.0) : _backgroundModel.MarkIn);

                    if (_previewModel.M_Player != null)
                        _previewModel.M_Player.EnableDoubleClick = false; // No mouse interactivity, no scrubbing, etc.

                    _previewModel.StartPos = new MTime(0.0);

                    if (!isStill)
                    {
                        // Removing the handler before adding it keeps exactly one subscription
                        // when this method runs again for a new clip on the same preview model.
                        _previewModel.PropertyChanged -= OnPreviewModel_PropertyChanged;
                        _previewModel.PropertyChanged += OnPreviewModel_PropertyChanged;
                    }
                }

                // The inlay view is built once per preview model; ClosePreviewModel sets it to
                // null so the next media update creates a fresh one.
                if (_preview == null && _previewModel != null)
                {
                    _preview = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Standard, "Inlay"));

                    if (_preview != null)
                    {
                        _preview.Initialize(new MVCInfo());
                        Binding b = new Binding();
                        // The binding has no explicit source, so OpacityProperty.Value is resolved
                        // against the preview element's data context.
                        b.Path = new PropertyPath("OpacityProperty.Value");
                        _preview.UIElement.SetBinding(OpacityProperty, b);
                    }
                }

                // Only Stretch fit mode passes the scene aspect ratio to the player; every other
                // mode passes 0.0.
                double sceneAspectRatio = (_backgroundModel.BackgroundFitMode == BackgroundFitModeTypes.FitMode_Stretch ? _backgroundModel.SceneAspectRatio : 0.0);

                ((_previewModel.M_Player as BasePlayerModel).SpecialAspectRation) = sceneAspectRatio;




                if (_preview != null)
                {
                    DropZone.Child = (UIElement)_preview.UIElement;
                }

                // A still has no transport view. A video gets one transport view per preview
                // model, shown in ScrubberBorder.
                if (!isStill && _scrubber == null)
                {
                    _scrubber = ModelViewManager.GetView(_previewModel, new MvViewHint(MvExpertLevel.Expert, "Transport"));

                    if (_scrubber != null)
                    {
                        _scrubber.Initialize(new MVCInfo());
                    }
                }

                if (!isStill && _scrubber != null)
                {
                    ScrubberBorder.Child = (UIElement)_scrubber.UIElement;
                }

                // Clears any scrubber left from an earlier video clip when the new clip is a
                // still.
                if (isStill)
                {
                    ScrubberBorder.Child = null;
                }
            }
        }

        private void OnPreviewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            IPreviewMediaPlayerModel model = sender as IPreviewMediaPlayerModel;

            if (_backgroundModel == null || model == null)
            {
                return;
            }

            switch (e.PropertyName)
            {
                // Position changes turn into mark-in commands only while the user is scrubbing, so
                // ordinary playback does not move the mark-in.
                case TimelineFrameConstants.Position:
                    {
                        if (model.IsScrubbing)
                        {
                            _backgroundModel.SetBackgroundVideoMarkInCommand(model.Position, model.IsScrubbing);
                        }
                    }
                    break;
                case "IsScrubbing":
                    {
                        // Every IsScrubbing change is forwarded, including the change to false
                        // when a scrub ends, so the model sees both its start and its final
                        // position.
                        _backgroundModel.SetBackgroundVideoMarkInCommand(model.Position, model.IsScrubbing);
                    }
                    break;
            }
        }

        /// <summary>
        /// Keeps the zone at the scene's shape. For example, a width of 400 with an aspect ratio of
        /// 16/9 gives a height of 225, and a NaN width leaves the height unchanged.
        /// </summary>
        private void UpdateAspectRatio(Double NewWidth)
        {
            if (Double.IsNaN(NewWidth) || _backgroundModel == null)
                return;

            DropZone.Height = NewWidth / _backgroundModel.SceneAspectRatio;
        }

        private void OnCanDrop(Object sender, DropEventArgs e)
        {
            // Only the first database object of a multi-item drag decides whether the copy effect
            // is offered.
            IList<IDbObject> dbObjects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (dbObjects != null && dbObjects.Count > 0 && this._backgroundModel.SetBackgroundMediaCommand.CanExecute(dbObjects[0]))
            {
                e.DragEventArgs.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.DragEventArgs.Effects = DragDropEffects.None;
            }

        }

        private void OnDropped(Object sender, DropEventArgs e)
        {
            // Repeats the CanDrop test, so the drop applies only the first object and only if the
            // command still accepts it.
            IList<IDbObject> dbObjects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (dbObjects != null && dbObjects.Count > 0 && this._backgroundModel.SetBackgroundMediaCommand.CanExecute(dbObjects[0]))
            {
                if (_backgroundModel == null)
                {
                    return;
                }

                _backgroundModel.SetBackgroundMediaCommand.Execute(dbObjects[0]);
            }
        }
        private void OnCanDropAudio(Object sender, DropEventArgs e)
        {
            IList<IDbObject> dbObjects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            // Same first-object rule as the image zone, checked against SetBackgroundAudioCommand
            // instead.
            if (dbObjects != null && dbObjects.Count > 0 && _backgroundModel.SetBackgroundAudioCommand.CanExecute(dbObjects[0]))
            {
                e.DragEventArgs.Effects = DragDropEffects.Copy;
            }
            else
            {
                e.DragEventArgs.Effects = DragDropEffects.None;
            }

        }

        private void OnDroppedAudio(Object sender, DropEventArgs e)
        {
            IList<IDbObject> dbObjects = DataObjectHelper.GetData(e.DragEventArgs.Data, DragDropFormats.DbObjectList) as IList<IDbObject>;
            if (dbObjects != null && dbObjects.Count > 0 && _backgroundModel.SetBackgroundAudioCommand.CanExecute(dbObjects[0]))
            {
                if (_backgroundModel == null)
                {
                    return;
                }

                _backgroundModel.SetBackgroundAudioCommand.Execute(dbObjects[0]);
            }
        }


        private void OnDropZoneMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            // Walks up the visual tree to the nearest ITitleEditorParent; if none is found, the
            // click does nothing.
            DependencyObject element = VisualTree.FindParentInterface(this, typeof(ITitleEditorParent)) as DependencyObject;

            if (element != null)
            {
                (element as ITitleEditorParent).RequireOpenAssetPicker(AssetPickerType.PickerTypeBackgroundMedia);
            }
        }

        /// <summary>
        /// Clicking the audio zone opens the model's audio editor rather than an asset picker.
        /// </summary>
        private void OnAudioDropZoneMouseLeftButtonDown(Object sender, MouseButtonEventArgs e)
        {
            OpenAudioEditor();
        }

        private void OpenAudioEditor()
        {
            if (_backgroundModel == null)
            {
                return;
            }
            _backgroundModel.OpenAudioEditor();
        }

        private void SetVisible(ValuePropertyBag bag, Boolean visible)
        {
            if (_backgroundModel == null)
            {
                return;
            }

            _backgroundModel.SetVisible(bag, visible);
        }

        // based upon the precondition that the bag is visible or not
        private void TimelineEffectSettingsPanel_IsVisibleChanged(Object sender, DependencyPropertyChangedEventArgs e)
        {
            // The panel's DataContext is taken as the property bag; the new IsVisible value is
            // forwarded to the model.
            ValuePropertyBag bag = (sender as FrameworkElement).DataContext as ValuePropertyBag;
            SetVisible(bag, (Boolean)e.NewValue);
        }



    }
}
