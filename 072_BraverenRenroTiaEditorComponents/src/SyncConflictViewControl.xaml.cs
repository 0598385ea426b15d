/*
 * Turns the dialog's check boxes into a ConflictResolution on the SyncConflictModel held as
 * DataContext, writing it on load and after every click.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
  /// <summary>
  /// Interaction logic for SyncConflictViewControl.xaml
  /// </summary>
  public partial class SyncConflictViewControl : UserControl
  {
    public SyncConflictViewControl()
    {
      this.InitializeComponent();
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      SyncConflictModel model = this.DataContext as SyncConflictModel;

      // Set defaults. Override file
      this.overrideFile.IsChecked = true;
      this.overrideDb.IsChecked = false;
      this.applyToAll.IsChecked = false;
      // Writing at once means a dialog closed without any click returns OverrideExternal, not
      // Unspecified.
      UpdateModel();
    }

    private void OnClicked(object sender, RoutedEventArgs e)
    {
      UpdateModel();
    }

    private void UpdateModel()
    {
      // Default is None
      SyncConflictModel model = this.DataContext as SyncConflictModel;

      // DataContext must be a SyncConflictModel. overrideDb is tested first, so it wins if both
      // are ticked; if neither is, Resolution keeps its old value.
      if (this.overrideDb.IsChecked == true)
      {
        model.Resolution = ConflictResolution.OverrideDbEntry;
      }
      else if (this.overrideFile.IsChecked == true)
      {
        model.Resolution = ConflictResolution.OverrideExternal;
      }

      // Logic. Default = None
      if (this.applyToAll.IsChecked == true)
      {
        // OR-ed onto the choice, e.g. overrideDb with applyToAll gives OverrideDbEntry |
        // ApplyToAll.
        model.Resolution |= ConflictResolution.ApplyToAll;
      }
    }
  }
}
