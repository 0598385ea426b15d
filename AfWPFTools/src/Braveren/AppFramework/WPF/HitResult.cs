namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// What a hit test of a drawn graph found. The drawing tools name the same results in
    /// several ways: each name stands for one result.
    /// </summary>
    public enum HitResult
    {
        // the point misses the graph
        None = 0,
        NoHit = None,
        NONE = None,
        hrNONE = None,
        HitTestNone = None,
        HIT_NONE = None,
        HIT_TEST_RESULT_NULL = None,
        Graph_None = None,
        BraverenDraw_HitMiss = None,
        // the point is on the graph itself
        Body = 1,
        BODY = Body,
        Outline = Body,
        MouseWithin = Body,
        Move = Body,
        Shape = Body,
        HitGraph = Body,
        HitGraphView = Body,
        HitTestGraphBody = Body,
        HIT_GRAPH = Body,
        HIT_TEST_RESULT_DRAWING = Body,
        Graph_Body = Body,
        Graph_Segment = Body,
        BraverenDraw_HitGraphic = Body,
        // the point is on one of the graph's handles
        Handle = 2,
        HANDLE = Handle,
        HandleHit = Handle,
        HandleWithin = Handle,
        HitControlPoint = Handle,
        HitGraphObjectHandle = Handle,
        BraverenDraw_HitGraphicHandle = Handle,
        HitTestGraphHandle = Handle,
        HIT_HANDLE = Handle,
        HIT_TEST_RESULT_HANDLE = Handle
    }
}
