/*
 * Declares the add, delete and move kinds of keyframed-parameter list change, plus the handler
 * delegate signature.
 */
using Braveren.TaltaNia;

using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
  public enum KeyframedParametersListChangeRequestType
  {
    Add,
    Delete,
    Move
  };
  public delegate void KeyframedParametersListChangeRequestHandler(object sender, KeyframedParametersListChangeRequestArgs a);

}
