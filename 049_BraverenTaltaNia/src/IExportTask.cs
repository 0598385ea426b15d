/*
 * Declares an export task record, its states, and a manager that keeps tasks in a list, starts and
 * stops processing, and finds, replaces, deletes or resets tasks by Guid. Each task links back to
 * its manager through Manager.
 */
using System;
using System.Collections.Generic;
using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
    public enum TaskState
    {
        /// <summary>
        /// Zero is the default, so an uninitialized TaskState reads as Ready.
        /// </summary>
        Ready = 0,
        Stopped,
        Exported,
        Exporting,
        Error
    }

    public struct TaskPathAndBinInfo
    {
        public string TargetFilePath;
        public string ExportProjectBin;
    }

    public interface IExportTask : IPublicInterface
    {
        /// <summary>
        /// ID has only a getter, and this Guid is the key that GetTaskByID, DeleteTask, ResetTask
        /// and SelectedTask use.
        /// </summary>
        Guid ID { get; }
        string Data { get; set; }
        string Format { get; set; }
        string Preset { get; set; }
        string Destination { get; set; }
        string FileName { get; set; }
        string ExportFileFullName { get; set; }
        string ExportProjectBin { get; set; }
        TaskState State { get; set; }
        bool IsChecked { get; set; }
        bool IsSelected { get; set; }
        string Extension { get; set; }
        IExportTaskManager Manager { get; set; }

    }

    public interface IExportTaskManager : IPublicInterface
    {
        event EventHandler<ExportTaskChangedEventArgs> TaskChanged;
        event EventHandler<ExportTaskManagerPropertyChangedEventArgs> PropertyChanged;
        /// <summary>
        /// The property returns a List&lt;IExportTask&gt; type, not a read-only view.
        /// </summary>
        List<IExportTask> TaskList { get; }
        bool IsProccessing { get; }
        bool Start();
        bool Stop();
        bool AddTask(IExportTask task);
        bool DeleteTask(Guid id);
        bool DeleteAllTask();
        bool ResetTask(Guid id);
        IExportTask GetTaskByID(Guid id);
        string QueryCurTaskFilePath(string defaultName, string defaultExtention);
        string QueryCurTaskFolder();
        bool ReplaceTask(IExportTask task, Guid id);
        IExportTask GetSelectedTask();
        void SelectedTask(Guid id);
        List<TaskPathAndBinInfo> TaskPathAndBinInfoList { get; }
    }
}
