/*
 * Wraps one export task for WPF binding while storing only the task's Guid. Every property getter
 * looks up the live IExportTask through the IExportTaskManager published on PublicInterface, so
 * values always reflect the manager's current copy. When the manager or the task is missing,
 * getters fall back to an empty string, false, or a default brush. SetTask switches the wrapped
 * Guid and raises PropertyChanged so bindings read the values again. Delete, Reset, Duplicate and
 * the IsChecked setter change the task through the manager rather than through this object.
 */
using System.Windows;
using System.Windows.Media;
using Braveren.TaltaNia;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System;
using Braveren.RenroTia.ElromexTools;
using System.ComponentModel;
using System.Xml;

namespace Braveren.RenroTia.EditorComponents.Export
{
    public class ExportTask : INotifyPropertyChanged
    {
        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        #endregion Events

        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when no handler is
        /// attached.
        /// </summary>
        public void NofityPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The only stored state. Every other member finds its task through this id.
        /// </summary>
        public Guid Guid { get; set; }
        public IExportTask Task
        {
            // The manager is looked up again on every read and nothing is cached. With no manager
            // published, the result is null.
            get
            {
                var manager = PublicInterface.Get<IExportTaskManager>();
                if (manager == null)
                    return null;
                return manager.GetTaskByID (Guid);
            }
        }
        public string FileName
        {
            get
            {
                // Reading Task once into a local keeps this getter to a single manager lookup.
                var task = Task;
                return task == null ? string.Empty : task.FileName;
            }
        }

        public string ExportFileFullName
        {
            get
            {
                var task = Task;
                return task == null ? string.Empty : task.ExportFileFullName;
            }
        }

        public string Format
        {
            get
            {
                var task = Task;
                return task == null ? string.Empty : task.Format;
            }
        }

        public string Preset
        {
            get
            {
                var task = Task;
                return task == null ? string.Empty : task.Preset;
            }
        }

        public string Destination
        {
            get
            {
                var task = Task;
                return task == null ? string.Empty : task.Destination;
            }
        }

        public string State
        {
            get
            {
                var task = Task;
                if (task == null)
                {
                    return string.Empty;
                }
                // Turns each of the four known states into localized text through its
                // StringTranslator key; any other state gives an empty string.
                switch (task.State)
                {
                    case TaskState.Ready:
                        return StringTranslator.GetString("ExportEditor.TaskState.Ready");
                    case TaskState.Stopped:
                        return StringTranslator.GetString("ExportEditor.TaskState.Stopped");
                    case TaskState.Exported:
                        return StringTranslator.GetString("ExportEditor.TaskState.Exported");
                    case TaskState.Exporting:
                        return StringTranslator.GetString("ExportEditor.TaskState.Exporting");
                }
                return string.Empty;
            }
        }

        public bool IsChecked
        {
            get
            {
                var task = Task;
                return task != null && task.IsChecked;
            }
            set
            {
                // The change is applied to the task returned by the manager and then written back
                // with ReplaceTask under the same Guid.
                var manager = PublicInterface.Get<IExportTaskManager>();
                IExportTask task = manager.GetTaskByID(Guid);
                task.IsChecked = value;
                manager.ReplaceTask(task, Guid);
            }
        }

        public SolidColorBrush StateColor
        {
            get
            {
                var task = Task;
                if (task == null)
                {
                    return new SolidColorBrush(Colors.White);
                }
                // Stopped shows in red and Exported in green, while Ready and Exporting use the
                // skin's normal text brush. A missing task or any other state gives white.
                // FindResource throws if the key is absent, and the as cast gives null if the
                // resource is not a SolidColorBrush.
                switch (task.State)
                {
                    case TaskState.Ready:
                        return  Application.Current.FindResource("Skin05_TextColor_Normal") as SolidColorBrush;
                    case TaskState.Stopped:
                        return new SolidColorBrush(Colors.Red);
                    case TaskState.Exported:
                        return new SolidColorBrush(Colors.Green);
                    case TaskState.Exporting:
                        return Application.Current.FindResource("Skin05_TextColor_Normal") as SolidColorBrush;
                }
                return new SolidColorBrush(Colors.White);
            }
        }

