/*
 * Exercises MTime, the seconds value the editors compute with: arithmetic and ordering, the
 * Unassigned and infinity marks, frame alignment and truncation, the neighbouring varied values,
 * and the text forms. It also checks the equality that ParameterPoint and VideoFormat take from
 * the times they hold. Each test builds its own values, so the tests share no state and can run in
 * any order.
 */
using System.Globalization;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineCore
{
    /// <summary>
    /// Times as the editors compute with them: seconds with frame alignment and the three marks.
    /// </summary>
    public class TimeTests
    {
        /// <summary>
        /// Every point gets the same kind of typed double value, so two points built with the same
        /// value can differ only by their time.
        /// </summary>
        private static ParameterPoint Point(double value, MTime time)
        {
            return new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, value), time);
        }

        [Fact]
        public void KeyframePointsAndFormatsCompareTheirTimes()
        {
            MTime start = new MTime(1.5);
            // The time comes back to 1.5 through an added double and a subtracted MTime, so the
            // equality below is checked on a recomputed time rather than the original one.
            MTime shifted = start + 0.25 - new MTime(0.25);
            Assert.True(Point(3.0, start) == Point(3.0, shifted));
            // A 0.04 s shift, which is one frame at the 25 fps of the format below, is enough to
            // make the two points unequal.
            Assert.True(Point(3.0, start) != Point(3.0, start + (MTime)0.04));

            VideoFormat pal = new VideoFormat { FrameLength = 0.04, PixelX = 720, PixelY = 576 };
            // 1.0 / 25 computed as MTime equals the literal 0.04 above, so the two formats compare
            // equal. A 1.0 / 30 frame length with the same pixel size does not.
            VideoFormat same = new VideoFormat { FrameLength = (MTime)1.0 / 25, PixelX = 720, PixelY = 576 };
            Assert.True(pal == same);
            Assert.False(pal == new VideoFormat { FrameLength = 1.0 / 30, PixelX = 720, PixelY = 576 });
        }

        [Fact]
        public void ArithmeticAndOrder()
        {
            // A plain double initialises an MTime, so the conversion from double is implicit; the
            // asserts also cast back to double.
            MTime a = 1.5, b = new MTime(0.5);
            Assert.Equal(2.0, (double)(a + b), 12);
            Assert.Equal(1.0, (a - b).Seconds, 12);
            Assert.Equal(-0.5, (-b).Seconds);
            Assert.Equal(3.0, (double)(a * 2), 12);
            // Dividing two times gives their ratio: 1.5 / 0.5 = 3.
            Assert.Equal(3.0, (double)(a / b), 12);
            // The >= and <= checks take the double 1.5 directly, and both hold because a is
            // exactly 1.5.
            Assert.True(b < a && a > b && a >= 1.5 && a <= 1.5 && b != a);
            Assert.True(MTime.MInfinity < MTime.Zero && MTime.Zero < MTime.PInfinity);
        }

        [Fact]
        public void UnassignedEqualsOnlyItselfAndIsNotOrdered()
        {
            // Unassigned is built on NaN, yet it equals a NaN time, although a double NaN equals
            // nothing; it still differs from Zero.
            Assert.True(MTime.Unassigned == new MTime(double.NaN));
            Assert.True(MTime.Unassigned != MTime.Zero);
            // Neither comparison holds, so Unassigned stays outside the order even against the
            // infinities.
            Assert.False(MTime.Unassigned < MTime.PInfinity || MTime.Unassigned > MTime.MInfinity);
            // Arithmetic on Unassigned keeps it unassigned.
            Assert.True((MTime.Unassigned + 1.0).IsUnassigned);
            Assert.True(MTime.PInfinity.IsAssigned && MTime.PInfinity.IsInfinity && MTime.MInfinity.IsMInfinity);
            // A parameterless MTime counts as assigned, so only NaN marks a missing time.
            Assert.False(new MTime().IsUnassigned);
        }

        [Fact]
        public void AlignAndTruncMoveToFrames()
        {
            MTime t = new MTime(1.03);
            // At a 0.04 frame 1.03 lies between 1.00 and 1.04; Aligned returns 1.04 as a new value
            // and leaves t at 1.03, while Align changes t itself.
            Assert.Equal(1.04, t.Aligned(0.04).Seconds, 9);
            Assert.Equal(1.03, t.Seconds);
            t.Align(0.04);
            Assert.Equal(1.04, t.Seconds, 9);

            MTime u = new MTime(-1.07);
            // -1.07 / 0.04 = -26.75 frames; Trunc drops the fraction toward zero to -26, giving
            // -1.04 rather than -1.08.
            Assert.Equal(-1.04, u.Trunc(0.04).Seconds, 9);
            // The infinities and Unassigned pass through Aligned and Trunc unchanged.
            Assert.True(MTime.PInfinity.Aligned(0.04).IsPInfinity);
            Assert.True(MTime.Unassigned.Trunc(0.04).IsUnassigned);
        }

        [Fact]
        public void VariedTimesAreTheNeighboursAndTextReadsBack()
        {
            MTime t = new MTime(2.0);
            Assert.True(t.VariedUp() > t && t.VariedDown() < t);
            // VariedUp and VariedDown give the adjacent values, within 1e-12 of 2.0.
            Assert.True(t.VariedUp() - t < 1e-12);
            Assert.True(MTime.Zero.VariedUp() > MTime.Zero);

            MTime third = new MTime(1.0 / 3);
            // 1/3 has no exact short decimal, so ToString must write enough digits for a parse
            // under the same culture to give back an equal time.
            Assert.Equal(third, new MTime(double.Parse(third.ToString(), CultureInfo.CurrentCulture)));
            // 61.5 s is 1 minute 1.5 seconds, shown as hours:minutes:seconds with milliseconds.
            Assert.Equal("00:01:01.500", new MTime(61.5).TimeString);
        }
    }
}
