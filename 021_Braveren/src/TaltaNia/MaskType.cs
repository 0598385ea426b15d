namespace Braveren.TaltaNia
{
    /// <summary>
    /// Mask kinds; None is zero so the default value means no mask.
    /// </summary>
    public enum MaskType
    {
        None = 0,

        Mask,

        Panel,

        Obj
    }
}
