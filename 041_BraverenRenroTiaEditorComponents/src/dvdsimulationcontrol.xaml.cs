using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public partial class DVDSimulationControl : UserControl
	{
		/// <summary>
		/// The remote buttons of a DVD menu; its data context is the TransportModel, whose DVD
		/// commands the buttons run.
		/// </summary>
		public DVDSimulationControl()
		{
			InitializeComponent();
		}
	}
}
