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

        public virtual void OnTargetMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        public virtual void OnTargetMouseMove(object sender, MouseEventArgs e)
        {
        }

        public virtual void OnTargetMouseUp(object sender, MouseButtonEventArgs e)
        {
        }
    }
}
