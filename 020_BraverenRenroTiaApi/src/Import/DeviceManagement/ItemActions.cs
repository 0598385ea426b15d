/*
 * Import actions for an item, localized through the import string dictionary. The values are
 * distinct powers of two from 1 to 0x100, so they can be combined bitwise.
 */
namespace Braveren.RenroTia.Api.Import.DeviceManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    public enum ItemActions
    {
        COPY = 1,

        LINK = 2,

        Import = 0x4,
        Delete = 0x8,
        MediaCreation = 0x10,
        IgnoreDuplicate = 0x20,
        Animate = 0x40,
        Bin = 0x80,
        Log = 0x100,
    }
}
