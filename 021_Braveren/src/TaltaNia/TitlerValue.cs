using System;
using System.Globalization;
using System.Security;
using System.Xml;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// One value of a titler parameter: a string, double, integer or bool, or a color, image source
    /// or gradient that the titler hands over as an object. Stored in a keyframe as one element.
    /// </summary>
    [Serializable]
    public class TitlerValue
    {
        private object _value;
        private TitlerValueType _valueType;

        public TitlerValue(object value)
        {
            _value = value is int ? (long)(int)value : value;
            _valueType = TypeOf(_value);
        }

        /// <summary>
        /// Reads the element that ToXML writes. A null element gives an empty string, and a value of
        /// another type its text.
        /// </summary>
        public TitlerValue(XmlElement element)
        {
            _value = string.Empty;
            _valueType = TitlerValueType.String;
            if (element == null)
                return;
            string text = element.InnerText;
            TitlerValueType type;
            if (!Enum.TryParse(element.GetAttribute("Type"), out type))
                type = TitlerValueType.String;
            switch (type)
            {
                case TitlerValueType.Double:
                    _value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case TitlerValueType.Int64:
                    _value = long.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case TitlerValueType.Bool:
                    _value = bool.Parse(text);
                    break;
                case TitlerValueType.Color:
                    string[] parts = text.Split(',');
                    _value = new TitlerColor
                    {
                        ColorA = byte.Parse(parts[0]),
                        ColorR = byte.Parse(parts[1]),
                        ColorG = byte.Parse(parts[2]),
                        ColorB = byte.Parse(parts[3]),
                        FillSpreadType = (FillSpreadTypes)Enum.Parse(typeof(FillSpreadTypes), parts[4]),
                    };
                    break;
                default:
                    _value = text;
                    type = TitlerValueType.String;
                    break;
            }
            _valueType = type;
        }

        /// <summary>
        /// Setting it takes the type of the new value, as the constructor does.
        /// </summary>
        public object Value
        {
            get { return _value; }
            set
            {
                _value = value is int ? (long)(int)value : value;
                _valueType = TypeOf(_value);
            }
        }

        public TitlerValueType ValueType
        {
            get { return _valueType; }
        }

        /// <summary>
        /// One Value element; a color is written as its channels A,R,G,B and spread, other objects
        /// as their text.
        /// </summary>
        public string ToXML()
        {
            TitlerColor color = _value as TitlerColor;
            string text = color != null
                ? string.Format("{0},{1},{2},{3},{4}", color.ColorA, color.ColorR, color.ColorG, color.ColorB, color.FillSpreadType)
                : Convert.ToString(_value, CultureInfo.InvariantCulture);
            return string.Format("<Value Type=\"{0}\">{1}</Value>", _valueType, SecurityElement.Escape(text));
        }

        /// <summary>
        /// True when both hold a value of the same type that is equal; colors compare by channels
        /// and spread.
        /// </summary>
        public bool EqualValues(TitlerValue other)
        {
            if (other == null || _valueType != other._valueType)
                return false;
            TitlerColor color = _value as TitlerColor;
            TitlerColor otherColor = other._value as TitlerColor;
            if (color != null && otherColor != null)
                return color.ColorA == otherColor.ColorA && color.ColorR == otherColor.ColorR && color.ColorG == otherColor.ColorG
                    && color.ColorB == otherColor.ColorB && color.FillSpreadType == otherColor.FillSpreadType;
            return object.Equals(_value, other._value);
        }

        /// <summary>
        /// Reads a number or bool as written by its ToString; anything else fails and leaves value
        /// as it is.
        /// </summary>
        public static bool TryParse(string text, ref TitlerValue value)
        {
            double number;
            bool flag;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
            {
                value = new TitlerValue(number);
                return true;
            }
            if (bool.TryParse(text, out flag))
            {
                value = new TitlerValue(flag);
                return true;
            }
            return false;
        }

        private static TitlerValueType TypeOf(object value)
        {
            if (value is double)
                return TitlerValueType.Double;
            if (value is long)
                return TitlerValueType.Int64;
            if (value is bool)
                return TitlerValueType.Bool;
            if (value is TitlerColor)
                return TitlerValueType.Color;
            if (value is TitlerGradientBrush)
                return TitlerValueType.GradientBrush;
            return TitlerValueType.String;
        }
    }
}
