/*
 * Shows one multi-camera track item as a thumbnail in the media browser. It sizes itself from the
 * library model's display style and size, drives an item preview through play, scrub and click
 * handlers, and paints its frame to show selection and hover. Base-class hooks for library-model
 * changes, item selection and item initialisation lead into UpdateThumbnailSize, caption editing
 * and preview setup. The IsControlSelect flag, stored in _isselect, decides both the selection
 * colours and whether hover colours are applied, so hovering changes nothing while the item is
 * selected.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MediaBrowser.ThumbnailView;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Interaction logic for BrowserItemMultiCamTrackThumbnailControl.xaml
    /// </summary>
    internal partial class BrowserItemMultiCamTrackThumbnailControl : BaseMultiCamTrackThumbnail
    {
        /// <summary>
        /// Created in the constructor before InitializeComponent, so it already exists when the
        /// loaded XAML reads PlayCommand.
        /// </summary>
        private ModelCommand _playCommand;

        public static readonly DependencyProperty ThumbnailWidthProperty = DependencyProperty.Register("ThumbnailWidth", typeof(double), typeof(BrowserItemMultiCamTrackThumbnailControl));
        public static readonly DependencyProperty ThumbnailHeightProperty = DependencyProperty.Register("ThumbnailHeight", typeof(double), typeof(BrowserItemMultiCamTrackThumbnailControl));
        /// <summary>
        /// The read-only key keeps IsScrubbing settable only through the private setter here; it
        /// defaults to false and is toggled by the scrubber mouse handlers.
        /// </summary>
        private static readonly DependencyPropertyKey IsScrubbingPropertyKey = DependencyProperty.RegisterReadOnly("IsScrubbing", typeof(bool), typeof(BrowserItemMultiCamTrackThumbnailControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsScrubbingProperty = IsScrubbingPropertyKey.DependencyProperty;

        public double ThumbnailWidth
        {
            get { return (double)GetValue(ThumbnailWidthProperty); }
            set { SetValue(ThumbnailWidthProperty, value); }
        }

        public double ThumbnailHeight
        {
            get { return (double)GetValue(ThumbnailHeightProperty); }
            set { SetValue(ThumbnailHeightProperty, value); }
        }

        public bool IsScrubbing
        {
            get { return (bool)GetValue(IsScrubbingProperty); }
            private set { SetValue(IsScrubbingPropertyKey, value); }
        }

        public delegate void EventDragEnter(BrowserItemMultiCamTrackThumbnailControl item);
        /// <summary>
        /// A plain delegate field rather than an event; it stays null until a listener assigns it.
        /// </summary>
        public EventDragEnter OnEventDragEnter;
        public BrowserItemMultiCamTrackThumbnailControl()
        {
            this._playCommand = new ModelCommand(ExecutePlay);

            InitializeComponent();
        }

        protected override void OnDragEnter(DragEventArgs e)
        {
            base.OnDragEnter(e);

            // Listeners are told only after the base drag-enter handling has run.
            if (OnEventDragEnter != null)
            {
                OnEventDragEnter(this);
            }
        }
        /// <summary>
        /// Width is the display size and height is width times a style ratio; with ItemDisplaySize
        /// 120, WideThumbnail gives 120 by 100, Thumbnail 120 by 90, and SquareThumbnail or any
        /// unlisted style 120 by 120.
        /// </summary>
        private void UpdateThumbnailSize()
        {
            double heightToWidthRatio = 1.0;

            switch (LibraryModel.ItemDisplay)
            {
                case (ItemDisplayStyle.WideThumbnail):
                    heightToWidthRatio = 1 / 1.2;
                    break;
                case (ItemDisplayStyle.SquareThumbnail):
                    heightToWidthRatio = 1.0;
                    break;
                case (ItemDisplayStyle.Thumbnail):
                    heightToWidthRatio = 0.75;
                        break;
            }

            ThumbnailWidth = LibraryModel.ItemDisplaySize;
            ThumbnailHeight = LibraryModel.ItemDisplaySize * heightToWidthRatio;
        }

        protected override void ChangeCaption()
        {
            label.IsInEditMode = true;
        }

        protected override void OnLibraryModelChanged()
        {
            base.OnLibraryModelChanged();

            UpdateThumbnailSize();
        }

        protected override void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnLibraryModelPropertyChanged(sender, e);

            // Only these three property names resize the thumbnail; every other library-model
            // change is ignored here.
            switch (e.PropertyName)
            {
                case "ItemDisplay":
                case "ItemDisplayStyle":
                case "ItemDisplaySize":
                    UpdateThumbnailSize();
                    break;
            }
        }

        protected override void OnItemSelectionStateChanged()
        {
            base.OnItemSelectionStateChanged();

            // Since IsSelected is false inside this test, the second part holds only while the
            // label is editing, so deselecting the item ends an open caption edit.
            if (!ItemModel.IsSelected && label.IsInEditMode != ItemModel.IsSelected)
            {
                label.EndEdit();
            }
        }

        protected override void InitFromItemModelOverride()
        {
            // Playback state is cleared on init so a reused item model does not show as playing.
            if (ItemModel.IsPlayable)
            {
                ItemModel.IsPlaying = false;
            }

            if (Preview != null)
            {
                // The preview is bound to the database object looked up by the item's RecordId and
                // hosted in previewHolder.
                Preview.Init(ItemModel.LibraryModel.GetDbObject(ItemModel.RecordId), previewHolder, null, null);
            }
            // Resetting selection repaints the frame only if the control was marked selected.
            IsControlSelect = false;
        }

        protected override void OnPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPlaying")
            {
                // The item model mirrors the preview's playing state; when playback starts while
                // the info player window is visible, that window is switched to its info view.
                ItemModel.IsPlaying = Preview.IsPlaying;

                if (Preview.IsPlaying && Util.InfoPlayerWindow.IsWindowVisible)
                {
                    Util.InfoPlayerWindow.SwitchToInfo();
                }
            }
        }

        public System.Windows.Input.ICommand PlayCommand
        {
            get { return _playCommand; }
        }

        private void ExecutePlay(object parameter)
        {
            DebugLog.Traceln(650u, 0,
                "Trigger play. Alt pressed: {0}",
                (Keyboard.Modifiers & ModifierKeys.Alt) != 0);

            // Holding Alt when the command fires is passed as the first PreviewItem argument, and
            // the same test is logged just before.
            PreviewItem((Keyboard.Modifiers & ModifierKeys.Alt) != 0, false);
        }

        private void OnThumbMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the thumbnail during playback drops the preview back to preview-only, and
            // marking it handled keeps the click from reaching handlers further along the route.
            if (Preview.IsPlaying)
            {
                Preview.SetState(DbObjectPreview.State.ShowPreviewOnly);
                e.Handled = true;
            }
        }

        private void OnScrubberMouseDown(object sender, MouseButtonEventArgs e)
        {
            IsScrubbing = true;
            Preview.SetState(DbObjectPreview.State.Scrubbing);

            // After scrubbing starts, a SelectEvent carrying the mouse position relative to this
            // control is raised, so the item also gets selected.
            SelectionAdorner.SelectEventArgs arg = new SelectionAdorner.SelectEventArgs(SelectionAdorner.SelectEvent);
            arg.MousePosition = e.GetPosition(this);
            RaiseEvent(arg);
        }

        private void OnScrubberMouseUp(object sender, MouseButtonEventArgs e)
        {
            IsScrubbing = false;
            // Mouse up ends scrubbing and returns the preview to preview-only, whether or not it
            // was playing before.
            Preview.SetState(DbObjectPreview.State.ShowPreviewOnly);
        }

        private void OnThumbnailMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            label.EndEdit();
        }

        private bool _isselect = false;

        private void frame_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!this._isselect)
            {
                // Hover colour applies only while not selected; the selected look from
                // OnSelectChange is left untouched.
                this.BackFrame.Background = new SolidColorBrush(Color.FromRgb(0x40, 0x40, 0x40));
            }
        }

        private void frame_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!this._isselect)
            {
                this.BackFrame.Background = (this.FindResource("Skin05_BackgroundColor_Base5") as SolidColorBrush);
            }
        }

        /// <summary>
        /// Both states give the back frame the base colour; only the outer frame switches to the
        /// active text colour when selected. The as casts yield null if a resource is not a
        /// SolidColorBrush.
        /// </summary>
        private void OnSelectChange()
        {
            if (!this._isselect)
            {
                this.frame.Background = (this.FindResource("Skin05_BackgroundColor_Base5") as SolidColorBrush);
                this.BackFrame.Background = (this.FindResource("Skin05_BackgroundColor_Base5") as SolidColorBrush);
            }
            else
            {
                this.frame.Background = (this.FindResource("Skin05_TextColor_Active") as SolidColorBrush);
                this.BackFrame.Background = (this.FindResource("Skin05_BackgroundColor_Base5") as SolidColorBrush);
            }
        }

        public bool IsControlSelect
        {
            get { return this._isselect; }
            set
            {
                // Repainting happens only on an actual change, so setting the same value twice
                // does nothing.
                if (this._isselect != value)
                {
                    this._isselect = value;
                    this.OnSelectChange();
                }
            }
        }
    }
}
