// Stands in for the DSProjectData COM library (the disc-authoring project model): a text, holding its string, font and colours.
using System.Collections.Generic;

namespace DSProjectData
{
	public class DSMenuText : DSMenuElement, IDSMenuText
	{
		private Dictionary<TextColor, uint> _colors = new Dictionary<TextColor, uint>();

		public DSMenuText(int id, string text)
			: base(id)
		{
			String = text;
			Font = "Arial";
			height = 24;
			IsEditable = 1;
			CommandIndex = -1;
			SelectedStyleId = -1;
		}

		public string String { get; set; }
		public string Font { get; set; }
		public int height { get; set; }
		private uint _style;

		/// <summary>
		/// Set takes a style command: its low bits turn styles on, the bits above turn the same
		/// styles off (see FONT_TYPE). Get gives the styles that are on.
		/// </summary>
		public uint Style
		{
			get { return _style; }
			set { _style = (_style | (value & 0xFF)) & ~(value >> 8); }
		}

		public uint Justify { get; set; }
		public TextType TextType { get; set; }
		public int CommandIndex { get; set; }
		public int IsEditable { get; set; }
		public int SelectedStyleId { get; set; }

		public uint GetColor(TextColor which)
		{
			uint rgb;
			return _colors.TryGetValue(which, out rgb) ? rgb : 0xFFFFFF;
		}

		public void SetColor(TextColor which, uint rgb)
		{
			_colors = new Dictionary<TextColor, uint>(_colors);
			_colors[which] = rgb;
		}

		public float GetTextBoxWidth()
		{
			return _width;
		}
	}
}
