using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Titles
{
	/// <summary>
	/// The title editor (056) with the nested models it makes and the commands that the title
	/// panels run by name through the command registry.
	/// </summary>
	[Collection("AssetDb")]
	public class TitleEditorNestedEditorTests : IDisposable
	{
		const string OpenNestedEditor = "TitleEditor.OpenNestedEditor";

		readonly ExtenderManager _extenders = new ExtenderManager { Pattern = "X_ElromexTools.dll", bCustomerReleaseBuild = true };

		public TitleEditorNestedEditorTests()
		{
			_extenders.Initialize(true);
			// The names of the title editor's command list (TitleEditorCommands.xaml), which its
			// registration loads as a WPF page.
			ViewCommandList commands = new ViewCommandList();
			commands.Add(new ViewCommand { Name = OpenNestedEditor });
			CommandRegistry.RegisterCommandList(commands);
		}

		public void Dispose()
		{
			_extenders.Shutdown();
		}

		/// <summary>
		/// The title editor of the program's folder, shown by its view "TitleEditor". Its factory
		/// and its registration stop at WPF here (the factory's command sequence needs the WPF
		/// dispatcher), and the class is internal, so it is made from the part's file.
		/// </summary>
		static EditorModel OpenTitleEditor()
		{
			string root = new DirectoryInfo(Path.GetDirectoryName(typeof(TitleEditorNestedEditorTests).Assembly.Location)).Parent.Parent.Parent.FullName;
			Type type = Assembly.LoadFrom(Path.Combine(root, "043_RenroTia", "bin", "Debug", "X_TitleEditor.dll")).GetType("TitleEditorNS.TitleEditorModel", true);
			EditorModel editor = (EditorModel)Activator.CreateInstance(type, true);
			CommandRegistry.AddViewModel("TitleEditor", editor);
			return editor;
		}

		[Fact]
		public void TheTitleEditorWithItsBottomBarShutsDownAndItsNamedCommandsAreGone()
		{
			// As the editor components' registration publishes it (that Init needs WPF).
			ClassTypeImplementingInterface.Publish<IEditorBottomBarModel>(typeof(EditorBottomBarModel));
			EditorModel editor = OpenTitleEditor();
			IModel bottomBar = Assert.Single(editor.NestedModels.OfType<IEditorBottomBarModel>());
			Assert.NotNull(CommandRegistry.GetActiveModelCommand(OpenNestedEditor));

			bool closed = false;
			Thread closing = new Thread(() => closed = editor.Shutdown()) { IsBackground = true };
			closing.Start();
			Assert.True(closing.Join(TimeSpan.FromSeconds(3)), "Shutdown did not return");
			Assert.True(closed);
			Assert.Empty(editor.NestedModels);
			Assert.Null(bottomBar.ParentModel);
			Assert.Null(CommandRegistry.GetActiveModelCommand(OpenNestedEditor));
		}

		/// <summary>
		/// The editor of the clip: the program's editors of clips make their command sequences with
		/// the WPF dispatcher, so the nested editor here is a bare editor.
		/// </summary>
		class ClipEditorFactory : IEditorModelFactory
		{
			public object Clip;
			public IEditorModel Create(object objData, string Hint, ICommandSequence ParentCommandSequence) { return new EditorModel(); }
			public EditorModelRanking GetRanking(object objData, string Hint) { return objData == Clip ? EditorModelRanking.Perfect : EditorModelRanking.NoMatch; }
			public bool CanOpenWhenAdded(object objData, string Hint) { return false; }
			public bool CanOpenFromContextMenu(object objData, string Hint) { return false; }
			public string EditorName { get { return "Clip"; } }
			public string DataName { get { return "Clip"; } }
		}

		/// <summary>
		/// The background panel (019) opens the editor of the title's background audio by the
		/// command's name with the clip and its callback: the clip's editor opens nested in the
		/// title editor, and its closing runs the callback with the clip.
		/// </summary>
		[Fact]
		public void TheNestedEditorCommandOpensTheClipsEditorAndItsClosingRunsTheCallback()
		{
			ObjectsInDocument clip = new ObjectsInDocument(null, new ID[] { ObjectIds.Of(700, 1) });
			ClipEditorFactory factory = new ClipEditorFactory { Clip = clip };
			IEditorModelManager manager = PublicInterface.Get<IEditorModelManager>();
			manager.RegisterEditorModel(factory);
			EditorModel editor = OpenTitleEditor();
			try
			{
				ObjectsInDocument edited = null;
				OpenNestedEditorParameter param = new OpenNestedEditorParameter { ObjectToEdit = clip, NestedEditorClosedCallback = (sender, obj) => edited = obj };
				new RemoteModelCommand { RemoteCommandName = OpenNestedEditor }.Execute(param);

				IEditorModel nested = Assert.Single(editor.NestedModels.OfType<IEditorModel>());
				Assert.True(nested.IsInitialized);
				Assert.Null(edited);

				Assert.True(nested.Shutdown());
				Assert.Same(clip, edited);
				Assert.Empty(editor.NestedModels.OfType<IEditorModel>());
			}
			finally
			{
				manager.UnregisterEditorModel(factory);
				CommandRegistry.RemoveViewModel("TitleEditor", editor);
			}
		}
	}
}
