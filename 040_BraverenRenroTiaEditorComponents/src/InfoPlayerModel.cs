using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// The model reflecting the current state of the info player.
    /// </summary>
    class InfoPlayerModel : Model
    {
        #region Private fields

        private InfoPlayerMode                  _mode;

        private double                          _initPreviewMaxSize;
        private double                          _previewScaling;
        private int?                            _currentItemIndex;
        private IAssetInspectorModel            _inspectorModel;
        private IMediaLibraryModel              _libraryModel;
        private bool                            _isCurrentItemEditable;
        private bool                            _isCurrentItemScene;
        private bool                            _isCurrentItemPlayable;
        private bool                            _isCurrentItemPreviewable;

        #endregion

        #region LibraryModel

        private string _currentClipName = "";

        /// <summary>
        /// Gets or sets the library model.
        /// </summary>
        /// <value>The library model.</value>
        public IMediaLibraryModel LibraryModel
        {
            get
            {
                return _libraryModel;
            }
            set
            {
                if (_libraryModel != null)
                {
                    _libraryModel.BrowserSelectionChanged -= OnBrowserSelectionChanged;
                    _libraryModel.PropertyChanged -= OnLibraryModelPropertyChanged;
                    // When a library model is replaced, the inspector first drops the old model's
                    // command sequence. The inspector is cast without a check, so it must
                    // implement ICommandSequenceHolder.
                    ICommandSequenceHolder inspectorCommandHolder = _inspectorModel;

                    inspectorCommandHolder.CommandSequence = null;
                }
                _libraryModel = value;
                if (_libraryModel != null)
                {
                    _libraryModel.BrowserSelectionChanged += OnBrowserSelectionChanged;
                    _libraryModel.PropertyChanged += OnLibraryModelPropertyChanged;
                    ICommandSequenceHolder inspectorCommandHolder = _inspectorModel;

                    // The inspector shares the library's command sequence, so the library model
                    // must also implement ICommandSequenceHolder.
                    inspectorCommandHolder.CommandSequence = _libraryModel.CommandSequence;
                }

            }
        }
        #endregion

        #region NavigationModel

        /// <summary>
        /// Gets or sets the navigation model that provides the current object
        /// when LibraryModel is not available.
        /// </summary>
        /// <value>The navigation model.</value>
        public IContextNavigationModel NavigationModel { get; set; }
        #endregion

        #region InspectorModel

        /// <summary>
        /// Gets the inspector model.
        /// </summary>
        /// <value>The inspector model.</value>
        public IAssetInspectorModel InspectorModel
        {
            get
            {
                return _inspectorModel;
            }
        }
        #endregion

        #region ExecuteJump

        /// <summary>
        /// Execute a jump forward or backward with a certain number of items. Handles the case when we jump past
        /// the first or last item.
        /// </summary>
        /// <returns>True if the operation was successful.</returns>
        public bool ExecuteJump(int Jump)
        {
            if (Jump > 0)
            {
                if (CanExecMoveToNextItem(null))
                    MoveToNextItemExec(Jump);
            }
            else
            {
                if (CanExecMoveToPrevItem(null))
                    MoveToPrevItemExec(Jump);
            }

            // Raised even when no move happened. The returned true does not show whether the index
            // changed.
            OnPropertyChanged("IsCurrentItemPlayable");

            return true;
        }
        #endregion

        #region Mode

        /// <summary>
        /// Gets or sets the InfoPlayer mode.
        /// </summary>
        /// <value>The mode.</value>
        public InfoPlayerMode Mode
        {
            get
            {
                return _mode;
            }
            set
            {
                _mode = value;
            }
        }
        #endregion

        #region InitPreviewMaxSize

        /// <summary>
        /// Gets or sets the initial preview max size.
        /// </summary>
        /// <value>The initial preview max size.</value>
        public double InitPreviewMaxSize
        {
            get
            {
                return _initPreviewMaxSize;
            }
            set
            {
                _initPreviewMaxSize = value;
            }
        }
        #endregion

        #region PreviewScaling

        /// <summary>
        /// Gets the model's current preview scaling factor. Does not reflect the player's current preview scaling factor,
        /// only the initial value.
        /// </summary>
        /// <value>The preview scaling.</value>
        public double PreviewScaling
        {
            get
            {
                return _previewScaling;
            }
            set
            {
                if (_previewScaling != value)
                {
                    _previewScaling = value;
                    OnPropertyChanged("PreviewScaling");
                }
            }
        }
        #endregion

        #region CurrentItemIndex

        /// <summary>
        /// Sets the index of the current item. This index is valid only when a library model is specified.
        /// </summary>
        /// <value>The index of the current item.</value>
        public int? CurrentItemIndex
        {
            get
            {
                return _currentItemIndex;
            }
            // Notifies only on a real change. Nothing checks that the index lies inside the
            // current record view.
            set
            {
                if(_currentItemIndex != value)
                {
                    _currentItemIndex = value;
                    OnPropertyChanged("CurrentItemIndex");
                }
            }
        }

        /// <summary>
        /// Gets the current item.
        /// </summary>
        /// <value>The current item.</value>
        public Object CurrentItem
        {
            get
            {
                // The library model takes priority. The navigation model is used only when no
                // library model is set, and an out-of-range index yields null.
                if(LibraryModel != null)
                {
                    if(CurrentItemIndex != null)
                    {
                        if(CurrentItemIndex >= 0)
                        {
                            if(CurrentItemIndex < LibraryModel.AssetRecordView.Count)
                            {
                                uint currentItemRecordId = LibraryModel.AssetRecordView[(int)CurrentItemIndex];
                                IDbObject dbObj = LibraryModel.GetDbObject( currentItemRecordId );
                                return dbObj;
                            }
                        }
                    }
                }
                else if (NavigationModel != null)
                {
                    return NavigationModel.CurrentActiveObject;
                }
                return null;
            }
        }
        #endregion

        #region IsCurrentItemPlayable

        /// <summary>
        /// This is only valid when a library model is available.
        /// </summary>
        /// <value>True if the current item is playable.</value>
        public bool IsCurrentItemPlayable
        {
            get
            {
                return _isCurrentItemPlayable;
            }
            private set
            {
                if(_isCurrentItemPlayable != value)
                {
                    _isCurrentItemPlayable = value;
                    OnPropertyChanged("IsCurrentItemPlayable");
                }
            }
        }
        #endregion
        
        #region IsCurrentItemPreviewable

        /// <summary>
        /// This is only valid when a library model is available.
        /// </summary>
        /// <value>True if the current item is previewable.</value>
        public bool IsCurrentItemPreviewable
        {
            get
            {
                return _isCurrentItemPreviewable;
            }
            private set
            {

                // Unlike the other state setters this one has no equality check, so every update
                // raises a notification.
                _isCurrentItemPreviewable = value;
                OnPropertyChanged("IsCurrentItemPreviewable");
            }
        }
        #endregion

        #region IsCurrentItemLocked

        /// <summary>
        /// True if the current item is locked.
        /// </summary>
        public bool IsCurrentItemLocked
        {
            get
            {
                IDbObject dbObj = CurrentItem as IDbObject;
                // Only database objects can be locked. Items from the navigation model never count
                // as locked.
                if( dbObj != null && (((int)dbObj.Record.StatusFlags & (int)DbRecordStatusFlags.ContentLocked) != 0))
                    return true;
                return false;
            }
        }
        #endregion

        #region IsCurrentItemEditable

        /// <summary>
        /// Indicates if the current item can be opened in an editor.
        /// </summary>
        public bool IsCurrentItemEditable
        {
            get
            {
                return _isCurrentItemEditable;
            }
            private set
            {
                if(_isCurrentItemEditable != value)
                {
                    _isCurrentItemEditable = value;
                    OnPropertyChanged("IsCurrentItemEditable");
                }
            }
        }

        #endregion

        #region IsCurrentItemScene
        
        /// <summary>
        /// Indicates that the current item is a scene.
        /// </summary>
        public bool IsCurrentItemScene
        {
            get
            {
                return _isCurrentItemScene;
            }
            private set
            {
                if(_isCurrentItemScene != value)
                {
                    _isCurrentItemScene = value;
                    OnPropertyChanged("IsCurrentItemScene");
                }
            }
        }
        #endregion

        #region MoveToNextItem command

        private void MoveToNextItemExec(Object param)
        {
            if (LibraryModel == null)
            {
                return;
            }

            // A jump of 2 goes straight to the last item.
            int delta = 0;
            if (CurrentItemIndex != null)
                delta = Math.Max(0, LibraryModel.AssetRecordView.Count - (int)CurrentItemIndex - 1);

            if(param is int && (int)param == 2) 
            {
                CurrentItemIndex += delta;
            }
            else
            {
                CurrentItemIndex += 1;
            }

            SelectCurrentLibraryItem();
        }

        private bool CanExecMoveToNextItem(Object param)
        {
            if (LibraryModel == null)
            {
                return false;
            }

            if (CurrentItemIndex != null)
            {
                // A null index means nothing is current, so there is no next item either.
                return LibraryModel.AssetRecordView.Count > CurrentItemIndex + 1;
            }
            return false;
        }
        #endregion

        #region MoveToPrevItem command

        private void MoveToPrevItemExec(Object param)
        {
            if (LibraryModel == null)
            {
                return;
            }

            // A jump of -2 goes straight to the first item.
            int delta = 0;
            if (CurrentItemIndex != null)
                delta = (int)CurrentItemIndex;

            if (param is int && (int)param == -2)
            {
                // Subtracting the whole index lands on 0.
                CurrentItemIndex -= delta;
            }
            else
            {
                CurrentItemIndex -= 1;
            }
            
            SelectCurrentLibraryItem();
        }

        private bool CanExecMoveToPrevItem(Object param)
        {
            if (LibraryModel == null)
            {
                return false;
            }

            if (CurrentItemIndex != null)
            {
                return CurrentItemIndex > 0;
            }
            return false;
        }
        #endregion

        #region constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoPlayerModel"/> class.
        /// </summary>
        /// <param name="mode">The mode.</param>
        private InfoPlayerModel(InfoPlayerMode mode)
        {
            _mode = mode;
            // The inspector shows top-line items only. It is created before either public
            // constructor assigns a model, because the LibraryModel setter casts it.
            _inspectorModel = ClassTypeImplementingInterface.CreateInstance<IAssetInspectorModel>();
            _inspectorModel.Detail = AssetInspectorLevelOfDetail.ToplineItems;
            _inspectorModel.PropertyChanged += _inspectorModel_PropertyChanged;
        }

        /// <summary>
        /// Each time the inspector's bag is replaced, entries with empty text are removed. So are
        /// duplicate references whose name is visible. The walk runs from the end so that RemoveAt
        /// does not shift entries not yet visited.
        /// </summary>
        private void _inspectorModel_PropertyChanged( Object sender, PropertyChangedEventArgs e )
        {
            if (e.PropertyName == "PropertyBag")
            {
                for(int i = _inspectorModel.PropertyBag.ValuePropertyList.Count - 1; i >= 0; i--)
                {
                    if(String.IsNullOrEmpty(_inspectorModel.PropertyBag.ValuePropertyList[i].ValueToText()))
                    {
                        _inspectorModel.PropertyBag.ValuePropertyList.RemoveAt(i);
                        continue;
                    }
                    else if (_inspectorModel.PropertyBag.ValuePropertyList.LongCount(valueProperty => (object)valueProperty == (object)_inspectorModel.PropertyBag.ValuePropertyList[i]) > 1)
                    {
                        if (_inspectorModel.PropertyBag.ValuePropertyList[i].NameVisible)
                        {
                            _inspectorModel.PropertyBag.ValuePropertyList.RemoveAt(i);
                            continue;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoPlayerModel"/> class.
        /// </summary>
        /// <param name="navModel">The nav model.</param>
        /// <param name="mode">The mode.</param>
        public InfoPlayerModel(IContextNavigationModel navModel, InfoPlayerMode mode)
            : this(mode)
        {
            NavigationModel = navModel;

            UpdateSelection();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InfoPlayerModel"/> class.
        /// </summary>
        /// <param name="libModel">The lib model.</param>
        /// <param name="mode">The mode.</param>
        public InfoPlayerModel(IMediaLibraryModel libModel, InfoPlayerMode mode)
            : this(mode)
        {
            LibraryModel = libModel;
            UpdateSelection();
        }

        /// <summary>
        /// Update the assets in the inspector model.
        /// </summary>
        public void UpdateSelection()
        {
            if (LibraryModel != null)
            {
                var selection = LibraryModel.SelectedDbObjects;
                // Selection and state are refreshed on construction, on every browser selection
                // change, and whenever the record view is replaced.
                SetSelectedAssets(selection.Cast<Object>().ToList());
            }
            else if (NavigationModel != null)
            {
                List<Object> selection = new List<object>();
                if(NavigationModel.CurrentActiveObject != null)
                    selection.Add(NavigationModel.CurrentActiveObject);

                SetSelectedAssets(selection);
            }
            UpdateItemState();
        }
        /// <summary>
        /// Gets or sets the name of the current item.
        /// </summary>
        /// <value>The name of the current item.</value>
        public string CurrentClipName
        {
            get
            {
                return _currentClipName;
            }
            set
            {
                if (_currentClipName != value)
                {
                    _currentClipName = value;
                    OnPropertyChanged("CurrentClipName");
                }
            }
        }

        /// <summary>
        /// Sets the selected assets and also sets the current item index is a library model has been defined.
        /// </summary>
        /// <param name="assets">List of assets to set as selected..</param>
        public void SetSelectedAssets(IList<Object> assets)
        {
            if (assets == null || assets.Count == 0)
                CurrentItemIndex = null;
            else
            {
                // With a library model the first asset decides the index. Without one the index is
                // simply 0.
                if (LibraryModel != null)
                    SetCurrentLibraryItemIndex(assets[0]);
                else
                    CurrentItemIndex = 0;
            }

            InspectorModel.Assets = assets;
        }

        /// <summary>
        /// Sets the current item index by locating the item in the library model. Selects the library entry.
        /// </summary>
        /// <param name="item">DbObject item to set the as the current item index.</param>
        public void SetCurrentLibraryItemIndex(Object item)
        {
            IDbObject dbObj = item as IDbObject;
            if (dbObj == null)
                return;

            // The lookup goes by record id in the current view. An asset not in the view clears
            // the index instead of keeping the old one.
            int id = LibraryModel.AssetRecordView.IndexOf(dbObj.Record.Id);
            if (id >= 0)
            {
                CurrentItemIndex = id;
            }
            else
                CurrentItemIndex = null;
        }

        /// <summary>
        /// Selecting in the library raises a browser selection change, which calls UpdateSelection
        /// and re-derives the index.
        /// </summary>
        private void SelectCurrentLibraryItem()
        {
            if (CurrentItemIndex != null)
                LibraryModel.SingleSelect(LibraryModel.AssetRecordView[(int)CurrentItemIndex]);
        }

        private void OnBrowserSelectionChanged(object sender, BrowserSelectionChangedEventArgs e)
        {
            UpdateSelection();
        }

        void OnLibraryModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "AssetRecordView")
            {
                UpdateSelection();
            }
        }

        private void UpdateItemState()
        {
            IDesktop desktop = (IDesktop)PublicInterface.Get(typeof(IDesktop));
            string contextFilter = "compact:sendTo";
            // Editability is judged with the "compact:sendTo" context unless the current editor is
            // a rich library. The desktop service is assumed to be present.
            if (desktop.CurrentEditor is IRichLibraryModel)
                contextFilter = null;

            var dbObj = CurrentItem as IDbObject;
            bool editable = false;
            if (LibraryModel != null && dbObj != null)
            {
                editable = LibraryModel.IsItemEditable(dbObj, contextFilter);
            }
            IsCurrentItemEditable = editable;

            // Without a library model or a database object the item counts as a scene. With one,
            // only sub-records flagged as virtual segments count.
            bool isScene = true;
            if (LibraryModel != null && dbObj != null)
            {
                var dbSubRecord = dbObj.Record as DbSubRecord;
                isScene = dbSubRecord == null ? false : (dbObj.Record.StatusFlags & DbRecordStatusFlags.Virtual) != 0;
            }
            IsCurrentItemScene = isScene;

            // Performance files are never playable or previewable, whatever the library reports.
            bool currentIsPerfFile = ((dbObj != null) && ((dbObj.Record.StatusFlags & DbRecordStatusFlags.Performance_File) == DbRecordStatusFlags.Performance_File));

            bool playable = true;
            if (LibraryModel != null && dbObj != null)
            {
                playable = LibraryModel.IsItemPlayable(dbObj);
            }
            IsCurrentItemPlayable = playable && !currentIsPerfFile;

            bool previewable = true;
            if (LibraryModel != null && dbObj != null)
            {
                previewable = LibraryModel.IsItemPreviewable(dbObj);
            }
            // An item that is playable is also treated as previewable, e.g. playable true and
            // previewable false still gives true.
            IsCurrentItemPreviewable = (previewable || playable) && !currentIsPerfFile;
        }
        #endregion

        #region Shutdown
        /// <summary>
        /// Shutdown this instance.
        /// </summary>
        /// <returns>true when the shutdown is completed</returns>
        public override bool Shutdown()
        {
            // Clearing the library model unhooks its events and the shared command sequence before
            // the base shutdown runs.
            LibraryModel = null;
            return base.Shutdown();
        }
        #endregion
    }
}
