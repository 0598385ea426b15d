/*
 * Lets a user choose which two parameters of a path point list are plotted against each other, and
 * shows the result on the embedded canvas. Setting PointList, either axis ID, Duration or
 * HorizontalHaveTime calls Refresh. Refresh rebuilds both combo boxes from the parameters found in
 * the points, then pushes the ranges and data to the canvas. Picking a combo entry writes the
 * chosen ID back into HorizontalID or VerticalID after the handler returns, which runs Refresh
 * again. Edits applied on the canvas come back through its event and go to the delegate held in
 * PathMonitorApplyPathEvent.
 */
using Braveren.AppFramework.WPF;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Interaction logic for PathMonitor.xaml
    /// </summary>
    public partial class PathMonitor : UserControl
    {
        /// <summary>
        /// PointList and the four properties registered after it share OnListChanged, so changing
        /// any of them rebuilds the combo boxes and the canvas. MonitorAxisType,
        /// PathMonitorApplyPathEvent and DisplayControlPoint have no callback.
        /// </summary>
        public static readonly DependencyProperty PointListProperty =
            DependencyProperty.Register(
                "PointList", typeof(PathPointCollection), typeof(PathMonitor),
                new PropertyMetadata(OnListChanged)
            );
        public static readonly DependencyProperty HorizontalIDProperty =
            DependencyProperty.Register(
                "HorizontalID", typeof(int), typeof(PathMonitor),
                new PropertyMetadata(OnListChanged)
            );

        public static readonly DependencyProperty VerticalIDProperty =
            DependencyProperty.Register(
                "VerticalID", typeof(int), typeof(PathMonitor),
                new PropertyMetadata(OnListChanged)
            );

        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register(
                "Duration", typeof(double), typeof(PathMonitor),
                new PropertyMetadata(OnListChanged)
            );

        public static readonly DependencyProperty HorizontalHaveTimeProperty =
            DependencyProperty.Register(
                "HorizontalHaveTime", typeof(bool), typeof(PathMonitor),
                new PropertyMetadata(OnListChanged)
            );

        public static readonly DependencyProperty MonitorAxisTypeProperty =
            DependencyProperty.Register(
                "MonitorAxisType", typeof(MonitorAxisType), typeof(PathMonitor),
                new PropertyMetadata()
            );

        /// <summary>
        /// Holds a delegate, not an event. Canvas_PathMonitorApplyPathEvent calls it with the list
        /// the canvas applies, and does nothing when it is unset.
        /// </summary>
        public static readonly DependencyProperty PathMonitorApplyPathEventProperty =
            DependencyProperty.Register(
                "PathMonitorApplyPathEvent", typeof(PathMonitorApplyPathEventHandler), typeof(PathMonitor),
                new PropertyMetadata()
            );

        public static readonly DependencyProperty DisplayControlPointProperty =
            DependencyProperty.Register(
                "DisplayControlPoint", typeof(bool), typeof(PathMonitor),
                new PropertyMetadata(false)
            );

        /// <summary>
        /// Backing lists for the two combo boxes. Combo_SelectionChanged maps a selected index back
        /// to a ParamId through them, so their order must match the combo items.
        /// </summary>
        private List<ParamSelectData> _horComboItems = new List<ParamSelectData>();
        private List<ParamSelectData> _verComboItems = new List<ParamSelectData>();

        public PathMonitor()
        {
            InitializeComponent();
        }

        public void Refresh()
        {
            // With no points there is nothing to list, and the combos and canvas keep what they
            // showed before.
            if (PointList == null)
            {
                return;
            }

            // Detaching keeps the ItemsSource and SelectedIndex changes below from counting as a
            // user pick. A pick would write IDs back and start another Refresh. The handlers are
            // reattached at the end.
            verCombo.SelectionChanged -= Combo_SelectionChanged;
            horCombo.SelectionChanged -= Combo_SelectionChanged;

            _horComboItems.Clear();
            ParamSelectData selectData = new ParamSelectData();
            // The time entry uses ParamId -1, the value GetAxisTypeByID treats as a time axis.
            // When present, it is always first in the horizontal list.
            if (HorizontalHaveTime == true)
            {
                selectData.ParamId = -1;
                selectData.Name = StringTranslator.GetString("PathEditor.PathMonitor.MasterTime");
                _horComboItems.Add(selectData);
            }

            _verComboItems.Clear();
            // Both lists default to their first entry when the current ID is not among the values.
            // For the horizontal list with the time entry, that default is how HorizontalID -1
            // ends up selected.
            int verSelectedIndex = 0;
            int horSelectedIndex = 0;
            // Example: time entry on, HorizontalID -1, VerticalID 2, values with ParamIds 1, 2 and
            // 3. The horizontal list becomes -1, 1, 3 with index 0 selected; the vertical list
            // becomes 1, 2, 3 with index 1 selected.
            foreach (PathPoint point in PointList)
            {
                foreach (PointValue value in point.ValueList)
                {
                    // A parameter on the horizontal axis is left out of the vertical list, and the
                    // reverse below, so both axes cannot show the same parameter. The
                    // FirstOrDefault check keeps each ParamId once, however many points carry it.
                    if (HorizontalID != value.ParamId)
                    {
                        if (_verComboItems.FirstOrDefault(item => item.ParamId == value.ParamId) == null)
                        {
                            selectData = new ParamSelectData();
                            selectData.ParamId = value.ParamId;
                            selectData.Name = value.Name;
                            _verComboItems.Add(selectData);
                            if (VerticalID == value.ParamId)
                            {
                                verSelectedIndex = _verComboItems.IndexOf(selectData);
                            }
                        }
                    }

                    if (VerticalID != value.ParamId)
                    {
                        if (_horComboItems.FirstOrDefault(item => item.ParamId == value.ParamId) == null)
                        {
                            selectData = new ParamSelectData();
                            selectData.ParamId = value.ParamId;
                            selectData.Name = value.Name;
                            _horComboItems.Add(selectData);
                            if (HorizontalID == value.ParamId)
                            {
                                horSelectedIndex = _horComboItems.IndexOf(selectData);
                            }
                        }
                    }
                }
            }

            horCombo.ItemsSource = _horComboItems;
            // The same list instance is assigned each time, so Items.Refresh makes the combo
            // reread its contents.
            horCombo.Items.Refresh();
            horCombo.SelectedIndex = horSelectedIndex;
            verCombo.ItemsSource = _verComboItems;
            verCombo.Items.Refresh();
            verCombo.SelectedIndex = verSelectedIndex;
            RefreshCanvas();

            verCombo.SelectionChanged += Combo_SelectionChanged;
            horCombo.SelectionChanged += Combo_SelectionChanged;
        }

        /// <summary>
        /// Asks the point list for the value range of each chosen parameter. The canvas gets new
        /// ranges, axis types and line data only when both ranges are found; otherwise it keeps its
        /// previous drawing.
        /// </summary>
        private void RefreshCanvas()
        {
            double horMin;
            double horMax;
            double verMin;
            double verMax;

            if (PointList.GetRange(HorizontalID, out horMin, out horMax) && PointList.GetRange(VerticalID, out verMin, out verMax))
            {
                canvas.SetRange(horMin, horMax, GetAxisTypeByID(HorizontalID), verMin, verMax, GetAxisTypeByID(VerticalID), PointList.FrameLength);
                canvas.SetData(PointList, HorizontalID, VerticalID, horMin, horMax, verMin, verMax);
            }
        }

        /// <summary>
        /// ID -1 is the master time entry and gets a time axis; every other ID gets a numeric axis.
        /// </summary>
        private AxisType GetAxisTypeByID(int id)
        {
            return id == -1 ? AxisType.Time : AxisType.Number;
        }

        private void Combo_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox combo = sender as ComboBox;
            if (combo == null)
            {
                return;
            }

            bool isHor = combo == horCombo;
            List<ParamSelectData> data = isHor ? _horComboItems : _verComboItems;

            if (data.Count > combo.SelectedIndex)
            {
                // The ID is written through the dispatcher, so the Refresh it triggers, which
                // replaces this combo's items and selection, runs after the current selection
                // change finishes. combo.SelectedIndex is read when the action runs, not when the
                // event fired.
                this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Normal, new Action(() =>
                {
                    if (isHor)
                    {
                        HorizontalID = data[combo.SelectedIndex].ParamId;
                    }
                    else
                    {
                        VerticalID = data[combo.SelectedIndex].ParamId;
                    }
                }));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // 防止重复监听
            canvas.PathMonitorApplyPathEvent -= Canvas_PathMonitorApplyPathEvent;
            canvas.PathMonitorApplyPathEvent += Canvas_PathMonitorApplyPathEvent;
        }

        private void Canvas_PathMonitorApplyPathEvent(PathPointCollection pointList)
        {
            if (PathMonitorApplyPathEvent != null)
            {
                PathMonitorApplyPathEvent(pointList);
            }
        }

        #region PropetySets
        public static void OnListChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PathMonitor monitor = d as PathMonitor;
            if (monitor != null)
            {
                monitor.Refresh();
            }
        }

        public PathPointCollection PointList 
        {
            get { return (PathPointCollection)GetValue(PointListProperty); }
            set { SetValue(PointListProperty, value); }
        }

        public int HorizontalID
        {
            get { return (int)GetValue(HorizontalIDProperty); }
            set { SetValue(HorizontalIDProperty, value); }
        }

        public int VerticalID
        {
            get { return (int)GetValue(VerticalIDProperty); }
            set { SetValue(VerticalIDProperty, value); }
        }

        public double Duration
        {
            get { return (double)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }

        public bool HorizontalHaveTime
        {
            get { return (bool)GetValue(HorizontalHaveTimeProperty); }
            set { SetValue(HorizontalHaveTimeProperty, value); }
        }

        public MonitorAxisType MonitorAxisType
        {
            get { return (MonitorAxisType)GetValue(MonitorAxisTypeProperty); }
            set { SetValue(MonitorAxisTypeProperty, value); }
        }

        public PathMonitorApplyPathEventHandler PathMonitorApplyPathEvent
        {
            get { return (PathMonitorApplyPathEventHandler)GetValue(PathMonitorApplyPathEventProperty); }
            set { SetValue(PathMonitorApplyPathEventProperty, value); }
        }

        public bool DisplayControlPoint
        {
            get { return (bool)GetValue(DisplayControlPointProperty); }
            set { SetValue(DisplayControlPointProperty, value); }
        }
        #endregion
    }

    /// <summary>
    /// Item for the axis combo boxes: a parameter's ParamId and Name, or -1 with the translated
    /// master-time label.
    /// </summary>
    internal class ParamSelectData
    {
        private string _name;

        private int _paramId;

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        public int ParamId
        {
            get { return _paramId; }
            set { _paramId = value; }
        }
    }
}
