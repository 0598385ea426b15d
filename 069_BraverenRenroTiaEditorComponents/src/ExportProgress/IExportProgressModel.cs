/*
 * Exposes a preview bitmap, status text, a progress value and an uploaded-file link. It raises
 * events that request a login or a bitmap buffer, report errors and signal a finished
 * transformation.
 */
using System;
using System.ComponentModel;

using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;


namespace Braveren.RenroTia.EditorComponents.Export.ExportProgress
{
    public interface IExportProgressModel :
        IModel,
        INotifyPropertyChanged
    {
        BitmapData BitmapData { get; }
        string ProgressStatus { get; }
        double ProgressValue { get; }
        string LinkToUploadedFile { get; }

        event EventHandler<QueryLoginEventArgs> QueryLogin;
        event EventHandler<DisplayErrorEventArgs> DisplayError;
        event EventHandler<TransformationFinishedEventArgs> TransformationFinished;
        event EventHandler<QueryBitmapBufferEventArgs> QueryBitmapBuffer;
    }
}
