/*
 * Whether an item is imported as an animation, not as one, or as a speed ramp. YES is 0, the
 * default.
 */
namespace Braveren.RenroTia.Api.Import.ImportManagement
{
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    [System.Serializable]
    public enum ImportAsAnimationMode
    {
        YES = 0,
        NO = 1,
        SpeedRamp = 2
    }
}
