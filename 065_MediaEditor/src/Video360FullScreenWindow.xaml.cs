using System.Windows;
using System.Windows.Input;

namespace MediaEditor
{
	public partial class Video360FullScreenWindow : Window
	{
		public Video360FullScreenWindow()
		{
			InitializeComponent();
		}

		// Listen for the window loaded event, then make me the focus. This will allow
		// the system menu keys (ALT-F, ALT-S, etc) to work without clicking on the timeline first.
		private void FullScreenWin_Loaded(object sender, RoutedEventArgs e)
		{
			this.Focus();
		}

		// Listen for the escape key and close the window.
		private void FullScreenWin_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Escape)
				this.Close();
		}

		// Listen for the close button click even and close the window.
		private void bnClose_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Only width changes are passed on; the preview's height follows the grid layout.
		/// </summary>
		private void FullScreenWin_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			if (e.WidthChanged)
			{
				Preview.Width = e.NewSize.Width;
			}
		}
	}
}
