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
        ThreeOrFourPoints
    }
}
