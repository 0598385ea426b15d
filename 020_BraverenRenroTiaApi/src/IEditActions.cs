using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.Api
{
    public interface IEditActions
    {
        /// <summary>
        /// Preview fires before an action is run; Post fires afterwards and carries the result.
        /// </summary>
        event System.Action<EditActions, EditActionType> PreviewDoEditAction;
        event System.Action<EditActions, EditActionType, IEditActionResult> PostDoEditAction;

        /// <summary>
        /// Perorms the specified edit operation. If the operations can be performed,
        /// the return status will be IEditActionResult.CanDo == true.
        /// </summary>
        /// <param name="action">Specifies the action to be performed.</param>
        /// <param name="actionType">Can viewer or editor scope be used.</param>
        /// <param name="parameter">Extra parameters needed for the action.
        /// For example Pan or Proxy operations would require this. Commands like
        /// Copy or Paste do not require this be passed in.</param>
        /// <returns>A structure containing the results. If the operation was
        /// successful, CanDo will be true.</returns>
        IEditActionResult DoEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter);

        IEditActionResult DoEditAction(EditActions action, EditActionType actionType);
        IEditActionResult DoEditAction(EditActions action);
        /// <summary>
        /// Same as DoEditAction, except that errors are also processed through the result's
        /// processor.
        /// </summary>
        IEditActionResult DoEditActionHandleErrors(EditActions action);
        IEditActionResult DoEditActionHandleErrors(EditActions action, EditActionType actionType);
        IEditActionResult DoEditActionHandleErrors(EditActions action, EditActionType actionType, EditActionParameterBase parameter);
        /// <summary>
        /// Checks whether the action can be performed without running it.
        /// </summary>
        IEditActionResult CanDoEditAction(EditActions action, EditActionType actionType, EditActionParameterBase parameter);
        IEditActionResult CanDoEditAction(EditActions action, EditActionType actionType);
        IEditActionResult CanDoEditAction(EditActions action);
    }
}
