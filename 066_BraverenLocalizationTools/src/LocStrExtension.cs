/*
 * Resolves a localized string by key for XAML use. When LocDicUri is set, that dictionary is
 * queried directly. Otherwise the assembly name is parsed from the base URI of the XAML being
 * loaded, and the matching loaded assembly supplies its localization dictionary URI. Parsed names
 * sit in a static cache shared by every instance; failures are traced and give null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Markup;
using Braveren.AppFramework;

namespace Braveren.LocalizationTools
{
    [MarkupExtensionReturnType(typeof(string))]
    public class LocStrExtension : MarkupExtension
    {
        // The cache is used to avoid any extra extraction of the assembly name in a uri, so decrease the GC pressure.
        private static Dictionary<string, string> _uri2assemblyNameCache = new Dictionary<string, string>();

        private Uri _locDicUri;

        public LocStrExtension(string locDicKey)
        {
            LocDicKey = locDicKey;
        }

        public string LocDicKey { get; set; }

        public string LocDicUri
        {
            get
            {
                if (_locDicUri == null)
                {
                    return null;
                }
                return _locDicUri.OriginalString;
            }

            set
            {
                // Only relative URIs are accepted; the getter returns the original text, so the
                // string round-trips unchanged.
                _locDicUri = value == null ? null : new Uri(value, UriKind.Relative);
            }
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // ATTENTION! It's looks like a hack, buuuut ....! Localization couldn't work without this 'ifs'.
            if (!string.IsNullOrEmpty(LocDicUri))
            {
                return LocalizationHelper.GetString(LocDicKey, _locDicUri);
            }

            var ctx = (IUriContext)serviceProvider.GetService(typeof(IUriContext));
            var resourceUri = ctx.BaseUri;
            // For a base URI whose local path is /MyLib;component/View.xaml, GetAssemblyNameByUri
            // yields MyLib.
            var assemblyName = GetAssemblyNameByUri(resourceUri.LocalPath);

            if (assemblyName == null)
            {
                var msg = "Localization: Cannot extract assembly name from uri: " + resourceUri.LocalPath;
                DebugLog.Trace(912u, 0u, msg);
                return null;
            }

            // Only assemblies already loaded in the current AppDomain are searched, and the first
            // one whose simple name matches is used.
            Assembly assembly = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == assemblyName);
            if (assembly == null)
            {
                var msg = "Localization: Cannot get assembly object by assembly's name: " + assemblyName;
                DebugLog.Trace(912u, 0u, msg);
                return null;
            }
            return LocalizationHelper.GetString(LocDicKey, LocalizationHelper.GetLocalizationDictionaryUri(assembly));
        }

        /// <summary>
        /// Takes the text between the leading slash and the first semicolon: in
        /// "/MyLib;component/View.xaml" the ';' is at index 6, so Substring(1, 5) gives "MyLib".
        /// Paths with no leading slash, no semicolon or an empty name return null and are not
        /// cached, so they are parsed again on each call.
        /// </summary>
        private static string GetAssemblyNameByUri(string uri)
        {
            string assemblyName;
            if (_uri2assemblyNameCache.TryGetValue(uri, out assemblyName))
            {
                return assemblyName;
            }

            if (string.IsNullOrEmpty(uri) || uri[0] != '/')
            {
                return null;
            }
            int assemblyNameEnd = uri.IndexOf(";");
            if (assemblyNameEnd <= 1)
            {
                return null;
            }
            assemblyName = uri.Substring(1, assemblyNameEnd - 1);

            _uri2assemblyNameCache.Add(uri, assemblyName);
            return assemblyName;
        }
    }
}
