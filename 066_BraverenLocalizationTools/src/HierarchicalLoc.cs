using System;
using System.Windows.Markup;
using Braveren.AppFramework;

namespace Braveren.LocalizationTools
{
    /// <summary>
    /// A text of the program's string table named by a hierarchical key "Prefix/Name": the name is
    /// translated under the prefix. Resolves once at XAML load time; without a translator the key
    /// itself is shown.
    /// </summary>
    [MarkupExtensionReturnType(typeof(string))]
    public class HierarchicalLoc : MarkupExtension
    {
        public HierarchicalLoc()
        {
        }

        public HierarchicalLoc(string key)
        {
            Key = key;
        }

        public string Key { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IStringTranslator translator = PublicInterface.Get<IStringTranslator>();
            if (translator == null || string.IsNullOrEmpty(Key))
            {
                return Key;
            }
            int separator = Key.LastIndexOf('/');
            if (separator < 0)
            {
                return translator.Translate(Key);
            }
            return translator.Translate(Key.Substring(separator + 1), Key.Substring(0, separator));
        }
    }
}
