/*
 * Lists the ways scene detection can split material: none, by timestamp, by the video, at
 * intervals, or by hand. The attributes tie each value to a localization converter and the import
 * string dictionary.
 */
namespace Braveren.RenroTia.Api.CyriRel
{
    /// <summary>
    /// Sets information about scene detection
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(LocalizationTools.EnumLocalizationConverter))]
    [LocalizationTools.SetLocalizationDictionary(null, "Import/LocalizableStrings.xaml")]
    public enum SceneDetectMethod
    {
        None,
        Timestamp,
        Video,
        Interval,
        Manual
    }
}
