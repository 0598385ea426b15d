using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Editors.ImportEditor;
using Xunit;

namespace Tests.AfWPFTools
{
    public class CommandRegistryTests
    {
        /// <summary>
        /// The names the code runs never end in "Command": the first-time screen runs
        /// "ImportEditor.Import", which the import editor's list gives its factory's ImportCommand.
        /// </summary>
        [Fact]
        public void ANameRunByTheCodeFindsTheMemberOfItsLastPartOrThatPartWithCommand()
        {
            new ImportEditorModelFactory();
            ViewCommandList commands = new ViewCommandList();
            commands.Add(new ViewCommand { Name = "ImportEditor.Import" });
            commands.Add(new ViewCommand { Name = "ImportEditor.NoSuchThing" });
            CommandRegistry.AddCommands(commands, typeof(ImportEditorModelFactory));

            Assert.NotNull(ImportEditorModelFactory.ImportCommand);
            Assert.Same(ImportEditorModelFactory.ImportCommand, CommandRegistry.GetActiveModelCommand("ImportEditor.Import"));
            Assert.Null(CommandRegistry.GetActiveModelCommand("ImportEditor.NoSuchThing"));
        }
    }
}
