/*
 * Contract for uploading asset database objects to a named provider. It has init and end calls
 * that return success flags and lets callers start and stop state polling. State, a state message
 * and done and total file counts report progress.
 */
using System.ComponentModel;
using System.Collections.Generic;

using Braveren.AppFramework.WPF;
using Braveren.AppFramework;
using Braveren.RenroTia.Api;

using Api = Braveren.RenroTia.Api;
using Assets = Braveren.TaltaNia.AssetDb;

namespace Braveren.RenroTia.EditorComponents.Export.FileUpload
{
    public interface IFileUploadModel :
        IModel,
        INotifyPropertyChanged
    {
        IList<Assets::IDbObject> Assets { get; set; }

        string UploadProviderName { get; set; }
        string UploadProviderUrl { get;}

        FileUploadModelState State { get; set; }

        string GetStateMessage();

        bool InitUpload();
        bool EndUpload();

        void StartUploadStatePolling();
        void StopUploadStatePolling();

        int FilesTotal { get; }
        int FilesDone { get; }
    }
}
