using System;

namespace Api
{
    /// <summary>
    /// An object of the preview was dragged; DragAttributeType says which attribute the drag changed.
    /// </summary>
    public class PreviewPlayerDragEventArgs : EventArgs
    {
        public PreviewPlayerDragEventArgs(TitleAttributeType dragAttributeType)
        {
            DragAttributeType = dragAttributeType;
        }

        public TitleAttributeType DragAttributeType { get; private set; }
    }
}
