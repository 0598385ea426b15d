using System.Windows;
using System.Windows.Controls;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A box that takes all the room it is given, whatever its child asks for; DesiredChildSize
    /// tells what the child asked for.
    /// </summary>
    public class GreedyBox : Decorator
    {
        public Size DesiredChildSize { get; private set; }

        protected override Size MeasureOverride(Size constraint)
        {
            Size childSize = base.MeasureOverride(constraint);
            DesiredChildSize = childSize;
            return new Size(double.IsInfinity(constraint.Width) ? childSize.Width : constraint.Width,
                double.IsInfinity(constraint.Height) ? childSize.Height : constraint.Height);
        }
    }
}
