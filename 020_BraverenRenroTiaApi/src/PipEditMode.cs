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
    }
}
