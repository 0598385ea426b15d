/*
 * Loads the ease editor model by name and drives it only through reflection. An opacity parameter
 * built from XML with no keyframes is set on the model, then ease info with no keyframe chosen,
 * and the curve's point list must come out empty.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Xml;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Movie
{
    // The ease editor shows the ease curve of one keyframe of an effect parameter; the keyframe
    // index stays -1 while no keyframe is chosen.
    public class EaseEditorModelTests
    {
        /// <summary>
        /// Passing true to GetType makes a renamed or moved type fail here with an exception
        /// instead of returning null.
        /// </summary>
        private static readonly Type Model = Assembly.Load("X_MovieEditorComponents").GetType(
            "Braveren.RenroTia.EditorComponents.MovieEditorComponents.EaseEditorModel", true);

        [Fact]
        public void NoKeyframeChosenLeavesTheCurveEmpty()
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml("<Properties><Parameter ID=\"3\" Name=\"Opacity\" Type=\"Double\" Default=\"1\" Value=\"1\" /></Properties>");
            IOperatorProperty opacity = new RTFx2Wrapper().Properties_Create(xml.DocumentElement, OperatorId.Empty);

            // The true argument lets Activator use a non-public parameterless constructor.
            object model = Activator.CreateInstance(Model, true);
            Model.GetMethod("SetOperatorProperty").Invoke(model, new object[] { opacity, 10.0, 0.04 });
            // The 3 matches the parameter ID in the XML above, and the -1 index means that no
            // keyframe is chosen.
            Model.GetMethod("SetEaseInfo").Invoke(model, new object[] { 3, -1, -1 });

            Assert.Empty((IEnumerable)Model.GetProperty("PointList").GetValue(model, null));
        }
    }
}
