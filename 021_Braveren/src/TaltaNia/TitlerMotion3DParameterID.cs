/*
 * Numbers a titler's 3D motion parameters in blocks with gaps: six common ones run 0 to 5, Bezier
 * ones start at 21 and 31, Spiral ones at 51 and 61.
 */
namespace Braveren.TaltaNia
{
    public enum TitlerMotion3DParameterID
    {
        TitlerMotion3DParameterID_FadeIn,
        TitlerMotion3DParameterID_FadeOut,
        TitlerMotion3DParameterID_PathType,
        TitlerMotion3DParameterID_INOROUT,
        TitlerMotion3DParameterID_InitialHeight,
        TitlerMotion3DParameterID_FinalHeight,
        /// <summary>
        /// Jumps to 21, so no member takes 6 through 20; this block runs 21 to 26.
        /// </summary>
        TitlerMotion3DParameterID_Bezier_SCurveStyle = 21,
        TitlerMotion3DParameterID_Bezier_Length,
        TitlerMotion3DParameterID_Bezier_Scale,
        TitlerMotion3DParameterID_Bezier_ControlPointX,
        TitlerMotion3DParameterID_Bezier_ControlPointY,
        TitlerMotion3DParameterID_Bezier_ControlPointZ,
        /// <summary>
        /// Restarts at 31, leaving 27 to 30 empty; this block runs 31 to 36.
        /// </summary>
        TitlerMotion3DParameterID_Bezier_PositionX = 31,
        TitlerMotion3DParameterID_Bezier_PositionY,
        TitlerMotion3DParameterID_Bezier_PositionZ,
        TitlerMotion3DParameterID_Bezier_Swivel,
        TitlerMotion3DParameterID_Bezier_Tilt,
        TitlerMotion3DParameterID_Bezier_Rotate,
        /// <summary>
        /// Restarts at 51; these three take 51 to 53.
        /// </summary>
        TitlerMotion3DParameterID_Spiral_SpiralStyle = 51,
        TitlerMotion3DParameterID_Spiral_Turns,
        TitlerMotion3DParameterID_Spiral_Scale,
        /// <summary>
        /// Restarts at 61; this block runs 61 to 66.
        /// </summary>
        TitlerMotion3DParameterID_Spiral_PositionX = 61,
        TitlerMotion3DParameterID_Spiral_PositionY,
        TitlerMotion3DParameterID_Spiral_PositionZ,
        TitlerMotion3DParameterID_Spiral_Swivel,
        TitlerMotion3DParameterID_Spiral_Tilt,
        TitlerMotion3DParameterID_Spiral_Rotate
    }
}
