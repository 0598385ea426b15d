using System;
using System.Reflection;

namespace Braveren.LocalizationTools
{

    /// <summary>
    /// Set default URI of localization dictionary for assembly or class.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum, AllowMultiple = false, Inherited = false)]
    public class SetLocalizationDictionaryAttribute : Attribute
    {
        /// <summary>
        /// Exactly one form is set: either _uri, or the assembly name and path pair, depending on
        /// which constructor ran.
        /// </summary>
        private readonly Uri _uri;
        private readonly string _assemblyName;
        private readonly string _localizationDictionaryPath;

        /// <summary>
        /// Creates an instance used on the assembly with localization dictionary
        /// </summary>
        /// <param name="relativeUriString">Relative URI to localization dictionary inside same assembly.</param>
        public SetLocalizationDictionaryAttribute(string relativeUriString)
        {
            // This value is returned as-is by GetUri, so a path relative to the same assembly has
            // no assembly prefix added.
            _uri = new Uri(relativeUriString, UriKind.RelativeOrAbsolute);
        }


        /// <summary>
        /// Creates an instance used on the class which localization is stored in other assembly. 
        /// </summary>
        /// <param name="assemblyName">Assembly name.</param>
        /// <param name="localizationDictionaryPath">Path to localization dictionary to be used in library.</param>
        public SetLocalizationDictionaryAttribute(string assemblyName, string localizationDictionaryPath)
        {
            _assemblyName = assemblyName;
            _localizationDictionaryPath = localizationDictionaryPath;
        }

        /// <summary>
        /// Get URI to localization dictionary.
        /// </summary>
        public Uri GetUri(Assembly assembly)
        {
            if (Uri != null)
            {
                return Uri;
            }
            // Null parts fall back to the given assembly and the default dictionary name, e.g.
            // ("Other", null) gives "Other;component/LocalizationDictionary.xaml".
            return LocalizationHelper.GenerateUri(AssemblyName ?? assembly.GetName().Name, LocalizationDictionaryPath ?? LocalizationHelper.DefaultLocalizationDictionaryName);
        }

        /// <summary>
        /// Gets the relative URI string.
        /// </summary>
        public Uri Uri
        {
            get { return _uri; }
        }

        /// <summary>
        /// Gets the assembly name.
        /// </summary>
        public string AssemblyName
        {
            get { return _assemblyName; }
        }

        /// <summary>
        /// Gets the localization dictionary path.
        /// </summary>
        public string LocalizationDictionaryPath
        {
            get { return _localizationDictionaryPath; }
        }
    }
}
