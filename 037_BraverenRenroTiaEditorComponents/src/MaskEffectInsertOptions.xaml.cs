/*
 * A modal dialog holding a single option, IsInsertToMaskArea, which starts true and notifies
 * bindings when it changes. OK and Cancel only set DialogResult, which closes the dialog, and the
 * caller reads the option afterwards.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using System.ComponentModel;
using System.Resources;


namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for MaskEffectInsertOptions.xaml
    /// </summary>
    public partial class MaskEffectInsertOptions : AppFramework.WPF.BraverenWindow, System.ComponentModel.INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
            }
        }

        public MaskEffectInsertOptions()
        {
            InitializeComponent();
        }

        /// <summary>
        /// DialogResult true tells ShowDialog's caller to apply IsInsertToMaskArea, and false tells
        /// it to ignore the option.
        /// </summary>
        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        #region binding Properties

        /// <summary>
        /// Defaults to true, so accepting the dialog without touching the option leaves it on.
        /// </summary>
        private bool _isInsertToMaskArea = true;

        public bool IsInsertToMaskArea
        {
            get { return _isInsertToMaskArea; }
            set
            {
                if (_isInsertToMaskArea != value)
                {
                    _isInsertToMaskArea = value;
                    OnPropertyChanged("IsInsertToMaskArea");
                }
            }
        }
   
        #endregion
    }
}
