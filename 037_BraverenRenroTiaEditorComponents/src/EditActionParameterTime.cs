/*
 * Holds one time value, as a double, that is fixed when the parameter is built and read through
 * Time.
 */
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    public class EditActionParameterTime : EditActionParameterBase
    {
        double _time;
        public EditActionParameterTime(double time)
        {
            _time=time;
        }

        public double Time { get { return _time; } }
    }
}
