using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The objects a command works on; two contexts that share an object overlap, and a command
    /// sequence locks its context while a command runs. The empty context overlaps nothing.
    /// </summary>
    public sealed class CommandContext
    {
        public static readonly CommandContext Empty = new CommandContext(new object[0]);

        private readonly HashSet<object> _targets;

        private CommandContext(IEnumerable<object> targets)
        {
            _targets = new HashSet<object>(targets);
        }

        public bool IsEmpty
        {
            get { return _targets.Count == 0; }
        }

        public bool Overlaps(CommandContext other)
        {
            return other != null && _targets.Overlaps(other._targets);
        }

        public override bool Equals(object obj)
        {
            CommandContext other = obj as CommandContext;
            return other != null && _targets.SetEquals(other._targets);
        }

        public override int GetHashCode()
        {
            int hash = 0;
            foreach (object target in _targets)
            {
                hash ^= target.GetHashCode();
            }
            return hash;
        }
    }
}
