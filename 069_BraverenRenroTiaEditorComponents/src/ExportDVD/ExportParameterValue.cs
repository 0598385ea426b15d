/*
 * Immutable name and integer pair used as a selectable option, equal to another by Value alone and
 * shown by its Name.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.Export.ExportDVD
{
    public class ExportParameterValue
    {
        private int _value = 0;
        private String _name = null;

        public ExportParameterValue(String name, int value)
        {
            _name = name;
            _value = value;
        }

        public String Name
        {
            get
            {
                return _name;
            }
        }

        public int Value
        {
            get
            {
                return _value;
            }
        }

        public override bool Equals(object obj)
        {
            if (obj is ExportParameterValue)
            {
                var objValue = (ExportParameterValue)obj;

                // Name is ignored, so ("A", 1) equals ("B", 1).
                return (objValue.Value == this.Value);
            }
            // For any object that is not an ExportParameterValue, object.Equals compares
            // references.
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            if (!String.IsNullOrEmpty(Name))
                return Name;

            // With a null or empty Name, object.ToString returns the full type name.
            return base.ToString();
        }
    }
}
