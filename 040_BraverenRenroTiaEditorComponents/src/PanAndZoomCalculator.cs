using System;
using System.ComponentModel;
using System.Windows;

using Braveren.RenroTia.Api;


namespace Braveren.RenroTia.EditorComponents.Util
{
	//
	// PanAndZoomCalculator
	// Works out where a content of OriginalContentSize lies on a canvas of CanvasSize:
	// fitted into the canvas (Fit) or at a free zoom factor, centred and moved by Pan.
	//
	public class PanAndZoomCalculator : IPanZoomCalculator
	{
		private const double MinFactor = 0.1;
		private const double MaxFactor = 10.0;

		private Size _CanvasSize = Size.Empty;
		private Size _OriginalContentSize = Size.Empty;
		private Thickness _FitMargin;
		private ZoomModes _ZoomMode = ZoomModes.Fit;
		private double _ZoomFactor = 1.0;
		private Vector _Pan;
		private bool _IsNeedZoom;

		// the free state left when Fit was set; PopState returns to it
		private bool _HasSavedState;
		private double _SavedZoomFactor;
		private Vector _SavedPan;

		public event PropertyChangedEventHandler PropertyChanged;

		public Size CanvasSize
		{
			get { return _CanvasSize; }
			set
			{
				if (_CanvasSize != value)
				{
					_CanvasSize = value;
					OnChanged("CanvasSize");
				}
			}
		}

		public Size OriginalContentSize
		{
			get { return _OriginalContentSize; }
			set
			{
				if (_OriginalContentSize != value)
				{
					_OriginalContentSize = value;
					OnChanged("OriginalContentSize");
				}
			}
		}

		public Thickness FitMargin
		{
			get { return _FitMargin; }
			set
			{
				if (_FitMargin != value)
				{
					_FitMargin = value;
					OnChanged("FitMargin");
				}
			}
		}

		public bool IsInitialized
		{
			get
			{
				return !_CanvasSize.IsEmpty && !_OriginalContentSize.IsEmpty
					&& _CanvasSize.Width > 0 && _CanvasSize.Height > 0
					&& _OriginalContentSize.Width > 0 && _OriginalContentSize.Height > 0;
			}
		}

		public ZoomModes ZoomMode
		{
			get { return _ZoomMode; }
			set
			{
				if (_ZoomMode == value)
				{
					return;
				}
				if (value == ZoomModes.Fit)
				{
					_HasSavedState = true;
					_SavedZoomFactor = _ZoomFactor;
					_SavedPan = _Pan;
					_Pan = new Vector();
				}
				else
				{
					_ZoomFactor = FitZoomFactor;
				}
				_ZoomMode = value;
				OnChanged("ZoomMode");
			}
		}

		/// <summary>
		/// The factor the content is shown at; in Fit mode that is FitZoomFactor.
		/// Setting it switches to Free.
		/// </summary>
		public double ZoomFactor
		{
			get { return _ZoomMode == ZoomModes.Fit ? FitZoomFactor : _ZoomFactor; }
			set
			{
				_ZoomFactor = Math.Max(MinZoomFactor, Math.Min(MaxZoomFactor, value));
				_ZoomMode = ZoomModes.Free;
				OnChanged("ZoomFactor");
			}
		}

		public double MaxZoomFactor
		{
			get { return Math.Max(MaxFactor, FitZoomFactor); }
		}

		public double MinZoomFactor
		{
			get { return Math.Min(MinFactor, FitZoomFactor); }
		}

		public bool FreeZoomIs1
		{
			get { return _ZoomMode == ZoomModes.Free && _ZoomFactor == 1.0; }
		}

		public double FitZoomFactor
		{
			get
			{
				if (!IsInitialized)
				{
					return 1.0;
				}
				double w = Math.Max(0.0, _CanvasSize.Width - _FitMargin.Left - _FitMargin.Right);
				double h = Math.Max(0.0, _CanvasSize.Height - _FitMargin.Top - _FitMargin.Bottom);
				return Math.Min(w / _OriginalContentSize.Width, h / _OriginalContentSize.Height);
			}
		}

		public Vector Pan
		{
			get { return _Pan; }
			set
			{
				if (_Pan != value)
				{
					_Pan = value;
					OnChanged("Pan");
				}
			}
		}

		public bool IsNeedZoom
		{
			get { return _IsNeedZoom; }
			set { _IsNeedZoom = value; }
		}

		public Size ZoomedContentSize()
		{
			if (!IsInitialized)
			{
				return Size.Empty;
			}
			double f = ZoomFactor;
			return new Size(_OriginalContentSize.Width * f, _OriginalContentSize.Height * f);
		}

		/// <summary>
		/// The content's place on the canvas: centred in the area inside FitMargin, moved by Pan.
		/// </summary>
		public Rect ContentRect
		{
			get
			{
				if (!IsInitialized)
				{
					return Rect.Empty;
				}
				Size z = ZoomedContentSize();
				double areaW = _CanvasSize.Width - _FitMargin.Left - _FitMargin.Right;
				double areaH = _CanvasSize.Height - _FitMargin.Top - _FitMargin.Bottom;
				double x = _FitMargin.Left + (areaW - z.Width) / 2.0 + _Pan.X;
				double y = _FitMargin.Top + (areaH - z.Height) / 2.0 + _Pan.Y;
				return new Rect(x, y, z.Width, z.Height);
			}
		}

		/// <summary>
		/// The part of ContentRect that lies on the canvas.
		/// </summary>
		public Rect DisplayedContentRect
		{
			get
			{
				Rect rc = ContentRect;
				if (rc.IsEmpty)
				{
					return rc;
				}
				rc.Intersect(new Rect(_CanvasSize));
				return rc;
			}
		}

		/// <summary>
		/// Zooms to factor keeping the content point under pt (canvas coordinates) in place.
		/// </summary>
		public void ZoomAroundPoint(double factor, Point pt)
		{
			if (!IsInitialized)
			{
				ZoomFactor = factor;
				return;
			}
			Rect before = ContentRect;
			double oldFactor = ZoomFactor;
			_ZoomFactor = Math.Max(MinZoomFactor, Math.Min(MaxZoomFactor, factor));
			_ZoomMode = ZoomModes.Free;
			Rect after = ContentRect;
			double scale = _ZoomFactor / oldFactor;
			double wantX = pt.X - (pt.X - before.Left) * scale;
			double wantY = pt.Y - (pt.Y - before.Top) * scale;
			_Pan = new Vector(_Pan.X + wantX - after.Left, _Pan.Y + wantY - after.Top);
			OnChanged("ZoomFactor");
		}

		/// <summary>
		/// Returns to the free zoom and pan left when Fit was set.
		/// </summary>
		public void PopState()
		{
			if (!_HasSavedState)
			{
				return;
			}
			_HasSavedState = false;
			_ZoomFactor = _SavedZoomFactor;
			_Pan = _SavedPan;
			_ZoomMode = ZoomModes.Free;
			OnChanged("ZoomMode");
		}

		private void OnChanged(string name)
		{
			PropertyChangedEventHandler handler = PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(name));
				handler(this, new PropertyChangedEventArgs("ContentRect"));
			}
		}
	}
}
