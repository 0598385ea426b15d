namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Undefined is zero and marks that no mode has been chosen.
    /// </summary>
    public enum SmartButtonModes
    {
        Undefined, 
        SmartEditing, 
        Insert, 
        Overwrite, 
        Replace, 
        ThreeOrFourPoints,
        // The trim modes of the smart button; Disabled is never stored (setting it keeps the mode).
        TrimIn,
        TrimOut,
        Specific,
        Start,
        Disabled,
        // The smart button is hidden.
        Hide
    }
}
