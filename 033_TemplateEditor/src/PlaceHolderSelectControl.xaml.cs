/*
 * Code-behind for the placeholder selection control: the constructor builds the control from its
 * XAML markup, and the Loaded handler has an empty body.
 */
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using System.Windows;
using System.Windows.Controls;

namespace TemplateEditor
{
    /// <summary>
    /// PlaceHolderSelectControl.xaml 的交互逻辑
    /// </summary>
    public partial class PlaceHolderSelectControl : UserControl
    {
        #region
        public PlaceHolderSelectControl()
        {
            // Builds the XAML-declared elements; named parts of the control are null until this
            // has run.
            InitializeComponent();
        }
        #endregion
        #region private_method&event
  
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
        #endregion
    }
}
