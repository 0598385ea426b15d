/*
 * Registers the export plugin with the application framework in three stages: declaring what it
 * needs and offers, wiring up its models and views, then starting its runtime services.
 * GetDependencies hands back the two name lists below. Init maps each model interface to its
 * concrete type and registers a view factory beside it, then creates three service objects and
 * publishes them through PublicInterface. PostInit creates the ExportPlugin, except in
 * command-line init mode, and loads the export view commands from a XAML resource. ShutDown works
 * on the fields that Init and PostInit filled, so it depends on both having run first.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Export.BurnImage;
using Braveren.RenroTia.EditorComponents.Export.ExportControlPanel;
using Braveren.RenroTia.EditorComponents.Export.ExportDVD;
using Braveren.RenroTia.EditorComponents.Export.ExportProgress;
using Braveren.RenroTia.EditorComponents.Export.ExportSettingsStorage;
using Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector;
using Braveren.RenroTia.EditorComponents.Export.ExternalInterface;
using Braveren.RenroTia.EditorComponents.Export.FileUpload;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportFormat;
using Braveren.RenroTia.EditorComponents.Export.Settings.ExportMode;
using Braveren.RenroTia.EditorComponents.Export.Settings.Metadata;
using Braveren.RenroTia.EditorComponents.Export.Settings.PresetFormat;
using Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive;
using Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction;
using Braveren.RenroTia.EditorComponents.Export.SourceSelector;
using Braveren.RenroTia.EditorComponents.Export.VideoPreview;
using Braveren.RenroTia.ElromexTools;
using System;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.Export
{
    /// <summary>
    /// Plugin registration class
    /// </summary>
    public class ExportExtenderRegistration : ExtenderRegistration
    {
        #region Plugin entry functions

        /// <summary>
        /// Specify the dependencies and publishings.
        /// </summary>
        /// <param name="depending">Dependencies.</param>
        /// <param name="publishing">Publishings.</param>
        /// <returns></returns>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // The out parameters receive the static arrays themselves, not copies, so every caller
            // shares the same two arrays.
            depending = dependon;
            publishing = publish;
            return Error.NoError;
        }

        /// <summary>
        /// Names of the interfaces and components this plugin needs before it can start; the
        /// framework reads them through GetDependencies.
        /// </summary>
        private static string[] dependon =
        {
            "IDesktop",
            "MediaBrowserComponents",
            "ITransformer",
            "IPixieHandler",
            "IOperatorProperty",
            "IULSCloudConnector",
        };
        /// <summary>
        /// Names of the interfaces this plugin offers to other plugins once it is running.
        /// </summary>
        private static string[] publish =
        {
              "IExportTool",
              "IExportModel",
        };

        /// <summary>
        /// Third called by appframework.
        /// </summary>
        /// <returns></returns>
        public override Error Init()
        {
            // Export Control Panel.
            ClassTypeImplementingInterface.Publish<IExportControlPanelModel>(typeof(ExportControlPanelModel));

            //Register a type of model and its interface
            ClassTypeImplementingInterface.Publish<IExportModeModel>(typeof(ExportModeModel));

            // Register a view factory for view, the expected interface should be IViewFactory.
            ModelViewManager.RegisterView(new ExportModeViewFactory());

            // Publish Export Model.
            ClassTypeImplementingInterface.Publish<IExportModel>(typeof(ExportModel));
            // The rest of Init follows one pattern: Publish maps a model interface to the type
            // that implements it, so later CreateInstance calls for that interface build that
            // type. The matching view factory lets ModelViewManager supply a view for the model.
            ModelViewManager.RegisterView(new ExportViewFactory());

            // Publish SelectTypeViewModel Model.
            ClassTypeImplementingInterface.Publish<IExportTypeSelectorModel>(typeof(ExportTypeSelectorModel));
            ModelViewManager.RegisterView(new ExportTypeSelectorViewFactory());

            // Publish Source Selector Model.
            ClassTypeImplementingInterface.Publish<ISourceSelectorModel>(typeof(SourceSelectorModel));
            ModelViewManager.RegisterView(new SourceSelectorViewFactory());

            // Publish  Format Model.
            ClassTypeImplementingInterface.Publish<IExportFormatModel>(typeof(ExportFormatModel));
            ModelViewManager.RegisterView(new ExportFormatViewFactory());

            // Publish Metadata Model.
            ClassTypeImplementingInterface.Publish<IMetadataModel>(typeof(MetadataModel));
            ModelViewManager.RegisterView(new MetadataViewFactory());

            // Publish Target Drive Model.
            ClassTypeImplementingInterface.Publish<ITargetDriveModel>(typeof(TargetDriveModel));
            ModelViewManager.RegisterView(new TargetDriveViewFactory());

            // Publish Project Tags Model.
            ClassTypeImplementingInterface.Publish<IProjectBinsTagModel>(typeof(ProjectBinsTagModel));
            ModelViewManager.RegisterView(new ProjectBinsTagFactory());

            // Publish Project Tags Model.
            ClassTypeImplementingInterface.Publish<IProjectBinsTagTreeModel>(typeof(ProjectBinsTagTreeModel));
            ModelViewManager.RegisterView(new ProjectBinsTagTreeFactory());

            // Publish Video Preview Model.
            ClassTypeImplementingInterface.Publish<IVideoPreviewModel>(typeof(VideoPreviewModel));
            ModelViewManager.RegisterView(new VideoPreviewViewFactory());

            // Publish Preset Format.
            ClassTypeImplementingInterface.Publish<IPresetFormatModel>(typeof(PresetFormatModel));
            ModelViewManager.RegisterView(new PresetFormatViewFactory());

            // Publish Trigger Action Model.
            ClassTypeImplementingInterface.Publish<ITriggerActionModel>(typeof(TriggerActionModel));
            ModelViewManager.RegisterView(new TriggerActionViewFactory());

            // Publish the Export Progress Model.
            ClassTypeImplementingInterface.Publish<IExportProgressModel>(typeof(ExportProgressModel));
            ModelViewManager.RegisterView(new ExportProgressViewFactory());

            // Publish the BurnImageModel.
            ClassTypeImplementingInterface.Publish<IBurnImageModel>(typeof(BurnImageModel));
            ModelViewManager.RegisterView(new BurnImageViewFactory());

            // Publish the Upload Mode Model.
            ClassTypeImplementingInterface.Publish<IFileUploadModel>(typeof(FileUploadModel));
            ModelViewManager.RegisterView(new FileUploadViewFactory());

            // Publish the ExportDVDModel.
            ClassTypeImplementingInterface.Publish<IExportDVDModel>(typeof(ExportDVDModel));
            ModelViewManager.RegisterView(new ExportDVDViewFactory());

            // The types above are only registered, but these three services are single instances
            // created here. They are kept in fields so that ShutDown can revoke and release the
            // same objects.
            _exportSettingsManager = new ExportSettingsManager();
            PublicInterface.Publish(_exportSettingsManager);

            _exportTool = new ExportTool();
            // Published under the explicit Api.IExportTool type argument; ShutDown revokes with
            // the same type argument.
            PublicInterface.Publish<Api.IExportTool>(_exportTool);

            _exportDeviceManagerCtrl = new ExportDVD.ExportDeviceManagerCtrl();
            PublicInterface.Publish(_exportDeviceManagerCtrl);

            return Error.NoError;
        }

        /// <summary>
        /// Post init.
        /// </summary>
        /// <returns></returns>
        public override Error PostInit()
        {
            // In command-line init mode no ExportPlugin is created, and _exportPlugin stays null;
            // ShutDown checks for that.
            if (! CommandLine.InitMode)
                _exportPlugin = new ExportPlugin();

            // Register ExportViewCommands.
            ResourceDictionary customCommands = new ResourceDictionary();
            // The pack URI points at ExportCommands.xaml inside the X_ExportComponents assembly.
            // Setting Source on a WPF ResourceDictionary loads and parses that file at this point.
            customCommands.Source = new Uri("pack://application:,,,/X_ExportComponents;Component/ExportCommands.xaml"); 
            // The "ExportViewCommands" entry is read with an as cast, which gives null if the
            // entry is not a ViewCommandList. The commands are registered against the ExportPlugin
            // type, so this happens even when no plugin instance was created above.
            CommandRegistry.AddCommands(customCommands["ExportViewCommands"] as ViewCommandList, typeof(ExportPlugin));

            return Error.NoError;
        }

        /// <summary>
        /// Shutdown
        /// </summary>
        /// <returns></returns>
        public override Error ShutDown()
        {
            // The plugin can be null here, either because of command-line init mode or because it
            // was already shut down.
            if (_exportPlugin != null)
            {
                _exportPlugin.Shutdown();
                _exportPlugin = null;
            }

            // Each service is revoked from PublicInterface, then released, then its field is
            // cleared, which undoes the publishing done in Init.
            PublicInterface.Revoke(_exportSettingsManager);
            ((IDisposable)_exportSettingsManager).Dispose();
            _exportSettingsManager = null;

            PublicInterface.Revoke<Api.IExportTool>(_exportTool);
            _exportTool.Dispose();
            _exportTool = null;

            PublicInterface.Revoke<Api.IExportDeviceManagerCtrl>(_exportDeviceManagerCtrl);
            _exportDeviceManagerCtrl.Shutdown();
            _exportDeviceManagerCtrl = null;

            return Error.NoError;
        }

        #endregion Plugin entry functions

        #region Private

        /// <summary>
        /// These fields are the plugin's state across its stages: Init fills the three services,
        /// PostInit may fill _exportPlugin, and ShutDown releases each one and sets it back to
        /// null.
        /// </summary>
        private TaltaNia.IExportSettingsManager _exportSettingsManager;
        private ExternalInterface.ExportTool _exportTool;
        private ExportPlugin _exportPlugin;

        private Api.IExportDeviceManagerCtrl _exportDeviceManagerCtrl;

        #endregion Private
    }
}
