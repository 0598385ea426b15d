/*
 * Base class for media-browser item controls that show a thumbnail and an inline clip preview.
 * Three dependency properties feed the XAML: the object whose thumbnail is drawn, a counter that
 * forces a redraw of that same object, and a placeholder image chosen from the record's asset type
 * and status flags. Record changes, library activation and UpdateUiFromItemModel all lead to
 * UpdateSourceObject. That method decides from object identity and a stored modification time
 * whether to swap the source or bump the counter, then calls the Refresh hook. A lazily created
 * DbObjectPreview is moved through its states by selection, current/active changes, visibility and
 * unloading.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Input;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using DbObjectPreview = Braveren.RenroTia.EditorComponents.Util.DbObjectPreview;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal abstract class BaseBrowserItemThumbnailControl : BrowserItemControlBase
    {
        /// <summary>
        /// Only a change of value matters here. UpdateSourceObject increments it when the source
        /// object stays the same but must be drawn again, so bindings on it see a new value.
        /// </summary>
        public static readonly DependencyProperty ThumbnailReloadTriggerProperty =
            DependencyProperty.Register("ThumbnailReloadTrigger", typeof(int), typeof(BaseBrowserItemThumbnailControl));

        /// <summary>
        /// Holds the IDbObject that the library model returns for the item's record id, or null
        /// when the library has none.
        /// </summary>
        public static readonly DependencyProperty ThumbnailSourceObjectProperty =
            DependencyProperty.Register("ThumbnailSourceObject", typeof(object),
            typeof(BaseBrowserItemThumbnailControl));

        /// <summary>
        /// Placeholder image, set by SetLoadProgressImageFromResource each time
        /// UpdateUiFromItemModel runs with a non-null record.
        /// </summary>
        public static readonly DependencyProperty ThumbnailLoadProgressSourceProperty =
            DependencyProperty.Register("ThumbnailLoadProgressSource", typeof(ImageSource),
            typeof(BaseBrowserItemThumbnailControl));

        //Thumbnail rendering related parts
        public int ThumbnailReloadTrigger
        {
            get { return (int)GetValue(ThumbnailReloadTriggerProperty); }
            set { SetValue(ThumbnailReloadTriggerProperty, value); }
        }
        public object ThumbnailSourceObject
        {
            get { return GetValue(ThumbnailSourceObjectProperty); }
            set { SetValue(ThumbnailSourceObjectProperty, value); }
        }
        public ImageSource ThumbnailLoadProgressSource
        {
            get { return (ImageSource)GetValue(ThumbnailLoadProgressSourceProperty); }
            set { SetValue(ThumbnailLoadProgressSourceProperty, value); }
        }

        /// <summary>
        /// Hooking visibility here means the preview is stopped whenever the control is hidden, not
        /// only when it is unloaded.
        /// </summary>
        public BaseBrowserItemThumbnailControl()
        {
            IsVisibleChanged += OnIsVisibleChanged;
        }

        /// <summary>
        /// Hook for subclasses; it is attached once, when the Preview getter first creates the
        /// preview object.
        /// </summary>
        protected virtual void OnPreviewPropertyChanged(object sender, PropertyChangedEventArgs e) { }

        /// <summary>
        /// Created on first access, so reading this property always yields an object. StopPreview,
        /// OnItemSelectionStateChanged and SetPreviewState read the _preview field instead, so they
        /// do not create a preview just to stop or hide it.
        /// </summary>
        protected DbObjectPreview Preview
        {
            get
            {
                if (_preview == null)
                {
                    _preview = new DbObjectPreview();

                    // We always want to use HWA in the thumbnails
                    _preview.Force2D = true;

                    _preview.PropertyChanged += OnPreviewPropertyChanged;
                }
                return _preview;
            }
        }

        /// <summary>
        /// When the current source is the same reference as the library object, only the reload
        /// counter may change. Otherwise the source is replaced if forced, if either object or
        /// record is missing, if the record ids differ, or if the stored time differs from the item
        /// record's time. Example: source and library object are the same, the stored time is T1
        /// and the record now reports T2, so the trigger goes from 0 to 1 and T2 is stored.
        /// </summary>
        private void UpdateSourceObject(bool forceReload)
        {
            IDbObject libObj = ItemModel.LibraryModel.GetDbObject(ItemModel.RecordId);
            IDbObject thumRecord = ThumbnailSourceObject as IDbObject;
            // Reference comparison; it is also true when both are null, and then nothing is
            // reloaded unless forceReload is set.
            if(ThumbnailSourceObject == libObj)
            {
                if(forceReload || (libObj != null && _thumbnailModificationTime != libObj.Record.ModificationTime))
                {
                    ThumbnailReloadTrigger += 1;
                    // DateTime.MinValue marks "no object", so a later object with any real
                    // timestamp will differ from it.
                    _thumbnailModificationTime = libObj != null ? libObj.Record.ModificationTime : DateTime.MinValue;
                }
            }
            else if(forceReload || libObj == null || thumRecord == null || thumRecord.Record == null || thumRecord.Record.Id != ItemModel.Record.Id || _thumbnailModificationTime != ItemModel.Record.ModificationTime)
            {
                // Assigning a new source lets bindings load its thumbnail; recording its timestamp
                // lets the next non-forced call detect edits.
                ThumbnailSourceObject = libObj;
                _thumbnailModificationTime = libObj != null ? libObj.Record.ModificationTime : DateTime.MinValue;
            }

            // Runs on every path, whether or not the source or trigger changed.
            Refresh();
        }

        protected virtual void Refresh() { }

        /// <summary>
        /// Looks the placeholder up on the MediaLibraryViewConfig singleton by the record's asset
        /// type and status flags.
        /// </summary>
        private void SetLoadProgressImageFromResource(DbRecord rec)
        {
            ThumbnailLoadProgressSource = MediaLibraryViewConfig.Instance.GetThumbnailPlaceholder(rec.AssetType, rec.StatusFlags);
        }

        #region Event handlers

        /// <summary>
        /// A changed record always forces a reload, even when its object and timestamp look
        /// unchanged.
        /// </summary>
        protected override void OnItemModelRecordChanged(object sender, EventArgs e)
        {
            base.OnItemModelRecordChanged(sender, e);
            UpdateSourceObject(true);
        }
        /// <summary>
        /// Reacts only when IsActive changes to true while view updates are enabled. The update is
        /// not forced, so only objects whose timestamp or identity changed are reloaded.
        /// </summary>
        protected override void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnLibraryModelPropertyChanged(sender, e);
            var name = e.PropertyName;
            if (name == "IsActive" && LibraryModel != null && LibraryModel.IsActive && LibraryModel.IsUpdateViewEnabled)
            {
                UpdateSourceObject(false);
            }
        }

        /// <summary>
        /// The preview is stopped before the base unload handler runs.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            StopPreview();
            base.OnUnloaded(sender, e);
        }

        #endregion
        /// <summary>
        /// NotifyPrePreviewItem is paired with NotifyEndPreviewItem on each of the three exit
        /// paths. The item is single-selected first. If IsPurchaseMusicHttpWebConnection returns
        /// false, nothing plays. A playing preview is set back to ReadyShowPreview. Otherwise
        /// GetPlayModeForItem decides between playing inline (PreviewPreferred) and opening the
        /// player window.
        /// </summary>
        public override void PreviewItem(bool inPlacePlay, bool fullScreen)
        {
            ItemModel.LibraryModel.NotifyPrePreviewItem();
            ItemModel.LibraryModel.SingleSelect(ItemModel.RecordId);
            if (!ItemModel.LibraryModel.IsPurchaseMusicHttpWebConnection(ItemModel.RecordId))
            {
                ItemModel.LibraryModel.NotifyEndPreviewItem();
                return;
            }

            // Reading Preview here creates the preview object if it does not exist yet.
            if (Preview.IsPlaying)
            {
                ItemModel.LibraryModel.NotifyEndPreviewItem();
                Preview.SetState(DbObjectPreview.State.ReadyShowPreview);
                return;
            }
            DebugLog.Traceln(650u, 0u, "Preview is not playing.");
            BrowserItemPlayMode playMode = GetPlayModeForItem(ItemModel, inPlacePlay);
            DebugLog.Traceln(650u, 0u, "playMode is {0}", playMode);
            if (playMode == BrowserItemPlayMode.PreviewPreferred)
            {
                Preview.SetState(DbObjectPreview.State.Playing);
            }
            else
            {
                OpenPlayerWindowWithItem(ItemModel, playMode, fullScreen);
            }
            ItemModel.LibraryModel.NotifyEndPreviewItem();
        }

        /// <summary>
        /// With a null record neither the placeholder nor the source is updated. Otherwise the
        /// placeholder is set before the source object is updated.
        /// </summary>
        protected override void UpdateUiFromItemModel(bool forceReload)
        {
            var record = ItemModel.Record;
            if (record == null)
            {
                return;
            }
            SetLoadProgressImageFromResource(record);
            UpdateSourceObject(forceReload);
        }

        /// <summary>
        /// Any selection change hides a preview that is currently playing; a preview that is not
        /// playing is left in its state.
        /// </summary>
        protected override void OnItemSelectionStateChanged()
        {
            if (_preview != null && _preview.IsPlaying)
            {
                _preview.SetState(DbObjectPreview.State.Hidden);
            }
        }

        /// <summary>
        /// For playable items only, being current shows the preview controls, and losing the active
        /// state stops playback.
        /// </summary>
        protected override void OnItemCurrentStateChanged(bool currentItemChanged, bool activeItemChanged)
        {
            base.OnItemCurrentStateChanged(currentItemChanged, activeItemChanged);
            //Only do this for playable items
            if (ItemModel.IsPlayable)
            {
                bool stopPlaying = !ItemModel.IsActive;
                SetPreviewState(ItemModel.IsCurrent, stopPlaying);
            }
        }

        /// <summary>
        /// Sets Inactive only if a preview was already created.
        /// </summary>
        protected override void StopPreview()
        {
            if (_preview != null)
            {
                _preview.SetState(DbObjectPreview.State.Inactive);
            }
        }

        /// <summary>
        /// The event is marked handled if the record is a sub-record with no tags, if it is the
        /// library's ExpendRecordId, or if the item is selected; any one of these is enough.
        /// </summary>
        protected void OnRatingMouseDown(object sender, MouseButtonEventArgs e)
        {
            var subRec = ItemModel.Record as DbSubRecord;
            if (subRec != null && subRec.TagList.Count == 0)
            {
                e.Handled = true;
            }

            var lm = ItemModel.LibraryModel as MediaLibraryModel;

            if (lm != null && ItemModel.Record.Id == lm.ExpendRecordId)
            {
                e.Handled = true;
            }
            
            if (ItemModel.IsSelected)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Tag is "Active" while the mouse is over the rating control and is cleared again by
        /// OnRatingMouseLeave.
        /// </summary>
        protected void OnRatingMouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Braveren.AppFramework.WPF.BraverenDiscreteRangeControl).Tag = "Active";
        }

        protected void OnRatingMouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Braveren.AppFramework.WPF.BraverenDiscreteRangeControl).Tag = "";
        }

        //Simple routine to round up to the smallest power of 2 that is at least value
        protected int NextHigherPow2(int value)
        {
            // Doubles from 1 until it reaches value, e.g. 100 gives 1, 2, 4, …, 64, 128 and
            // returns 128; a value of 1 or less returns 1.
            int result = 1;
            while (result < value)
                result *= 2;
            return result;
        }

        /// <summary>
        /// Does nothing if no preview was ever created. A loaded clip keeps playing unless
        /// stopPlaying is set.
        /// </summary>
        private void SetPreviewState(bool showControls, bool stopPlaying)
        {
            if (_preview == null)
            {
                return;
            }

            // If clip is loaded in preview and playing then don't stop, just
            // continue playing
            if (Preview.IsClipLoaded && Preview.IsPlaying && !stopPlaying)
            {
                return;
            }
            else if (Preview.IsClipLoaded)
            {
                // The clip is loaded but not playing, or a stop was requested: show the
                // ready-to-play state or hide it.
                Preview.SetState(showControls ? DbObjectPreview.State.ReadyShowPreview : DbObjectPreview.State.Hidden);
            }
            else
            {
                // With no clip loaded, the controls reset to a fresh ready state, or the preview
                // becomes inactive.
                Preview.SetState(showControls ? DbObjectPreview.State.ReadyReset : DbObjectPreview.State.Inactive);
            }
        }

        #region Variables

        private DbObjectPreview _preview;
        /// <summary>
        /// Timestamp of the object last shown; compared in UpdateSourceObject to detect changed
        /// records.
        /// </summary>
        private DateTime _thumbnailModificationTime;

        /// <summary>
        /// Only hiding acts; becoming visible again does not restart the preview.
        /// </summary>
        void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if(!(bool)e.NewValue)
            {
                StopPreview();
            }
        }
        #endregion
    }
}
