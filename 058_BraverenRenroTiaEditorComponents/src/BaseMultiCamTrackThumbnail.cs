using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Effects;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Base class for library thumbnails: it keeps the image in step with record edits and runs an
    /// in-place or player-window preview.
    /// </summary>
    internal abstract class BaseMultiCamTrackThumbnail : BrowserItemControlBase
    {
        // Dependency property that is set whenever the thumbnail resource gets updated and the
        // resource id remains unchanged (essentially, making it the same key as the previous
        // thumbnail)        
        #region Dependency Properties
        /// <summary>
        /// Dependency property that is set whenever the thumbnail resource gets updated and the
        /// resource id remains unchanged (essentially, making it the same key as the previous) 
        /// thumbnail
        /// </summary>
        public static readonly DependencyProperty ThumbnailReloadTriggerProperty =
            DependencyProperty.Register(
                "ThumbnailReloadTrigger",
                typeof(int),
                typeof(BaseMultiCamTrackThumbnail));

        /// <summary>
        /// The ObjectDataProvider instance used to load textual media info (such as file details 
        /// about the associated object).
        /// </summary>
        public static readonly DependencyProperty ThumbnailSourceObjectProperty =
            DependencyProperty.Register(
                "ThumbnailSourceObject",
                typeof(object),
                typeof(BaseMultiCamTrackThumbnail));

        /// <summary>
        /// Dependency property that stores the ImageSource to be used to display the progress.
        /// </summary>
        public static readonly DependencyProperty ThumbnailLoadProgressSourceProperty =
            DependencyProperty.Register(
                "ThumbnailLoadProgressSource",
                typeof(ImageSource),
                typeof(BaseMultiCamTrackThumbnail));
        #endregion

        #region properties
        /// <summary>
        /// Dependency property that is set whenever the thumbnail resource gets updated and the
        /// resource id remains unchanged (essentially, making it the same key as the previous) 
        /// thumbnail
        /// </summary>
        public int ThumbnailReloadTrigger
        {
            // Incremented to force bindings to reload an image whose key has not changed.
            get { return (int)GetValue(ThumbnailReloadTriggerProperty); }
            set { SetValue(ThumbnailReloadTriggerProperty, value); }
        }

        /// <summary>
        /// Source object of the thumbnail, if this instance of the thumbnail
        /// holds a different Dbobject than the associated MediaLibraryModel then
        /// ThumbnailSourceObject will not be null, this is needed since records show
        /// up in more than one MediaLibraryModel and they need different previews.
        /// </summary>
        public object ThumbnailSourceObject
        {
            get { return GetValue(ThumbnailSourceObjectProperty); }
            set { SetValue(ThumbnailSourceObjectProperty, value); }
        }

        /// <summary>
        /// Dependency property that stores the ImageSource to be used to display the progress.
        /// </summary>
        public ImageSource ThumbnailLoadProgressSource
        {
            get { return (ImageSource)GetValue(ThumbnailLoadProgressSourceProperty); }
            set { SetValue(ThumbnailLoadProgressSourceProperty, value); }
        }

        #endregion

        /// <summary>
        /// Record time captured whenever the thumbnail source object was changed in an
        /// in-place edit mode.
        /// </summary>
        private DateTime _thumbnailModificationTime;

        /// <summary>
        /// Preview used to play the item within the thumbnail.
        /// </summary>
        private DbObjectPreview _preview;

        /// <summary>
        /// Protected accessor method to obtain access to the preview.
        /// </summary>
        protected DbObjectPreview Preview
        {
            get
            {
                // Created lazily on first use; code that must not create a preview checks _preview
                // directly instead.
                if (_preview == null)
                {
                    _preview = new DbObjectPreview();
                    _preview.Force2D = true;
                    _preview.PropertyChanged += OnPreviewPropertyChanged;
                }

                return _preview;
            }
        }

        /// <summary>
        /// Default protected constructor
        /// </summary>        
        public BaseMultiCamTrackThumbnail()
        {
            IsVisibleChanged += OnIsVisibleChanged;
            
        }

        /// <summary>
        /// Called when the preview has state-driven changes. Derived classes override
        /// the method to perform their own UI processing.
        /// </summary>
        /// <param name="sender">the instance raising the event.</param>
        /// <param name="e">event arguments.</param>
        protected virtual void OnPreviewPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }

        /// <summary>
        /// Updates the backing source object for the thumbnail update.
        /// </summary>
        /// <param name="forceReload">
        /// flag indicating if a thumbnail force reload should be done even if the source object appears to be the same.
        /// </param>
        private void UpdateSourceObject(bool forceReload)
        {
            // A null result is allowed: the thumbnail source is cleared and the stored time drops
            // to DateTime.MinValue.
            IDbObject srcObj = ItemModel.LibraryModel.GetDbObject(ItemModel.RecordId);

            IDbObject thumbSrcObj = ThumbnailSourceObject as IDbObject;

            // This is a reference comparison, so a different object for the same record takes the
            // else branch.
            if (ThumbnailSourceObject == srcObj)
            {
                // Same object: when the record time has moved, an in-place edit happened, so only
                // the trigger is bumped instead of resetting the source.
                if (forceReload || (srcObj != null &&
                    _thumbnailModificationTime != srcObj.Record.ModificationTime))
                {
                    // Source object didn't change, but record modification time did indicate
                    // in place edit -> thumbnail doesn't need reloading, but an update
                    // must be triggered
                    ThumbnailReloadTrigger = ThumbnailReloadTrigger + 1;
                    _thumbnailModificationTime = srcObj != null ? srcObj.Record.ModificationTime : DateTime.MinValue;
                }
            }
            else if (forceReload || 
                     srcObj == null || 
                     thumbSrcObj == null ||
                     thumbSrcObj.Record == null ||
                     thumbSrcObj.Record.Id != ItemModel.Record.Id ||
                     _thumbnailModificationTime != ItemModel.Record.ModificationTime)
            {
                // source object set to null or,
                // source object doesn't match item -> modification time captured reset
                ThumbnailSourceObject = srcObj;
                _thumbnailModificationTime = srcObj != null ? srcObj.Record.ModificationTime : DateTime.MinValue;
            }
        }

        /// <summary>
        /// Sets the source for the loading progress based on the passed IDbasset
        /// </summary>
        /// <param name="rec">The record to use </param>
        private void SetLoadProgressImageFromResource(DbRecord rec)
        {
            // set the status as appropriate      
            ThumbnailLoadProgressSource = 
                MediaLibraryViewConfig.Instance.GetThumbnailPlaceholder(
                    rec.AssetType, rec.StatusFlags);
        }

        #region BrowserItemControlBase Protected Overrides
        /// <summary>
        /// Called whenever the data context changes.
        /// </summary>
        /// <param name="sender">the instance raising the event.</param>
        /// <param name="e">event arguments.</param>
        protected override void OnItemModelRecordChanged(object sender, EventArgs e)
        {
            base.OnItemModelRecordChanged(sender, e);

            // Always perform thumbnail update.
            UpdateSourceObject(true);
        }

        /// <summary>
        /// Called when the library model raises the PropertyChanged event. 
        /// Updating the thumbnail is deferred until the item is active.
        /// </summary>
        /// <param name="sender">the instance raising the event.</param>
        /// <param name="e">event arguments.</param>
        protected override void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnLibraryModelPropertyChanged(sender, e);

            switch (e.PropertyName)
            {
                case "IsActive":
                    // Refreshes only while the library is active and view updates are enabled, so
                    // updates are deferred until then.
                    if (LibraryModel != null && LibraryModel.IsActive && 
                        LibraryModel.IsUpdateViewEnabled)
                    {
                        // Only support change thumbnail when IsUpdateViewEnabled is true.
                        UpdateSourceObject(false);
                    }
                    break;
            }
        }

        /// <summary>
        /// Called when the item container is unloaded
        /// </summary>
        /// <param name="sender">the instance raising the event.</param>
        /// <param name="e">event arguments.</param>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Order of calls is important
            StopPreview();
            base.OnUnloaded(sender, e);
        }

        /// <summary>
        /// Play/Pause depending on the current playback state.
        /// </summary>
        /// <param name="inPlacePlay">
        /// flag indicating if an play is should be performed within the item control (true) or not.
        /// </param>
        /// <param name="fullScreen">
        /// flag indicating that playback should start in full screen mode.
        /// </param>
        public override void PreviewItem(bool inPlacePlay, bool fullScreen)
        {
            // The item is selected first so it ends up selected even when the early return below
            // is taken.
            ItemModel.LibraryModel.SingleSelect(ItemModel.RecordId);

            // Playback goes ahead only when this check on the library model passes; otherwise the
            // method returns after selecting.
            if (!ItemModel.LibraryModel.IsPurchaseMusicHttpWebConnection(ItemModel.RecordId))
            {
                return;
            }

            if (!Preview.IsPlaying)
            {

                Braveren.AppFramework.DebugLog.Traceln(
                    650u,
                    0,
                    "Preview is not playing.");

                // Compute the play mode for the item model's DbObject.
                BrowserItemPlayMode playMode = GetPlayModeForItem(ItemModel, inPlacePlay);

                Braveren.AppFramework.DebugLog.Traceln(
                    650u,
                    0,
                    "playMode is {0}",
                    playMode);

                // Any mode other than InPlace plays in the player window.
                if (playMode == BrowserItemPlayMode.InPlace)
                {
                    // Start preview playback within the item control.
                    Preview.SetState(DbObjectPreview.State.Playing);
                }
                else
                {
                    // Open the player window with the item and start playback.
                    OpenPlayerWindowWithItem(ItemModel, playMode, fullScreen);
                }
            }
            else
            {
                // Stop preview playback.
                Preview.SetState(DbObjectPreview.State.ReadyShowPreview);
            }
        }

        /// <summary>
        /// Call to update all ui elements in the item thumbnail as needed for the current item.
        /// </summary>
        /// <param name="forceReload">
        /// flag indicating if a thumbnail force reload should be done even if the source object appears to be the same.
        /// </param>
        protected override void UpdateUiFromItemModel(bool forceReload)
        {
            DbRecord rec = ItemModel.Record;
            if (rec == null)
            {
                return;
            }

            SetLoadProgressImageFromResource(rec);

            UpdateSourceObject(forceReload);
        }

        /// <summary>
        /// Handle any control specific logic needed to enable and disable items from playing.
        /// </summary>
        protected override void OnItemSelectionStateChanged()
        {
            // Uses the field so a preview is never created just to pause it.
            if (_preview != null && _preview.IsPlaying)
            {
                _preview.SetState(DbObjectPreview.State.ShowPreviewOnly);
            }
        }

        /// <summary>
        /// Called when the controller raises the PropertyChanged event on the current item (i.e.,
        /// when the current/selected/active state of the current item changes). Not called when
        /// the preview is playing because this state is independent of the current state.
        /// </summary>
        /// <param name="currentItemChanged">flag indicating that the current item changed.</param>
        /// <param name="activeItemChanged">flag indicating that the active item changed.</param>
        protected override void OnItemCurrentStateChanged(bool currentItemChanged, bool activeItemChanged)
        {
            base.OnItemCurrentStateChanged(currentItemChanged, activeItemChanged);

            // Items that cannot be played never have their preview state changed here.
            if (ItemModel.IsPlayable)
            {
                bool stopPlaying = !ItemModel.IsActive;
                SetPreviewState(ItemModel.IsCurrent, stopPlaying);
            }
        }

        /// <summary>
        /// Stops the preview from playing.
        /// </summary>
        protected override void StopPreview()
        {
            // Idle is applied only to a preview that already exists; none is created here.
            if (_preview != null)
            {
                _preview.SetState(DbObjectPreview.State.Inactive);
            }
        }
        #endregion

        #region mouse event handlers
        /// <summary>
        /// Protected event handler for MouseEvent 'OnMouseDown' 
        /// for modifying the mouse event when the sender is selected
        /// Purpose is to prevent star setting focus
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The MouseButtonEventArgs with event information</param>
        protected void OnRatingMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (ItemModel.IsSelected)
            {
                // Don't allow mouse down to get to item container.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Protected event handler for MouseEvent 'OnMouseEnter' that changes the DiscreteRangeControlTag
        /// Purpose is to change the display of stars in rating control
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The MouseButtonEventArgs with event information</param>
        protected void OnRatingMouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Braveren.AppFramework.WPF.BraverenDiscreteRangeControl).Tag = "Active";
        }

        /// <summary>
        /// Protected event handler for MouseEvent 'OnMouseLeave' that changes the DiscreteRangeControlTag
        /// Purpose is to change the display of stars in rating control
        /// </summary>
        /// <param name="sender">The object sending the event.</param>
        /// <param name="e">The MouseButtonEventArgs with event information</param>
        protected void OnRatingMouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Braveren.AppFramework.WPF.BraverenDiscreteRangeControl).Tag = "";
        }
        #endregion

        /// <summary>
        /// Helper method to find the next power of 2 that is larger or equal
        /// to the input.
        /// </summary>
        /// <param name="value">
        /// The value to check.
        /// </param>
        /// <returns>
        /// The first power of 2 that is equal or bigger than the argument value.
        /// </returns>
        protected int NextHigherPow2(int value)
        {
            // Returns 1 for any value of 1 or less, for example 0 or -5. Example: 5 gives 8 and 8
            // gives 8. For values above 2^30 the doubling overflows and the loop never ends.
            int power2 = 1;
            while (power2 < value)
            {
                power2 *= 2;
            }
            return power2;
        }

        #region Private Methods
        private void SetPreviewState(bool showControls, bool stopPlaying)
        {
            // Leaves alone a preview that was never created, so current-state changes alone do not
            // build one.
            if (_preview == null)
            {
                return;
            }

            // A clip that is loaded and playing keeps playing unless the item became inactive.
            if (Preview.IsClipLoaded && Preview.IsPlaying && !stopPlaying)
            {
                // The preview already has the clip loaded and is playing.
                return;
            }
            
            if (Preview.IsClipLoaded)
            {
                // A current item shows its controls and waits to play; a non-current one is
                // paused, or Idle when no clip is loaded.
                if (showControls)
                {
                    Preview.SetState(DbObjectPreview.State.ReadyShowPreview);
                }
                else
                {
                    Preview.SetState(DbObjectPreview.State.ShowPreviewOnly);
                }
            }
            else
            {
                if (showControls)
                {
                    Preview.SetState(DbObjectPreview.State.ReadyReset);
                }
                else
                {
                    Preview.SetState(DbObjectPreview.State.Inactive);
                }
            }
        }

        private void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Playback stops as soon as the thumbnail is hidden, for example when it is scrolled
            // out or collapsed.
            if ((bool)e.NewValue == false)
            {
                // going hidden
                StopPreview();
            }
        }
        #endregion
    }
}
