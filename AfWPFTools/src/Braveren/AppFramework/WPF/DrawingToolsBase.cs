using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The base of the panels that hold drawing tools: the mouse events of the draw target are
    /// handed to the OnTarget methods.
    /// </summary>
    public class DrawingToolsBase : UserControl
    {
        private IDrawSource _drawTarget;

        /// <summary>The tools; _curToolIndex picks the one the mouse events go to.</summary>
        protected List<DrawToolBase> _tools = new List<DrawToolBase>();
        protected int _curToolIndex = -1;

        /// <summary>The chosen tool, or null.</summary>
        public DrawToolBase CurTool
        {
            get { return _curToolIndex >= 0 && _curToolIndex < _tools.Count ? _tools[_curToolIndex] : null; }
        }

        /// <summary>The canvas the tools draw on: the draw target, where it is one.</summary>
        protected DrawingCanvasBase DrawCanvas
        {
            get { return _drawTarget as DrawingCanvasBase; }
        }

        public virtual IDrawSource DrawTarget
        {
            get { return _drawTarget; }
            set
            {
                UIElement old = _drawTarget as UIElement;
                if (old != null)
                {
                    old.MouseDown -= OnTargetMouseDown;
                    old.MouseMove -= OnTargetMouseMove;
                    old.MouseUp -= OnTargetMouseUp;
                }
                _drawTarget = value;
                UIElement target = value as UIElement;
                if (target != null)
                {
                    target.MouseDown += OnTargetMouseDown;
                    target.MouseMove += OnTargetMouseMove;
                    target.MouseUp += OnTargetMouseUp;
                }
            }
        }

        /// <summary>
        /// Hands the target's mouse events to the chosen tool, with the canvas it draws on.
        /// </summary>
        public virtual void OnTargetMouseDown(object sender, MouseButtonEventArgs e)
        {
            DrawToolBase tool = CurTool;
            if (tool != null && DrawCanvas != null)
            {
                tool.OnMouseDown(DrawCanvas, e);
            }
        }

        public virtual void OnTargetMouseMove(object sender, MouseEventArgs e)
        {
            DrawToolBase tool = CurTool;
            if (tool != null && DrawCanvas != null)
            {
                tool.OnMouseMove(DrawCanvas, e);
            }
        }

        public virtual void OnTargetMouseUp(object sender, MouseButtonEventArgs e)
        {
            DrawToolBase tool = CurTool;
            if (tool != null && DrawCanvas != null)
            {
                tool.OnMouseUp(DrawCanvas, e);
            }
        }
    }
}
