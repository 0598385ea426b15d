/*
 * Code-behind that hands the tree view's selected node to the TestViewerModel; a selection that is
 * not a Checkable passes null, which leaves the log text unchanged.
 */
using System.Windows;

namespace Braveren.RenroTia.DevTools {

  public partial class TestViewer {
    public TestViewer() {
      InitializeComponent();
    }

    private void TreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e) {
      var model = this.DataContext as TestViewerModel;
      if (model != null) {
        model.SelectedItem = e.NewValue as Checkable;
      }
    }
  }
}
