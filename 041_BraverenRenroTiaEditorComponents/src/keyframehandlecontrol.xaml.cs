/*
 * Code-behind that only loads the keyframe handle's XAML layout on construction.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public partial class KeyframeHandleControl : UserControl
	{
		public KeyframeHandleControl()
		{
            InitializeComponent();
		}
	}
}
