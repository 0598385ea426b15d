/*
 * A stub parameter gives an ExtendedParameterValueProperty two keyframes stored at 0 s and 2 s,
 * behind a double value property. The test places the playhead where the lock shift moves the
 * second key and checks that the property finds that key and sees it as selected.
 */
using System.Collections.Generic;
using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EditorBase
{
    // A parameter locked to another one sees its keyframes shifted by LockTime - CurTime.
    public class ExtendedParameterValuePropertyTests
    {
        /// <summary>
        /// Only Keyframes carries test data; every other member returns a constant, null or false.
        /// </summary>
        private class Parameter : IParameter
        {
            private readonly IList<Keyframe> _keyframes;
            public Parameter(IList<Keyframe> keyframes) { _keyframes = keyframes; }
            public int ID { get { return 1; } }
            public string name { get { return "Size"; } }
            public ParameterType ValueType { get { return ParameterType.Double; } }
            public InterpolationTypes SupportedInterpolationTypes { get { return InterpolationTypes.linear; } }
            public IList<Keyframe> Keyframes { get { return _keyframes; } }
            public GroupParameter[] GroupParameter { get; set; }
            public bool KeyframesEnabled { get { return true; } }
            public bool EaseInOutEnabled { get { return false; } }
            public bool CanDeactivate { get { return false; } }
            public bool IsActivated { get { return true; } }
            public ParameterValue InterpolatedValue(MTime position) { return null; }
            public ParameterValue GetDefaultParameterValue() { return new ParameterValue(ParameterType.Double); }
            public double[] InterpolatedValues(MTime start, MTime step, int samples) { return null; }
            public bool Writable { get { return true; } }
            public bool SetConstantValue(ParameterValue pv) { return false; }
            public bool DeterminePathRange(int pathId, out double from, out double to) { from = to = 0; return false; }
        }

        [Fact]
        public void TheKeyframeAtThePlayheadIsFoundThroughTheLockShift()
        {
            List<Keyframe> keys = new List<Keyframe>();
            keys.Add(new Keyframe(new ParameterPoint(new ParameterValue(ParameterType.Double), new MTime(0.0))));
            keys.Add(new Keyframe(new ParameterPoint(new ParameterValue(ParameterType.Double), new MTime(2.0))));
            ExtendedParameterValueProperty size = new ExtendedParameterValueProperty(
                new ValuePropertyDouble("Size", "", 0, 10, 1), new Parameter(keys));

            // The key stored at 2 s lies at 5 s here: LockTime 5 and CurTime 2 shift it by 3 s.
            size.LockTime = 5;
            size.CurTime = 2;
            // The playhead is at 5 s. No key is stored at 5 s, so the key at 2 s is found only
            // through the shift.
            size.Position = 5;
            // Sub-item 1 is the key stored at 2 s, the one under the playhead after the shift; the
            // second assertion depends on that.
            size.SelectSubItem(1);

            Assert.True(size.IsCurpositionHasKeyframe());
            Assert.True(size.IsCurpositionKeyframeSelected());
        }
    }
}
