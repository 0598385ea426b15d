namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
	/// <summary>
	/// part of tagging drag feedback
	/// </summary>
	public partial class TagDragFeedback : 
		System.Windows.Controls.UserControl
	{
		/// <summary>
		/// Loads the XAML-declared content of the drag feedback control.
		/// </summary>
		public TagDragFeedback()
		{
			this.InitializeComponent();
		}
	}
}
