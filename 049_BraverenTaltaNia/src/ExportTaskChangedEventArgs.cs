using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Tells which task of the export queue changed and how; for an update, ChangedProperty names
    /// what changed (for example "Selected").
    /// </summary>
    public class ExportTaskChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The queue raises Added, Removed and Reset; its views read the same values as
        /// TaskAdded, TaskRemoved and TaskUpdated.
        /// </summary>
        public enum ChangeType
        {
            Added,
            Removed,
            Reset,
            // A task's selection in the queue changed.
            Selected,
            TaskAdded = Added,
            TaskRemoved = Removed,
            TaskUpdated = Reset,
        }

        public IExportTask ChangedTask { get; set; }

        public ChangeType ChangedType { get; set; }

        public string ChangedProperty { get; set; }
    }
}
