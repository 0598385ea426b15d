/*
 * Presents one WatchFolder to the editor, hiding the Preserve flag from the exposed Options while
 * keeping it in the stored folder, and asks the owning WatchFolderEditorModel to recheck its dirty
 * state when options change. It also supplies translated combo box choices and can clone and
 * compare folders.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetWatcherService;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
  public class UiWatchFolder : IEquatable<UiWatchFolder>
  {
    /// <summary>
    /// Shared by every instance and filled once on first OptionsSource access, so the translations
    /// and the feature check are taken at that moment.
    /// </summary>
    static List<string> _items;
    WatchFolder _watchFolder;
    WatchFolderEditorModel _model;

    public UiWatchFolder(WatchFolder f, WatchFolderEditorModel model)
    {
      _watchFolder = f;
      _model = model;
    }

    public string Path
    {
      get { return _watchFolder.Path; }
    }

    /// <summary>
    /// The setter keeps the stored Preserve flag, so a value without Preserve does not clear that
    /// flag in the stored folder.
    /// </summary>
    public FolderWatcherOptions Options
    {
      get
      {
        // Mask off the Preserve flag, which is managed by the model
        return _watchFolder.Options & (~FolderWatcherOptions.Preserve);
      }

      set
      {
        // E.g. stored A|Preserve set to B stores B|Preserve; the write and CheckIsDirty are
        // skipped when the result equals what is stored.
        var options = value | (_watchFolder.Options & FolderWatcherOptions.Preserve);
        if (_watchFolder.Options != options)
        {
          _watchFolder.Options = options;
          _model.CheckIsDirty();
        }
      }
    }

    // Controlled list of combobox choices
    public List<string> OptionsSource
    {
      get
      {
        if (_items == null)
        {
          _items = new List<string>();
          _items.Add(StringTranslator.GetString("watchFolderTypeAudio"));
          _items.Add(StringTranslator.GetString("watchFolderTypeVideo"));
          _items.Add(StringTranslator.GetString("watchFolderTypePic"));
          _items.Add(StringTranslator.GetString("watchFolderTypeAll"));

          var s = Braveren.AppFramework.PublicInterface.Get<Braveren.RenroTia.ElromexTools.IPixieHandler>();
          // The None choice is appended only when the file importer feature is disabled.
          if (!s.IsFeatureEnabled(Braveren.RenroTia.ElromexTools.PixieFeatureenum.DataIO__FileImporter))
          {
            _items.Add(StringTranslator.GetString("watchFolderTypeNone"));
          }
        }

        return _items;
      }
    }

    public UiWatchFolder Clone()
    {
      // Copies Path and the full Options, Preserve included, into a new WatchFolder but shares the
      // same model.
      return new UiWatchFolder(new WatchFolder(_watchFolder.Path, _watchFolder.Options), _model);
    }

    public bool Equals(UiWatchFolder other)
    {
      if (other == null)
      {
        return false;
      }

      return _watchFolder.Equals(other._watchFolder);
    }
  }
}
