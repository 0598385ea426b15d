namespace Braveren.TaltaNia
{
    /// <summary>
    /// Values below Handle_None describe hover over objects; Handle_ values are transform handles.
    /// </summary>
    public enum MouseFeedbackTypes : int
    {
        None,
        Object,
        Multiple,

        Handle_None,
        Handle_Move,
        Handle_Rotate,
        /// <summary>
        /// Suffixes name a handle position: L, C or R horizontally, then B, C or T vertically.
        /// </summary>
        Handle_ScaleLB,
        Handle_ScaleCB,
        Handle_ScaleRB,
        Handle_ScaleRC,
        Handle_ScaleRT,
        Handle_ScaleCT,
        Handle_ScaleLT,
        Handle_ScaleLC,
        Handle_ScaleCC,
        Handle_MovePivot,
        Handle_Shear,
        Input,
        // Over text that a click makes bold (hand cursor), and where a drag creates a box (cross cursor).
        Bold,
        CreateBox,
        // Over text where the pointer places the caret, over a text layer's centre handle, and
        // over the bottom one of a shape's inner handles.
        CB_FEEDBACK_TEXT_POINTER,
        TextLayerCenterHandle,
        InnerHandleBottom,
        // The other inner handles of a shape, and its reference handle.
        InnerHandleBottomLeft,
        InnerHandleBottomRight,
        InnerHandleLeft,
        InnerHandleRight,
        ReferenceHandle,
        // A shape's top and bottom handles, and the curve cursors to its left and right.
        eCursorShapeHandleTop,
        eCursorShapeHandleBottom,
        eCursorShapeCurveLeft,
        eCursorShapeCurveRight
    }
}
