/*
 * Holds one double that is fixed when the parameter is built and read back through Value.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterDouble : EditActionParameterBase
    {
        double _value;
        public EditActionParameterDouble(double value)
        {
            _value = value;
        }


        public double Value { get { return _value; } }
    }
}
