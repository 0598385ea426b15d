/*
 * Registers the title editor's components with the application framework. GetDependencies reports
 * no prerequisites and names four published interfaces. Init then registers view factories,
 * publishes concrete classes for API interfaces and loads command lists from XAML resource
 * dictionaries into CommandRegistry. At the end it merges the localization and title editor
 * resources into the application's resources. Most editor areas follow the same pattern: publish
 * the model type, register its view factory, then load its command list.
 */
using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    
    internal class TitleEditorComponentsRegistration : ExtenderRegistration
    {
        /// <summary>
        /// Empty, so this component waits on no other registration.
        /// </summary>
        private static string[] dependon = new string[]
        {
        };

        /// <summary>
        /// The names reported as published; Init publishes classes for these interfaces and for
        /// further ones such as the toolbar and colour picker models.
        /// </summary>
        private static string[] publish = new string[]
        {
            "ITitlePlayerModel",
            "IDVDPlayerModel",
			
			"IAttributesPanelModel",
            "ILayerListModel"
        };

        public override Error GetDependencies (out string[] depending, out string[] publishing)
        {
            // The out parameters receive the static arrays themselves, so a caller that changes
            // them changes this class's lists.
            depending = dependon;
            publishing = publish;
            return Error.SUCCESS;
        }
        public override Error Init ()
        {

            // The attribute panels' view factories are registered first, before any model type is
            // published.
            Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new MenuButtonAttributesViewFactory());

            Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new FontAttributesViewFactory());
            Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new LookAttributesViewFactory());
            Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new BackgroundAttributesViewFactory());
            Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new StereoscopicAttributesViewFactory());
            Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new MotionAttributesViewFactory());
            Braveren.AppFramework.WPF.ModelViewManager.RegisterView(new LegacyPresetsViewFactory());

            // Maps the colour and gradient parameter interfaces to their concrete classes.
            AppFramework.ClassTypeImplementingInterface.Publish<RenroTia.Api.IShowColorCommandParameter> (typeof (ShowColorCommandParameter));
            AppFramework.ClassTypeImplementingInterface.Publish<RenroTia.Api.IShowGradientCommandParameter> (typeof (ShowGradientCommandParameter));

            //DVD Player
            ModelViewManager.RegisterView (new IMGPlayerViewFactory ());
            // The DVD player model is published right after the player view factory, so the
            // framework can pair IDVDPlayerModel with its view.
            AppFramework.ClassTypeImplementingInterface.Publish<RenroTia.Api.IDVDPlayerModel> (typeof (DVDPlayerModel));

            // Loads the resource dictionary, looks up the command list by key and casts it to
            // ViewCommandList before registering it; each later command list follows this form.
            CommandRegistry.RegisterCommandList ((ViewCommandList)new ResourceDictionary () { Source = new Uri ("pack://application:,,,/X_TitleEditorComponents;component/TitlePlayer/DVDPlayerViewCommands.xaml") } ["DVDPlayerViewCommands"]);
            
            AppFramework.ClassTypeImplementingInterface.Publish<RenroTia.Api.ITitlePlayerModel>(typeof(TitlePlayerModel));

            CommandRegistry.RegisterCommandList((ViewCommandList)new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_TitleEditorComponents;component/TitlePlayer/TitlePlayerViewCommands.xaml") }["TitlePlayerViewCommands"]);

            // The toolbar model is published here even though ITitleToolbarModel is not among the
            // names GetDependencies reports.
            AppFramework.ClassTypeImplementingInterface.Publish<RenroTia.Api.ITitleToolbarModel>(typeof(TitleToolbarModel));

            // Register views for that
            ModelViewManager.RegisterView(new TitleToolbarViewFactory());

            CommandRegistry.RegisterCommandList((ViewCommandList)new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_TitleEditorComponents;component/Toolbar/TitleToolbarViewCommands.xaml") }["TitleToolbarViewCommands"]);
			
            AppFramework.ClassTypeImplementingInterface.Publish<RenroTia.Api.ITitleLowerLibModel>(typeof(TitleLowerLibModel));

            // Register views for that
            ModelViewManager.RegisterView(new TitleLowerLibViewFactory());
			
			// registering the commands which live in this xaml file
            CommandRegistry.RegisterCommandList((ViewCommandList)new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_TitleEditorComponents;component/LowerLib/TitleLowerLibViewCommands.xaml") }["TitleLowerLibViewCommands"]);

            AppFramework.ClassTypeImplementingInterface.Publish<RenroTia.Api.ILayerListModel> (typeof (Braveren.RenroTia.EditorComponents.Util.LayerListModel));

            ModelViewManager.RegisterView(new LayerListViewFactory());

            CommandRegistry.RegisterCommandList((ViewCommandList)new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_TitleEditorComponents;component/LayerList/LayerListViewCommands.xaml") }["LayerListViewCommands"]);

            AppFramework.ClassTypeImplementingInterface.Publish<RenroTia.Api.IAttributesPanelModel>(typeof(AttributesPanelModel));
            ModelViewManager.RegisterView(new AttributesPanelViewFactory());
            // Registering the commands which live in this xaml file
            CommandRegistry.RegisterCommandList((ViewCommandList)new ResourceDictionary() { Source = new Uri("pack://application:,,,/X_TitleEditorComponents;component/AttributesPanel/AttributesPanelViewCommands.xaml") }["AttributesPanelViewCommands"]);

            ClassTypeImplementingInterface.Publish<RenroTia.Api.IColorPickerModel>(typeof(ColorPickerModel));

            ModelViewManager.RegisterView(new ColorPickerViewFactory());
            CommandRegistry.RegisterCommandList((ViewCommandList)new ResourceDictionary() {
                Source = new Uri("pack://application:,,,/X_TitleEditorComponents;component/ColorPicker/ColorPickerViewCommands.xaml")
            }["ColorPickerViewCommands"]);

            // Merged into Application.Current.Resources so the keys in these dictionaries resolve
            // from any element in the application.
            ResourceDictionary sd = new ResourceDictionary();
            sd.Source = new Uri("pack://application:,,,/X_TitleEditorComponents;Component/LocalizationDictionary.xaml");
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(sd);

            ResourceDictionary sd2 = new ResourceDictionary();
            sd2.Source = new Uri("pack://application:,,,/X_TitleEditorComponents;Component/TitleEditorResource.xaml");
            System.Windows.Application.Current.Resources.MergedDictionaries.Add(sd2);

            // Returns SUCCESS after every step has run; there is no failure path.
            return Error.SUCCESS;

        }
    }
}
