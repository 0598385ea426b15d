/*
 * Read-only marker row: an index, a start time and a duration as MTime, a title, a comment and an
 * integer color.
 */
using System.ComponentModel;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IMarkersListItem : INotifyPropertyChanged
    {
        int ItemIndex { get; }

        MTime StartTime { get; }

        string Title { get; }

        MTime Duration { get; }

        string Comment { get; }

        int MarkerColor { get; }
    }
}
