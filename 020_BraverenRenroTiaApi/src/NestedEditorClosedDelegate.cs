/*
 * Callback run when a nested editor closes, given the objects it edited.
 */
namespace Braveren.RenroTia.Api
{
    public delegate void NestedEditorClosedDelegate(object sender, ObjectsInDocument ObjectToEdit);
}
