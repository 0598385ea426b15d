using System;
using System.ComponentModel;
using System.Globalization;

namespace Braveren.LocalizationTools
{
    /// <summary>
    /// TypeConverter of an enum: shows its values localized, and reads the member names back, as
    /// XAML writes them.
    /// </summary>
    public class EnumLocalizationConverter : ObjectLocalizationConverter
    {
        private readonly Type _enumType;

        /// <summary>
        /// Creates the converter of the given enum type; TypeDescriptor passes the type.
        /// </summary>
        public EnumLocalizationConverter(Type enumType)
        {
            _enumType = enumType;
        }

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        /// <summary>
        /// Reads a member name, or several joined by commas for a flags enum.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            var text = value as string;
            if (text != null)
            {
                return Enum.Parse(_enumType, text, true);
            }
            return base.ConvertFrom(context, culture, value);
        }
    }
}
