/*
 * Code-behind for the mask panel's content; its only logic sends link-asset combo box changes to
 * the MaskEditorModel in its DataContext.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// MaskPanelContent.xaml 的交互逻辑
    /// </summary>
    public partial class MaskPanelContent : UserControl
    {
        public MaskPanelContent()
        {
            InitializeComponent();
        }

        private void linkAssetModeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MaskEditorModel maskModel = this.DataContext as MaskEditorModel;
            // Acts only when as many items were added as removed, such as one choice replaced by
            // another (1 and 1); a first selection, with 1 added and 0 removed, is ignored.
            if (maskModel != null && e.AddedItems.Count == e.RemovedItems.Count)
            {
                maskModel.ModifyLinkAssetModeIndex(-2, false);
            }
        }
    }
}
