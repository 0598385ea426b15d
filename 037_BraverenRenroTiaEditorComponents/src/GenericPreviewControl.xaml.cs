/*
 * Code-behind for a preview control that passes two UI events to its data context: the float
 * button sets IsFloat on an IFloatView, and a grid resize makes a MaskPreviewView recompute its
 * tab panel height.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public partial class GenericPreviewControl : UserControl
	{
		#region ctr
		
		public GenericPreviewControl()
		{
			InitializeComponent();
		}

		#endregion


		#region EventHandlers

		
		private void OnFloatButtonClick(object sender, RoutedEventArgs e)
		{
			// Data contexts that are not an IFloatView are ignored, so the button does nothing for
			// them.
			var floatView = DataContext as IFloatView;
			if (floatView != null)
			{
				floatView.IsFloat = true;
			}
		}


		private void OnGridSizeChanged(object sender, SizeChangedEventArgs e)
		{
			var Mview = DataContext as MaskPreviewView;
			if (Mview != null)
			{
				Mview.SetTabPanelHeightFromTabControl();
			}
		}
		

		#endregion
	}
}
