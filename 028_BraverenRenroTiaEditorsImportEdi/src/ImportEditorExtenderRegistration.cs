/*
 * Plugs the import editor into the application at startup. Init merges the plugin's resource
 * dictionary into the application resources and creates one ImportEditorModelFactory. It registers
 * that factory with the editor model manager, publishes it as the import editor factory interface
 * and registers the view factory. It then loads the command dictionary and passes its three named
 * command lists to the command registry. Shutdown does nothing.
 */
using System;
using System.Windows;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Api = Braveren.RenroTia.Api;

namespace Braveren.RenroTia.Editors.ImportEditor
{
	public class ImportEditorExtenderRegistration : ExtenderRegistration
	{
		/// <summary>
		/// Init fetches IEditorModelManager through PublicInterface, so it is the only declared
		/// dependency; nothing is published.
		/// </summary>
		static string[] dependon = new string[] { "IEditorModelManager" };
		public override Error GetDependencies(out string[] depending, out string[] publishing)
		{
			depending = dependon;
			publishing = new string[0];
			return Error.NoError;
		}

		public override Error Init()
		{
			ResourceDictionary resources = new ResourceDictionary();
			resources.Source = new Uri("pack://application:,,,/X_ImportEditor;Component/Resources.xaml", UriKind.Absolute);
			Application.Current.Resources.MergedDictionaries.Add(resources);

			var editor = new ImportEditorModelFactory();

			IEditorModelManager editorModelManager = PublicInterface.Get<IEditorModelManager>();
			editorModelManager.RegisterEditorModel(editor);
			PublicInterface.Publish<Api.Import.IImportEditorModelFactory>(editor);


			AppFramework.WPF.ModelViewManager.RegisterView(new ImportEditorViewFactory());

			ResourceDictionary dict = new ResourceDictionary();
			dict.Source = new Uri("pack://application:,,,/X_ImportEditor;Component/ImportEditorCommands.xaml", UriKind.Absolute);

			AppFramework.WPF.CommandRegistry.RegisterCommandList((AppFramework.WPF.ViewCommandList)dict["ImportEditorViewCommands"]);
			AppFramework.WPF.CommandRegistry.AddCommands((AppFramework.WPF.ViewCommandList)dict["ImportEditorStaticCommands"], typeof(ImportEditorModelFactory));
			AppFramework.WPF.CommandRegistry.AddCommands((AppFramework.WPF.ViewCommandList)dict["ImportStaticCommands"], typeof(ImportCommands));

			return Error.NoError;
		}

		public override Error ShutDown()
		{
			return Error.NoError;
		}
	}
}
