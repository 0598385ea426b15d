using System;
using System.ComponentModel;
using System.Globalization;

namespace Braveren.LocalizationTools
{
    /// <summary>
    /// TypeconVerter that uses localization to generate string value of values.
    /// </summary>
    public abstract class ObjectLocalizationConverterBase : TypeConverter
    {
        /// <summary>
        /// Gets a localized string key.
        /// </summary>
        protected abstract string GetString(string localizedStringKey, object originalValue);

        /// <summary>
        /// The key is built first, then passed together with the original value so subclasses can
        /// pick a dictionary by the value's type.
        /// </summary>
        private string GetValueText(object value)
        {
            var resultKey = EncodeLocalizedStringKey(value);
            return GetString(resultKey, value);
        }

        /// <summary>
        /// Encode localized string key.
        /// </summary>
        protected virtual string EncodeLocalizedStringKey(object value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("value");
            }
            // Keys are "FullTypeName/ToString()"; for an enum this is e.g. "My.Ns.Mode/Fast".
            // Renaming a type or member changes the key and drops its translation.
            return string.Format("{0}/{1}", value.GetType().FullName, value.ToString());
        }

        /// <summary>
        /// Converts to string.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            // Null values and non-string targets go to the standard TypeConverter behavior.
            if (value != null && destinationType == typeof(string))
            {
                return GetValueText(value);
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
