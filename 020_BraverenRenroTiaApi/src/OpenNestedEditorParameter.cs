/*
 * Bundles the objects to edit with the callback that runs when the nested editor closes.
 */
namespace Braveren.RenroTia.Api
{
    public struct OpenNestedEditorParameter
    {
        public ObjectsInDocument ObjectToEdit;

        public NestedEditorClosedDelegate NestedEditorClosedCallback;
    }
}
