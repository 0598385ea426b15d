/*
 * Dialog window that asks for a preset file name. On load it moves focus to the first control and
 * selects all of newTagName's text, so typing replaces it. Double-clicking the box selects all of
 * it again. OK sets DialogResult to true, which closes the window. FileName raises PropertyChanged
 * only when its value actually changes.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    /// <summary>
    /// Interaction logic for EffectSavePresetDialog.xaml
    /// </summary>
    public partial class EffectSavePresetDialog : BraverenWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Starts empty, so FileName reads "" until it is set.
        /// </summary>
        private string _fileName = string.Empty;       
        #region Constructor
        public EffectSavePresetDialog()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(OnLoaded);
        }
        #endregion
        #region Event
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            this.MoveFocus(new TraversalRequest(FocusNavigationDirection.First));
            // Selecting everything lets the first keystroke overwrite the suggested name.
            newTagName.SelectAll();
        }
        private void okButtonAcceptClick(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // No need to close it, setting the dialog result closes the window.
        }
        private void newTagName_PreviewMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            (sender as TextBox).SelectAll();
            // Marking the event handled keeps the box's own double-click handling from running, so
            // the whole text stays selected.
            e.Handled = true;
        }
        #endregion
        #region Properties

        public string FileName
        {
            get { return _fileName; }
            set
            {
                // Assigning the same name raises no event.
                if (_fileName != value)
                {
                    _fileName = value;
                    if (this.PropertyChanged!=null)
                    {
                        this.PropertyChanged(this,new PropertyChangedEventArgs("FileName"));
                    }
                }
            }
        }
        #endregion
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
