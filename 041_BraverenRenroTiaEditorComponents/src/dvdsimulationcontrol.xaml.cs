using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
	public partial class DVDSimulationControl : UserControl
	{
		/// <summary>
		/// Plain host for the XAML; no logic here.
		/// </summary>
		public DVDSimulationControl()
		{
			InitializeComponent();
		}
	}
}
