/*
 * Numbers the editing tools explicitly: Unknown is zero, nine tools run from Position at 1 to
 * Contrast at 9, and the keyframe tools continue from 10 to 18.
 */
namespace Braveren.TaltaNia
{
    public enum ToolType
    {
        Unknown = 0,
        Position = 1,
        Size = 2,
        Rotate = 3,
        Border = 4,
        Crop = 5,
        Shadow = 6,
        Transparency = 7,
        Brightness = 8,
        Contrast = 9,

        // The keyframe tools of the operator descriptions (009 CXMLOperatorEditorToolDescription).
        e_place_keyframe_tool = 10,
        e_move_keyframe_tool = 11,
        e_remove_keyframe_tool = 12,
        e_make_smooth_tool = 13,
        e_make_linear_tool = 14,
        e_interpolate_left_tool = 15,
        e_interpolate_right_tool = 16,
        e_reset_keyframe_tool = 17,
        e_edit_keyframe_tool = 18,
        /// <summary>
        /// Aliases Unknown, so both names hold zero.
        /// </summary>
        e_unknonwn_tool = Unknown
    }
}
