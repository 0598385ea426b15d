/*
 * WPF code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent; it holds no state or logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Editors.SoundstageExtEditor
{
    /// <summary>
    /// Interaction logic for SoundstageExtEditorControl.xaml
    /// </summary>
    public partial class SoundstageExtEditorControl : UserControl
    {
        public SoundstageExtEditorControl()
        {
            InitializeComponent();
        }
    }
}
