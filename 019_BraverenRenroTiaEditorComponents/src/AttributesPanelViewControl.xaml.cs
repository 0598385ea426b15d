/*
 * Hosts the XAML-defined panel whose named expanders AttributesPanelView fills with child views;
 * the constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    /// <summary>
    /// Interaction logic for AttributesPanelViewControl.xaml
    /// </summary>
    public partial class AttributesPanelViewControl : UserControl
    {
        public AttributesPanelViewControl()
        {
            InitializeComponent();
        }
    }
}
