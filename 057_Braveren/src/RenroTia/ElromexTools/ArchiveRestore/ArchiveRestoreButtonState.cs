/*
 * Three button states, whose text conversion goes through EnumLocalizationConverter as the
 * TypeConverter attribute declares.
 */
using Braveren.LocalizationTools;
using System.ComponentModel;

namespace Braveren.RenroTia.ElromexTools.ArchiveRestore
{
    [TypeConverter(typeof(EnumLocalizationConverter))]
    [SetLocalizationDictionary("X_ElromexTools", "LocalizableStrings.xaml")]
    public enum ArchiveRestoreButtonState
    {
        Start,
        Ok,
        Cancel
    }
}
