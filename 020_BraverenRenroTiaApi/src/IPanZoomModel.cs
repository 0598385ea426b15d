/*
 * Pairs a settable pan/zoom state with a read-only calculator. It declares content size and fit
 * margin properties matching the calculator's names and types.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows;
using System.Windows.Threading;

namespace Braveren.RenroTia.Api
{
	public interface IPanZoomModel : IModel, INotifyPropertyChanged
	{
		PanZoomStates PanZoomState
		{
			get;
			set;
		}

		IPanZoomCalculator PnZCal
		{
			get;
		}

		/// <summary>
		/// PinP的尺寸
		/// </summary>
		Size OriginalContentSize
		{
			get;
			set;
		}

		/// <summary>
		/// PinP的主视频间距
		/// </summary>
		Thickness FitMargin
		{
			get;
			set;
		}
	}
}
