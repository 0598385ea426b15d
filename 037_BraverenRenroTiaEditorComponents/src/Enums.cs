/*
 * Enumerations shared by the movie editor components for tabs, rulers, zoom steps, asset kinds,
 * render modes and graph handles. Most start at zero; CurMaskTabType uses -1 for None.
 */
using System;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    internal enum AxisType
    {
        Number = 0,
        Time = 1,
    }

    public enum CorrectionButtonType
    {
        None = 0,
        Video = 1,
        Audio = 2,
        Picture = 3,
    }

    /// <summary>
    /// None is -1, so Create is the value 0 here, not None.
    /// </summary>
    public enum CurMaskTabType
    {
        None = -1,
        Create = 0,
        MaskType = 1,
        Shape = 2,
        Effect = 3,
        Content = 4,
    }

    public enum CurTabType
    {
        None = 0,
        Library = 1,
        Editor = 2,
        Mask = 3,
        Title = 4,
    }

    public enum DragRuler
    {
        None = 0,
        Horizontal = 1,
        Vertical = 2,
        Both = 3,
    }

    public enum DropDownAssetType
    {
        Media = 0,
        Effect = 1,
        TitleMotion = 2,
        TitleLooksPreset = 3,
        Title = 4,
    }

    public enum EditActionErrorTypes
    {
        LockedTrackError = 0,
    }

    /// <summary>
    /// Fit comes first at 0, then fixed zoom steps in rising order from 10 to 400 percent.
    /// </summary>
    public enum FitZoomEnum
    {
        fit = 0,
        persent_10 = 1,
        persent_25 = 2,
        persent_50 = 3,
        persent_75 = 4,
        persent_100 = 5,
        persent_200 = 6,
        persent_400 = 7,
    }

    /// <summary>
    /// A flags type: RenderBlockingAndFullControl is 1 | 2, so a test for either flag on it
    /// succeeds.
    /// </summary>
    [Flags]
    public enum GenericPanelRenderLogic
    {
        RenderBlocking = 1,
        FullControl = 2,
        RenderBlockingAndFullControl = 3,
        /// <summary>
        /// The panel shows clip controls of its own (full control), so it reuses them.
        /// </summary>
        ReuseChildrenCores = FullControl,
    }

    /// <summary>
    /// Handle ids for a shape on a graph: four corners clockwise from top left, then a rotate
    /// handle and a middle handle.
    /// </summary>
    public enum GraphHandleNumber
    {
        None = 0,
        Graph_TopLeft = 1,
        Graph_TopRight = 2,
        Graph_BottomRight = 3,
        Graph_BottomLeft = 4,
        Graph_Rotate = 5,
        Graph_Middle = 6,
    }
}
