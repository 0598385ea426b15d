/*
 * Creates an Opacity property with one Double parameter, ID 3, from XML, and applies keyframe
 * actions to it through ModifyOperator. Each call gets a property, a list of actions and an MTime
 * that sets how near a key must be to be replaced. The test reads the keyframes of parameter 3
 * from the property each call returns. It also checks once that the property passed in is left
 * unchanged.
 */
using System.Xml;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
    /// <summary>
    /// The operator property helper that the editors change effect parameters through: actions go
    /// into a copy of the property, which the caller takes back.
    /// </summary>
    public class OperatorPropertyHelperTests
    {
        static IOperatorProperty Opacity()
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<Properties><Parameter ID=\"3\" Name=\"Opacity\" Type=\"Double\" Default=\"1\" Value=\"1\" /></Properties>");
            return new RTFx2Wrapper().Properties_Create(xml.DocumentElement, OperatorId.Empty);
        }

        /// <summary>
        /// Builds an action of the given type for parameter 3, holding a keyframe with the given
        /// time and value.
        /// </summary>
        static OperatorInterpolationAction Key(OperatorInterpolationActionType type, double time, double value)
        {
            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.type = type;
            action.ParameterID = 3;
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, value), new MTime(time)));
            return action;
        }

        [Fact]
        public void AnAddedKeyframeGoesIntoTheCopyAndTakesThePlaceOfKeysWithinTheSnap()
        {
            IOperatorPropertyHelper helper = new COperatorPropertyHelper();
            IOperatorProperty opacity = Opacity();

            IOperatorProperty keyed = helper.ModifyOperator(opacity, new[] { Key(OperatorInterpolationActionType.AddKeyframe, 2.0, 0.5) }, new MTime(0.0));
            // The property passed in still has no keyframes.
            Assert.Empty(opacity.GetParameter(3).Keyframes);
            Assert.Equal(2.0, (double)Assert.Single(keyed.GetParameter(3).Keyframes).key.Time, 6);

            // A key at 2.1 with a snap of 0.5 falls within reach of the key at 2.0 and replaces
            // it, leaving one key with the value 0.25.
            IOperatorProperty snapped = helper.ModifyOperator(keyed, new[] { Key(OperatorInterpolationActionType.AddKeyframe, 2.1, 0.25) }, new MTime(0.5));
            Keyframe key = Assert.Single(snapped.GetParameter(3).Keyframes);
            Assert.Equal(0.25, ((TypedParameterValue<double>)key.key.Value).Value, 6);

            // A toggle at 2.1 with a zero snap finds the existing key and takes it away, leaving
            // none.
            IOperatorProperty removed = helper.ModifyOperator(snapped, new[] { Key(OperatorInterpolationActionType.Toggle, 2.1, 0) }, new MTime(0.0));
            Assert.Empty(removed.GetParameter(3).Keyframes);
        }
    }
}
