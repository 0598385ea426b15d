/*
 * Ways to choose the subfolder imported files go into: none, custom, today, shot date, this month,
 * the default, or a date in one of several orders. The enum is Serializable, with implicit values
 * from 0 to 9.
 */
namespace Braveren.RenroTia.Api.Import.ImportManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    [System.Serializable]
    public enum SubfolderType
    {
        NoSubfolder,

        Custom,
        
        Today,
        
        Shotdate,
        
        ThisMonth,

        Default,

        DailyHD,

        DateDDMMYYYY,

        DateMMDDYYYY,

        DateMMYYYY
    }
}
