/*
 * Creates one shared context menu lazily on first access to Instance so that every view reuses the
 * same element; the constructor loads its XAML.
 */
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	public partial class MaskClipContextMenu : ContextMenu
	{
		private static MaskClipContextMenu _instance;

		public static MaskClipContextMenu Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new MaskClipContextMenu();
				}

				return _instance;

			}
		}

		public MaskClipContextMenu()
		{
			InitializeComponent();
		}
	}
}
