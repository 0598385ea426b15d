/*
 * Tests how CXMLOperatorManager reads hand-written operator XML into type and editor descriptions.
 * Blur builds the operator document, with comments inside Tools, Presets and ExternalFiles, and
 * the caller's fragment spliced into UIDescription. The tests check that those comments leave
 * presets, files and editor elements intact, that a translated description loads on a thread with
 * the invariant UI culture, and that deactivate conditions match enumeration and string parameter
 * values.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Xml;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
	/// <summary>
	/// S_iaf_NGEBase's XML operator manager reads an operator's type and editor description from
	/// its XML, as written by hand with comments and translations.
	/// </summary>
	public class OperatorDescriptionTests
	{
		/// <summary>
		/// The fragment goes in verbatim after ExternalFiles; an empty string adds nothing. Each
		/// call makes new GUIDs, so the two calls below parse distinct documents.
		/// </summary>
		static XmlDocument Blur(string translations)
		{
			XmlDocument xml = new XmlDocument();
			xml.LoadXml(
				"<Operator Name=\"Blur\" EngineGuid=\"" + Guid.NewGuid() + "\" EffectGuid=\"" + Guid.NewGuid() + "\" Category=\"Filter\" CategoryGroup=\"Basic\"" +
				" CategoryGrouporder=\"2\" Start=\"0\" End=\"5\">" +
				"<UIDescription UIGuid=\"" + Guid.NewGuid() + "\">" +
				"<Editor Name=\"Blur\"><!-- keyframe tools --><Tools><!-- first tool --><Tool Type=\"place_keyframe\" IDs=\"1\" /></Tools></Editor>" +
				"<Presets><!-- defaults --><Preset ID=\"1\" Name=\"Soft\" /></Presets>" +
				"<ExternalFiles><!-- engine --><File FileName=\"blur.vfx\" /></ExternalFiles>" +
				translations + "</UIDescription><UIDesc /></Operator>");
			return xml;
		}

		[Fact]
		public void CommentsInADescriptionAreSkipped()
		{
			IOperatorManager manager = CXMLOperatorManager.Instance();

			IOperatorTypeDescription type = manager.GetOperatorTypeDescription(Blur(""));
			Assert.Equal(new[] { "Soft" }, type.Presets);
			Assert.Equal(new[] { "blur.vfx" }, type.ExternalSourceFiles);

			IOperatorEditorDescription editor = manager.GetOperatorEditorDescription(Blur(""));
			Assert.Equal("Blur", editor.name);
			// Only the single place_keyframe Tool counts; the comments around it add no elements.
			Assert.Equal(1, editor.Elements.Count);
		}

		[Fact]
		public void ADescriptionWithTranslationsLoadsUnderTheInvariantCulture()
		{
			IOperatorTypeDescription type = null;
			Thread load = new Thread(() => type = CXMLOperatorManager.Instance().GetOperatorTypeDescription(
				Blur("<Localization CultureName=\"de-DE\"><String Original=\"Soft\" Translation=\"Weich\" /></Localization>")));
			load.IsBackground = true;
			// Set before Start, so the load runs under the invariant culture whatever the runner's
			// culture, not under the de-DE of the Localization element.
			load.CurrentUICulture = CultureInfo.InvariantCulture;
			load.Start();

			// The 20-second timeout keeps a hung load from blocking the run, and type is only read
			// once the thread has finished.
			Assert.True(load.Join(20000));
			Assert.Equal("Blur", type.name);
		}

		[Fact]
		public void AConditionOnAnEnumerationParameterHoldsForItsValue()
		{
			XmlDocument xml = Blur("<Condition ID=\"1\" ParamID=\"3\" Value=\"2\" Relation=\"equal\" Action=\"deactivate\" />");
			// Replaces the Tools with one combo control tied to condition 1, so Elements[0] is
			// that control.
			xml.GetElementsByTagName("Editor")[0].InnerXml = "<Control Name=\"Shape\" Type=\"combo\" IDs=\"3\" ConditionIDs=\"1\" />";
			IOperatorEditorElement shape = CXMLOperatorManager.Instance().GetOperatorEditorDescription(xml).Elements[0];
			XmlDocument properties = new XmlDocument();
			properties.LoadXml("<Properties><Parameter ID=\"3\" Name=\"Shape\" Type=\"Enumeration\" Default=\"0\" Value=\"2\" /></Properties>");

			// Parameter 3 holds 2, which equals the condition's Value under Relation equal, so its
			// deactivate action comes back as Disable.
			Assert.Equal(ConditionAction.Disable, shape.CheckConditions(new RTFx2Wrapper().Properties_Create(properties.DocumentElement, OperatorId.Empty), new MTime(0.0), null));
		}

		[Fact]
		public void AConditionOnAStringParameterHoldsForItsText()
		{
			XmlDocument xml = Blur("<Condition ID=\"1\" ParamID=\"4\" Value=\"Arial\" Relation=\"equal\" Action=\"deactivate\" />");
			xml.GetElementsByTagName("Editor")[0].InnerXml = "<Control Name=\"Font\" Type=\"combo\" IDs=\"4\" ConditionIDs=\"1\" />";
			IOperatorEditorElement font = CXMLOperatorManager.Instance().GetOperatorEditorDescription(xml).Elements[0];
			XmlDocument properties = new XmlDocument();
			properties.LoadXml("<Properties><Parameter ID=\"4\" Name=\"Font\" Type=\"String\" Default=\"\" Value=\"Arial\" /></Properties>");

			// Here the match is on text: the String parameter's Value "Arial" equals the
			// condition's Value.
			Assert.Equal(ConditionAction.Disable, font.CheckConditions(new RTFx2Wrapper().Properties_Create(properties.DocumentElement, OperatorId.Empty), new MTime(0.0), null));
		}
	}
}
