/*
 * Code-behind that only loads the control's XAML markup through InitializeComponent in its
 * constructor.
 */
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// TransitionGrip.xaml 的交互逻辑
    /// </summary>
    public partial class TransitionGrip : UserControl
    {
        public TransitionGrip()
        {
            InitializeComponent();
        }
    }
}
