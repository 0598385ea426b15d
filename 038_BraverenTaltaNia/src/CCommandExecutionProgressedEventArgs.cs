using System;
using System.Collections.Generic;

using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// This class notifies the receiver how far a running command has got.
    /// </summary>
    public class CCommandExecutionProgressedEventArgs : CommandExecutionProgressedEventArgs
    {
        #region Implementation
        double _progress;
        Dictionary<Type, Object> _properties;
        ICommandInfo _info;
        #endregion

        /// <summary>
        /// Creates the arguments from the progress, the command info and its attachments; info and
        /// attachments may be null.
        /// </summary>
        public CCommandExecutionProgressedEventArgs(
            double progress,
            ICommandInfo info,
            Dictionary<Type, Object> properties)
        {
            _progress = progress;
            _info = info;
            _properties = properties;
        }

        public override double Progress
        {
            get { return _progress; }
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
        /// Retrieve the info for the command that is running.
        /// </summary>
        public override ICommandInfo CustomCommandInfo
        {
            get { return _info; }
        }
    }
}
