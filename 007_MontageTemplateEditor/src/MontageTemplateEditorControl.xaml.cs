using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using System.Collections.Generic;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using Braveren.AppFramework;
using System.Windows.Media.Media3D;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Calls the editor control makes on its drawing canvas: redraw, size queries and change
    /// notifications.
    /// </summary>
    internal interface IMontageTemplateClipEditCanvas
    {
        /// <summary>
        /// Refresh drawing shapes' control point
        /// </summary>
        void RefreshDrawing();

        /// <summary>                  
        /// Get the width and height of drawing canvas
        /// </summary>
        void GetCanvasWidthAndHeight(ref double width, ref double height);

        /// <summary>                  
        /// Get the width and height of PreviewContentRect
        /// </summary>
        void GetPreviewContentRectWidthAndHeight(ref double previewContentRectWidth, ref double previewContentRectHeight);

        /// <summary>                  
        /// Notify Inspector kind of Effect Switch changed
        /// </summary>
        /// <param name="uTrackIndex">uTrackIndex</param>
        /// <param name="uClipIndex">uClipIndex</param>
        void NotifyClipPropertyChanged(uint uTrackIndex, uint uClipIndex, OperatorInterpolationAction[] actions, bool commit);

        /// <summary>
        /// Notify the motion track path changed
        /// </summary>
        /// <param name="uTrackIndex">uTrackIndex</param>
        /// <param name="motionPath">motionPath</param>
        void NotifyMotionTrackPatchChanged(uint uTrackIndex, List<Point> motionPath);

        MontageTemplateEditMode MontageTemplateEditModeValue { get; set; }

        void NotifyResetMotionTrackToolEnable();
    }

    /// <summary>
    /// Extra rotations on top of the in-plane RotateAngle, which shapes pass to the 3D draw.
    /// </summary>
    interface IMontageTemplateGraphicsThreeD
    {
        /// <summary>
        /// rotate around vertical axis
        /// </summary>
        double SwivelAngle
        {
            get;
            set;
        }

        /// <summary>
        /// rotate around horizontal axis
        /// </summary>
        double TiltAngle
        {
            get;
            set;
        }

    }
}
