/*
 * Shows one media-browser item as a thumbnail whose size follows the library's display style and
 * size, and drives the item's preview player through a play command, scrubbing and mouse handlers.
 * The control overrides base-class hooks to react when the library model, the item model, the
 * selection state or the preview change, and it reaches the item through `LibraryModel`,
 * `ItemModel`, `Preview` and its `DataContext`. Two value converters in the same namespace turn a
 * bool into a geometry resource or into a translated tooltip string.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MediaBrowser.ThumbnailView;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.AppFramework;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal partial class BrowserItemThumbnailControl : BaseBrowserItemThumbnailControl
    {
        /// <summary>
        /// Registered without metadata, so the width starts at 0 until `UpdateThumbnailSize` sets
        /// it.
        /// </summary>
        public static readonly DependencyProperty ThumbnailWidthProperty =
            DependencyProperty.Register("ThumbnailWidth", typeof(double), typeof(BrowserItemThumbnailControl));

        public double ThumbnailWidth
        {
            get { return (double)GetValue(ThumbnailWidthProperty); }
            set { SetValue(ThumbnailWidthProperty, value); }
        }

        public static readonly DependencyProperty ThumbnailHeightProperty =
            DependencyProperty.Register("ThumbnailHeight", typeof(double), typeof(BrowserItemThumbnailControl));

        public double ThumbnailHeight
        {
            get { return (double)GetValue(ThumbnailHeightProperty); }
            set { SetValue(ThumbnailHeightProperty, value); }
        }

        /// <summary>
        /// The key stays private, so only this control can change `IsScrubbing`, while the public
        /// property below can still be read and bound.
        /// </summary>
        private static readonly DependencyPropertyKey IsScrubbingPropertyKey =
            DependencyProperty.RegisterReadOnly("IsScrubbing", typeof(bool), typeof(BrowserItemThumbnailControl), new PropertyMetadata(false));
        public static readonly DependencyProperty IsScrubbingProperty = IsScrubbingPropertyKey.DependencyProperty;
        public bool IsScrubbing
        {
            get { return (bool)GetValue(IsScrubbingProperty); }
            private set { SetValue(IsScrubbingPropertyKey, value); }
        }


        ModelCommand _playCommand;
        public BrowserItemThumbnailControl()
        {
            // The command exists before `InitializeComponent`, so any XAML binding to
            // `PlayCommand` gets a non-null command when it is first evaluated.
            _playCommand = new ModelCommand(ExecutePlay, null);
            InitializeComponent();
        }

        protected override void Refresh()
        {
            // The `as` cast is followed by a member access, so a `DataContext` that is not a
            // `BrowserItemModel` throws here. `Hidden` keeps the icon's layout space, unlike
            // `Collapsed`.
            MultiCamIcon.Visibility = (this.DataContext as BrowserItemModel).IsMultiCam ? Visibility.Visible : Visibility.Hidden;
        }

        private void UpdateThumbnailSize()
        {
            // The ratio is width divided by height. With a size of 160, Cinema gives 160 / 1.2 ≈
            // 133.3 and Thumbnail4_3 gives 120. List, and any style without a case, keeps the
            // ratio at 1, which gives a square of 160.
            double ratio = 1;
            switch (LibraryModel.ItemDisplay)
            {
                case ItemDisplayStyle.Cinema:
                    ratio = 1.2;
                    break;

                case ItemDisplayStyle.List:
                    ratio = 1;
                    break;

                case ItemDisplayStyle.Thumbnail4_3:
                    ratio = (double)4 / 3;
                    break;
            }
            ThumbnailWidth = LibraryModel.ItemDisplaySize;
            ThumbnailHeight = LibraryModel.ItemDisplaySize / ratio;
        }

        protected override void ChangeCaption()
        {
            // The label stays in edit mode until `EndEdit` is called, which happens on deselection
            // or on a thumbnail click below.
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
            // Only these two properties feed `UpdateThumbnailSize`, so other property changes
            // leave the size alone.
            switch (e.PropertyName)
            {
                case "ItemDisplay":
                case "ItemDisplaySize":
                    UpdateThumbnailSize();
                    break;
            }
        }

        protected override void OnItemSelectionStateChanged()
        {
            base.OnItemSelectionStateChanged();
            // When the item is not selected, the second test reduces to "label is in edit mode".
            // An edit left open is then closed as the item loses selection.
            if (!ItemModel.IsSelected && (label.IsInEditMode != ItemModel.IsSelected))
            {
                label.EndEdit();
            }
        }

        protected override void InitFromItemModelOverride()
        {
            // Resets the playing flag of a playable item each time the item model is initialised.
            if (ItemModel.IsPlayable)
            {
                ItemModel.IsPlaying = false;
            }
            // Nothing is set up when there is no preview. Otherwise the preview gets the database
            // object for this record and `previewHolder` as its host.
            if (Preview != null)
            {
                Preview.Init(ItemModel.LibraryModel.GetDbObject(ItemModel.RecordId),
                             this.previewHolder,
                             null,
                             null);
            }
        }

        protected override void OnPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsPlaying")
            {
                // Copies the preview's playing state to the item model. If playback starts while
                // the info player window is visible, that window switches to its info view.
                ItemModel.IsPlaying = Preview.IsPlaying;
                if (Preview.IsPlaying && InfoPlayerWindow.IsWindowVisible)
                {
                    InfoPlayerWindow.SwitchToInfo();
                }
            }
        }

        public ICommand PlayCommand { get { return _playCommand; } }
        void ExecutePlay(object parameter)
        {
            DebugLog.Traceln(650u, 0u, "Trigger play. Alt pressed: {0}", (Keyboard.Modifiers & ModifierKeys.Alt) != 0);
            // A held Alt key is logged and passed as the first argument of `PreviewItem`.
            base.PreviewItem((Keyboard.Modifiers & ModifierKeys.Alt) != 0, false);
        }

        void OnThumbMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A press on the thumbnail during playback returns the preview to `ReadyShowPreview`.
            // Marking the event handled stops it from going further up the route.
            if (Preview.IsPlaying)
            {
                Preview.SetState(DbObjectPreview.State.ReadyShowPreview);
                e.Handled = true;
            }
        }

        protected override void OnDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.Device.Target is System.Windows.Controls.Button)
            {
                var sourceButton = e.Device.Target as System.Windows.Controls.Button;
                // A double-click whose target is the play button, found by its `Uid`, is swallowed
                // so the base double-click handling does not run. All other double-clicks fall
                // through to the base.
                if (sourceButton.Uid.CompareTo("MediaBrowser.DefaultThumbnail.playButton") == 0)
                {
                    e.Handled = true;
                    return;
                }
            }
            base.OnDoubleClick(sender, e);
        }

        void OnScrubberMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Pressing the scrubber sets `IsScrubbing`, puts the preview in the Scrubbing state
            // and raises `SelectionAdorner.SelectEvent` with the mouse position relative to this
            // control.
            IsScrubbing = true;
            Preview.SetState(DbObjectPreview.State.Scrubbing);
            SelectionAdorner.SelectEventArgs args = new SelectionAdorner.SelectEventArgs(SelectionAdorner.SelectEvent);
            args.MousePosition = e.GetPosition(this);
            RaiseEvent(args);
        }

        void OnScrubberMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Undoes the mouse-down: clears the flag and returns the preview to
            // `ReadyShowPreview`.
            IsScrubbing = false;
            Preview.SetState(DbObjectPreview.State.ReadyShowPreview);
        }

        void OnThumbnailMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A left press on the thumbnail closes any open caption edit and resets the item's
            // expanded record.
            label.EndEdit();

            var item = this.DataContext as BrowserItemModel;
            if (item != null)
            {
                item.ResetExpenedRecordId();
            }
        }

        private void BaseBrowserItemThumbnailControl_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            var item = this.DataContext as BrowserItemModel;
            if (item != null)
            {
                // Only items that report `CanExpand` record themselves as expanded on a
                // double-click.
                if (item.CanExpand)
                {
                    item.SetExpendRecordId();
                }
            }
        }

        private void label_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var item = this.DataContext as BrowserItemModel;
            if (item != null)
            {
                // A press on the caption label selects the current record of a bound
                // `BrowserItemModel`.
                item.SelectCurrentRecord();
            }
        }
    }
    /// <summary>
    /// Maps true to the "Skin_Close_Geometry" resource and false to "Skin_Expand_Geometry". A value
    /// that is not a bool gives null. `FindResource` throws if the key is not found in the
    /// application's resources.
    /// </summary>
    public class Bool2GeometryConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Boolean)
            {
                if ((Boolean)value == true)
                {
                    return Application.Current.FindResource("Skin_Close_Geometry");
                }
                else
                {
                    return Application.Current.FindResource("Skin_Expand_Geometry");
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // One-way only; binding back to the source is not supported.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Maps true to the "shrinkItem" string and false to the "expandItem" string, both from
    /// `StringTranslator`. A value that is not a bool gives null, so no tooltip text is produced.
    /// </summary>
    public class Bool2ToolTipContentConvertor : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is Boolean)
            {
                if ((Boolean)value == true)
                {
                    return StringTranslator.GetString("shrinkItem");
                }
                else
                {
                    return StringTranslator.GetString("expandItem");
                }
            }
            else
            {
                return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
