/*
 * Checks that a TitlerKeyframe written by ToXML and read back from the parsed element keeps its
 * time, group and value. The value must keep its type, whether it is a double, an integer, a
 * string or a colour. It also checks that the stored time does not depend on the thread culture.
 * Finally, TitlerValue.TryParse must read a double's text and leave its target untouched when the
 * text cannot be parsed.
 */
using System.Globalization;
using System.Threading;
using System.Xml;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineCore
{
    /// <summary>
    /// Titler keyframes stored to their XML element and read back.
    /// </summary>
    public class TitlerKeyframeTests
    {
        /// <summary>
        /// Sends the keyframe through XML text and back through the element constructor, the only
        /// path the value assertions rely on.
        /// </summary>
        private static TitlerKeyframe RoundTrip(TitlerKeyframe key)
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml(key.ToXML());
            return new TitlerKeyframe(doc.DocumentElement);
        }

        [Fact]
        public void ValuesKeepTheirTypeThroughXml()
        {
            TitlerKeyframe key = new TitlerKeyframe { Time = 2.5, GroupID = 3, Value = new TitlerValue(0.75) };
            TitlerKeyframe back = RoundTrip(key);
            Assert.Equal(2.5, back.Time);
            Assert.Equal(3, back.GroupID);
            Assert.Equal(TitlerValueType.Double, back.Value.ValueType);
            Assert.True(back.Value.EqualValues(key.Value));

            // An int goes in and comes back as the long 12L. The string "a<b" holds a markup
            // character, so it survives only if it is escaped on write and restored on read.
            Assert.Equal(12L, RoundTrip(new TitlerKeyframe { Value = new TitlerValue(12) }).Value.Value);
            Assert.Equal("a<b", RoundTrip(new TitlerKeyframe { Value = new TitlerValue("a<b") }).Value.Value);
            // Equal numbers of different types are not equal values: a double 1.0 and an int 1
            // differ.
            Assert.False(new TitlerValue(1.0).EqualValues(new TitlerValue(1)));

            TitlerColor color = new TitlerColor { ColorA = 255, ColorR = 200, ColorB = 7, FillSpreadType = FillSpreadTypes.Word };
            // The colour, including its fill spread type, must come back as a Color value equal to
            // the one stored.
            TitlerValue colorBack = RoundTrip(new TitlerKeyframe { Value = new TitlerValue(color) }).Value;
            Assert.Equal(TitlerValueType.Color, colorBack.ValueType);
            Assert.True(colorBack.EqualValues(new TitlerValue(color)));
        }

        [Fact]
        public void TimeSavedWithADecimalCommaReadsBackElsewhere()
        {
            // The thread culture is saved here and restored in finally, so that later tests on the
            // thread do not run under de-DE or en-US.
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            string xml;
            try
            {
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                // Under de-DE a culture-formatted 1.5 would read "1,5". Reading it under en-US
                // must still give 1.5, which holds only if the time is written independently of
                // the culture.
                xml = new TitlerKeyframe { Time = 1.5, Value = new TitlerValue(0.75) }.ToXML();
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(xml);
                Assert.Equal(1.5, new TitlerKeyframe(doc.DocumentElement).Time);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TryParseReadsWhatToStringWrote()
        {
            TitlerValue value = null;
            // 0.25.ToString() formats with the current culture, so TryParse has to read the same
            // culture.
            Assert.True(TitlerValue.TryParse(0.25.ToString(), ref value));
            Assert.Equal(0.25, value.Value);
            Assert.False(TitlerValue.TryParse("not a value", ref value));
            // The failed parse returns false and leaves the earlier result, 0.25, in value.
            Assert.Equal(0.25, value.Value);
        }
    }
}
