using Braveren.LocalizationTools;
using Xunit;

namespace Tests.AppFramework
{
    public class LocalizationTests
    {
        [SetLocalizationDictionary("OtherAssembly", null)]
        private enum Localized
        {
            One,
        }

        private enum Plain
        {
            One,
        }

        [Fact]
        public void DictionaryIsFoundByTheTypeRules()
        {
            // A type's own attribute names another assembly and keeps the default dictionary name;
            // a type without one uses its assembly's dictionary.
            Assert.Equal("OtherAssembly;component/LocalizationDictionary.xaml",
                LocalizationHelper.GetLocalizationDictionaryUri(typeof(Localized)).OriginalString);
            Assert.Equal(typeof(Plain).Assembly.GetName().Name + ";component/LocalizationDictionary.xaml",
                LocalizationHelper.GetLocalizationDictionaryUri(typeof(Plain)).OriginalString);
        }
    }
}
