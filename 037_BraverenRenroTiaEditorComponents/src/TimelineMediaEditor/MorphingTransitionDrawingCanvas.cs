/*
 * Lets a morphing transition's point line be edited on a drawing canvas. A left mouse-up goes to
 * the current tool, and the line's points are then reported to the IMorphingTransitionEditorModel
 * in DataContext. A right mouse-up on an inner handle opens a context menu, built when the control
 * loads, whose one item deletes that point; the index chosen by the right-click is kept in a field
 * until the command runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.Util.DrawCanvas;
using System.Windows.Controls;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents.TimelineMediaEditor
{
    public partial class MorphingTransitionDrawingCanvas : DrawingCanvas
    {
        int m_deletePointIndex = 0;

        public MorphingTransitionDrawingCanvas()
        {
            DeletePointCommand = new ModelCommand(DeletePointCommandExec, null);
            this.Loaded += OnLoaded;
        }

        protected override void DrawingCanvas_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // With no tool object for the current Tool, the event is left unhandled so it keeps
            // routing.
            if (tools[(int)base.Tool] == null)
                return;

            if (e.ChangedButton == MouseButton.Left)
            {
                tools[(int)base.Tool].OnMouseUp(this, e);
                NotifyPropertyValueChange();
            }
            else if (e.ChangedButton == MouseButton.Right)
            {
                int nSelectedIndex = this.GraphicsObject.MakeHitTest(e.GetPosition(this));
                // Handles are numbered from 1, so this skips the first and the last handle and
                // acts only when more than five handles exist. With six handles, hits on 2 to 5
                // qualify, and a hit on 3 stores 2 as the PointList index.
                if (nSelectedIndex > 1 && nSelectedIndex < this.GraphicsObject.HandleCount && this.GraphicsObject.HandleCount > 5)
                {
                    m_deletePointIndex = nSelectedIndex - 1;
                    ContextMenu.IsOpen = true;
                }
            }
            e.Handled = true;
        }

        void NotifyPropertyValueChange()
        {
            IMorphingTransitionEditorModel model = DataContext as IMorphingTransitionEditorModel;
            if (model != null && this.GraphicsObject != null)
            {
                List<Point> point = new List<Point>();
                if (this.GraphicsObject is GraphicsMultiLine)
                {
                    for (int index = 1; index <= this.GraphicsObject.HandleCount; index++)
                    {
                        // Coordinates are divided by the canvas size, so a handle at x=150 on a
                        // canvas 300 wide is sent as 0.5.
                        point.Add(new Point(this.GraphicsObject.GetHandle(index).X / this.Width, this.GraphicsObject.GetHandle(index).Y / this.Height));
                    }
                    model.OnAdjustPointListChanged(point, this.Name);
                }
            }
        }

        void OnLoaded(object sender, RoutedEventArgs e)
        {
            ContextMenu = new ContextMenu();
            ContextMenu.Style = (Style)FindResource("Skin02_ContextMenu_Style");
            MenuItem item = new MenuItem();
            item.Header = FindResource("MorphingTransitionEditorControl.DeletePoint");
            item.Command = DeletePointCommand;
            ContextMenu.Items.Add(item);
        }

        public ModelCommand DeletePointCommand { get; set; }

        public void DeletePointCommandExec(object parameter)
        {
            // The index is 0 until a qualifying right-click sets it, so the command does nothing
            // before that; the count check guards against a list that has shrunk since.
            if (m_deletePointIndex > 0 && this.GraphicsObject is GraphicsMultiLine)
            {
                GraphicsMultiLine graphicMultiLine = this.GraphicsObject as GraphicsMultiLine;
                if ( m_deletePointIndex < graphicMultiLine.PointList.Count )
                {
                    graphicMultiLine.PointList.RemoveAt(m_deletePointIndex);
                    NotifyPropertyValueChange( );
                }
            }
        }
    }    
}
