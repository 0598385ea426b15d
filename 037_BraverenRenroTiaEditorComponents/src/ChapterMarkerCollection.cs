using System;
using System.Collections.ObjectModel;
using Braveren.RenroTia.Api.MovieEditor;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The chapter markers of the movie, in the order the chapter track shows them. The model
    /// adds, updates and removes items one by one and then calls Refresh once, so the chapter
    /// track lays the markers out again after the whole update instead of after each change.
    /// </summary>
    public class ChapterMarkerCollection : ObservableCollection<IChapterMarkerItem>
    {
        public event EventHandler ListRefresh;

        public void Refresh()
        {
            EventHandler handler = ListRefresh;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
