/*
 * Exposes settable timing values for a title editor as doubles: position, duration, frame length
 * and record-in. The visible window is given as a start time plus a timespan.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public interface IMotionAttributesModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        double Position
        {
            get;
            set;
        }

        double Duration
        {
            get;
            set;
        }

        double FrameLength
        {
            get;
            set;
        }

        double RecIn
        {
            get;
            set;
        }

        double VisibleStartTime
        {
            get;
            set;
        }

        double VisibleTimespan
        {
            get;
            set;
        }
    }
}
