namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// The validation state of a TimeControl's time; Valid: no error.
    /// </summary>
    public enum TimeControlValidationError
    {
        Valid,
    }
}
