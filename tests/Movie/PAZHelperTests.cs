/*
 * Builds an operator property with a keyframed Zoom parameter and a PositionX parameter whose
 * keyframes are off, then runs an animated pan-and-zoom edit at time 4.0 within a duration of
 * 10.0. The actions array is passed by ref so the helper can rewrite it, and the test checks that
 * the PositionX action still carries its own 0.25.
 */
using System.Xml;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Movie
{
	// The pan-and-zoom helper turns an edit of zoom, position and rotation into keyframe actions:
	// away from frame zero they become anchor points on the parameters' keyframes.
	public class PAZHelperTests
	{
		[Fact]
		public void AParameterWithKeyframesOffKeepsItsOwnValueAwayFromFrameZero()
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml("<Properties>" +
				"<Parameter ID=\"0\" Name=\"Zoom\" Type=\"Double\" Value=\"1\" Keyframes=\"1\"><Keyframe Time=\"0\" Value=\"1\" /></Parameter>" +
				"<Parameter ID=\"1\" Name=\"PositionX\" Type=\"Double\" Value=\"0.5\" Keyframes=\"0\" />" +
				"</Properties>");
			IOperatorProperty iop = new RTFx2Wrapper().Properties_Create(xml.DocumentElement, OperatorId.Empty);
			iop.Duration = new MTime(10.0);
			MTime position = new MTime(4.0);
			// One action per parameter in ID order, so index 1 is the PositionX action that the
			// assertions read.
			OperatorInterpolationAction[] actions = new OperatorInterpolationAction[]
			{
				Action(PZParameters.Zoom, 2.0, position),
				Action(PZParameters.PositionX, 0.25, position)
			};

			// Position 4.0 is away from frame zero, where edits normally become anchor points, but
			// PositionX has Keyframes="0" and so must keep the value the edit gave it.
			new PAZHelper().ChangeOperatorInterpolationActionsForKeyframsMode(PanAndZoomEditMode.Animated, position, new PZParameter(1.0, 0.5, 0.5, 0.0), iop, TimeInterpolation.linear, new MTime(0.04), ref actions);

			Assert.Equal((int)PZParameters.PositionX, actions[1].ParameterID);
			// The "as" cast gives null if the stored value is no longer a double, and reading
			// Value then throws.
			Assert.Equal(0.25, (actions[1].key.key.Value as TypedParameterValue<double>).Value);
		}

		/// <summary>
		/// Builds an action holding a single double keyframe at the given time for one pan-and-zoom
		/// parameter.
		/// </summary>
		private static OperatorInterpolationAction Action(PZParameters parameter, double value, MTime position)
		{
			OperatorInterpolationAction action = new OperatorInterpolationAction();
			action.ParameterID = (int)parameter;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, value), position));
			return action;
		}
	}
}
