using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// The centralized tool for managing the relinking of missing assets.
	/// <seealso cref="Braveren.RenroTia.EditorComponents.MediaBrowser.MissingMediaModel"/>
	/// </summary>
	public partial class RelinkMissingMediaControl : UserControl
	{
		public RelinkMissingMediaControl()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Pressing the left button on the top strip drags the window that hosts the control, and
		/// nothing happens when there is no host window.
		/// </summary>
		private void OnTopGridMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			Window window = Window.GetWindow(this);
			if(window != null)
			{
				window.DragMove();
			}
		}
	}
}
