/*
 * Choices for the prefix put on the names of imported files. The enum is Serializable, so values
 * are stored as their numbers.
 */
namespace Braveren.RenroTia.Api.Import.ImportManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    [System.Serializable]
    public enum FilePrefixType
    {
        /// <summary>
        /// Values are implicit, 0 to 4 in declaration order; ContinuousNumber is 0, the default.
        /// </summary>
        ContinuousNumber,

        Shotdate,

        TimeOfDay,

        None,

        Date
    }

}
