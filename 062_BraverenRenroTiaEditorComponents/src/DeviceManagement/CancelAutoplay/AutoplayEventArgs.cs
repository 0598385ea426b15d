using System;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay
{
    /// <summary>
    /// The system is about to show its autoplay dialog for a medium; a handler sets Cancel to keep
    /// it from showing.
    /// </summary>
    public class AutoplayEventArgs : EventArgs
    {
        public AutoplayEventArgs(string path, AutoplayContent contentType, string label)
        {
            Path = path;
            ContentType = contentType;
            Label = label;
        }

        public string Path { get; private set; }

        public AutoplayContent ContentType { get; private set; }

        public string Label { get; private set; }

        public bool Cancel { get; set; }
    }
}
