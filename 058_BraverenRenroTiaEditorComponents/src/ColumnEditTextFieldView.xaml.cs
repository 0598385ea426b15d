/*
 * Shows a record's display name in an editable text field inside a browser column. UpdateContent
 * fills the field and stores the record and the library model. A later edit renames the record and
 * commits it through that model. The factory offers this view for name columns.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    #region ColumnEditTextFieldView
    /// <summary>
    /// A view of <see cref="NameColumnModel"/>.<br/>
    /// </summary>
    public partial class ColumnEditTextFieldView : UserControlView, IBrowserColumnFieldView, INotifyPropertyChanged
    {
        public ColumnEditTextFieldView()
        {
            InitializeComponent();
        }
        //update view from Model.
        public void UpdateContent(IBrowserItemModel itemModel)
        {
            // A direct cast, so it throws if the view's Model is not a column model.
            IBrowserColumnModel model = (IBrowserColumnModel)Model;
            // Held weakly, so this view does not keep the library model alive.
            _libraryModelWeakRef = new WeakReference(itemModel.LibraryModel);
            _record = itemModel.Record;
            this.label.Text = model.GetFieldContent(itemModel.Record).ToString();
            this.label.IsReadOnly = itemModel.IsReadOnlyCaption;
            // Ends any edit in progress once the row is no longer selected.
            if (itemModel.IsSelected == false)
            {
                ExitEditMode();
            }
        }

        public void GoToEditMode()
        {
            this.label.IsInEditMode = true;
        }

        public void ExitEditMode()
        {
            this.label.EndEdit();
        }

        #region Handling of BrowserEditTextControl
        private void OnEditTextChanged(object sender, EditTextChangedEventArgs e)
        {
            // Edits are dropped if the library model has been collected or UpdateContent never
            // ran.
            if (_libraryModelWeakRef != null && _libraryModelWeakRef.IsAlive)
            {
                IMediaLibraryModel libraryModel = (IMediaLibraryModel)_libraryModelWeakRef.Target;
                if (_record != null)
                {
                    // Empty text and unchanged names are ignored, so renaming "a" to "" commits
                    // nothing.
                    if (_record.DisplayName != e.NewText && !String.IsNullOrEmpty(e.NewText))
                    {
                        _record.DisplayName = e.NewText;
                        // The commit goes by record id, after the new name is set on the held
                        // record.
                        libraryModel.CommitRecord(_record.Id);
                    }
                }
            }
        }
        #endregion

        // data member
        private Braveren.TaltaNia.AssetDb.DbRecord _record;
        private WeakReference _libraryModelWeakRef;
    }
    #endregion // ColumnEditTextFieldView

    #region ColumnEditTextFieldViewFactory
    public class ColumnEditTextFieldViewFactory : IViewFactory
    {
        public IView Create(IModel model, MvViewHint hint)
        {
            // Ignores the model and hint; GetRanking decides where this view is used.
            return new ColumnEditTextFieldView();
        }
        public MvRanking GetRanking(IModel model, MvViewHint hint)
        {
            // Name columns get a medium ranking; any other model is marked Unknown.
            if (model is NameColumnModel)
                return MvRanking.MediumFitch;
            else
                return MvRanking.Unknown;
        }
    }
    #endregion // ColumnEditTextFieldViewFactory
}
