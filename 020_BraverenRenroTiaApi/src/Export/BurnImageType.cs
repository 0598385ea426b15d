namespace Braveren.RenroTia.Api.Export
{
    /// <summary>
    /// Explicit values start at 1; zero, EmptyImage, is no kind chosen yet.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary("Api", "Export/LocalizableStrings.xaml")]
    public enum BurnImageType
    {
        EmptyImage = 0,
        DataDisk = 1,
        VideoTs = 2,
        Iso = 3,
    }
}
