/*
 * Lays out media library records as virtualized tiles, wrapping each record ID in a
 * BrowserItemModel and picking the tile control from the library's current display style. Reusable
 * tile elements come from static pools, one per display style, shared by every panel instance; the
 * matching pool is chosen on initialization and on first load. The panel re-measures when the
 * library's item size or display options change. While loaded it handles FlushCache by purging its
 * containers and emptying all pools.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal class VirtualizingBrowserPanel : VirtualizingTilePanel, IModelChangeTrackerTarget<VirtualizingBrowserPanel>
    {
        /// <summary>
        /// Runs once for the type: it sets up the change tracker for this panel type and creates
        /// one empty pool per display style. SetItemsPool and ClearPool index these four keys
        /// directly.
        /// </summary>
        static VirtualizingBrowserPanel()
        {
            ModelChangeTracker<VirtualizingBrowserPanel>.Init();
            _elementPool = new Dictionary<ItemDisplayStyle, BrowserPanelElementPool>();
            _elementPool[ItemDisplayStyle.Thumbnail] = new BrowserPanelElementPool();
            _elementPool[ItemDisplayStyle.Square] = new BrowserPanelElementPool();
            _elementPool[ItemDisplayStyle.Text] = new BrowserPanelElementPool();
            _elementPool[ItemDisplayStyle.EffectsListThumbnail] = new BrowserPanelElementPool();
        }

        public ModelChangeTracker<VirtualizingBrowserPanel> ChangeTracker
        {
            get { return _libModelTracker; }
        }

        bool _isLoaded = false;

        ModelChangeTracker<VirtualizingBrowserPanel> _libModelTracker;

        private static Dictionary<ItemDisplayStyle, BrowserPanelElementPool> _elementPool;

        /// <summary>
        /// Read from DataContext on every access; it is null when DataContext is unset or of
        /// another type, and OnInitialized and OnLoaded skip pool selection in that case.
        /// </summary>
        private MediaLibraryModel LibraryModel
        {
            get 
            { 
                return this.DataContext as MediaLibraryModel;                
            }
        }

        public VirtualizingBrowserPanel()
        {
            _libModelTracker = new ModelChangeTracker<VirtualizingBrowserPanel>(this, this.OnLibraryModelPropertyChanged);
        }

        /// <summary>
        /// Purges this panel's containers first, then clears the static pools, which also empties
        /// them for every other panel instance.
        /// </summary>
        private void OnFlushCache(object hint)
        {
            PurgeContainers(true);

            ClearPool();
        }

        private static void ClearPool()
        {
            if (_elementPool != null)
            {
                _elementPool[ItemDisplayStyle.Thumbnail].Clear();
                _elementPool[ItemDisplayStyle.Square].Clear();
                _elementPool[ItemDisplayStyle.Text].Clear();
                _elementPool[ItemDisplayStyle.EffectsListThumbnail].Clear();
            }
        }

        #region Property Change Handling

        /// <summary>
        /// Size and option changes alter the tile layout, so the measure pass is invalidated; all
        /// other property names are ignored.
        /// </summary>
        public void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ItemDisplaySize":
                case "ItemDisplayOptions":
                    base.InvalidateMeasure();
                    break;
            }
        }

        #endregion

        /// <summary>
        /// Items are boxed uint record IDs; unboxing an item of any other type throws
        /// InvalidCastException.
        /// </summary>
        uint GetRecordIdFromItem(object item)
        {
            return (uint)item;
        }

        /// <summary>
        /// Reuses the old BrowserItemModel when there is one. With a new item, it is re-initialized
        /// with the new record ID and reported as the replacement; with no new item, it is shut
        /// down and null is reported. Without an old model, a fresh one is built for the new item.
        /// The method returns false only when both items are null.
        /// </summary>
        protected override bool UpdateChildDataContextOverride(object oldItem, object newItem, out object overridenItem)
        {
            BrowserItemModel oldViewModel = oldItem as BrowserItemModel;
            if (oldViewModel != null)
            {
                if (newItem != null)
                {
                    // Update old model
                    oldViewModel.Init(LibraryModel, GetRecordIdFromItem(newItem));

                    // Send revised version to the MVVM machine.
                    overridenItem = oldViewModel;
                }
                else
                {
                    // shutdown the old model but don't report the override
                    oldViewModel.Shutdown();
                    overridenItem = null;
                }
            }
            else if (newItem != null)
            {
                BrowserItemModel overriddenModel = new BrowserItemModel();
                overriddenModel.Init(LibraryModel, GetRecordIdFromItem(newItem));

                // Send replacement viewmodel to the MVVM machine.
                overridenItem = overriddenModel;
            }
            else
            {
                overridenItem = null;
                return false;
            }

            return true;
        }

        protected override void OnInitialized(EventArgs e)
        {
            // Set up our ItemsPools based on what kind of ItemModels we will be 
            // displaying.
            if (this.LibraryModel != null)
            {
                SetItemsPool();
            }

            base.OnInitialized(e);
        }

        private void SetItemsPool()
        {
            // The pool is chosen by the current ItemDisplay; a style outside the four keys created
            // in the static constructor throws KeyNotFoundException.
            this.FrameworkElementPool = _elementPool[this.LibraryModel.ItemDisplay];
        }

        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            base.OnLoaded(sender, e);

            // Loaded can fire more than once for the same element, so the flag keeps pool
            // selection and the FlushCache attach from repeating.
            if (_isLoaded)
                return;

            _isLoaded = true;

            if (this.LibraryModel != null)
            {
                SetItemsPool();
            }

            PublicEvent.Attach<FlushCache>(new FlushCache(OnFlushCache));
        }

        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            base.OnUnloaded(sender, e);
            // Clearing the flag lets the next Loaded run the setup again and re-attach the
            // FlushCache handler.
            _isLoaded = false;

            PublicEvent.Detach<FlushCache>(new FlushCache(OnFlushCache));
        }

        /// <summary>
        /// The container type follows the library's display style at the moment of creation; a
        /// style not listed here yields null.
        /// </summary>
        protected override FrameworkElement CreateContainerFromItemOverride(object panelItem)
        {
            switch (this.LibraryModel.ItemDisplay)
            {
                case ItemDisplayStyle.Thumbnail:
                    return new BrowserItemThumbnailControl();
                    
                case ItemDisplayStyle.Square:
                    return new BrowserItemSquareControl();

                case ItemDisplayStyle.Text:
                    return new BrowserItemTextControl();

                case ItemDisplayStyle.EffectsListThumbnail:
                    return new BrowserItemEffectsListThumbnail();

                default:
                    return null;
            }

        }
    }
}
