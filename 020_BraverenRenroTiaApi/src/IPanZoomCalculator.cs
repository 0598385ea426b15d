/*
 * Holds pan and zoom state: a pan vector, zoom mode and factor with min, max and fit factors, fit
 * margin and original content size. It reports the zoomed size and the displayed and content
 * rectangles.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;

namespace Braveren.RenroTia.Api
{
	public interface IPanZoomCalculator
	{
		bool IsInitialized
		{
			get;
		}

		Vector Pan
		{
			get;
			set;
		}

		ZoomModes ZoomMode
		{
			get;
			set;
		}

		double ZoomFactor
		{
			get;
			set;
		}

		double MaxZoomFactor
		{
			get;
		}

		double MinZoomFactor
		{
			get;
		}

		bool FreeZoomIs1
		{
			get;
		}

		double FitZoomFactor
		{
			get;
		}

		Thickness FitMargin
		{
			get;
			set;
		}

		Size OriginalContentSize
		{
			get;
			set;
		}

		/// <summary>
		/// PropertyChanged is declared directly rather than by inheriting INotifyPropertyChanged,
		/// so this type alone is not usable as that interface.
		/// </summary>
		event PropertyChangedEventHandler PropertyChanged;
		Size ZoomedContentSize();
		Rect DisplayedContentRect
		{
			get;
		}
		bool IsNeedZoom
		{
			get;
			set;
		}
        Rect ContentRect { get; }
	}
}
