/*
 * Contract for one browser item tied to a database record by ID. It exposes state flags, a caption
 * and a rating, events for initialization and record change, and UpdateContentFromDb. It also
 * implements IComparable, so items can be sorted.
 */
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia.AssetDb;
using System;
using System.ComponentModel;
using System.Windows.Controls;

namespace Braveren.RenroTia.Api
{
    public interface IBrowserItemModel : IModel, INotifyPropertyChanged, IComparable
    {
        event EventHandler Initialized;

        event EventHandler RecordChanged;

        UInt32 RecordId { get; }

        DbRecord Record { get; }

        IMediaLibraryModel LibraryModel { get; }

        Boolean IsCurrent { get; }

        Boolean IsActive { get; }

        Boolean IsSelected { get; }

        Boolean IsPlayable { get; }

        Boolean IsPreviewable { get; }

        /// <summary>
        /// IsPlaying is the only settable member.
        /// </summary>
        Boolean IsPlaying { get; set; }

        Boolean IsOffline { get; }

        Boolean IsScene { get; }

        Boolean HasScenes { get; }

        Boolean IsReadOnlyCaption { get; }

        String Caption { get; }

        Int32 Rating { get; }

        void UpdateContentFromDb();
    }
}
