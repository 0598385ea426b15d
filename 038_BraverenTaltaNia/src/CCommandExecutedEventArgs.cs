using System;
using System.Collections.Generic;

using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// This class notifies the receiver that a command has been executed.
    /// </summary>
    public class CCommandExecutedEventArgs : CommandExecutedEventArgs
    {
        #region Implementation
        bool _success;
        Dictionary<Type, Object> _properties;
        ICommandInfo _info;
        #endregion

        /// <summary>
        /// Creates the arguments from the outcome of the run, the command info and its attachments.
        /// </summary>
        public CCommandExecutedEventArgs(
            bool success,
            ICommandInfo info,
            Dictionary<Type, Object> properties)
        {
            _success = success;
            _info = info;
            _properties = properties;
        }

        public override bool ExecutionSuccess
        {
            get { return _success; }
        }

        /// <summary>
        /// Get an attachment to the notification
        /// </summary>
        /// <typeparam name="T">Type of object</typeparam>
        /// <returns>The requested object. The default value if the type of object could not be found.</returns>
        public override T GetAttachment<T>()
        {
            try
            {
                Object obj;

                if (_properties != null && _properties.TryGetValue(typeof(T), out obj))
                {
                    return (T)obj;
                }
            }
            catch (InvalidCastException)
            { }

            return default(T);
        }

        /// <summary>
        /// Retrieve the info for the command that was executed.
        /// </summary>
        public override ICommandInfo CustomCommandInfo
        {
            get { return _info; }
        }
    }
}
