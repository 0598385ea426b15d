using System.Collections.Generic;
using System.Windows;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Region of interest detector with results normalized to a unit frame.
    /// </summary>
    public interface IImageROIDetector: IContentAnalyzer
    {
        /// <summary>
        /// Type of ROI detection to perform
        /// </summary>
        ROIDetectionType ROIType { get; set; }

        /// <summary>
        /// Time interval between detection, only used on time range detection.
        /// </summary>
        MTime TimeInterval { get; set; }

        /// <summary>
        /// Image frame aspect ratio,which is defined as width/height.
        /// The image range is normalized with frame aspect ratio. More information:http://en.wikipedia.org/wiki/Display_aspect_ratio 
        /// </summary>
        double FrameAspect { get; set; }

        /// <summary>
        /// Range rectangle list, coordinates of all rectangles are normalized to range [0,1], 
        /// so the actual unnormalized rectangle should be calculate as follow:
        /// x' = x * width
        /// y' = y * height
        /// width' = width  * source width
        /// height' = height  * source height
        /// The content valid range frame should be calculate respect to FrameAspect.
        /// </summary>
        IList<Rect> ROIList { get; }
    }
}
