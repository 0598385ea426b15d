using System.Windows;
using Braveren.TaltaNia;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Zoom presets in list order, with fit first as 0; the percentages come from the names.
    /// </summary>
    public enum FitZoomEnum
    {
        /// <summary>
        /// fit window
        /// </summary>
        fit = 0,

        /// <summary>
        /// %10
        /// </summary>
        persent_10,

        /// <summary>
        ///  %25
        /// </summary>
        persent_25,

        /// <summary>
        ///  %50
        /// </summary>
        persent_50,

        /// <summary>
        ///  %75
        /// </summary>
        persent_75,

        /// <summary>
        /// %100
        /// </summary>
        persent_100,

        /// <summary>
        /// %200
        /// </summary>
        persent_200,

        /// <summary>
        /// %400
        /// </summary>
        persent_400
    }

    /// <summary>
    /// MortionTrackPath's generate mode
    /// </summary>
    public enum MotionTrackParaseMode
    {
        /// <summary>
        /// None is the default value, 0.
        /// </summary>
        None,

        Backward,

        BackwareStep,

        Both,

        ForwardStep,

        Forward
    }

    /// <summary>
    /// Montage template edit mode
    /// </summary>
    public enum MontageTemplateEditMode
    {
        /// <summary>
        /// graph edit mode
        /// </summary>
        SplitGraphEditMode,

        /// <summary>
        /// clip property edit mode
        /// </summary>
        ClipPropertyEditMode,

        None,

        AllVideo
    }

    /// <summary>
    /// alignment type
    /// </summary>
    public enum AlignType
    {
        /// <summary>
        /// NoneAlign is the default value, 0.
        /// </summary>
        NoneAlign,

        VerticalAlign,

        HorizontalAlign,

        VerticalHorizontalAlign,

        CenterAlign,

        LineRotateAngleAlign
    }

    public enum AlignLineBrushType
    {
        SplitGraph,

        PreviewContent
    }

    /// <summary>
    /// tracking point
    /// </summary>
    public struct TrackPoint
    {
        public float x;
        public float y;
    }
}
