using System.Windows.Controls;

namespace DesktopNS
{
    /// <summary>
    /// The editing line of the main window: the documents of its EditorLine (the DataContext), each
    /// as an EditorLineItem.
    /// </summary>
    public partial class EditorLineControl : UserControl
    {
        public EditorLineControl()
        {
            InitializeComponent();
        }
    }
}
