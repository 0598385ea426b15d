namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Corp is the spelling in use; rename it everywhere or nowhere.
    /// </summary>
    public enum PipEditMode
    {
        None,
        Scale,
        Corp,
        // The picture-in-picture is edited through its effect.
        EffectEdit,
        // The mode a clip of a storyline (not a timeline) reports, and a montage's scale and crop at once.
        BASIC,
        Both,
    }
}
