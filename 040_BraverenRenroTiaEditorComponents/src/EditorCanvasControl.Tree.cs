using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// The control's tree, made here in code rather than by its XAML: a control compiled from XAML
    /// cannot take named elements from the pages that fill it (MC3093), and the editors' pages name
    /// theirs. The tree and its names are those of EditorCanvasControl.xaml.
    /// </summary>
    public partial class EditorCanvasControl
    {
        internal EditorCanvasControl mcnv;
        internal Grid DockGrid;
        internal EditorCanvasDockingPanel leftDockPanel;
        internal Border mainCanvas;
        internal EditorCanvasDockingPanel rightDockPanel;
        internal FloatingItemsCanvasControl FloatingItemsCanvas;

        private void InitializeComponent()
        {
            mcnv = this;
            DockGrid = new Grid();
            DockGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            DockGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            DockGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            leftDockPanel = new EditorCanvasDockingPanel();
            Grid.SetColumn(leftDockPanel, 0);
            mainCanvas = new Border();
            Grid.SetColumn(mainCanvas, 1);
            rightDockPanel = new EditorCanvasDockingPanel();
            Grid.SetColumn(rightDockPanel, 2);
            FloatingItemsCanvas = new FloatingItemsCanvasControl();
            Grid.SetColumn(FloatingItemsCanvas, 1);

            DockGrid.Children.Add(leftDockPanel);
            DockGrid.Children.Add(mainCanvas);
            DockGrid.Children.Add(rightDockPanel);
            DockGrid.Children.Add(FloatingItemsCanvas);
            Content = DockGrid;
        }
    }
}
