/*
 * Holds the view side of the path position editor, together with PointValue, a bindable point
 * entry with a name, value, path type and nested anchor entries. PointValue.Update copies another
 * entry into this one and reuses the existing anchor objects in place. SignUnUpdated clears a flag
 * that Update sets again, so IsUpdated reports whether Update ran since the mark.
 * PathPositionEditorView owns a PathPositionEditorControl whose DataContext is the view. It
 * refreshes the control's monitor when the model's PointList changes and forwards Apply and the
 * start and end of curve drawing to a PathPositionEditorModel.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using Braveren.TaltaNia;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    [ComVisible(false)]
    public class PointValue : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion

        private bool _updated = true;
        public void SignUnUpdated()
        {
            _updated = false;
        }

        /// <summary>
        /// Anchors present in both are updated in place, extra anchors from other are appended as
        /// the same objects, and surplus ones here are removed. With 3 anchors here and 2 in other,
        /// the first two are updated and index 2 is removed. Only Value and Name raise
        /// PropertyChanged.
        /// </summary>
        public void Update(PointValue other)
        {
            _updated = true;
            _name = other.Name;
            _value = other.Value;
            _type = other.Type;
            _anchorTime = other._anchorTime;
            for (int i = 0; i < other._anchors.Count; ++i)
            {
                if (_anchors.Count > i)
                {
                    _anchors[i].Update(other._anchors[i]);
                }
                else
                {
                    _anchors.Add(other._anchors[i]);
                }
            }
            while (_anchors.Count > other._anchors.Count)
            {
                _anchors.RemoveAt(other._anchors.Count);
            }
            OnPropertyChanged("Value");
            OnPropertyChanged("Name");

        }

        /// <summary>
        /// Only Bezier entries are renamed; each anchor gets the translated format filled in with
        /// its index, starting at 0.
        /// </summary>
        public void ResetPointName()
        {
            if (Type == GroupPathType.bezier)
            {
                string format = StringTranslator.GetString("PathEditor.PresetControlPointNameFormat");
                for (int i = 0; i < Anchors.Count; ++i)
                {
                    Anchors[i].Name = string.Format(format, i);
                }
            }
        }

        public bool IsUpdated
        {
            get
            {
                return _updated;
            }
        }

        /// <summary>
        /// Stays -1 until a caller assigns a parameter ID.
        /// </summary>
        private int _paramId = -1;
        public int ParamId
        {
            get { return _paramId; }
            set { _paramId = value; }
        }

        private string _name = string.Empty;
        public string Name
        {
            get { return _name; }
            set { if (_name != value) { _name = value; OnPropertyChanged("Name"); } }
        }

        private double _value = 0.0;
        public double Value
        {
            get { return _value; }
            set { if (_value != value) { _value = value; OnPropertyChanged("Value"); } }
        }

        /// <summary>
        /// Type and AnchorTime raise no change notification. Name and Value do, and only when the
        /// new value actually differs.
        /// </summary>
        private GroupPathType _type = GroupPathType.linear;
        public GroupPathType Type
        {
            get { return _type; }
            set { _type = value; }
        }

        private double _anchorTime = 0.0;
        public double AnchorTime
        {
            get { return _anchorTime; }
            set { _anchorTime = value; }
        }

        private System.Collections.ObjectModel.ObservableCollection<PointValue> _anchors = new System.Collections.ObjectModel.ObservableCollection<PointValue>();
        public System.Collections.ObjectModel.ObservableCollection<PointValue> Anchors
        {
            get { return _anchors; }
        }
    }

    [ComVisible(false)]
    class PathPositionEditorView : View, IPathEditorView
    {
        private PathPositionEditorControl _userControl;
        public PathPositionEditorView()
        {
            _userControl = new PathPositionEditorControl();
            // The control finds this view through its DataContext, which its Apply method relies
            // on.
            _userControl.DataContext = this;
        }

        public override void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            string propName = e.PropertyName;
            switch(propName)
            {
                // A new point list only refreshes the monitor element declared in the control's
                // markup.
                case "PointList":
                    _userControl.monitor.Refresh();
                    break;
                default:
                    break;
            }
        }


        private PathToolType _toolSelector = PathToolType.Selection;
        public PathToolType ToolSelector
        {
            get
            {
                return _toolSelector;
            }
            set
            {
                // Leaving Curve ends curve drawing on the model before the value changes; entering
                // Curve starts it after the change is announced. Both steps are skipped when the
                // model is not a PathPositionEditorModel.
                if (_toolSelector != value)
                {
                    PathPositionEditorModel model = Model as PathPositionEditorModel;
                    if (_toolSelector == PathToolType.Curve && model != null)
                    {
                        model.EndDrawCurve();
                    }
                    _toolSelector = value;
                    OnPropertyChanged("ToolSelector");
                    if (_toolSelector == PathToolType.Curve && model != null)
                    {
                        model.StartDrawCurve();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing when the model is not a PathPositionEditorModel.
        /// </summary>
        public void Apply(PathPointCollection pointList)
        {
            PathPositionEditorModel model = Model as PathPositionEditorModel;
            if (model!= null)
            {
                model.Apply(pointList);
            }
        }
        /// <summary>
        /// 	对于每一个视图需要返回一个视图名称，这样便于后门判断。
        /// 	
        /// </summary>
        public override string ViewName
        {
            get
            {
                return "PathPositionEditorView"; 
            }
        }

        /// <summary>
        ///  返回视图的实体对象
        /// </summary>
        public override FrameworkElement UIElement
        {
            get
            {
                return _userControl;
            }
        }

        public string PathEditorName
        {
            get
            {
                // Looked up through StringTranslator on every read, so it follows the current
                // translation.
                return StringTranslator.GetString("PathEditor.Title");
            }
        }
    }
}
