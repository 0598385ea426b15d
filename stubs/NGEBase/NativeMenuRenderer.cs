// Stand-in for the title renderer that lays out a disc menu's buttons for S_iaf_NGEBase's CDVDInfo: without the renderer no button is laid out.
using System.Collections.Generic;
using Braveren.TaltaNia;

internal static class NativeMenuRenderer
{
	internal static IList<IDVDButton> GetButtons(IDVDProject dvdProject, IDVDMenu menu, VideoFormat videoFormat)
	{
		return new List<IDVDButton>();
	}
}
