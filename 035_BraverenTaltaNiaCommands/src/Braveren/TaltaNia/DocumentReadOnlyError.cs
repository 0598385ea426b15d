/*
 * An ICommandError type carrying no data; its type is the entire signal.
 */
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public class DocumentReadOnlyError : ICommandError
    {
        #region Constructor

        public DocumentReadOnlyError()
        {
        }

        #endregion
    };
}
