/*
 * Lets the user edit a project's notes in a modal dialog. The constructor copies each ProjectNote
 * into an observable ProjectNoteItem bound to the grid. The add and delete commands change that
 * collection, and SetProjectNote writes it back into lstProjectNotes. OK and Cancel set
 * _isButtonClose before closing, so the closing handler keeps their result. Any other close goes
 * through the closing handler, which may first offer to save the notes as a text file. The text
 * box focus handlers switch a detail cell between a one-line read-only view and a wrapped,
 * editable one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace MovieEditorNS
{
    /// <summary>
    /// ProjectNoteDialog.xaml 的互動邏輯
    /// </summary>
    public partial class ProjectNoteDialog : BraverenWindow
    {
        /// <summary>
        /// Height of the detail text box before it got focus; TextBox_LostFocus restores the box to
        /// this height.
        /// </summary>
        private double _oldHeight;
        private double _actualHeight;

        /// <summary>
        /// Editable copies of the notes that the grid shows; edits reach lstProjectNotes only when
        /// SetProjectNote runs.
        /// </summary>
        private ObservableCollection<ProjectNoteItem> projectNoteItems = new ObservableCollection<ProjectNoteItem>();

        private ISettings _iSetting;

        /// <summary>
        /// Project file path, used to name the suggested text file and to test whether the project
        /// sits in the temp documents folder.
        /// </summary>
        private string _strFilePath = string.Empty;

        /// <summary>
        /// Set by the OK and Cancel buttons so the closing handler returns at once and keeps the
        /// result those buttons set.
        /// </summary>
        bool _isButtonClose;

        /// <summary>
        /// Marks edits; only the closing handler reads it, to decide whether to offer saving the
        /// notes to a text file.
        /// </summary>
        bool _isChanged;

        /// <summary>
        /// Set when a row is added and cleared once that row's text box has taken focus in
        /// tbProjectNoteDetail_Loaded.
        /// </summary>
        bool _isAdded;

        private ModelCommand _addProjectNoteCommand;

        private ModelCommand _delProjectNoteCommand;

        /// <summary>
        /// Holds the caller's list itself, so SetProjectNote clears and refills that same list
        /// object rather than a copy.
        /// </summary>
        public List<ProjectNote> lstProjectNotes = new List<ProjectNote>();

        public ProjectNoteDialog(List<ProjectNote> list, string filePath)
        {
            this.InitializeComponent();
            DataContext = this;
            _iSetting = PublicInterface.Get<ISettings>();
            this._actualHeight = this.btnAddProjectNote.Margin.Top;
            _strFilePath = filePath;

            lstProjectNotes = list;

            if(lstProjectNotes.Count > 0)
            {
                foreach(ProjectNote note in this.lstProjectNotes)
                {
                    // Stored details hold line breaks as the character-reference text; here that
                    // text becomes Environment.NewLine for editing, and SetProjectNote turns it
                    // back.
                    projectNoteItems.Add(new ProjectNoteItem(note.ProjectNoteID, note.ProjectNoteIsDone, note.ProjectNoteDetail.Replace("&#xD;&#xA;", Environment.NewLine)));
                }
            }
            this.projectNoteGrid.ItemsSource = projectNoteItems;
            // The checkbox starts from the persisted setting; isSavetoFile_Click writes it back
            // when clicked.
            this.isSavetoFile.IsChecked = _iSetting.ReadSettingBool("IsSaveAsFile", "IsSaveAsFile", false);

            this._addProjectNoteCommand = new ModelCommand(ExecuteAddProjectNoe, null);
            this._delProjectNoteCommand = new ModelCommand(ExecuteDelProjectNote, null);

            this.tblName.Text = StringTranslator.GetString("MNS.MovieEditor.ProjectNote.Done") + "?";
        }

        /// <summary>
        /// Shows the dialog owned by the main window. A true result clears isCancel and returns the
        /// dialog's list; a false or null result sets isCancel and returns the list passed in. Both
        /// refer to the same list object, which SetProjectNote may already have refilled.
        /// </summary>
        public static List<ProjectNote> RunDialog(List<ProjectNote> list, string filePath, ref bool isCancel)
        {
            List<ProjectNote> p_ret = list;
            var dialog = new ProjectNoteDialog(list, filePath);

            dialog.Owner = Application.Current.MainWindow;
            bool? result = dialog.ShowDialog();

            if (result == true)
            {
                isCancel = false;
                p_ret = dialog.lstProjectNotes;
            }
            else if (result == false)
            {
                isCancel = true;
            }
            else
            {
                isCancel = true;
            }

            return p_ret;
        }

        public ModelCommand AddProjectNoteCommand { get { return this._addProjectNoteCommand; } }

        public ModelCommand DelProjectNoteCommand { get { return this._delProjectNoteCommand; } }


        private void ExecuteAddProjectNoe(object parameter)
        {
            uint id;
            if(projectNoteItems.Count > 0 )
            {
                // A new ID is one above the largest ID present, so a gap left by a deleted row is
                // not filled; for example, IDs 1, 2 and 5 give 6.
                id = projectNoteItems.Max(p => p.ProjectNoteID) + 1;
            }
            else
            {
                id = 1;
            }
            projectNoteItems.Add(new ProjectNoteItem(id, false, ""));

            _isChanged = true;
            // Tells tbProjectNoteDetail_Loaded to focus the last row, which is the item just
            // added.
            _isAdded = true;
        }

        private void ExecuteDelProjectNote(object parameter)
        {
            // The command parameter is expected to be the row's item; Remove matches it by
            // reference, because ProjectNoteItem does not override Equals.
            ProjectNoteItem projectNoteItem = parameter as ProjectNoteItem;
            projectNoteItems.Remove(projectNoteItem);
            _isChanged = true;
        }


        /// <summary>
        /// Runs on every close. If notes changed, saving to a file is enabled and the project is
        /// outside the temp folder, a save dialog is shown. Saving there writes the notes back with
        /// a true result, cancelling keeps this window open, and any other choice gives a false
        /// result. Every other close writes the notes back with a true result.
        /// </summary>
        private void BraverenWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var folderSettings = PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            string strTemp = folderSettings.TempDocumentsFolder;

            if (_isButtonClose)
                return;

            // Offers the text-file save only for edited notes of a project outside the temp
            // documents folder. Path and folder are both lowercased, so the match ignores
            // case.
            if (_isChanged && _iSetting.ReadSettingBool("IsSaveAsFile", "IsSaveAsFile", false) && !_strFilePath.ToLower().Contains(strTemp.ToLower()))
            {
                EditorModel _editorModel = new EditorModel();

                // The suggested name keeps the project's base name with a .txt extension; for
                // example, Intro.proj gives Intro.txt.
                string strFileName = System.IO.Path.GetFileNameWithoutExtension(_strFilePath) + ".txt";
                SaveDialogNS.SaveDialog outDialog = new SaveDialogNS.SaveDialog(true, strFileName, false, false, null, false);
                outDialog.ShowDialog();

                if (outDialog.DoSave == true)
                {
                    this.SetProjectNote();
                    this.DialogResult = true;
                }
                else if (outDialog.WasCanceled == true)
                {
                    // Cancelling the save dialog keeps this window open with its edits.
                    e.Cancel = true;
                }
                else
                {
                    this.DialogResult = false;
                }
                return;
            }

            this.DialogResult = true;
            this.SetProjectNote();
        }

        /// <summary>
        /// Rebuilds lstProjectNotes from the grid items in their current order. Each
        /// Environment.NewLine is re-encoded as the character-reference text, so a detail a,
        /// newline, b is stored as a, the reference text, b.
        /// </summary>
        private void SetProjectNote()
        {
            this.lstProjectNotes.Clear();

            if (projectNoteItems.Count > 0)
            {
                foreach (ProjectNoteItem projectNoteItem in this.projectNoteItems)
                {
                    ProjectNote note = new ProjectNote();
                    note.ProjectNoteID = projectNoteItem.ProjectNoteID;
                    note.ProjectNoteIsDone = projectNoteItem.ProjectNoteIsDone;
                    note.ProjectNoteDetail = projectNoteItem.ProjectNoteDetail.Replace(Environment.NewLine, "&#xD;&#xA;");
                    this.lstProjectNotes.Add(note);
                }
            }
        }

        private void TextBox_GotFocus(object sender, RoutedEventArgs e)
        {   
            //获得焦点时，增加多行显示的效果
            var text = (TextBox)sender;
            // Saved so TextBox_LostFocus can restore the one-line height; the add button stays
            // hidden while a note is being edited.
            _oldHeight = text.Height;
            text.TextWrapping = TextWrapping.Wrap;
            text.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
            text.AcceptsReturn = true;
            text.Height = 60;
            text.IsReadOnly = false;
            var converter = new BrushConverter();
            text.Background = (Brush)converter.ConvertFrom("#FF374151");
            this.btnAddProjectNote.Visibility = Visibility.Collapsed;

            ProjectNoteItem projectNoteItem = text.DataContext as ProjectNoteItem;
            // Shows the full detail again, because TextBox_LostFocus leaves the box displaying the
            // text with its leading newlines removed.
            text.Text = projectNoteItem.ProjectNoteDetail;

            this._isChanged = true;
        }

        private void TextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            //失去焦点时，换行变成按一行显示
            var text = (TextBox)sender;
            text.TextWrapping = TextWrapping.NoWrap;
            text.VerticalScrollBarVisibility = ScrollBarVisibility.Hidden;
            text.IsReadOnly = true;
            text.Height = this._oldHeight;
            var converter = new BrushConverter();
            text.Background = (Brush)converter.ConvertFrom("#FF2F3646");
            this.btnAddProjectNote.Visibility = Visibility.Visible;

            ProjectNoteItem projectNoteItem = text.DataContext as ProjectNoteItem;
            // The item keeps the text as typed, leading newlines included; only the displayed text
            // is trimmed by replaceNewLine.
            projectNoteItem.ProjectNoteDetail = text.Text;
            text.Text = this.replaceNewLine(text.Text);
        }

        private void Grid_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            //在空白区域点击鼠标时失去焦点
            if (this.projectNoteGrid.Focus())
            {
                this.btnAddProjectNote.Focus();
            }
        }

        private void BraverenWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //开始onLoaded时先删除字符串开头的换行符
            foreach (object item in this.projectNoteGrid.Items)
            {
                // Column 1 is taken to be the template column that holds the detail text box named
                // tbProjectNoteDetail.
                DataGridTemplateColumn obj_DGTC = this.projectNoteGrid.Columns[1] as DataGridTemplateColumn;
                FrameworkElement fe_Row = this.projectNoteGrid.Columns[1].GetCellContent(item);
                // Rows whose cells have not been generated return no cell content and are skipped.
                if (fe_Row == null)
                    continue;
                TextBox tb = obj_DGTC.CellTemplate.FindName("tbProjectNoteDetail", fe_Row) as TextBox;
                if (tb != null)
                    tb.Text = this.replaceNewLine(tb.Text);
            }
        }

        /// <summary>
        /// Removes every leading Environment.NewLine by recursion; for example, two newlines
        /// followed by abc becomes abc. Newlines inside or at the end of the text stay, and an
        /// empty string comes back unchanged.
        /// </summary>
        private string replaceNewLine(string projectDetail)
        {
             if (projectDetail.IndexOf(Environment.NewLine) == 0)
            {
                return replaceNewLine(projectDetail.Substring(Environment.NewLine.Length));
            }
            else
            {
                return projectDetail;
            }

        }

        private void tbProjectNoteDetail_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A triple click selects the whole text.
            if (e.ClickCount == 3)
            {
                var tb = (TextBox)sender;
                tb.SelectAll();
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            this.SetProjectNote();

            // Set before DialogResult, because assigning DialogResult closes the window and raises
            // Closing, which has to see this flag to return early.
            this._isButtonClose = true;
            this.DialogResult = true;
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Set first so the closing handler keeps the false result and offers no file save.
            this._isButtonClose = true;
            this.DialogResult = false;
        }

        private void isSavetoFile_Click(object sender, RoutedEventArgs e)
        {
            // Persists the choice at once, so it holds even if the dialog is then cancelled;
            // toggling it also counts as a change.
            this._iSetting.WriteSettingBool("IsSaveAsFile", "IsSaveAsFile", isSavetoFile.IsChecked.Value);
            this._isChanged = true;
        }

        private void tbProjectNoteDetail_Loaded(object sender, RoutedEventArgs e)
        {
            //对新加入的行特殊处理 在加入时候光标指向新加入的行
            if (this._isAdded)
            {
                // The new item is the last one in the collection, so its row is at index Count -
                // 1; with three items, that is index 2.
                FrameworkElement fe_Row = this.projectNoteGrid.Columns[1].GetCellContent(this.projectNoteGrid.Items[projectNoteItems.Count - 1]);
                if (fe_Row != null)
                {
                    DataGridTemplateColumn obj_DGTC = this.projectNoteGrid.Columns[1] as DataGridTemplateColumn;
                    TextBox tb = obj_DGTC.CellTemplate.FindName("tbProjectNoteDetail", fe_Row) as TextBox;

                    tb.Focus();
                    // Cleared only once the row's cell exists, so a load that finds no cell leaves
                    // the flag set for a later load.
                    this._isAdded = false;
                }
            }
        }
    }

    /// <summary>
    /// Bindable copy of one ProjectNote for the grid. Each setter raises PropertyChanged only when
    /// the value actually changes.
    /// </summary>
    public class ProjectNoteItem : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        public ProjectNoteItem()
        { }

        /// <summary>
        /// Assigns the fields directly, so construction raises no change notifications.
        /// </summary>
        public ProjectNoteItem(uint projectNoteID, bool projectNoteIsDone, string projectNoteDetail)
        {
            this._projectNoteID = projectNoteID;
            this._projectNoteIsDone = projectNoteIsDone;
            this._projectNoteDetail = projectNoteDetail;
        }

        private uint _projectNoteID;
        public uint ProjectNoteID
        {
            get
            {
                return this._projectNoteID;
            }
            set
            {
                if (this._projectNoteID != value)
                {
                    this._projectNoteID = value;
                    this.OnPropertyChanged("ProjectNoteID");
                }
            }
        }

        private bool _projectNoteIsDone;

        public bool ProjectNoteIsDone
        {
            get
            {
                return this._projectNoteIsDone;
            }
            set
            {
                if (this._projectNoteIsDone != value)
                {
                    this._projectNoteIsDone = value;
                    this.OnPropertyChanged("ProjectNoteIsDone");
                }
            }
        }

        private string _projectNoteDetail;

        public string ProjectNoteDetail
        {
            get
            {
                return this._projectNoteDetail;
            }
            set
            {
                if (this._projectNoteDetail != value)
                {
                    this._projectNoteDetail = value;
                    this.OnPropertyChanged("ProjectNoteDetail");
                }
            }
        }
    }
}
