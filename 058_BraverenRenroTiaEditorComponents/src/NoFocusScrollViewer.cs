using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// This class is used for areas of the browser that should never take focus, and hence break keyboard commands, when clicking on them.
	/// </summary>
	class NoFocusScrollViewer : ScrollViewer
	{
		public NoFocusScrollViewer()
		{
			Focusable = false;
		}

		protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
		{
			// ScrollViewer marks the click handled after it focuses itself; clearing the flag lets
			// the click keep bubbling to ancestors that act on it.
			base.OnMouseLeftButtonDown(e);
			e.Handled = false;
		}
	}
}
