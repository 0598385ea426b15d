/*
 * Code-behind that only loads the DVD inlay XAML layout.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public partial class DVDInlayControl : UserControl
	{
		public DVDInlayControl()
		{
			InitializeComponent();
		}
	}
}
