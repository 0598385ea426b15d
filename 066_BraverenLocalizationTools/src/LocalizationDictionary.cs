/*
 * Wraps a WPF ResourceDictionary loaded from one URI and reads LocalizableString entries from it
 * by key. ContainsString is true only when the key exists and its value is a LocalizableString;
 * GetString depends on that check and throws KeyNotFoundException, naming the URI and key, when it
 * fails.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using Braveren.AppFramework;

namespace Braveren.LocalizationTools
{
    internal class LocalizationDictionary
    {
        private readonly ResourceDictionary _resourceDictionary;
        private readonly Uri _dictionaryUri;

        public LocalizationDictionary(Uri dictionaryUri)
        {
            _dictionaryUri = dictionaryUri;
            // Setting Source loads the dictionary right away, so a missing or malformed resource
            // makes the constructor throw.
            _resourceDictionary = new ResourceDictionary {Source = _dictionaryUri};
        }

        /// <summary>
        /// Check is the specified localization string exists in dictionary.
        /// </summary>
        public bool ContainsString(string key)
        {
            if (!_resourceDictionary.Contains(key))
            {
                return false;
            }
            if (!(_resourceDictionary[key] is LocalizableString))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Get content of the specified localization string. 
        /// </summary>
        public string GetString(string key)
        {
            if(!ContainsString(key))
            {
                throw new KeyNotFoundException(string.Format("No such string in localization dictionary ({0}) with key '{1}'", _dictionaryUri, key));
            }
            LocalizableString locString = (LocalizableString) _resourceDictionary[key];
            return locString.Content;
        }
    }
}
