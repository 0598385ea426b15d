/*
 * Publicly exposed controller for an export run: it can start, stop or cancel the run, report its
 * state, success and last result, and announce when it starts.
 */
using System;
using System.ComponentModel;
using Braveren.AppFramework;

namespace Braveren.RenroTia.EditorComponents.Export
{
    public interface IExportStateManager : INotifyPropertyChanged, IPublicInterface
    {
        void Start();
        void Stop();
        void Cancel();

        ExportState State { get; }

        bool IsExportSucceed { get; }
        LastExportResult LastExportResult { get; }

        event EventHandler ExportStarted;
    }
}
