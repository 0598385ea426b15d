/*
 * Drives the title attribute panels' view models against real title, plug-in and camera objects
 * with a faked document. The bevel panel must show the title's bevel and write each edit back with
 * one undo step and one attribute event. From the custom bevel index on, it must switch to the
 * plug-in, and it must tolerate a null title. The camera panel must show the camera and send every
 * change as a full set of camera data.
 */
using System.Collections.Generic;
using Api;
using Api.AttributesData;
using Attributepanel.ViewModels;
using Title3DAdapter;
using Xunit;

namespace Tests.Titles
{
	public class AttributePanelTests
	{
		[Fact]
		public void BevelPanelReadsTheTitlesBevelAndWritesChangesToIt()
		{
			Title3DTitle title = new Title3DTitle("Hello", 6);
			title.SetBevelMode(BevelMode.Round);
			title.SetBevelDepth(4);
			int undoSteps = 0;
			// The fake answers every document call with null and counts PrepareDoAction calls, one
			// per undoable edit.
			IDocument document = Fake<IDocument>.Of((name, args) => { if (name == "PrepareDoAction") undoSteps++; return null; });
			TitleBevelAttributeViewModel panel = new TitleBevelAttributeViewModel(title, document);
			// The selected index is the bevel mode's numeric value.
			Assert.Equal((int)BevelMode.Round, panel.BevelModelSelectIndex);
			Assert.Equal(4, panel.BevelDepthValue);

			List<TitleAttributeType> sent = new List<TitleAttributeType>();
			panel.TitleAttributeChangedEvent += (sender, e) => sent.Add(e.TitleAttribute);
			panel.BevelExtrusionValue = 7;
			Assert.Equal(7, title.GetExtrudeSize());
			// One edit brings exactly one undo step and exactly one Bevel attribute event.
			Assert.Equal(1, undoSteps);
			Assert.Equal(TitleAttributeType.Bevel, Assert.Single(sent));

			// From the custom bevel index on, the panel hands over its plug-in and the values go to it at the panel's keyframe.
			Title3DPlugin plugin = new Title3DPlugin();
			panel.Title3DPlugin = plugin;
			panel.Keyframe = 0.5;
			TitlePluginChangedEventArgs chosen = null;
			panel.TitlePluginChangedEvent += (sender, e) => chosen = e;
			// Index 6 selects the custom bevel, and the panel raises TitlePluginChangedEvent
			// carrying its plug-in.
			panel.BevelModelSelectIndex = 6;
			Assert.Equal(plugin, ((PluginData)chosen.ChangedValue).title3DPlugin);
			panel.BevelDepthValue = 9;
			// The depth lands in the plug-in's description at keyframe 0.5 as the text "9", while
			// the title's own depth stays at the earlier 4.
			Assert.Equal("9", plugin.GetUIDataDescription(0.5).GetUIDataDescription("Depth"));
			Assert.Equal(4, title.GetBevelDepth());
		}

		[Fact]
		public void BevelPanelWithoutATargetTakesAnEditWithoutThrowing()
		{
			IDocument document = Fake<IDocument>.Of((name, args) => null);
			TitleBevelAttributeViewModel panel = new TitleBevelAttributeViewModel(null, document);
			panel.BevelExtrusionValue = 7;
			// With no title, the value is kept on the panel itself.
			Assert.Equal(7, panel.BevelExtrusionValue);
		}

		[Fact]
		public void CameraPanelReadsTheCameraAndSendsEveryChangeAsAWholeCamera()
		{
			Title3DCamera camera = new Title3DCamera(40, 10, 120, 5, 1, 50, -1, 0, 0);
			TitleCameraAttributeViewModel panel = new TitleCameraAttributeViewModel(camera);
			// The camera built above reads back as Left, with lens 40 and maximum lens 120.
			Assert.Equal(CameraDirectionType.Left, panel.CameraDirection);
			Assert.Equal(40f, panel.CameraLenValue);
			Assert.Equal(120f, panel.CameraLenMaxValue);

			CameraAttributeData sent = null;
			panel.TitleAttributeChangedEvent += (sender, e) => sent = (CameraAttributeData)e.ChangedValue;
			panel.CameraDirection = CameraDirectionType.Top;
			// Changing only the direction still sends lens 40 and distance 5, together with the
			// new direction vector 0, 1, 0 for Top.
			Assert.Equal(new float[] { 40, 5, 0, 1, 0 }, new[] { sent.CameraLenValue, sent.DistanceValue, sent.XDirection, sent.YDirection, sent.ZDirection });
		}
	}
}