        public SolidColorBrush NormalFont
        {
            get
            {
                var task = Task;
                if (task == null)
                {
                    // A task that can no longer be found is drawn in the skin's disabled text
                    // colour.
                    return Application.Current.FindResource("Skin05_TextColor_Disable") as SolidColorBrush;
                }
                return Application.Current.FindResource("Skin05_TextColor_Normal") as SolidColorBrush;
            }
        }

        public bool IsTaskEnable
        {
            get
            {
                var task = Task;
                // Only a task in the Ready state counts as enabled; Stopped, Exporting and
                // Exported tasks do not.
                return (task != null && task.State == TaskState.Ready);
            }
        }

        public bool IsExported
        {
            get
            {
                var task = Task;
                return task != null && task.State == TaskState.Exported;
            }
        }

        public void Delete()
        {
            var manager = PublicInterface.Get<IExportTaskManager>();
            manager.DeleteTask(Guid);
        }

        public void Reset()
        {
            var manager = PublicInterface.Get<IExportTaskManager>();
            manager.ResetTask(Guid);
        }

        public void Duplicate()
        {
            var manager = PublicInterface.Get<IExportTaskManager>();
            if (Task != null)
            {
                XmlDocument doc = new XmlDocument();
                // Task.Data holds XML. The XPath "TransformService" is relative to the document,
                // so it matches only a root element with that name, whose DocPath attribute names
                // a file.
                doc.LoadXml(Task.Data);
                XmlElement node = doc.SelectSingleNode("TransformService") as XmlElement;
                string fromPath = node.GetAttribute("DocPath");
                string strDir = System.IO.Path.GetDirectoryName(fromPath);
                // The document file is copied beside the original under a fresh Guid name, so the
                // duplicate does not share it; for example, C:\p\a.axp is copied to
                // C:\p\<new-guid>.axp. File.Copy throws if the source file is missing.
                string toPath = System.IO.Path.Combine(strDir, Guid.NewGuid().ToString() + ".axp");
                System.IO.File.Copy(fromPath, toPath);
                node.SetAttribute("DocPath", toPath);

                // The new instance comes from the type published for IExportTask. Every listed
                // field is copied from the source task, including State, so an Exported task is
                // duplicated as Exported. Only Data differs, because it now carries the new
                // DocPath.
                IExportTask task = ClassTypeImplementingInterface.CreateInstance<IExportTask>();
                task.Data = doc.OuterXml;
                task.Destination = Task.Destination;
                task.ExportProjectBin = Task.ExportProjectBin;
                task.FileName = Task.FileName;
                task.ExportFileFullName = Task.ExportFileFullName;
                task.Format = Task.Format;
                task.IsChecked = Task.IsChecked;
                task.Manager = Task.Manager;
                task.Preset = Task.Preset;
                task.State = Task.State;
                manager.AddTask(task);
            }
        }

        /// <summary>
        /// Rebinds this wrapper to another task and raises a change for each listed derived
        /// property, so bound views read the new task's values.
        /// </summary>
        public void SetTask(IExportTask task)
        {
            Guid = task.ID;
            NofityPropertyChanged("FileName");
            NofityPropertyChanged("Format");
            NofityPropertyChanged("Preset");
            NofityPropertyChanged("Destination");
            NofityPropertyChanged("State");
            NofityPropertyChanged("StateColor");
            NofityPropertyChanged("IsChecked");
            NofityPropertyChanged("NormalFont");
            NofityPropertyChanged("IsExported");
            NofityPropertyChanged("IsTaskEnable");

            // The task's ExportProjectBin is also written to JalreVia.ProjectBinSelectTag, which
            // lies outside this object.
            JalreVia.ProjectBinSelectTag = task.ExportProjectBin;
        }
    }
}
