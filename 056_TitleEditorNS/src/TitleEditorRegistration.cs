/*
 * Registers the title editor extension with the host. It declares what the extension depends on
 * and what it publishes. In Init it checks that four required model implementations exist. It then
 * publishes TitleEditorModel, registers the editor factory and its view, merges localization
 * resources, registers commands and asset types, and customizes the library. The file also holds
 * report level values and debug switches.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;

namespace TitleEditorNS
{
    /// <summary>
    /// Mutable static fields rather than constants. CriticalError through Info run from 0 to 3, and
    /// User stands apart at 804.
    /// </summary>
    internal static class RD        // RD = Report Defines (non-localized)
    {
        public static uint User = 804;
        public static uint CriticalError = 0;
        public static uint Error = 1;
        public static uint Warning = 2;
        public static uint Info = 3;
    }

    /// <summary>
    /// Every switch defaults to true. They are public static fields and can be changed at run time.
    /// </summary>
    internal static class TitleEditorDebug
	{
		public static bool BrowserOn = true;
		public static bool BottomBarOn = true;
		public static bool UpperLibOn = true;
		public static bool LayerListOn = true;
		public static bool ToolBarOn = true;
		public static bool AttributesPanelOn = true;
		public static bool PanZoomOn = true;
		public static bool PlayerOn = true;
	}

    public class TitleEditorRegistration : ExtenderRegistration
    {
        static string[] dependon = new string[] { "MediaBrowserComponents", "ITitlePlayerModel", "ILayerListModel", "IAttributesPanelModel", "IEditorModelManager", "ITransportModel", "ILinkedToolTip" };
        static string[] publish = new string[] { "ITitleEditorModel" };

        public TitleEditorRegistration()
        { }
        //
        // Always return all the interfaces that we Depend on and Publish, in dependency order
        //
        public override ExtenderRegistration.Error GetDependencies(out string[] depending, out string[] publishing)
        {
            // Hands back the shared static arrays themselves, not copies.
            depending = dependon;
            publishing = publish;
            return Error.kErrorOK;
        }
        //
        // All interfaces that we depend on are available when Init is called
        //
        public override ExtenderRegistration.Error Init()
        {
            // The out value is discarded; only whether each Find succeeds matters.
            Type type = null;

            // Check that I exist
            if ((false == ClassTypeImplementingInterface.Find<ITitlePlayerModel>(out type)) ||
                (false == ClassTypeImplementingInterface.Find<IAttributesPanelModel>(out type)) ||
                (false == ClassTypeImplementingInterface.Find<ILayerListModel>(out type)) ||
                (false == ClassTypeImplementingInterface.Find<ITransportModel>(out type)))
            {
                // If any of the four models is missing, the check stops at the first one and
                // returns here with nothing published or registered.
                return ExtenderRegistration.Error.kErrorOKNotPublishing;
            }

            // Publishes the model type before the factory that creates it is registered.
            ClassTypeImplementingInterface.Publish<ITitleEditorModel>(typeof(TitleEditorModel));

            IEditorModelManager mgr = PublicInterface.Get<IEditorModelManager>();
            if (null != mgr)
                mgr.RegisterEditorModel(new TitleEditorModelFactory());

            // Publish WPF View for TitleEditorModel
            ModelViewManager.RegisterView(new TitleEditorViewFactory());

            ResourceDictionary resourceDictionary = new ResourceDictionary();
            resourceDictionary.Source = new Uri("pack://application:,,,/X_TitleEditor;Component/LocalizationDictionary.xaml", UriKind.Absolute);
            // Merges into the application's resources so the translated strings are found
            // everywhere. This needs Application.Current to be set.
            Application.Current.Resources.MergedDictionaries.Add(resourceDictionary);

            // Registers this assembly's commands in CommandRegistry
            ResourceDictionary rd = new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_TitleEditor;component/TitleEditorCommands.xaml", UriKind.Absolute) };

            ViewCommandList cmds = (ViewCommandList)rd["TitleEditorViewCommands"];
            CommandRegistry.RegisterCommandList(cmds);
            // The static command list is tied to the factory type, which exposes NewTitleCommand
            // and New3DTitleCommand as static properties.
            CommandRegistry.AddCommands((ViewCommandList)rd["TitleEditorStaticCommands"], typeof(TitleEditorModelFactory));

            IAssetTypeRegistry assetTypeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            // Each asset type recognizes files by a case-insensitive suffix test on the file name,
            // done by lowering both strings, and returns the type id used below.
            uint titleProjectFilter = assetTypeRegistry.RegisterAssetType(TitleEditorAssetTypes.TitleProject, AssetTypeOption.Opaque | AssetTypeOption.Project | AssetTypeOption.Media, delegate(string filename)
            {
                return filename.ToLower().EndsWith(TitleEditorAssetTypes.TitleFileType.ToLower());
            });
            uint titleProjectBundleFilter = assetTypeRegistry.RegisterAssetType(TitleEditorAssetTypes.TitleProjectBundle, AssetTypeOption.Opaque | AssetTypeOption.Project | AssetTypeOption.Media, delegate(string filename)
            {
                return filename.ToLower().EndsWith(TitleEditorAssetTypes.TitleProjectType.ToLower());
            });
            uint menuProjectFilter = assetTypeRegistry.RegisterAssetType(TitleEditorAssetTypes.MenuProject, AssetTypeOption.Opaque | AssetTypeOption.Project | AssetTypeOption.Media, delegate(string filename)
			{
                return filename.ToLower().EndsWith(TitleEditorAssetTypes.MenuFileType.ToLower());
			});

            IRichLibraryModel richLib = PublicInterface.Get<IRichLibraryModel>();

            // The library filter and its linked tooltip are added only when a rich library model
            // exists.
            if (null != richLib)
            {
                string title = StringTranslator.GetString("Titler.Titles.Filter.ToolTip.Caption");
                string content = StringTranslator.GetString("Titler.Titles.Filter.ToolTip.Content");

                // Creates the tooltip from the ILinkedToolTip implementation listed among the
                // dependencies and fills in its caption, content and help link.
                ILinkedToolTip tooltip = ClassTypeImplementingInterface.CreateInstance<ILinkedToolTip>();
                tooltip.LinkedTooltipCaption = title;
                tooltip.LinkedTooltipContent = content;
                tooltip.LinkedTooltipMediaCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link1_Caption");
                tooltip.LinkedTooltipMediaLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_10_1.Link");


                // The Titles filter shows single title assets and title projects. Menu projects
                // and project bundles are not part of it.
                richLib.LibraryModel.RegisterCustomFilter(
                    new CustomFilterDescription(
                        new AssetTypeSet(new uint[] {
                            AssetDbHelper.GetTypeId(TitleEditorAssetTypes.Title),
                            titleProjectFilter }),
                        new CustomFilterUiHints(StringTranslator.GetString("Titler.Titles"),
                            "Skin_CreativeElementsTitles_Geometry",
                            title,
                            content,
                            CustomFilterUiHints.MainGroup.kGeneralAssets,
                            tooltip)));
            }

            // Media Manager library view customization
            IMediaLibraryViewConfig mediaManagerViewConfiguration = PublicInterface.Get<IMediaLibraryViewConfig>();
            if (null != mediaManagerViewConfiguration)
            {
                // Title assets and title projects get different placeholder thumbnails. This is
                // applied only when the view configuration service exists.
                mediaManagerViewConfiguration.SetThumbnailPlaceholderFromAppResources(new AssetTypeSet(new uint[] { AssetDbHelper.GetTypeId(TitleEditorAssetTypes.Title) }), "Skin02_LibThumbTitles_Image");
                mediaManagerViewConfiguration.SetThumbnailPlaceholderFromAppResources(new AssetTypeSet(new uint[] { titleProjectFilter}), "Skin02_LibThumbProjects_Image");
            }

            // Reached only after every registration step has run.
            return ExtenderRegistration.Error.kErrorOK;
        }

    }
}
