using System.Collections.Generic;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The objects a command works on; two contexts that share an object overlap, and a command
    /// sequence locks its context while a command runs. The empty context overlaps nothing.
    /// A part whose commands work on objects of its own kind derives from it and overrides the set
    /// operations.
    /// </summary>
    public class CommandContext
    {
        public static readonly CommandContext Empty = new CommandContext(new object[0]);

        private readonly HashSet<object> _targets;

        private CommandContext(IEnumerable<object> targets)
        {
            _targets = new HashSet<object>(targets);
        }

        protected CommandContext()
        {
            _targets = new HashSet<object>();
        }

        public virtual bool IsEmpty
        {
            get { return _targets.Count == 0; }
        }

        public virtual bool Overlaps(CommandContext other)
        {
            return other != null && _targets.Overlaps(other._targets);
        }

        /// <summary>
        /// True when every target of other is in this context.
        /// </summary>
        public virtual bool IsSubsetOf(CommandContext other)
        {
            return other != null && _targets.IsSupersetOf(other._targets);
        }

        public virtual CommandContext UnionWith(CommandContext other)
        {
            CommandContext result = new CommandContext(_targets);
            result._targets.UnionWith(other._targets);
            return result;
        }

        public virtual CommandContext IntersectWith(CommandContext other)
        {
            CommandContext result = new CommandContext(_targets);
            result._targets.IntersectWith(other._targets);
            return result;
        }

        public virtual CommandContext ExceptWith(CommandContext other)
        {
            CommandContext result = new CommandContext(_targets);
            result._targets.ExceptWith(other._targets);
            return result;
        }

        public virtual bool Equals(CommandContext other)
        {
            return other != null && _targets.SetEquals(other._targets);
        }

        public override bool Equals(object obj)
        {
            CommandContext other = obj as CommandContext;
            return other != null && Equals(other);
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
