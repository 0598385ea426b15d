namespace Braveren.RenroTia.Api.Import.DeviceManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    public enum ItemActions
    {
        /// <summary>
        /// Values start at 1, so zero is not an action.
        /// </summary>
        COPY = 1,

        LINK = 2,
    }
}
