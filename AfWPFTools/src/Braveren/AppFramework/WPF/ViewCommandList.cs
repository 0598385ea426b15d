using System;
using System.Collections.ObjectModel;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The commands of a view, usually loaded from a resource dictionary.
    /// </summary>
    [Serializable]
    public class ViewCommandList : Collection<ViewCommand>
    {
        internal ViewCommand Find(string name)
        {
            foreach (ViewCommand command in this)
            {
                if (command.Name == name)
                {
                    return command;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives the named command the model's command; a name not in the list is added.
        /// </summary>
        public void SetModelCommand(string name, System.Windows.Input.ICommand command)
        {
            ViewCommand viewCommand = Find(name);
            if (viewCommand == null)
            {
                viewCommand = new ViewCommand();
                viewCommand.Name = name;
                Add(viewCommand);
            }
            viewCommand.Command = command;
        }
    }
}
