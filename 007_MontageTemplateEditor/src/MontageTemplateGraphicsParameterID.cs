namespace MontageTemplateEditor
{
    /// <summary>
    /// Parameter IDs of the clip's property effect that the crop frame keys: the position ones are
    /// the property effect's own (1, 2 and 41), the crop edges follow its last parameter.
    /// </summary>
    public enum MontageTemplateGraphicsParameterID
    {
        POSITION_X = 1,

        POSITION_Y = 2,

        POSITION_Z = 41,

        CROP_LEFT = 7,

        CROP_TOP = 8,

        CROP_RIGHT = 9,

        CROP_BOTTOM = 10
    }
}
