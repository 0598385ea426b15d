using Braveren.AppFramework.WPF;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Export.ExportTypeSelector
{
	/// <summary>
	/// Interaction logic for ExportTypeSelectorControl.xaml
	/// </summary>
	public partial class ExportTypeSelectorControl : UserControl
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ExportTypeSelectorControl()
		{
			// Loads the XAML and creates exportTypeListBox; named elements exist only after this.
			InitializeComponent();
		}
	}
}
