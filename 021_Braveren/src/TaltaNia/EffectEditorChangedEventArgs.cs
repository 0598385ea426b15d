/*
 * Carries one change from an effect editor to its handlers: the kind of change, a parameter ID and
 * a double value. All three are fixed at construction and exposed read-only.
 */
namespace Braveren.TaltaNia
{
    public class EffectEditorChangedEventArgs : System.EventArgs
    {
        private eEffectEditorChangedType _Type;
        private int _ParamID;
        private double _Value;

        /// <summary>
        /// Nothing is checked here, so any ID and value pass through to handlers as given.
        /// </summary>
        public EffectEditorChangedEventArgs(eEffectEditorChangedType type, int paramID, double value)
        {
            _Type = type;
            _ParamID = paramID;
            _Value = value;
        }

        public eEffectEditorChangedType Type
        {
            get
            {
                return _Type;
            }
        }

        public int ParamID
        {
            get
            {
                return _ParamID;
            }
        }

        public double Value
        {
            get
            {
                return _Value;
            }
        }
    }
}
