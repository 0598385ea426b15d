/*
 * Exposes a navigator tied to a timeline model, with a settable start time and timespan, an
 * editor-mode flag, and calls to zoom, show the entire movie and scroll.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
	public interface INavigatorModel : IModel, INotifyPropertyChanged
    {
        ITimelineModel TimelineModel
        {
            get;
            set;
        }

        double NavigatorStartTime
        {
            get;
            set;
        }

        double NavigatorTimespan
        {
            get;
            set;
        }

        bool IsEditorMode
        {
            get;
            set;
        }

        void OnEditingObjectChanged(uint trackIndex, uint clipIndex);
        void ZoomNavigator(double span);
        void ZoomEntireMovie(bool withoutAnimation);
        void ScrollNavigator(double start);
    }
}
