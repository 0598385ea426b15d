/*
 * Marker list state in which SeekToTime is a settable MTime that raises change notification.
 */
using System.ComponentModel;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IMarkerList : INotifyPropertyChanged
    {
        MTime SeekToTime { get; set; }
    }
}
