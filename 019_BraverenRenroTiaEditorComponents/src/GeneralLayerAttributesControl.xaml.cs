/*
 * Hosts the general layer attributes panel; its content comes from its XAML, which the constructor
 * loads.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Controls.Primitives;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
/// <summary>
/// General Layer Attributes Expander
/// </summary>
public partial class GeneralLayerAttributesControl : UserControl
{
	public GeneralLayerAttributesControl()
	{
		InitializeComponent();
	}
}
}
