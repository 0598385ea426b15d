/*
 * Exposes an index-based view of a media library model. It reports counts for the current view and
 * the selection, selects or deselects the record at a position in AssetRecordView, and clears the
 * selection. It also returns lists of database objects for the selected records and for all
 * visible records. Every call reads the wrapped model directly, so results follow its current view
 * and selection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class TAUMediaLibraryInfo
    {
        IMediaLibraryModel _model;

        internal TAUMediaLibraryInfo(Braveren.RenroTia.Api.IMediaLibraryModel model)
        {
            _model = model;
        }

        public Int32 CurrentViewItemCount
        {
            get
            {

                return _model.AssetRecordView.Count;
            }
        }

        public Int32 CurrentViewSelectedItemCount
        {
            get
            {

                return _model.SelectedRecords.Count;
            }
        }

        public void SelectItem(Int32 itemIndex)
        {
            // Out-of-range indexes are ignored, and a record that is already selected is not added
            // twice.
            if (itemIndex < 0 || itemIndex >= _model.AssetRecordView.Count)
                return;
            if (!_model.SelectedRecords.Contains(_model.AssetRecordView[itemIndex]))
                _model.SelectedRecords.Add(_model.AssetRecordView[itemIndex]);
        }

        public void DeselectItem(Int32 itemIndex)
        {
            if (itemIndex < 0 || itemIndex >= _model.AssetRecordView.Count)
                return;
            _model.SelectedRecords.Remove(_model.AssetRecordView[itemIndex]);
        }

        public void DeselectAll()
        {
            _model.SelectedRecords.Clear();
        }

        public IList<IDbObject> SelectedItems
        {
            get
            {

                return _model.SelectedDbObjects;
            }
        }

        public IList<IDbObject> Items
        {
            get
            {
                List<IDbObject> items = new List<IDbObject>();
                // A new list is built on each read, with one GetDbObject lookup per row id, so
                // callers get a snapshot that later view changes do not alter.
                foreach (UInt32 rowId in _model.AssetRecordView)
                    items.Add(_model.GetDbObject(rowId));
                return items;
            }
        }
    }
}
