/*
 * Holds one sync conflict for the dialog. The record, property name and both competing values are
 * fixed at construction, and Resolution is the only writable member; the view control fills it in.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
  internal class SyncConflictModel : Model
  {
    private DbRecord _record;
    private string _propertyName;
    private object _externalValue;
    private object _dbValue;
    private ConflictResolution _resolution;

    public DbRecord Record { get { return _record; } }
    public string PropertyName { get { return _propertyName; } }
    public object ExternalValue { get { return _externalValue; } }
    public object DbValue { get { return _dbValue; } }

    public ConflictResolution Resolution
    {
      get
      {
        return _resolution;
      }

      set
      {
        _resolution = value;
      }

    }

    public SyncConflictModel(DbRecord record, string propertyName, object externalValue, object dbValue)
    {
      _record = record;
      _propertyName = propertyName;
      _externalValue = externalValue;
      _dbValue = dbValue;
      // Starts as Unspecified, which ResolveSyncConflictUi returns if the view control never
      // writes a choice.
      _resolution = ConflictResolution.Unspecified;
    }

  }
}
