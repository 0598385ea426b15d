using System;

namespace Braveren.LocalizationTools
{
    /// <summary>
    /// Converter that return localized representation of object.
    /// </summary>
    public class ObjectLocalizationConverter : ObjectLocalizationConverterBase
    {
        /// <summary>
        /// When this is null, the dictionary is chosen per value's type, so values of different
        /// types may use different dictionaries.
        /// </summary>
        private Uri _overrideLocalizationDictionaryUri;

        /// <summary>
        /// Create a converter that will use given localization dictionary instead of default.
        /// </summary>
        public ObjectLocalizationConverter(Uri overrideLocalizationDictionaryUri)
        {
            _overrideLocalizationDictionaryUri = overrideLocalizationDictionaryUri;
        }

        /// <summary>
        /// Creates an converter.
        /// </summary>
        public ObjectLocalizationConverter()
        {
            //For XAML
        }
        /// <summary>
        /// Gets a localized string key.
        /// </summary>
        protected override string GetString(string localizedStringKey, object originalValue)
        {
            if (originalValue == null)
            {
                throw new ArgumentNullException("originalValue");
            }
            // The override applies to every value, bypassing type and assembly attributes.
            var uri = _overrideLocalizationDictionaryUri ?? LocalizationHelper.GetLocalizationDictionaryUri(originalValue.GetType());
            if (LocalizationHelper.ContainsString(localizedStringKey, uri))
            {
                return LocalizationHelper.GetString(localizedStringKey, uri);
            }
            // A missing translation shows the encoded key, e.g. "My.Ns.Color/Red", not the value's
            // ToString.
            return localizedStringKey;
        }
    }
}
