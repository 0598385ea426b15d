using System;

namespace Braveren.RenroTia.Editors.SoundstageEditor
{
    /// <summary>
    /// Asks the view for a name: Name starts as the proposed name and holds the chosen one when
    /// Result is true.
    /// </summary>
    public class NameRequestEventArgs : EventArgs
    {
        public NameRequestEventArgs(string name)
        {
            Name = name;
        }

        public string Name { get; set; }

        /// <summary>
        /// Stays null while no view answers the request.
        /// </summary>
        public bool? Result { get; set; }
    }
}
