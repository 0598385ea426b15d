using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Api
{
    // The motion tracking job: each tracked frame is packed as a keyframe, the package is read back,
    // and a retrack is merged into the keyframes already stored.
    public class GraphFaceHelperTests
    {
        [Fact]
        public void ATrackedFramesContoursAreReadBackFromItsKeyframe()
        {
            List<Point> contour = new List<Point> { new Point(0.25, 0.5), new Point(0.75, 0.5), new Point(0.5, 1) };
            // The tracker hands back its contours in the form that ConvertArrayToContours reads.
            byte[] tracked = GraphFaceHelper.ConvertMontionFaceInfoToContoursArray(new MontionFaceInfo { ContoursPoints = new List<List<Point>> { contour } });
            byte[] package = GraphFaceHelper.ListByteToPackage(new List<byte[]> { GraphFaceHelper.ArrayToKeyframePackage(new MTime(2), null, tracked) }, 0.04);

            List<MontionFaceInfo> read = GraphFaceHelper.ConvertArrayToMontionFaceInfos(package);

            Assert.Single(read);
            Assert.Equal(2.0, read[0].Time.Seconds);
            Assert.Equal(contour, read[0].ContoursPoints.Single());
        }

        [Fact]
        public void ARetrackReplacesTheKeyframeAtTheSameTimeWhenItStartsEarlier()
        {
            List<MontionFaceInfo> stored = new List<MontionFaceInfo> { new MontionFaceInfo { Time = new MTime(1) }, new MontionFaceInfo { Time = new MTime(2) } };
            MontionFaceInfo retracked = new MontionFaceInfo { Time = new MTime(2), ContoursPoints = new List<List<Point>>() };
            List<MontionFaceInfo> retrack = new List<MontionFaceInfo> { new MontionFaceInfo { Time = new MTime(0.5) }, retracked };

            List<MontionFaceInfo> merged = GraphFaceHelper.MergeMontionFaceInfos(stored, retrack);

            Assert.Equal(new[] { 0.5, 1.0, 2.0 }, merged.Select(f => f.Time.Seconds));
            Assert.Same(retracked.ContoursPoints, merged[2].ContoursPoints);
        }
    }
}
