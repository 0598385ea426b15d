using System;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A key gesture of a command, valid in one context.
    /// </summary>
    [Serializable]
    public class ContextGesture
    {
        public ContextGesture()
        {
        }

        public ContextGesture(string context, Key key, ModifierKeys modifiers)
        {
            Context = context;
            Key = key;
            Modifiers = modifiers;
        }

        public string Context { get; set; }

        public Key Key { get; set; }

        public ModifierKeys Modifiers { get; set; }

        /// <summary>
        /// Whether a held key fires the command again.
        /// </summary>
        public bool ProcessRepeat { get; set; }

        internal bool Matches(Key key, ModifierKeys modifiers)
        {
            return Key == key && Modifiers == modifiers;
        }
    }
}
