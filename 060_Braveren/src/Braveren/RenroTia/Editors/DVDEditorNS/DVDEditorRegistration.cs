/*
 * Registers the DVD editor extender with the application framework and supplies the filter object
 * that decides whether DVD projects show in the media library. GetDependencies hands the framework
 * the fixed names to initialise first and the names this extender publishes. Init publishes the
 * conversion classes, stops early when the DVD feature is off, and otherwise checks the required
 * models, registers asset types, library filters, thumbnails and commands. ShutDown deletes DVD
 * temp files before deferring to the base class. DVDFilterManager is created in Init, published,
 * and attached to the project filter so that filter's visibility follows a stored setting.
 */
namespace Braveren.RenroTia.Editors.DVDEditorNS
{
#region build
    using System;
    using System.IO;
    using System.Windows;
    using Braveren.AppFramework;
    using Braveren.TaltaNia.AssetDb;
    using Braveren.RenroTia.Api;
    using Braveren.RenroTia.ElromexTools;
    using Braveren.TaltaNia;
    using Braveren.AppFramework.WPF;
    using System.Windows.Controls;
    using System.Linq;
    using System.Dynamic;

    /// <summary>
    /// Public static switches, all starting as true; nothing shown in this class reads or changes
    /// them.
    /// </summary>
    static class MEDebug
    {
    public static bool BrowserOn = true;
    public static bool PlayerOn = true;
    public static bool StorylineOn = true;
    public static bool TimelineOn = true;
    public static bool ToolBarOn = true;
    public static bool NavigatorOn = true;
    }

    public class DVDEditorRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Names of interfaces and components that must be initialised before this extender;
        /// GetDependencies returns this very array, not a copy.
        /// </summary>
        static string[] dependon = new string[] { "IDVDMenuListModel", "IDVDChapterListModel", "IDVDToolbarModel", "IEditorModelManager", "MediaBrowserComponents",
                "IBasePlayerModel", "ITransportEditorModel", "ITimelineModel", "IStorylineModel", "ITrimEditorModel", "IAssetTypeRegistry" };
        /// <summary>
        /// Names this extender exposes, returned by reference from GetDependencies like the list
        /// above.
        /// </summary>
        static string[] publish = new string[] { "IDVDEditorModel", "IConvertDVDToSequence" };

