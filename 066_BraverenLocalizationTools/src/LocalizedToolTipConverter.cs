using System;
using System.ComponentModel;

namespace Braveren.LocalizationTools
{
    /// <summary>
    /// A tooltip localization converter.
    /// </summary>
    public class LocalizedToolTipConverter : ObjectLocalizationConverter
    {
        /// <summary>
        /// Encode localized string key for localized tooltip.
        /// </summary>
        protected override string EncodeLocalizedStringKey(object value)
        {
            return base.EncodeLocalizedStringKey(value) + "-toolTip";
        }

        /// <summary>
        /// Get tool tip localized string or return null.
        /// </summary>
        protected override string GetString(string localizedStringKey, object originalValue)
        {
            if (originalValue == null)
            {
                throw new ArgumentNullException("originalValue");
            }

            var toolTipUri = LocalizationHelper.GetLocalizationDictionaryUri(originalValue.GetType());
            if (LocalizationHelper.ContainsString(localizedStringKey, toolTipUri))
            {
                return LocalizationHelper.GetString(localizedStringKey, toolTipUri);
            }

            return null;
        }
    }

    /// <summary>
    /// Specify custom <see cref="TypeConverter"/> to provide localized tooltips
    /// </summary>
    public class LocalizedToolTipProviderAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the type of converter for <see cref="TypeConverter"/>-class.
        /// </summary>
        public Type LocalizedToolTipProviderType { get; set; }

        /// <summary>
        /// Creates new instance of <see cref="LocalizedToolTipProviderAttribute"/> with specified <see cref="LocalizedToolTipProviderType"/> value.
        /// </summary>
        public LocalizedToolTipProviderAttribute(Type localizedToolTipProviderType)
        {
            LocalizedToolTipProviderType = localizedToolTipProviderType;
        }
    }
}
