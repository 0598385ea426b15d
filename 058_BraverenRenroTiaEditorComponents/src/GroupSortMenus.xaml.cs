/*
 * Code-behind that loads the XAML for the group and sort menus and reads its DataContext as a
 * media library model, or null.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser {

	public partial class GroupSortMenus : UserControl {

		public GroupSortMenus() {
			InitializeComponent();
		}

		private IMediaLibraryModel LibModel { get { return DataContext as IMediaLibraryModel; } }
		private void OnLoaded(object sender, RoutedEventArgs e) {
		}
	}
}
