/*
 * Date correction choices: correct time zone, set a specific date and time, or none.
 */
namespace Braveren.RenroTia.EditorComponents.Import.ImportManagement
{
    public enum DateCorrectionType
    {
        CorrectTimeZone,
        SpecificDateTime,
        None
    }
}
