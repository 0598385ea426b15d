using System;

namespace Braveren.TaltaNia
{
    /// <summary>
    /// Names the property of the export queue that changed (for example "IsProccessing").
    /// </summary>
    public class ExportTaskManagerPropertyChangedEventArgs : EventArgs
    {
        public string PropertyName { get; set; }
    }
}
