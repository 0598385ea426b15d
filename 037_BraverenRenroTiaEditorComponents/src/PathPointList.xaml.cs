/*
 * Declares a user control with two bindable dependency properties, PointList and
 * DisplayControlPoint; the CLR properties are plain wrappers over GetValue and SetValue.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// PathPointList.xaml 的交互逻辑
    /// </summary>
    public partial class PathPointList : UserControl
    {
        /// <summary>
        /// Registered without metadata, so PointList defaults to null and DisplayControlPoint to
        /// false, and no change callback runs here.
        /// </summary>
        public static readonly DependencyProperty PointListProperty =
           DependencyProperty.Register("PointList", typeof(IEnumerable<PathPoint>), typeof(PathPointList));

        public static readonly DependencyProperty DisplayControlPointProperty =
           DependencyProperty.Register("DisplayControlPoint", typeof(bool), typeof(PathPointList));

        public PathPointList()
        {
            InitializeComponent();
        }

        public IEnumerable<PathPoint> PointList
        {
            get { return (IEnumerable<PathPoint>)GetValue(PointListProperty); }
            set { SetValue(PointListProperty, value); }
        }

        public bool DisplayControlPoint
        {
            get { return (bool)GetValue(DisplayControlPointProperty); }
            set { SetValue(DisplayControlPointProperty, value); }
        }
    }
}
