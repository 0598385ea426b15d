/*
 * Code-behind for the burn image user control: pressing Delete runs RemoveSelectedCommand of a
 * BurnImageView DataContext, and does nothing for any other DataContext.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api.Export;

namespace Braveren.RenroTia.EditorComponents.Export.BurnImage
{
	public partial class BurnImageControl : UserControl
	{

		#region Constructor
		public BurnImageControl()
		{
			InitializeComponent();
		}
		#endregion

		#region Event Handler
		private void UserControl_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Delete && (DataContext is BurnImageView))
			{
				((BurnImageView)DataContext).RemoveSelectedCommand.Execute(null);
			}
		}
		#endregion
	}
}
