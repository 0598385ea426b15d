/*
 * Declares an internal class that has no members or behavior.
 */
namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents.EnhanceTransitions
{
  class TransitionPropertyModel
  {
  }
}
