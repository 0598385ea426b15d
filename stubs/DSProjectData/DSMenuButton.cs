// Stands in for the DSProjectData COM library (the disc-authoring project model): a button: its overlays, its bound text and what it links to.
using System.Collections.Generic;

namespace DSProjectData
{
	public class DSMenuButton : DSMenuElement, IDSMenuButton
	{
		public DSMenuButton(int id)
			: base(id)
		{
			Overlays = new List<DSMenuOverlay>();
		}

		public List<DSMenuOverlay> Overlays { get; private set; }

		public DSMenuText BindText { get; set; }

		public object LinkedObject { get; set; }

		public int ButtonOverlayCount
		{
			get { return Overlays.Count; }
		}

		public object GetButtonOverlay(int index)
		{
			return Overlays[index];
		}

		void IDSMenuButton.GetPosition(ref float x, ref float y)
		{
			GetPosition(out x, out y);
		}

		public object GetButtonBindText()
		{
			return BindText;
		}
	}
}
