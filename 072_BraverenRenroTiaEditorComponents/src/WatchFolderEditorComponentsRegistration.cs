/*
 * Plugs the watch folder editor into the application. It declares its dependencies, then Init
 * merges localization resources, registers the editor and sync conflict view factories, creates
 * the editor model, registers it in the control panel with a linked tooltip, and hooks conflict
 * resolution into the asset watcher service. ShutDown shuts the model down before calling the base
 * class.
 */
using System;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using Braveren.RenroTia.EditorComponents.ControlPanelComponents;

namespace Braveren.RenroTia.EditorComponents.WatchFolderEditor
{
  public class WatchFolderEditorComponentsRegistration : ExtenderRegistration
  {
    private WatchFolderEditorModel _model;

    /// <summary>
    /// Returned as-is by GetDependencies, so callers receive these shared arrays rather than
    /// copies.
    /// </summary>
    private static string[] dependon = new string[3] { "IControlPanel", "IAssetWatcherService", "ILinkedToolTip" };

    private static string[] publish = new string[1] { "WatchFolderEditorComponents" };

    public override Error GetDependencies(out string[] depending, out string[] publishing)
    {
      depending = dependon;
      publishing = publish;
      return Error.Ok;
    }

    public override Error Init()
    {
      System.Windows.ResourceDictionary resourceDictionary = new System.Windows.ResourceDictionary();
      resourceDictionary.Source = new Uri("pack://application:,,,/X_WatchFolderEditorComponents;Component/LocalizationResources.xaml", UriKind.Absolute);
      // Needs a running WPF Application; the dictionary joins the application-wide resources.
      System.Windows.Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);
      Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new WatchFolderEditorViewFactory());
      Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new SyncConflictViewFactory());
      IControlPanel controlPanel = PublicInterface.Get<IControlPanel>();
      _model = new WatchFolderEditorModel();
      ILinkedToolTip uiInterface = ClassTypeImplementingInterface.CreateInstance<ILinkedToolTip>();
      uiInterface.LinkedTooltipCaption = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.WatchFolderEditorComponentsRegistration.WatchFolders");
      uiInterface.LinkedTooltipContent = StringTranslator.GetString("Braveren.RenroTia.EditorComponents.WatchFolderEditor.Watchfolders.Description");
      uiInterface.LinkedTooltipMediaCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link1_Caption");
      uiInterface.LinkedTooltipMediaLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_06_1.Link");
      string groupName = StringTranslator.GetString("DesktopNS.Desktop.ControlPanel.LegacyOptions");
      // The model is registered under the legacy options group, with the translated group name
      // passed for both name arguments and 100 as the numeric argument, and only initialized
      // afterwards.
      controlPanel.Register(ControlPanel.SortType.SystemPreferences, groupName, groupName, 100, _model, string.Empty, uiInterface);
      _model.Initialize(new MVCInfo());
      IAssetWatcherService iAssetWatcherService = PublicInterface.Get<IAssetWatcherService>();
      if (iAssetWatcherService != null)
      {
        // Skipped when the service is absent, in which case conflicts are not routed to
        // SyncConflictDialog.
        iAssetWatcherService.ConflictCallback = SyncConflictDialog.ResolveSyncConflict;
        SyncConflictDialog.UiDispatcher = System.Windows.Application.Current.Dispatcher;
      }
      return Error.Ok;
    }

    public override Error ShutDown()
    {
      // Requires Init to have run, since _model is only created there.
      _model.Shutdown();
      return base.ShutDown();
    }
  }
}
