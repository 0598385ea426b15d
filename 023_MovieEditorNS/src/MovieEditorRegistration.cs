using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

namespace MovieEditorNS
{
	/// <summary>
	/// Joins the movie editor to the program: registers its model factory with the editor
	/// manager, publishes it for the parts that open movies, and registers its view.
	/// </summary>
	public class MovieEditorRegistration : ExtenderRegistration
	{
		static string[] dependon = new string[] { "IEditorModelManager" };
		static string[] publish = new string[] { "IMovieEditorModelFactory" };

		public override Error GetDependencies(out string[] depending, out string[] publishing)
		{
			depending = dependon;
			publishing = publish;
			return Error.NoError;
		}

		public override Error Init()
		{
			MovieEditorModelFactory factory = new MovieEditorModelFactory();

			IEditorModelManager editorModelManager = PublicInterface.Get<IEditorModelManager>();
			editorModelManager.RegisterEditorModel(factory);
			PublicInterface.Publish<IMovieEditorModelFactory>(factory);

			ModelViewManager.RegisterView(new MovieEditorViewFactory());

			System.Windows.ResourceDictionary commands = new System.Windows.ResourceDictionary() {
				Source = new System.Uri("pack://application:,,,/X_MovieEditor;component/MovieEditorCommands.xaml", System.UriKind.Absolute)
			};
			CommandRegistry.AddCommands((ViewCommandList)commands["MovieEditorStaticCommands"], typeof(MovieEditorModelFactory));
			return Error.NoError;
		}

		public override Error ShutDown()
		{
			return Error.NoError;
		}
	}
}
