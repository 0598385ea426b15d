/*
 * Defines the model behind an image-burning view. It holds an observable list of source items with
 * their total size, a writer chosen by index from ExportDeviceWriterList, the disk name and
 * progress values. It offers commands to open sources, start or cancel burning and remove entries,
 * and raises events for path requests, selection changes, dialog-close requests and errors.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

using Braveren.RenroTia.Api.Export;

namespace Braveren.RenroTia.EditorComponents.Export.BurnImage
{
    public interface IBurnImageModel :
        IModel,
        INotifyPropertyChanged
    {
        BurnImageType BurnImageType { set; get; }
        ObservableCollection<ISourceItem> ActiveSourceList { get; }

        IExportDeviceWriter[] ExportDeviceWriterList { get; }
        int SelectedExportDeviceWriterIndex { get; set; }

        string BurntDiskName { get; set; }
        string ProgressStatus { get; }
        bool ProgressBlinking { get; }
        double ProgressBurningDisk { get; }

        BurnImageState State { get; }

        long ActiveSourceListSize { get; }

        bool IsEjectAfterBurningRequired { get; set; }
        bool IsClosingDialogAfterBurningRequired { get; set; }

        string DefaultDiskName { get; }
        void OpenSource();
        event EventHandler<PathRequestEventArgs> PathRequest;
        void StartBurning();
        bool CancelBurning();
        void RemoveSelected();
        void RemoveAll();
        event EventHandler SelectionChanged;
        event EventHandler CloseDialogRequest;
        event EventHandler<DisplayErrorEventArgs> DisplayError;
    }

    /// <summary>
    /// One entry of ActiveSourceList, with a name, a full path, a selection flag and a size, able
    /// to remove itself and to notify bound views of changes.
    /// </summary>
    public interface ISourceItem : INotifyPropertyChanged
    {
        string Name { get; set; }
        string FullPath { get; set; }
        bool IsSelected { get; set; }
        long Size { get; set; }
        void Remove();
    }
}
