using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Xunit;

namespace Tests.AfWPFTools
{
    public class ViewModelCommandTests
    {
        /// <summary>
        /// An editor model with an instance command, as the title editor model has its
        /// HideColorPickerCommand.
        /// </summary>
        private class Editor : EditorModel
        {
            public int Hidden;
            private readonly ModelCommand _hideColorPickerCommand;

            public Editor()
            {
                _hideColorPickerCommand = new ModelCommand(delegate { Hidden++; });
            }

            public System.Windows.Input.ICommand HideColorPickerCommand
            {
                get { return _hideColorPickerCommand; }
            }
        }

        /// <summary>
        /// The first-commit code runs "TitleEditor.HideColorPicker" through a RemoteModelCommand: it
        /// reaches the command of the model that a view named "TitleEditor" shows, once the name is
        /// in a registered command list; the active editor's before a later one's, and no model
        /// once it shut down or its view left it.
        /// </summary>
        [Fact]
        public void ANameRunByTheCodeRunsTheCommandOfTheModelItsViewShowsTheActiveEditorsFirst()
        {
            RemoteModelCommand hide = new RemoteModelCommand { RemoteCommandName = "TitleEditor.HideColorPicker" };
            Editor first = new Editor();
            Editor second = new Editor();
            CommandRegistry.AddViewModel("TitleEditor", first);
            CommandRegistry.AddViewModel("TitleEditor", second);
            Assert.False(hide.CanExecute(null));

            ViewCommandList definitions = new ViewCommandList();
            definitions.Add(new ViewCommand { Name = "TitleEditor.HideColorPicker" });
            definitions.Add(new ViewCommand { Name = "TitlePlayer.HideColorPicker" });
            CommandRegistry.RegisterCommandList(definitions);
            hide.Execute(null);
            Assert.Equal(1, second.Hidden);

            first.IsActive = true;
            hide.Execute(null);
            Assert.Equal(1, first.Hidden);
            Assert.Null(CommandRegistry.GetActiveModelCommand("TitlePlayer.HideColorPicker"));

            first.Shutdown();
            hide.Execute(null);
            Assert.Equal(2, second.Hidden);
            CommandRegistry.RemoveViewModel("TitleEditor", second);
            Assert.False(hide.CanExecute(null));
        }
    }
}
