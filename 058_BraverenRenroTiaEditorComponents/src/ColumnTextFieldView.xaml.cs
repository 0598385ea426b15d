/*
 * Shows one column cell of a browser row: UpdateContent asks the column model bound as Model for
 * the field content of the item's record and displays it.
 */
using System.Windows;
using System.Windows.Interop;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser {
	public partial class ColumnTextFieldView : UserControlView, IBrowserColumnFieldView {
		public ColumnTextFieldView() {
			InitializeComponent();
		}
		public void UpdateContent(IBrowserItemModel itemModel) {
			IBrowserColumnModel containerModel = Model as IBrowserColumnModel;
			this.Content = containerModel.GetFieldContent( itemModel.Record );
		}
	}
}
