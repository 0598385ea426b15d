/*
 * Base for the soundstage editor's states, each of which exposes one command button. The button
 * text and tooltip are localized strings keyed by the concrete state's full type name. The Command
 * runs the subclass's ExecuteCommand, which can act on the shared ISoundstageEditorModel.
 */
using Braveren.AppFramework.WPF;
using Braveren.LocalizationTools;
using System.Reflection;
using System.Windows.Input;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    /// <summary>
    /// ISoundstageEditorState interface
    /// </summary>
    public interface ISoundstageEditorState
    {
        string CommandText { get; }
        ICommand Command { get; }
        object ToolTipCaption { get; }
        object ToolTipContent { get; }
        bool IsSaveAsEnabled { get; }
    }

    abstract class SoundstageEditorState : ISoundstageEditorState
    {
        public string CommandText
        {
            // For a subclass A.B.PlayState, the key is "A.B.PlayState.CommandText", looked up in
            // the assembly that defines that subclass.
            get { return LocalizationHelper.GetString(this.GetType().FullName + ".CommandText", Assembly.GetAssembly(this.GetType())); }
        }

        public ICommand Command
        {
            get;
            private set;
        }
        protected abstract void ExecuteCommand(object parameter);

        public virtual object ToolTipCaption
        {
            get { return null; }
        }

        public virtual object ToolTipContent
        {
            get { return LocalizationHelper.GetString(this.GetType().FullName + ".ToolTipContent", Assembly.GetAssembly(this.GetType())); }
        }

        protected ISoundstageEditorModel SoundstageEditorModel
        {
            get;
            set;
        }

        protected SoundstageEditorState(ISoundstageEditorModel soundstageEditorModel)
        {
            this.SoundstageEditorModel = soundstageEditorModel;
            // The command is created once per state instance and always delegates to the
            // subclass's ExecuteCommand.
            this.Command = new ModelCommand(ExecuteCommand);
        }

        /// <summary>
        /// Save As stays enabled unless a state overrides this.
        /// </summary>
        public virtual bool IsSaveAsEnabled
        {
            get { return true; }
        }
    }
}
