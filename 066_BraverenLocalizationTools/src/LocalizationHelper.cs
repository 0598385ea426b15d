using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Braveren.LocalizationTools
{
    /// <summary>
    /// Helper methods for localization.
    /// 
    /// The class will load dictionary one time for given URI and return results from them
    /// Later requests will be answered by that dictionaries, that means that changes in resource
    /// files will not be reflected unless you will restart application
    /// </summary>
    public static class LocalizationHelper
    {
        /// <summary>
        /// The name of default localization dictionary.
        /// </summary>
        public const string DefaultLocalizationDictionaryName = "LocalizationDictionary.xaml";

        /// <summary>
        /// Check is the specified localization string exists in default localization dictionary.
        /// </summary>
        /// <param name="key">Key of specified string.</param>
        public static bool ContainsString(string key)
        {
            // GetCallingAssembly must run here, in the public overload, so it sees the caller's
            // assembly and not this library; moving it into a shared helper would make every
            // lookup resolve this library's own dictionary.
            return ContainsString(key, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Check is the specified localization string exists in localization dictionary.
        /// </summary>
        /// <param name="key">Key of specified string.</param>
        /// <param name="assembly">Assembly with localization dictionary.</param>
        public static bool ContainsString(string key, Assembly assembly)
        {
            // The attribute lookup runs on every call, but the resulting URI keys the dictionary
            // cache, so the dictionary itself loads only once.
            return ContainsString(key, GetLocalizationDictionaryUri(assembly));
        }

        /// <summary>
        /// Check is the specified localization string exists in localization dictionary.
        /// </summary>
        /// <param name="key">Key of specified string.</param>
        /// <param name="localizationDictionaryUri">URI to localization dictionary.</param>
        public static bool ContainsString(string key, Uri localizationDictionaryUri)
        {
            // GetDictionary never returns null in the shown code, so this check only guards
            // against that changing.
            LocalizationDictionary dictionary = GetDictionary(localizationDictionaryUri);
            if (dictionary == null)
            {
                return false;
            }
            return dictionary.ContainsString(key);
        }

        /// <summary>
        /// Get localized string using default localization dictionary.
        /// </summary>
        /// <param name="key">Key of specified string.</param>
        public static string GetString(string key)
        {
            // Same rule as ContainsString(string): the calling assembly is captured here, one
            // frame above the library.
            return GetString(key, Assembly.GetCallingAssembly());
        }

        /// <summary>
        /// Get localized string.
        /// </summary>
        /// <param name="key">Key of specified string.</param>
        /// <param name="assembly">Assembly with localization dictionary.</param>
        public static string GetString(string key, Assembly assembly)
        {
            return GetString(key, GetLocalizationDictionaryUri(assembly));
        }

        /// <summary>
        /// Get localized string.
        /// </summary>
        /// <param name="key">Key of specified string.</param>
        /// <param name="localizationDictionaryUri">URI to localization dictionary.</param>
        public static string GetString(string key, Uri localizationDictionaryUri)
        {
            LocalizationDictionary dictionary = GetDictionary(localizationDictionaryUri);
            // Keys that are missing, or that map to something other than a LocalizableString, both
            // fall through to returning the key unchanged.
            if (dictionary != null && dictionary.ContainsString(key))
            {
                return dictionary.GetString(key);
            }
            //Simple fallback to original (even if localized) key.
            return key;
        }

        /// <summary>
        /// Gets the localized string representation using new <see cref="System.ComponentModel.TypeConverter"/>-derived converter.
        /// </summary>
        public static string GetStringForValue(object value)
        {
            if (value == null)
            {
                // TypeDescriptor needs a runtime type, so null cannot be converted.
                throw new ArgumentNullException("value");
            }
            TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
            return converter.ConvertToString(value);
        }

        /// <summary>
        /// Generates uri to localization dictionary.
        /// </summary>
        public static Uri GenerateUri(string assemblyName, string dictionaryName)
        {
            // Produces a pack-style relative reference, e.g. "MyLib" and
            // "LocalizationDictionary.xaml" give "MyLib;component/LocalizationDictionary.xaml".
            return new Uri(assemblyName + ";component/" + dictionaryName, UriKind.RelativeOrAbsolute);
        }

        /// <summary>
        /// Loads on first use and caches by URI; a failed load throws from the ResourceDictionary
        /// and nothing is cached, so the next call retries. Access is unsynchronized, so concurrent
        /// first calls for one URI can make Add throw on a duplicate key.
        /// </summary>
        private static LocalizationDictionary GetDictionary(Uri uri)
        {
            LocalizationDictionary dictionary;
            // Two URIs that name the same resource with different text are separate keys and load
            // the dictionary twice.
            if (_dictionaries.ContainsKey(uri))
            {
                dictionary = _dictionaries[uri];
            }
            else
            {
                dictionary = new LocalizationDictionary(uri);
                _dictionaries.Add(uri, dictionary);
            }
            return dictionary;
        }

        /// <summary>
        /// Empty all dictionaries from memory.
        /// </summary>
        public static void ClearCache()
        {
            // Later lookups reload from resources; this does not refresh text already placed in
            // bound UI.
            _dictionaries.Clear();
        }

        private static readonly Dictionary<Uri, LocalizationDictionary> _dictionaries = new Dictionary<Uri, LocalizationDictionary>();

        /// <summary>
        /// Gets URI to localized dictionary for given assembly using default rules:
        /// 1. When <see cref="SetLocalizationDictionaryAttribute" /> is set, use it's assembly and localization dictionary path;
        /// 2. When <see cref="SetLocalizationDictionaryAttribute" /> is not set, use <paramref name="assembly"/> and <see cref="DefaultLocalizationDictionaryName"/>.
        /// </summary>
        public static Uri GetLocalizationDictionaryUri(Assembly assembly)
        {
            // Inherited is false on the attribute, and only the first match is used.
            var attribute = assembly.GetCustomAttributes(typeof(SetLocalizationDictionaryAttribute), false).FirstOrDefault() as SetLocalizationDictionaryAttribute;
            if (attribute != null)
            {
                return attribute.GetUri(assembly);
            }
            //Apply default behaviour.
            return GenerateUri(assembly.GetName().Name, DefaultLocalizationDictionaryName);
        }

        /// <summary>
        /// Gets URI to localized dictionary for given assembly using default rules:
        /// 1. When <see cref="SetLocalizationDictionaryAttribute" /> is set on type, drive it's settings to URI on <paramref name="type"/> assembly.
        /// 2. When <see cref="SetLocalizationDictionaryAttribute" /> is set on <paramref name="type"/> assembly, use it's settings and <paramref name="type"/>'s assembly.
        /// 3. Otherwise use <paramref name="type"/>'s assembly and <see cref="DefaultLocalizationDictionaryName"/>.
        /// </summary>
        public static Uri GetLocalizationDictionaryUri(Type type)
        {
            var attribute = type.GetCustomAttributes(typeof(SetLocalizationDictionaryAttribute), false).FirstOrDefault() as SetLocalizationDictionaryAttribute;
            if (attribute != null)
            {
                // A type-level attribute without its own assembly name resolves against the type's
                // assembly, not the caller's.
                return attribute.GetUri(type.Assembly);
            }
            // Falls back to assembly-level rules, including the assembly attribute if it is
            // present.
            return GetLocalizationDictionaryUri(type.Assembly);
        }
    }
}
