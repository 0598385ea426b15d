/*
 * Immutable holder that pairs a command control with an int level and a name, all fixed by the
 * constructor and exposed through read-only properties.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public class CCommandInfo
    {
        int _level;
        string _name;
        ICommandControl _command;

        /// <summary>
        /// Arguments are stored as given, with no null checks.
        /// </summary>
        public CCommandInfo(int level, string name, ICommandControl command)
        {
            _level = level;
            _name = name;
            _command = command;
        }

        public int Level
        {
            get { return _level; }
        }
        public string Name
        {
            get { return _name; }
        }
        public ICommandControl Command
        {
            get { return _command; }
        }
    }
}
