using System;
using System.Collections.Generic;

using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// This class notifies the receiver that a command is about to be executed.
    /// </summary>
    public class CCommandExecutingEventArgs : CommandExecutingEventArgs
    {
        #region Implementation
        Dictionary<Type, Object> _properties;
        ICommandInfo _info;
        #endregion

        /// <summary>
        /// Creates the arguments from the command info and its attachments.
        /// </summary>
        public CCommandExecutingEventArgs(
            ICommandInfo info,
            Dictionary<Type, Object> properties)
        {
            // Both are kept as passed, so a later change to the attachments dictionary shows
            // through GetAttachment.
            _info = info;
            _properties = properties;
        }

        /// <summary>
        /// Get an attachment to the notification
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <returns>The requested object. The default value if the type of object could not be found.</returns>
        public override T GetAttachment<T>()
        {
            // A stored value that is not a T makes the cast throw; the catch turns that into
            // default(T), the same result as a missing type.
            try
            {
                Object obj;

                // Lookup is by exact type key, so asking for a base class or interface of a stored
                // object finds nothing.
                if (_properties.TryGetValue(typeof(T), out obj))
                {
                    return (T)obj;
                }
            }
            catch (InvalidCastException)
            { }

            return default(T);
        }

        /// <summary>
        /// Retrieve the info for the command that is executing.
        /// </summary>
        /// <returns>A CommandInfo object.</returns>
        public override ICommandInfo CustomCommandInfo
        {
            get { return _info; }
        }
    }
}
