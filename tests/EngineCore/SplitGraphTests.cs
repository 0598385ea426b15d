/*
 * SplitGraphLine and SplitGraphGeneralPolygon are checked for where the rotate base lands on a
 * frame and for whether a copy shares points with its source.
 */
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineCore
{
    /// <summary>
    /// Split-screen shapes as the montage editor draws them on a frame and copies them.
    /// </summary>
    public class SplitGraphTests
    {
        [Fact]
        public void TheRotateBaseSitsOnTheTopEdgeOfAWideFrame()
        {
            SplitGraphLine line = new SplitGraphLine();
            // The four corners are given in pixels and the frame size is 1920 by 1080. The rotate
            // base is the middle of the top edge, normalized: x = (480 + 1440) / 2 / 1920 = 0.5, y
            // = 270 / 1080 = 0.25.
            line.Refresh(new TGPoint(480, 270), new TGPoint(1440, 270), new TGPoint(480, 810), new TGPoint(1440, 810), 1920, 1080);
            Assert.Equal(0.5, line.RotateBasePoint.X, 9);
            Assert.Equal(0.25, line.RotateBasePoint.Y, 9);
        }

        [Fact]
        public void MovingAPointOfACopiedPolygonLeavesTheSource()
        {
            SplitGraphGeneralPolygon source = new SplitGraphGeneralPolygon
            {
                CenterPoint = new TGPoint(0.25, 0.25), TopLeft = new TGPoint(0, 0), TopRight = new TGPoint(0.5, 0),
                BottomLeft = new TGPoint(0, 0.5), BottomRight = new TGPoint(0.5, 0.5),
                RotateBasePoint = new TGPoint(0.25, 0), RotatePoint = new TGPoint(0.25, -0.02)
            };
            source.PointList.Add(new TGPoint(0.1, 0.2));
            SplitGraphGeneralPolygon copy = (SplitGraphGeneralPolygon)source.Copy();
            // Copy gives PointList new point objects, so changing a point of the copy leaves the
            // source at 0.1.
            copy.PointList[0].X = 0.9;
            Assert.Equal(0.1, source.PointList[0].X);
        }
    }
}
