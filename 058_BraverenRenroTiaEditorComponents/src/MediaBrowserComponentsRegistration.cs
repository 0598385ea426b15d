/*
 * Registers the media browser's view factories, command lists and resources at startup, then
 * builds and publishes the main rich library model with its missing-media child, custom filters
 * and first-launch presets. GetDependencies names the services needed before Init and the one name
 * published afterwards. Init does all wiring in a fixed order and finally starts the settings save
 * thread. ShutDown stops that thread and removes the model's TAU registration.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
using Braveren.TaltaNia.AssetWatcherService;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    public class MediaBrowserComponentsRegistration : ExtenderRegistration
    {
        //List of all External service/manager which has to be instantiated first.
        private static string[] dependon = { "IAssetDb",
                                             "IAssetTypeRegistry",
                                             "IEditorModelManager",
                                             "IPreviewMediaPlayerModel",
                                             "IMediaImportTracker",
                                             "IDesktop",
                                             "ILibraryBarToolCreator",
                                             "ILinkedToolTip"
                                            };

        //The list of services published by this service once it has been complitly instantiatd.
        private static string[] publish = { "MediaBrowserComponents" };

        /// <summary>
        /// Hands out the static arrays themselves, not copies, so a caller that writes into them
        /// changes what later calls return; always reports Error.OK.
        /// </summary>
        public override Error GetDependencies(out string[] depending, out string[] publishing)
        {
            depending = dependon;
            publishing = publish;
            return Error.OK;
        }

        /// <summary>
        /// Several steps depend on their order. View factories and command lists come before any
        /// model is created. The model is published and nested before its Initialize call. The
        /// EffectComposition type id must exist before the effects filter uses it. Filters must be
        /// registered before the first-launch presets refer to them.
        /// </summary>
        public override Error Init()
        {
            ModelViewManager.RegisterView(new MediaLibraryViewFactory());
            ModelViewManager.RegisterView(new HorizontalNavigatorViewFactory());
            ModelViewManager.RegisterView(new ProjectBinTagEditorViewFactory());
            ModelViewManager.RegisterView(new HierarchicalTagEditorViewFactory());
            ModelViewManager.RegisterView(new ElasticTagEditorViewFactory());
            ModelViewManager.RegisterView(new AssetInspectorViewFactory());
            ModelViewManager.RegisterView(new GroupTreeViewFactory());

            // FullSizeLibraryViewFactory has to be registered first so that it overwrites the 'commands'
            IPixieHandler pixieHandler = PublicInterface.Get<IPixieHandler>();
            // The full-size library view is registered only when this feature flag is on;
            // otherwise the compact and lower views follow directly after the group tree view.
            if (pixieHandler.IsFeatureEnabled(PixieFeatureenum.UI_SHOW_MEDIA_BROWSER_FULL_SIZE))
            {
                ModelViewManager.RegisterView(new FullSizeLibraryViewFactory());
            }

            ModelViewManager.RegisterView(new CompactLibraryViewFactory());
            ModelViewManager.RegisterView(new LowerLibraryViewFactory());
            ModelViewManager.RegisterView(new DeleteItemsViewFactory());
            ModelViewManager.RegisterView(new ColumnEditTextFieldViewFactory());
            ModelViewManager.RegisterView(new ColumnTextFieldViewFactory());
            ModelViewManager.RegisterView(new ColumnRatingFieldViewFactory());
            ModelViewManager.RegisterView(new MultiCamTrackViewFactory());

            // Setting Source loads the XAML dictionary at once; each entry read below is cast to
            // ViewCommandList before registration.
            ResourceDictionary res = new ResourceDictionary();
            res.Source = new Uri("pack://application:,,,/X_MediaBrowserComponents;component/Tagging/Helpers/TagEditorViewCommands.xaml", UriKind.Absolute);
            CommandRegistry.RegisterCommandList((ViewCommandList)res["tagTreeEditorViewCommands"]);
            CommandRegistry.RegisterCommandList((ViewCommandList)res["elasticTagEditorViewCommands"]);

            res = new ResourceDictionary();
            res.Source = new Uri("pack://application:,,,/X_MediaBrowserComponents;component/RichLibraryCommon/RichLibraryViewCommands.xaml");
            CommandRegistry.RegisterCommandList((ViewCommandList)res["richLibraryViewCommands"]);
            // Unlike the list above, this static list is attached to the RichLibraryModelFactory
            // type through AddCommands instead of being registered as a list on its own.
            CommandRegistry.AddCommands((ViewCommandList)res["staticRichLibraryViewCommands"], typeof(RichLibraryModelFactory));

            res = new ResourceDictionary();
            res.Source = new Uri("pack://application:,,,/X_MediaBrowserComponents;component/AssetGroupTree/GroupTreeViewCommands.xaml");
            CommandRegistry.RegisterCommandList((ViewCommandList)res["groupTreeViewCommands"]);

            ResourceDictionary resources = new ResourceDictionary();
            resources.Source = new Uri("pack://application:,,,/X_MediaBrowserComponents;component/Resources.xaml", UriKind.Absolute);
            // Merging into Application.Current.Resources makes the keys in Resources.xaml
            // resolvable from any element in the application, not only from this component's
            // views.
            Application.Current.Resources.MergedDictionaries.Add(resources);

            // Wire up the editor models with their persisters and view factories to the model view manager and the factory manager
            // MainLibraryModel encapsulates the current singleton library with all custom filters. 
            RichLibraryModel mainLibraryModel = new RichLibraryModel();
            // The instance is published and given its nested missing-media model before Initialize
            // is called further down, so other components can obtain it as IRichLibraryModel from
            // this point on.
            PublicInterface.Publish<IRichLibraryModel>(mainLibraryModel);
            PublicInterface.Publish<IMediaLibraryViewConfig>(MediaLibraryViewConfig.Instance);

            MissingMediaModel missingMediaModel = new MissingMediaModel();
            PublicInterface.Publish<IMissingMediaModel>(missingMediaModel);
            ((Model)mainLibraryModel).AddNestedModel(missingMediaModel);

            ModelViewManager.RegisterView(new RelinkMissingMediaViewFactory());

            IDesktop desktop = PublicInterface.Get<IDesktop>();

            IEditorModelManager editModelManager = PublicInterface.Get<IEditorModelManager>();
            // If no editor model manager is published, the two editor model factories are skipped
            // and the rest of Init still runs.
            if (editModelManager != null)
            {
                editModelManager.RegisterEditorModel(new RichLibraryModelFactory());
                editModelManager.RegisterEditorModel(new MultiCamTrackFactory());
            }

            // Records which concrete class stands behind each interface, in the same registry that
            // is later asked for ILinkedToolTip instances.
            ClassTypeImplementingInterface.Publish<IMultiCamTrackModel>(typeof(MultiCamTrackModel));
            ClassTypeImplementingInterface.Publish<IRichLibraryModel>(typeof(RichLibraryModel));
            ClassTypeImplementingInterface.Publish<IMediaLibraryModel>(typeof(MediaLibraryModel));
            ClassTypeImplementingInterface.Publish<IAssetInspectorModel>(typeof(AssetInspectorModel));

            // Registered under the name MainLibraryModel; ShutDown removes it with the same
            // string, so the two must change together.
            TAUManager.RegisterObject("MainLibraryModel", mainLibraryModel);

            mainLibraryModel.Initialize(new MVCInfo());


            // Create Effect Composition type
            IAssetTypeRegistry typeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
            // The returned id stands for the new type in the thumbnail placeholder and the effects
            // filter below. The match lower-cases both sides, so "Intro.EffectComposition.AXP" and
            // "intro.effectcomposition.axp" both match, while "intro.axp" does not.
            uint effectCompositionId = typeRegistry.RegisterAssetType("EffectComposition",
                                                                     AssetTypeOption.Video |
                                                                     AssetTypeOption.Undeletable |
                                                                     AssetTypeOption.BuiltInType,
                                                                     filename => { return filename.ToLower().EndsWith(".EffectComposition.AXP".ToLower()); });
            // Uses the id just registered, so effect composition assets get the named application
            // resource as their thumbnail placeholder.
            MediaLibraryViewConfig.Instance.SetThumbnailPlaceholderFromAppResources(new AssetTypeSet(effectCompositionId), "Skin02_LibThumbEffects_Image");

            // Define custom filters
            var tooltipCaption = StringTranslator.GetString("customFilterLabelEffectsToolTipCaptionString");
            var tooltipContent = StringTranslator.GetString("customFilterLabelEffectsToolTipContentString");
            var tooltipMediaCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link1_Caption");
            var tooltipMediaLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_12_4.Link");

            // Each linked tooltip is a new instance from the interface registry; its caption and
            // content repeat the strings that are also passed to CustomFilterUiHints.
            var tooltip = ClassTypeImplementingInterface.CreateInstance<ILinkedToolTip>();
            tooltip.LinkedTooltipCaption = tooltipCaption;
            tooltip.LinkedTooltipContent = tooltipContent;
            tooltip.LinkedTooltipMediaCaption = tooltipMediaCaption;
            tooltip.LinkedTooltipMediaLink = tooltipMediaLink;

            // The type set holds both the existing Filter type and the new EffectComposition type,
            // so compositions are listed together with filters under the Create group.
            CustomFilterDescription effectsFilter
                = new CustomFilterDescription(new AssetTypeSet(AssetDbHelper.GetTypeId("Filter"), effectCompositionId)
                                              , new CustomFilterUiHints(StringTranslator.GetString("customFilterLabelEffectsString"), "Skin_CreativeElementsEffects_Geometry", tooltipCaption, tooltipContent, CustomFilterUiHints.MainGroup.Create, tooltip));
            mainLibraryModel.LibraryModel.RegisterCustomFilter(effectsFilter);

            ////Define custom filters
            tooltipCaption = StringTranslator.GetString("customFilterLabelTransitionsToolTipCaptionString");
            tooltipContent = StringTranslator.GetString("customFilterLabelTransitionsToolTipContentString");

            tooltipMediaCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link1_Caption");
            tooltipMediaLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_11_7.Link");
            // Only the transitions tooltip gets a second, more-info link in addition to the media
            // link; the media caption key is the same one used for effects.
            var tooltipMoreInfoCaption = StringTranslator.GetString("HelpTool.LinkedInfotips.Link2_Caption");
            var tooltipMoreInfoLink = StringTranslator.GetString("HelpTool.LinkedInfotips.Lesson_11_8.Link");

            tooltip = ClassTypeImplementingInterface.CreateInstance<ILinkedToolTip>();
            tooltip.LinkedTooltipCaption = tooltipCaption;
            tooltip.LinkedTooltipContent = tooltipContent;
            tooltip.LinkedTooltipMediaCaption = tooltipMediaCaption;
            tooltip.LinkedTooltipMediaLink = tooltipMediaLink;
            tooltip.LinkedTooltipMoreInfoCaption = tooltipMoreInfoCaption;
            tooltip.LinkedTooltipMoreInfoLink = tooltipMoreInfoLink;

            CustomFilterDescription transitionsFilter
                = new CustomFilterDescription(new AssetTypeSet(AssetDbHelper.GetTypeId("Transition"))
                                              , new CustomFilterUiHints(StringTranslator.GetString("customFilterLabelTransitionsString"), "Skin_CreativeElementsTransitions_Geometry", tooltipCaption, tooltipContent, CustomFilterUiHints.MainGroup.Create, tooltip));
            mainLibraryModel.LibraryModel.RegisterCustomFilter(transitionsFilter);

            // Unlike the two filters above, this one names its type set, also passes
            // DbRecordStatusFlags.FactoryProvided, and builds UI hints with no main group and no
            // linked tooltip.
            CustomFilterDescription soundEffects
                = new CustomFilterDescription(new AssetTypeSet("SoundEffects", AssetDbHelper.GetTypeId("Audio"))
                                              , DbRecordStatusFlags.FactoryProvided
                                              , new CustomFilterUiHints(StringTranslator.GetString("customFilterLabelSoundEffectsString")
                                                                        , "Skin02_TLMusic_Geometry"
                                                                        , StringTranslator.GetString("customFilterLabelSoundEffectsToolTipCaptionString")
                                                                        , StringTranslator.GetString("customFilterLabelSoundEffectsToolTipContentString")));

            mainLibraryModel.LibraryModel.RegisterCustomFilter(soundEffects);


            // On first launch only, settings are loaded from the MediaLibrary2 key and one new
            // preset is created and activated for each custom filter. The preset that was active
            // before is then restored.
            if (desktop.IsFirstLaunch)
            {
                mainLibraryModel.InitFromSettings("MediaLibrary2");

                // Read before any AddNewPreset or ActivatePreset call, because each activation
                // changes ActivePresetName.
                string oldPreset = mainLibraryModel.ActivePresetName;

                string findEffectsPresetName = mainLibraryModel.AddNewPreset();
                mainLibraryModel.ActivatePreset(findEffectsPresetName, effectsFilter);

                string findTansitionsPresetName = mainLibraryModel.AddNewPreset();
                mainLibraryModel.ActivatePreset(findTansitionsPresetName, transitionsFilter);

                string findSoundEffectsPresetName = mainLibraryModel.AddNewPreset();
                mainLibraryModel.ActivatePreset(findSoundEffectsPresetName, soundEffects);

                // Reactivates the saved preset by name alone, without a filter argument.
                mainLibraryModel.ActivatePreset(oldPreset);
            }

            // Startup thread which takes care of waiting for the settings to be saved out
            MediaLibraryModel.InitSaveOptionsThread();
            return Error.OK;
        }

        /// <summary>
        /// Undoes the two steps of Init that keep running or stay registered by name, in reverse
        /// order, then lets the base class finish; views, commands, published interfaces and
        /// filters are not unregistered here.
        /// </summary>
        public override Error ShutDown()
        {
            // Stops the thread started by InitSaveOptionsThread at the end of Init.
            MediaLibraryModel.ExitSaveOptionsThread();
            TAUManager.UnregisterObject("MainLibraryModel");
            return base.ShutDown();
        }
    }
}
