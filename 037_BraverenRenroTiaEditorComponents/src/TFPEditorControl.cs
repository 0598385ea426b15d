/*
 * Lays out the TFPEditorView's parts in a grid of two rows and two columns built in code. Each
 * cell is a ContentControl whose Content is bound to a property path on the view, so the hosted
 * elements come from the view and change when it replaces them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The control of TFPEditorView (its DataContext): the left (control clip) and right (movie)
    /// previews side by side, the shared transport below them.
    /// </summary>
    public class TFPEditorControl : UserControl
    {
        public TFPEditorControl()
        {
            Grid grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.RowDefinitions.Add(new RowDefinition());
            // The top row takes the remaining height and the bottom row sizes to the transport.
            // The two star columns split the width equally.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            AddPart(grid, "LeftPreviewView.UIElement", 0, 0, 1);
            AddPart(grid, "RightPreviewView.UIElement", 0, 1, 1);
            // Placed in row 1, column 0 with a span of 2, the transport sits under both previews.
            AddPart(grid, "UniTransportView.UIElement", 1, 0, 2);
            Content = grid;
        }

        private static void AddPart(Grid grid, string path, int row, int column, int columnSpan)
        {
            ContentControl part = new ContentControl();
            // No Source is given, so the path resolves against the inherited DataContext. A null
            // part leaves its cell empty.
            part.SetBinding(ContentControl.ContentProperty, new Binding(path));
            Grid.SetRow(part, row);
            Grid.SetColumn(part, column);
            Grid.SetColumnSpan(part, columnSpan);
            grid.Children.Add(part);
        }
    }
}
