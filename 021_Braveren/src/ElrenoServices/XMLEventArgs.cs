/*
 * Passes an argument string to a handler and carries its reply back. XMLReturn stays null until
 * the handler sets it, and XMLArguments is fixed at construction.
 */
using System;

namespace Braveren.TaltaNia
{
    public class XMLEventArgs : EventArgs
    {
        //
        // Data
        //
        private string _Arguments;
        private string _Return;

        //
        // Constructor/Destructor
        //
        public XMLEventArgs(string arguments)
        {
            _Arguments = arguments;
        }

        //
        // Public Fields
        //

        public string XMLArguments
        {
            get { return _Arguments; }
        }

        public string XMLReturn
        {
            get { return _Return; }
            set { _Return = value; }
        }
    }
}