        /// <summary>
        /// Provides the name of other extenders, that should be initialized, before this extender.
        /// </summary>
        /// <param name="depending">An out parameter, the extender sets this parameter to  a list of strings which contains the 
        /// class names of required extenders.</param>
        /// <param name="publishing">An out parameter, the extender sets this parameter to  a list of strings which contains the 
        /// class names of exported interfaces and the names of published classes.</param>
        /// <returns>The method should return <see cref="P:ExtenderRegistration.ErrorCode.None"/> if everything is OK.</returns>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // Both out values are the shared static arrays, so every call yields the same
            // instances and the method never fails.
            depending = dependon;
            publishing = publish;
            return Error.None;
        }

        /// <summary>
        /// Set only when the library model exists during Init; otherwise it keeps its default of
        /// null, so readers must allow for that.
        /// </summary>
        internal static CustomFilterDescription DiscMenuFilter
        {
            get;
            private set;
        }

        /// <summary>
        /// Init() Called by the AFE while the application starts up.
        /// </summary>
        /// <returns>An <see cref="P:ExtenderRegistration.ErrorCode.None"/> if everything is ok.</returns>
        public override Error Init()
        {
            //Publish CreateDVDFromSequence class.
            ClassTypeImplementingInterface.Publish<Api.ICreateDVDFromSequence>(typeof(CreateDVDFromSequence));

            //Publish ConvertDVDToSequence class.
            PublicInterface.Publish<Api.IConvertDVDToSequence>(new ConvertDVDToSequence());

            // The two publishes above come before this check, so the conversion classes stay
            // available even when the DVD feature is disabled and nothing else is set up.
            var pixieHandler = PublicInterface.Get<IPixieHandler>();
            if (!pixieHandler.IsFeatureEnabled(PixieFeatureenum.DVD_Editor))
            {
                //  DVD feature is disabled so don't init anything.
                return Error.None;
            }

            // Only the success of each lookup matters; the found type is overwritten by each call
            // and never used.
            Type type;
            // Each required model must already have an implementing class; the first missing one
            // makes Init return SetupError with the editor model not yet published.
            if (!ClassTypeImplementingInterface.Find<IRichLibraryModel>(out type))
            {
                return Error.SetupError;
            }
            if (!ClassTypeImplementingInterface.Find<IBasePlayerModel>(out type))
            {
                return Error.SetupError;
            }
            if (!ClassTypeImplementingInterface.Find<ITransportModel>(out type))
            {
                return Error.SetupError;
            }
            if (!ClassTypeImplementingInterface.Find<ITimelineModel>(out type))
            {
                return Error.SetupError;
            }
            if (!ClassTypeImplementingInterface.Find<IStorylineModel>(out type))
            {
                return Error.SetupError;
            }
            if (!ClassTypeImplementingInterface.Find<ITrimEditorModel>(out type))
            {
                return Error.SetupError;
            }
            if (!ClassTypeImplementingInterface.Find<IDVDMenuListModel>(out type))
            {
                return Error.SetupError;
            }
            if (!ClassTypeImplementingInterface.Find<IDVDChapterListModel>(out type))
            {
                return Error.SetupError;
            }
            if (!ClassTypeImplementingInterface.Find<IDVDToolbarModel>(out type))
            {
                return Error.SetupError;
            }


            // Published only after every prerequisite lookup has succeeded.
            ClassTypeImplementingInterface.Publish<IDVDEditorModel>(typeof(DVDEditorModel));


            // Merges the localisation dictionary into application resources so its entries join
            // the application-wide resource lookup.
            ResourceDictionary dic = new ResourceDictionary();
            dic.Source = new Uri("pack://application:,,,/X_DVDEditor;Component/LocalizationDictionary.xaml", UriKind.Absolute);
            Application.Current.Resources.MergedDictionaries.Add(dic);

            // When no editor model manager is available, the editor is simply not registered as a
            // tab editor and Init goes on.
            var editorModelManager = PublicInterface.Get<IEditorModelManager>();
            if (null != editorModelManager)
            {
                // Register The Editor as a valid Tab Editor.
                editorModelManager.RegisterEditorModel(new DVDEditorModelFactory());
            }

            // Register Editor Model and View Factories to creatw an editor for this Asset type.
            ModelViewManager.RegisterView(new DVDEditorViewFactory());

            //Create mapping from the established Asset Type to FileType.
            var assetTypereg = PublicInterface.Get<Braveren.TaltaNia.AssetDb.IAssetTypeRegistry>();
            // The returned id is kept because it is needed for the project filter and the project
            // thumbnail placeholder further down.
            uint dvdProjectAssetType = assetTypereg.RegisterAssetType(DVDEditorAssetTypes.DVDProject, AssetTypeOption.FileBased | AssetTypeOption.OriginalData | AssetTypeOption.Content,
                (q) =>
                {
                    // The check is done in two stages: first a cheap extension test on the
                    // lowercased name, then a document class query; a file carrying the project
                    // extension but a different document class, for example another editor's
                    // project, is rejected.
                    if (!q.ToLower().EndsWith(Api.ProjectFileTypes.ProjectExt)) return false;
                    // Without a document manager the class cannot be checked, so the file is not
                    // taken as a DVD project.
                    var docMgr = PublicInterface.Get<IDocumentManager>();
                    if (null == docMgr)
                    {
                        return false;
                    }
                    string fileClass;
                    docMgr.QueryDocumentClass(q, out fileClass);
                    return fileClass == Api.ProjectFileTypes.DVDProjectFileType;
                });
            assetTypereg.SetTypeLabel(dvdProjectAssetType, StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel"));

            //Create mapping from the established Asset Type to FileType.
            uint dvdProjectBundleAssetType = assetTypereg.RegisterAssetType(DVDEditorAssetTypes.DVDProjectBundleAssetName, AssetTypeOption.FileBased | AssetTypeOption.Content,
                    (filename) =>
                    {
                        // The extension test ignores case, so upper- and lowercase variants of the
                        // bundle extension both match.
                        return filename.EndsWith(ProjectFileTypes.DVDBundleFileTypeExtended, StringComparison.InvariantCultureIgnoreCase);
                    });

            // One instance serves both as the published IDVDFilterManager and as the status source
            // of the disc project filter, so notifications raised through the published interface
            // reach that filter.
            var fma = new DVDFilterManager();
            AppFramework.PublicInterface.Publish<IDVDFilterManager>(fma);

            var libraryModel = PublicInterface.Get<IRichLibraryModel>();

            if (null != libraryModel)
            {
                // Add the custom filter for Braveren Disc Project in the Media Library.
                CustomFilterDescription customFilter = new CustomFilterDescription(
                        new AssetTypeSet(new uint[] { dvdProjectAssetType, dvdProjectBundleAssetType }),
                        new CustomFilterUiHints(
                            StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.ProjectTypeLabel"),
                            "Skin02_BraverenDiscProject_Geometry"))
                {
                    // Attaching the filter manager makes this filter's visibility depend on
                    // DVDFilterManager.GetCanDisplay.
                    CFDSB = fma
                };
                libraryModel.LibraryModel.RegisterCustomFilter(customFilter);
            }

            // Built outside the null check because the thumbnail placeholders below need it even
            // when no library model exists.
            var discMenuAssetTypeSet = new AssetTypeSet(new uint[] { ElromexTools.AssetDbHelper.GetTypeId(Api.DVDEditorAssetTypes.DVDMenu),
                                                                    ElromexTools.AssetDbHelper.GetTypeId(Api.TitleEditorAssetTypes.MenuProject) });
            if (null != libraryModel)
            {
                // Custom filter for Disc Menus
                CustomFilterDescription customFilter = new CustomFilterDescription(
                        discMenuAssetTypeSet,
                        new CustomFilterUiHints(
                            StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.Menus"),
                            "Skin_CreativeElementsMenu_Geometry",
                            StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.MenusFilterToolTipCaption"),
                            StringTranslator.GetString("Braveren.RenroTia.Editors.DVDEditorNS.MenusFilterToolTipContent")));
                // Kept so that other code in this assembly can refer to the disc menu filter after
                // registration.
                DiscMenuFilter = customFilter;
                libraryModel.LibraryModel.RegisterCustomFilter(customFilter);
            }

            var mediaLibraryViewModel = PublicInterface.Get<IMediaLibraryViewConfig>();
            if (null != mediaLibraryViewModel)
            {
                // Each asset type set is given its own placeholder image taken from application
                // resources.
                mediaLibraryViewModel.SetThumbnailPlaceholderFromAppResources(discMenuAssetTypeSet, "Skin02_LibThumbMenus_Image");
                mediaLibraryViewModel.SetThumbnailPlaceholderFromAppResources(new AssetTypeSet(new uint[] { dvdProjectAssetType }), "Skin02_LibThumbProjects_Image");
                mediaLibraryViewModel.SetThumbnailPlaceholderFromAppResources(new AssetTypeSet(new uint[] { dvdProjectBundleAssetType }), "Skin02_LibThumbProjectBundles_Image");
            }

            //Create mapping from the established Asset Type to FileType.
            uint titleProjectBundleAssetType = assetTypereg.RegisterAssetType(ProjectFileTypes.ProjectBundleAssetName, AssetTypeOption.FileBased | AssetTypeOption.Content,
                (filename) =>
                {
                    // Like the DVD bundle test, this extension match ignores case.
                    return filename.EndsWith(ProjectFileTypes.ProjectBundleTypeExtended, StringComparison.InvariantCultureIgnoreCase);
                });
            if (null != libraryModel)
            {
                // Custom filter for Project Packages
                CustomFilterDescription customFilter = new CustomFilterDescription(
                        new AssetTypeSet(new uint[] { dvdProjectBundleAssetType, titleProjectBundleAssetType }),
                        new CustomFilterUiHints(
                            StringTranslator.GetString("Braveren.RenroTia.Editors.ProjectPackages.ProjectTypeLabel"),
                            "Skin02_BraverenDiscProject_Geometry"));
                    // The DVD bundle type belongs to both the disc project filter and this project
                    // packages filter.
                    libraryModel.LibraryModel.RegisterCustomFilter(customFilter);
            }

            // The command definitions come from a XAML resource dictionary loaded by pack URI;
            // each entry is cast to ViewCommandList, so a missing key or a different type fails
            // here.
            ResourceDictionary resDict = new ResourceDictionary() { 
                Source = new Uri("pack://application:,,,/X_DvdEditor;component/DVDEditorCommands.xaml", UriKind.Absolute) 
            };
            CommandRegistry.RegisterCommandList((ViewCommandList)resDict["DVDEditorViewCommands"]);
            // The static commands are tied to DVDEditorModelFactory, unlike the view commands
            // registered just above.
            CommandRegistry.AddCommands((ViewCommandList)resDict["DVDEditorStaticCommands"], typeof(DVDEditorModelFactory));

            return Error.None;
        }

        /// <summary>
        /// Shuts the down.
        /// </summary>
        /// <returns>An <see cref="P:ExtenderRegistration.ErrorCode.None"/> if everything is ok.</returns>
        public override Error ShutDown()
        {
            // Each step in the cleanup is guarded, so a missing service, a null folder or a folder
            // that does not exist skips the deletion without error.
            var fsetmgr = AppFramework.PublicInterface.Get<IFolderSettingsInspectorControlPanelModel>();
            if (null != fsetmgr)
            {
                var tempfolder = fsetmgr.TempDocumentsFolder;
                if (null != tempfolder)
                {
                    if (Directory.Exists(tempfolder))
                    {
                        // Directory.GetFiles searches only the top folder by default, so files
                        // with the DVD extension in subfolders are left.
                        foreach (var path in Directory.GetFiles(tempfolder, $"*{Api.ProjectFileTypes.DVDFileTypeExtended}"))
                        {
                            File.Delete(path);
                        }
                    }
                }
            }

            // The base shutdown runs after the temp files have been deleted.
            return base.ShutDown();
        }
    }

    public class DVDFilterManager : CustomFilterDescriptionStatusBase, IDVDFilterManager, IPublicInterface
    {
        /// <summary>
        /// Fixed description string; it takes no part in the filtering logic.
        /// </summary>
        public string Description { get; } = "DVDFilterManager";

        public bool CanDisplayDVDProject()
        {
            // If no settings service is available, DVD projects are treated as hidden.
            var settings = AppFramework.PublicInterface.Get<ISettings>();

            if (settings == null)
            {
                return false;
            }

            // Reads EnabledAuthoringMode from the section of the same name; when the value is
            // missing, the default is false, which hides the project filter.
            return settings.ReadSettingBool("EnabledAuthoringMode", "EnabledAuthoringMode", false);
        }

        public override bool GetCanDisplay()
        {
            // The library asks this method whether the attached filter should be shown, and the
            // answer is taken directly from the authoring-mode setting.
            return CanDisplayDVDProject();
        }

        public void NotifyFilterStatusChanged()
        {
            // The null-conditional call makes this a no-op when nothing has subscribed; otherwise
            // listeners can query GetCanDisplay again after the setting changes.
            CanDisplayChangedHandler?.Invoke();
        }
    }
    #endregion
}
