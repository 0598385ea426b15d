/*
 * Supplies a context menu built from its markup, with a static property that hands out one shared
 * instance.
 */
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	using System.Windows.Controls;

	/// <summary>
	/// Interaction logic for ClipMaskContextMenu.xaml
	/// </summary>
	public partial class ClipMaskContextMenu : ContextMenu
	{
		private static ClipMaskContextMenu _instance;

		/// <summary>
		/// Contructore of ClipMaskContextMenu
		/// </summary>
		public ClipMaskContextMenu()
		{
			this.InitializeComponent();
		}

		public static ClipMaskContextMenu Instance
		{
			get
			{
				// The first read creates the menu and later reads return that same object, so all
				// callers share one menu.
				if (_instance == null)
				{
					_instance = new ClipMaskContextMenu();
				}
				return _instance;
			}
		}
	}
}
