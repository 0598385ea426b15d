/*
 * Answers the asset watcher's conflict callback for a record property whose external value differs
 * from the database value. ResolveSyncConflict returns OverrideDbEntry for every conflict without
 * reading its arguments. ResolveSyncConflictUi shows a modal dialog bound to a SyncConflictModel
 * and returns the choice the view control wrote into it.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
  public class SyncConflictDialog
  {
    /// <summary>
    /// Set by the registration's Init to the application's dispatcher; UiDispatcher has no getter,
    /// so only this class can read it.
    /// </summary>
    private static System.Windows.Threading.Dispatcher _dispatcher;

    public static System.Windows.Threading.Dispatcher UiDispatcher
    {
      set
      {
        _dispatcher = value;
      }
    }

    public static ConflictResolution ResolveSyncConflict(IAssetDbImport importer, DbRecord record, string propertyName, object externalValue, object dbValue)
    {
      return ConflictResolution.OverrideDbEntry;
    }

    private static ConflictResolution ResolveSyncConflictUi(IAssetDbImport importer, DbRecord record, string propertyName, object externalValue, object dbValue)
    {
      SyncConflictModel syncConflictModel = new SyncConflictModel(record, propertyName, externalValue, dbValue);

      // Create view
      IView view = Braveren.AppFramework.WPF.ModelViewManager.GetView(syncConflictModel);
      ViewDlgWindow viewDlgWindow = new ViewDlgWindow(view, "External data change detected", ViewDlgWindowButtons.Ok, ViewDlgWindowDefaultButton.Ok);
      Window window = (Window)viewDlgWindow;
      window.Topmost = true;
      window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
      // ShowDialog blocks until the window closes, so the Resolution read next holds the control's
      // last written choice, or Unspecified if it never wrote one.
      window.ShowDialog();
      return syncConflictModel.Resolution;
    }
  }
}
