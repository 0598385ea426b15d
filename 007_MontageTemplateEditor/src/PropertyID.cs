/*
 * Lists the property IDs used by the property editor, each with a numeric value and a string name
 * from its StringValue attribute. The values are given explicitly, so the order of the members
 * does not decide their numbers.
 */
namespace MontageTemplateEditor
{
    /// <summary>
    /// IAPropertyEditor's property ID
    /// </summary>
    public enum PropertyID
    {
        [StringValue("PositionH")]
        PositionH = 1,

        [StringValue("PositionV")]
        PositionV = 2,

        /// <summary>
        /// PositionZ has 41, out of sequence with its neighbours; since every value is explicit,
        /// moving or adding members keeps the existing numbers.
        /// </summary>
        [StringValue("PositionZ")]
        PositionZ = 41,

        [StringValue("SizeH")]
        SizeH = 3,

        [StringValue("SizeV")]
        SizeV = 4,

        [StringValue("RotateAngle")]
        RotateAngle = 5,

        [StringValue("BorderWidth")]
        BorderWidth = 6,

        [StringValue("BorderColor")]
        BorderColor = 7,

        [StringValue("ApplytoAll")]
        ApplytoAll = 8,

        [StringValue("SwivelAngle")]
        SwivelAngle = 9,

        [StringValue("TiltAngle")]
        TiltAngle = 10,

        [StringValue("OpacityValue")]
        OpacityValue = 11,

        [StringValue("LinkOpacity")]
        LinkOpacity = 12,

        [StringValue("LinkWithSplitShape_Position")]
        LinkWithSplitShape_Position = 13,

        [StringValue("LinkWithSplitShape_Size")]
        LinkWithSplitShape_Size = 14,

        [StringValue("LinkWithSplitShape_Rotation")]
        LinkWithSplitShape_Rotation = 15,

        /// <summary>
        /// AspectRatio holds 16, the highest of the sequential values 1 to 16.
        /// </summary>
        [StringValue("AspectRatio")]
        AspectRatio = 16
    }
}
