/*
 * Rotates 2D points, projects a 2D point through a perspective 3D rotation, and tests split-graph
 * corners against the frame. RotateVector and RotatePoint take radians and write through output
 * pointers; Point_3DRotate takes degrees and canvas pixels and returns pixels.
 */
using System;

class SplitGraphImpl {
    private double _width;
    private double _height;

    public SplitGraphImpl(double width, double height) {
        _width = width;
        _height = height;
    }

    /// <summary>
    /// The standard rotation matrix: (1, 0) turned by π/2 gives about (0, 1).
    /// </summary>
    public static unsafe void RotateVector(double x, double y, double angle, double* ox, double* oy) {
        var cos = Math.Cos(angle);
        var sin = Math.Sin(angle);
        *ox = (cos * (x) - sin * (y));
        *oy = (sin * (x) + cos * (y));
    }
    /// <summary>
    /// Shifts the point so the center is the origin, rotates, then shifts back: (2, 1) about (1, 1)
    /// by π gives about (0, 1).
    /// </summary>
    public static unsafe void RotatePoint(double pointX, double pointY, double centerX, double centerY, double angle, double* ox, double* oy) {
        var sin = 0d;
        var cos = 0d;

        var x = (pointX - centerX);
        var y = (pointY - centerY);
        cos = Math.Cos(angle);
        sin = Math.Sin(angle);
        *ox = (cos * (x) - sin * (y) + centerX);
        *oy = (sin * (x) + cos * (y) + centerY);
    }
    private unsafe void Point_3DRotate(double inX, double inY, double rotateAngle, double swivelAngle, double tiltAngle, double centerPointX, double centerPointY, double canvasWidth, double canvasHeight, double* outX, double* outY) {
        var tmp_x_cos = 0d;
        var tmp_x_sin = 0d;
        var d3DRotateAngle = 0d;
        var dHorizontalOutput3DRatio = 0d;
        var dVerticalOutput3DRatio = 0d;
        var d_axisQA = 0d;

        // The scaled space is 2·tan(20°)·100 ≈ 72.8 units tall, the height a 40° vertical field of
        // view spans at distance 100, which is the camera distance later subtracted into depth.
        var angle_to_tan = Math.Tan(Math.PI / 180 * 20) * 2;
        d_axisQA = angle_to_tan * 100;
        dHorizontalOutput3DRatio = canvasWidth / canvasHeight * d_axisQA;
        dVerticalOutput3DRatio = d_axisQA;

        centerPointX = centerPointX / canvasWidth * dHorizontalOutput3DRatio;
        centerPointY = centerPointY / canvasHeight * dVerticalOutput3DRatio;

        var x = (inX / canvasWidth * dHorizontalOutput3DRatio) - centerPointX;
        var y = (inY / canvasHeight * dVerticalOutput3DRatio) - centerPointY;

        rotateAngle = (rotateAngle / 180) * Math.PI;
        swivelAngle = (swivelAngle / 180) * Math.PI;
        tiltAngle = (tiltAngle / 180) * Math.PI;

        // Undoes the rotation first so swivel and tilt act in the shape's unrotated axes;
        // rotateAngle is applied again just before the perspective divide.
        d3DRotateAngle = -rotateAngle;
        
        tmp_x_cos = Math.Cos(d3DRotateAngle);
        tmp_x_sin = Math.Sin(d3DRotateAngle);

        var rx = tmp_x_cos * x - tmp_x_sin * y;
        var ry = tmp_x_sin * x + tmp_x_cos * y;

        var sinB = Math.Sin(swivelAngle);
        var cosB = Math.Cos(swivelAngle);

        var dz = sinB * rx + cosB * 0;
        var a = cosB * rx - sinB * 0;

        var sinC = Math.Sin(tiltAngle);
        var cosC = Math.Cos(tiltAngle);

        var b1 = cosC * ry - sinC * dz;
        var depth = sinC * ry + cosC * dz - 100;

        var sinA  = Math.Sin(rotateAngle);
        var cosA = Math.Cos(rotateAngle);

        *outX = centerPointX - (cosA * a - sinA * b1) / depth * 100;
        *outY = centerPointY - (sinA * a + cosA * b1) / depth * 100;

        // rate equals canvasHeight / 72.8 and turns scaled units back into pixels; with all angles
        // zero, depth is -100, outX before scaling is centerPointX + x, and the result is inX
        // again.
        var rate = canvasWidth / dHorizontalOutput3DRatio;
        *outX = *outX * rate;
        *outY = *outY * rate;
    }

    /// <summary>
    /// A shape is extern when one of its corners lies off the frame; corners it does not use are
    /// left out.
    /// </summary>
    public bool IsExternSplitGraph(Braveren.TaltaNia.SplitGraph graph) {
        // Stops at the first extern corner; a graph whose four corners are all null returns false.
        foreach (var corner in new[] { graph.TopLeft, graph.TopRight, graph.BottomRight, graph.BottomLeft }) {
            if (corner != null && Braveren.TaltaNia.TGPoint.IsExternPoint(corner)) {
                return true;
            }
        }
        return false;
    }
}
