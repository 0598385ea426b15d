using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Represents a MultiCamTrack View panel. This panel organizes browser items in a 
    /// logical container that can host its items through a specialized panel.
    /// </summary>
    internal class MultiCamTrackPanel : VirtualizingTilePanel, IModelChangeTrackerTarget<MultiCamTrackPanel>
    {
        #region data members
        /// <summary>
        /// Guards against a repeated Loaded event, which would otherwise attach the FlushCache
        /// handler more than once.
        /// </summary>
        private bool _isLoaded;
        private ModelChangeTracker<MultiCamTrackPanel> _libModelTracker;
        /// <summary>
        /// Static and keyed by display style, so every panel instance takes recycled thumbnails
        /// from the same four pools.
        /// </summary>
        private static Dictionary<ItemDisplayStyle, BrowserPanelElementPool> _elementPool;
        #endregion

        #region IModelChangeTrackerTarget<MultiCamTrackPanel> Implementation
        /// <summary>
        /// Returns the comtroller for this panel.
        /// </summary>
        public ModelChangeTracker<MultiCamTrackPanel> ChangeTracker
        {
            get
            {
                return _libModelTracker;
            }
        }
        #endregion

        /// <summary>
        /// Gets the Library Model attached to the panel.
        /// </summary>
        private MediaLibraryModel LibraryModel
        {
            get
            {
                return DataContext as MediaLibraryModel;
            }
        }

        #region Constructors
        /// <summary>
        /// Static Constructor
        /// </summary>
        static MultiCamTrackPanel()
        {
            // Must run before any instance is constructed, because the constructor creates a
            // tracker of this type.
            ModelChangeTracker<MultiCamTrackPanel>.Init();

            // create the pool of item thumbnails.
            _elementPool = new Dictionary<ItemDisplayStyle, BrowserPanelElementPool>();
            // Each of the four styles needs an entry; SetItemsPool indexes the dictionary directly
            // and would throw for a style that has none.
            _elementPool[ItemDisplayStyle.Auto] = new BrowserPanelElementPool();
            _elementPool[ItemDisplayStyle.Large] = new BrowserPanelElementPool();
            _elementPool[ItemDisplayStyle.Small] = new BrowserPanelElementPool();
            _elementPool[ItemDisplayStyle.List] = new BrowserPanelElementPool();
        }

        /// <summary>
        /// Clears the pool of items.
        /// </summary>
        private static void ClearPool()
        {
            // Clears the pools shared by every panel, not only the containers of this one.
            if (_elementPool != null)
            {
                _elementPool[ItemDisplayStyle.Auto].Clear();
                _elementPool[ItemDisplayStyle.Large].Clear();
                _elementPool[ItemDisplayStyle.Small].Clear();
                _elementPool[ItemDisplayStyle.List].Clear();
            }
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public MultiCamTrackPanel()
        {
            _libModelTracker = new ModelChangeTracker<MultiCamTrackPanel>(
                this,
                new PropertyChangedEventHandler(OnLibraryModelPropertyChanged));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Called when the cache is flushed... purges the containers and clears the pool.
        /// </summary>
        private void OnFlushCache(object hint)
        {
            // Containers are purged before the pool is cleared, so purged elements cannot be left
            // sitting in the pool.
            PurgeContainers(true);
            ClearPool();
        }


        /// <summary>
        /// Event handler for activities related to the Library Model. 
        /// </summary>
        /// <param name="sender">the object raising the event.</param>
        /// <param name="e">event arguments.</param>
        public void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            string propertyName = e.PropertyName;
            // Only these two properties change what a container needs for size; other changes do
            // not trigger a remeasure.
            if (propertyName == "ItemDisplaySize" || propertyName == "ItemDisplayOptions")
            {
                // If the item display size has changed, the item models should have been refreshed
                // to reflect the new size. So remeasure, in case container size requirements have changed.
                InvalidateMeasure();
            }
        }

        /// <summary>
        /// Converts a bin item into the corresponding record id of its contents.
        /// </summary>
        /// <param name="item">the item to be converted.</param>
        /// <returns></returns>
        private uint GetRecordIdFromItem(object item)
        {
            // Panel items must be boxed uint record ids; any other type throws an
            // InvalidCastException here.
            return (uint)item;
        }

        /// <summary>
        /// Creates a new <see cref="BrowserItemModel" /> to be attached as data context on the browser item container.
        /// </summary>
        /// <param name="oldItem">
        /// the old item instance previously attached as data context of the container;
        /// can be null indicating that this is a new instance of "container".
        /// </param>
        /// <param name="newItem">
        /// the new item instance to be set as data context of the container; can be null indicating that the container
        /// needs to be disposed.
        /// </param>
        /// <param name="overridenItem">
        /// out parameter to be set to the overriden instance of the item model (this parameter is initialized with the value of 
        /// <paramref name="oldItem"/> when this method is invoked).
        /// </param>
        /// <returns>
        /// true if the old item instance needs to be overriden, false otherwise.
        /// </returns>
        protected override bool UpdateChildDataContextOverride(
            object oldItem,
            object newItem,
            out object overridenItem)
        {
            // A recycled container keeps its BrowserItemModel, which is then pointed at the new
            // record instead of being replaced.
            BrowserItemModel itemModel = oldItem as BrowserItemModel;

            if (itemModel != null)
            {
                if (newItem != null)
                {
                    // We are being recycled
                    itemModel.Init(LibraryModel, GetRecordIdFromItem(newItem));
                    overridenItem = itemModel;
                }
                else
                {
                    // Discard
                    itemModel.Shutdown();
                    overridenItem = null;
                }
            }
            else if (newItem != null)
            {
                // Create a new item model
                BrowserItemModel newItemModel = new BrowserItemModel();
                newItemModel.Init(LibraryModel, GetRecordIdFromItem(newItem));
                overridenItem = newItemModel;
            }
            else
            {
                // Nothing existed before and nothing is needed now, so false tells the base class
                // there is no data context to replace.
                overridenItem = null;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Invoked when the object is initialized by the .Net framework.
        /// </summary>
        /// <param name="e">the event arguments.</param>
        protected override void OnInitialized(EventArgs e)
        {
            // Try setting the item pools, the data context might be already set and a
            // loaded event might not get invoked....
            if (LibraryModel != null)
                SetItemsPool();
            // Done before the base call so the pool is set by the time initialization completes,
            // for the case where DataContext was already present.
            base.OnInitialized(e);
        }

        /// <summary>
        /// Sets the pool of elements to be used by the currently bound item display.
        /// </summary>
        private void SetItemsPool()
        {
            // Throws if LibraryModel is null or its ItemDisplay has no pool entry; both callers
            // check for null first.
            FrameworkElementPool = _elementPool[LibraryModel.ItemDisplay];
        }

        /// <summary>
        /// Overridden base function, attach virtualizing panel to the libraryView's ItemsControl.
        /// </summary>
        /// <param name="sender">instance raising the event.</param>
        /// <param name="e">event arguments.</param>
        protected override void OnLoaded(object sender, RoutedEventArgs e)
        {
            // The base handler runs on every Loaded event; the guard below only skips this panel's
            // own setup.
            base.OnLoaded(sender, e);

            if (_isLoaded)
            {
                return;
            }
            _isLoaded = true;

            if (LibraryModel != null)
                SetItemsPool();
            // Attached once per load cycle; OnUnloaded detaches it and resets the flag so the next
            // load attaches it again.
            PublicEvent.Attach<FlushCache>(new FlushCache(OnFlushCache));
        }

        /// <summary>
        /// Overridden to detach virtualizing panel when the libraryView's ItemsControl is unloaded.
        /// </summary>
        /// <param name="sender">instance raising the event.</param>
        /// <param name="e">event arguments.</param>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            base.OnUnloaded(sender, e);

            _isLoaded = false;
            // Detaching with a new delegate instance relies on PublicEvent matching handlers by
            // target and method rather than by reference.
            PublicEvent.Detach<FlushCache>(new FlushCache(OnFlushCache));
        }

        /// <summary>
        /// Create or identify the element used to display the given item. In the most
        /// simple case, this element is of type <see cref="BrowserItemMultiCamTrackThumbnailControl"/>.
        /// </summary>
        /// <returns>the new item container</returns>
        protected override FrameworkElement CreateContainerFromItemOverride(object panelItem)
        {
           // A new thumbnail control is created for every container; reuse across items comes from
           // the element pool and from UpdateChildDataContextOverride.
           BrowserItemMultiCamTrackThumbnailControl browserItemControl = null;
           browserItemControl = new BrowserItemMultiCamTrackThumbnailControl();

            return browserItemControl;
        }
        #endregion
    }
}
