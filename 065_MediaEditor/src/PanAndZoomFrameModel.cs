using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using Braveren.RenroTia.EditorComponents.Util;

namespace MediaEditor
{
    /// <summary>
    /// One pan-and-zoom frame (static, start, end or keyframe) over the shown picture: its zoom,
    /// centre and rotation, and where it lies on screen. Edits made on screen are announced as
    /// "Parameter"; values set by the model are not.
    /// </summary>
    public class PanAndZoomFrameModel : INotifyPropertyChanged
    {
        private PanAndZoomModel _parentModel;
        private Brush _ActiveBrush = Brushes.White;
        private Braveren.TaltaNia.PZParameter _parameters = new Braveren.TaltaNia.PZParameter(1.0, 0.0, 0.0, 0.0);
        private Rect _innerGrabRect = Rect.Empty;
        private bool _dragging;

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propname)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propname));
            }
        }

        public void Init(PanAndZoomModel parentModel, Brush activebrush)
        {
            _parentModel = parentModel;
            this._ActiveBrush = activebrush;
        }

        public PanAndZoomModel PanZoomModel
        {
            get { return _parentModel; }
        }

        public Brush ActiveBrush
        {
            get { return this._ActiveBrush; }
            set { this._ActiveBrush = value; }
        }

        public Braveren.TaltaNia.PZParameter Parameters
        {
            get { return _parameters; }
        }

        public double ParZoom { get { return _parameters.zoom; } }
        public double ParX { get { return _parameters.x; } }
        public double ParY { get { return _parameters.y; } }
        public double ParR { get { return _parameters.r; } }

        public bool Dragging
        {
            get { return _dragging; }
            set
            {
                _dragging = value;
                OnPropertyChanged("Dragging");
            }
        }

        public Rect InnerGrabRect
        {
            get { return _innerGrabRect; }
            set
            {
                _innerGrabRect = value;
                OnPropertyChanged("InnerGrabRect");
            }
        }

        private PanAndZoomCalculator Calculator
        {
            get { return _parentModel == null || _parentModel.M_PanZoomModel == null ? null : _parentModel.M_PanZoomModel.PnZCal as PanAndZoomCalculator; }
        }

        /// <summary>
        /// How many times the zoomed picture is wider than the shown content: the frame is the
        /// content's width divided by it.
        /// </summary>
        public double GetZoomSize(double zoom)
        {
            PanAndZoomCalculator pzc = Calculator;
            if (pzc == null || pzc.ContentRect.Width <= 0)
                return 1.0;
            return _parentModel.ZoomToSize(zoom).Width * pzc.ZoomFactor / pzc.ContentRect.Width;
        }

        /// <summary>
        /// The zoom value of a zoom size (see GetZoomSize).
        /// </summary>
        public double GetZoomValue(double zoomSize)
        {
            PanAndZoomCalculator pzc = Calculator;
            if (pzc == null || pzc.ZoomFactor == 0)
                return _parameters.zoom;
            return _parentModel.WidthToZoom(zoomSize * pzc.ContentRect.Width / pzc.ZoomFactor);
        }

        /// <summary>
        /// The frame on screen, unrotated: centred on the picture point of the frame's centre.
        /// </summary>
        public Rect ScreenRect
        {
            get
            {
                PanAndZoomCalculator pzc = Calculator;
                if (pzc == null)
                    return Rect.Empty;
                double zoomSize = GetZoomSize(_parameters.zoom);
                if (zoomSize <= 0)
                    return Rect.Empty;
                double w = pzc.ContentRect.Width / zoomSize;
                double h = pzc.ContentRect.Height / zoomSize;
                Vector shift = _parentModel.XYToShift(_parameters.x, _parameters.y) * pzc.ZoomFactor;
                Point center = new Point(pzc.ContentRect.Left + pzc.ContentRect.Width / 2 - shift.X,
                    pzc.ContentRect.Top + pzc.ContentRect.Height / 2 + shift.Y);
                return new Rect(center.X - w / 2, center.Y - h / 2, w, h);
            }
        }

        /// <summary>
        /// The corners, edge middles and rotate handle of the frame, turned by its rotation.
        /// </summary>
        public FrameControlDescribe FrameDescribe
        {
            get
            {
                Rect r = ScreenRect;
                if (r.IsEmpty)
                    return new FrameControlDescribe();
                FrameControlDescribe fr = new FrameControlDescribe(-r.Width / 2, r.Width / 2, -r.Height / 2, r.Height / 2);
                fr.Rotate(-_parameters.r / 180 * Math.PI);
                fr.OffSet(new Point(r.Left + r.Width / 2, r.Top + r.Height / 2));
                return fr;
            }
        }

        /// <summary>
        /// Values read from the effect: shown, not announced as an edit.
        /// </summary>
        public void SetParameters(Braveren.TaltaNia.PZParameter parameters)
        {
            _parameters = parameters;
            OnPropertyChanged("FrameDescribe");
        }

        /// <summary>
        /// An edit on screen of zoom, centre and rotation.
        /// </summary>
        public void SetParam(double zoom, double x, double y, double r)
        {
            _parameters = new Braveren.TaltaNia.PZParameter(zoom, x, y, r);
            OnPropertyChanged("FrameDescribe");
            OnPropertyChanged("Parameter");
        }

        public void SetAngle(double angle)
        {
            SetParam(_parameters.zoom, _parameters.x, _parameters.y, angle);
        }

        /// <summary>
        /// The frame moved on screen to r: its centre gives the new position, its width the zoom.
        /// </summary>
        public void SetRect(Rect r)
        {
            PanAndZoomCalculator pzc = Calculator;
            if (pzc == null || r.IsEmpty || r.Width <= 0 || pzc.ZoomFactor == 0)
                return;
            Vector shift = new Vector(pzc.ContentRect.Left + pzc.ContentRect.Width / 2 - (r.Left + r.Width / 2),
                (r.Top + r.Height / 2) - (pzc.ContentRect.Top + pzc.ContentRect.Height / 2)) / pzc.ZoomFactor;
            double x, y;
            _parentModel.ShiftToXY(shift, out x, out y);
            SetParam(GetZoomValue(pzc.ContentRect.Width / r.Width), x, y, _parameters.r);
        }
    }
}
