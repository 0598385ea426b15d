/// <summary>
/// Declares only static ushort pointers and no methods, one pointer per named graph element: the
/// root node and graph type, line points, X and Y radii, polygon point count and points, curve and
/// straight-line end points, and drag, start, end and control points.
/// </summary>
unsafe class CSplitGraphConverter
{
    static ushort* GraphRootNode;
    static ushort* GraphType;
    static ushort* LinePoint1;
    static ushort* LinePoint2;
    static ushort* RadiusX;
    static ushort* RadiusY;
    static ushort* PolygonPointCount;
    static ushort* PolygonPoint;
    static ushort* CurveEndPoint1;
    static ushort* CurveEndPoint2;
    static ushort* StraightLineEndPoint1;
    static ushort* StraightLineEndPoint2;
    static ushort* DragPoint;
    static ushort* ControlPoint;
    static ushort* StartPoint;
    static ushort* EndPoint;
    static ushort* LeftControlPointUp;
    static ushort* LeftControlPointBottom;
    static ushort* RightControlPointUp;
    static ushort* RightControlPointBottom;
    static ushort* ControlPoint1_Start;
    static ushort* ControlPoint1_End;
    static ushort* ControlPoint2_Start;
    static ushort* ControlPoint2_End;
}
