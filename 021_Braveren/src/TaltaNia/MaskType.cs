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

        Obj,
        // The mask of an audio source.
        Audio,
        // The mask kinds of the mask editor: an effect's mask, a video mask, a text colour mask,
        // an image-based mask, a custom one, a stereoscopic one and a 3D one.
        Effect,
        Video,
        TextColor,
        IBMask,
        CustomER,
        Stereoscopic,
        Type3D
    }
}
