namespace Braveren.RenroTia.Api.Export
{
    /// <summary>
    /// Explicit values start at 1, so zero is not a valid type.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary("Api", "Export/LocalizableStrings.xaml")]
    public enum BurnImageType
    {
        DataDisk = 1,
        VideoTs = 2,
        Iso = 3,
    }
}
