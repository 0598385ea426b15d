/*
 * Serves as the view model of one library record for an item container that the browser panels
 * reuse. Init detaches the model from the previous library and selection model and attaches it to
 * the new ones. It then loads the record's database object, raises Initialized, and sends a change
 * notice for every property. From then on, selection events turn into IsCurrent, IsActive and
 * IsSelected notices, and a library change that names this record reloads the object. The status
 * properties are read from the record's flags, and Shutdown detaches the model for good.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;
using System;
using System.Collections;
using System.ComponentModel;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// View model of one library record shown by a browser item control. The browser panels reuse
    /// one instance per container and point it at the next record with Init.
    /// </summary>
    public class BrowserItemModel : Model, IBrowserItemModel
    {
        private IMediaLibraryModel _libraryModel;
        private SelectionModel<uint> _selectionModel;
        /// <summary>
        /// This stays DbRecord.InvalidId until the first Init call.
        /// </summary>
        private uint _recordId = DbRecord.InvalidId;
        private IDbObject _dbObject;
        private bool _isPlaying;

        public event EventHandler Initialized;

        public event EventHandler RecordChanged;

        public void Init(IMediaLibraryModel libraryModel, uint recordId)
        {
            // The handlers must come off the previous models first. Otherwise a reused instance
            // would keep reacting to an old library's changes and selection.
            Detach();
            _libraryModel = libraryModel;
            _recordId = recordId;
            // The playing state is reset for each new record, without raising a change notice. The
            // null-name notice at the end of Init covers it.
            _isPlaying = false;
            if (_libraryModel != null)
            {
                _libraryModel.RecordChanged += OnLibraryRecordChanged;
                _selectionModel = _libraryModel.SelectionModel;
                if (_selectionModel != null)
                {
                    _selectionModel.PropertyChanged += OnSelectionPropertyChanged;
                    _selectionModel.SelectionChanged += OnSelectionChanged;
                }
            }
            // Without a library the object is null, so every record-derived property reads false,
            // empty or 0.
            _dbObject = _libraryModel != null ? _libraryModel.GetDbObject(recordId) : null;

            if (Initialized != null)
                Initialized(this, EventArgs.Empty);
            // A null property name tells bindings that all properties may have changed.
            OnPropertyChanged(null);
        }

        public override bool Shutdown()
        {
            Detach();
            // Detach leaves the library reference in place, which is why Shutdown clears it
            // explicitly.
            _libraryModel = null;
            _dbObject = null;
            return base.Shutdown();
        }

        private void Detach()
        {
            if (_libraryModel != null)
                _libraryModel.RecordChanged -= OnLibraryRecordChanged;
            if (_selectionModel != null)
            {
                _selectionModel.PropertyChanged -= OnSelectionPropertyChanged;
                _selectionModel.SelectionChanged -= OnSelectionChanged;
                _selectionModel = null;
            }
        }

        private void OnLibraryRecordChanged(object sender, AssetDbChangedEventArgs e)
        {
            // The model reloads only when its own record id is among those changed.
            if (e.RecordIds.Contains(_recordId))
                UpdateContentFromDb();
        }

        private void OnSelectionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Selection property names are mapped to the names of this model's own properties, so
            // bindings refresh the right values.
            if (e.PropertyName == "CurrentItem")
                OnPropertyChanged("IsCurrent");
            else if (e.PropertyName == "ActiveItem")
                OnPropertyChanged("IsActive");
        }

        private void OnSelectionChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("IsSelected");
        }

        public void UpdateContentFromDb()
        {
            // Without a library there is nothing to reload and no events are raised.
            if (_libraryModel == null)
                return;
            _dbObject = _libraryModel.GetDbObject(_recordId);
            if (RecordChanged != null)
                RecordChanged(this, EventArgs.Empty);
            OnPropertyChanged(null);
        }

        public UInt32 RecordId
        {
            get { return _recordId; }
        }

        public DbRecord Record
        {
            get { return _dbObject != null ? _dbObject.Record : null; }
        }

        public IMediaLibraryModel LibraryModel
        {
            get { return _libraryModel; }
        }

        public Boolean IsCurrent
        {
            get { return _selectionModel != null && _selectionModel.HasCurrentItem && _selectionModel.CurrentItem == _recordId; }
        }

        public Boolean IsActive
        {
            get { return _selectionModel != null && _selectionModel.IsCurrentItemActive && _selectionModel.ActiveItem == _recordId; }
        }

        public Boolean IsSelected
        {
            get { return _selectionModel != null && _selectionModel.IsSelected(_recordId); }
        }

        public Boolean IsPlayable
        {
            // A non-null _dbObject implies a set library, because Init and Shutdown always assign
            // the two together.
            get { return _dbObject != null && _libraryModel.IsItemPlayable(_dbObject); }
        }

        public Boolean IsPreviewable
        {
            get { return _dbObject != null && _libraryModel.IsItemPreviewable(_dbObject); }
        }

        public Boolean IsPlaying
        {
            get { return _isPlaying; }
            set
            {
                if (_isPlaying != value)
                {
                    _isPlaying = value;
                    OnPropertyChanged("IsPlaying");
                }
            }
        }

        public Boolean IsOffline
        {
            get { return HasStatus(DbRecordStatusFlags.Offline); }
        }

        public Boolean IsScene
        {
            get { return Record is DbSubRecord; }
        }

        public Boolean HasScenes
        {
            get { return HasStatus(DbRecordStatusFlags.HasSceneInformation); }
        }

        public Boolean IsReadOnlyCaption
        {
            // The caption is read-only when either flag is set, since HasStatus tests for any of
            // the given bits.
            get { return HasStatus(DbRecordStatusFlags.FactoryProvided | DbRecordStatusFlags.UserDataWriteProtected); }
        }

        public String Caption
        {
            get { return Record != null ? Record.DisplayName : String.Empty; }
        }

        public Int32 Rating
        {
            get { return Record != null ? Record.Rating : 0; }
        }

        /// <summary>
        /// The record is a multi-camera project.
        /// </summary>
        public Boolean IsMultiCam
        {
            get
            {
                var registry = PublicInterface.Get<IAssetTypeRegistry>();
                // The record's asset type is compared with the id the registry gives for the
                // multi-camera project name. With no record or no registry, the result is false.
                return Record != null && registry != null && Record.AssetType == registry.GetTypeIdByName(ProjectFileTypes.ProjectMulticamAssetName);
            }
        }

        /// <summary>
        /// The record has presets that the library can show expanded after it.
        /// </summary>
        public Boolean CanExpand
        {
            get
            {
                IList presets;
                // This is true only when the presets map holds a non-null, non-empty list for this
                // record id.
                return _libraryModel != null && _libraryModel.PresetsMap != null
                    && _libraryModel.PresetsMap.TryGetValue(_recordId, out presets) && presets != null && presets.Count > 0;
            }
        }

        public void SetExpendRecordId()
        {
            if (_libraryModel != null)
                _libraryModel.ExpendRecordId = _recordId;
        }

        public void ResetExpenedRecordId()
        {
            // The value 0 marks that no record is expanded.
            if (_libraryModel != null)
                _libraryModel.ExpendRecordId = 0;
        }

        public void SelectCurrentRecord()
        {
            if (_libraryModel != null)
                _libraryModel.SingleSelect(_recordId);
        }

        private bool HasStatus(DbRecordStatusFlags flags)
        {
            DbRecord record = Record;
            // Any single bit from the mask is enough. With no record, the result is always false.
            return record != null && (record.StatusFlags & flags) != 0;
        }

        public int CompareTo(object obj)
        {
            BrowserItemModel other = obj as BrowserItemModel;
            // Items are ordered by record id. Anything that is not a BrowserItemModel, including
            // null, sorts before this one.
            return other == null ? 1 : _recordId.CompareTo(other._recordId);
        }
    }
}
