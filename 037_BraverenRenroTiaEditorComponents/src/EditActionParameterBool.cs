/*
 * Holds one boolean that is fixed when the parameter is built and read back through Value.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterBool : EditActionParameterBase
    {
        bool _value;
        public EditActionParameterBool(bool value)
        {
            _value = value;
        }


        public bool Value { get { return _value; } }
    }
}
