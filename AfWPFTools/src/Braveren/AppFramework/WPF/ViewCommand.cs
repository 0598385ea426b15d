using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A named command of a view with the key gestures that fire it.
    /// </summary>
    [Serializable]
    public class ViewCommand
    {
        [NonSerialized]
        private System.Windows.Input.ICommand _command;
        private readonly List<ContextGesture> _contextGestures = new List<ContextGesture>();

        public ViewCommand()
        {
        }

        public ViewCommand(string name, string description, string area, ContextGesture gesture)
        {
            Name = name;
            Description = description;
            Area = area;
            if (gesture != null)
            {
                _contextGestures.Add(gesture);
            }
        }

        public string Name { get; set; }

        public string DisplayName { get; set; }

        public string Area { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// Whether the command is shown to the user for customizing.
        /// </summary>
        public bool IsPublished { get; set; }

        public System.Windows.Input.ICommand Command
        {
            get { return _command; }
            set { _command = value; }
        }

        public IList<ContextGesture> ContextGestures
        {
            get { return _contextGestures; }
        }
    }
}
