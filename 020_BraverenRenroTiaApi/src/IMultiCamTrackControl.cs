/*
 * Declares a multi-cam track control with a size reset, a drag flag, and key, mouse and
 * library-delete handlers. It also has track info and project name queries and an undo/redo call
 * returning a bool.
 */
using Braveren.TaltaNia;
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Braveren.RenroTia.Api
{
    public interface IMultiCamTrackControl
    {
        void ResetSize();
        bool IsDrag { get; set; }
        void OnKeyDownEvent(Object e);
        void OnMouseKeyDownEvent(Object sender, MouseButtonEventArgs e);
        void OnLibDeleteItems(Object deleteData);
        IList<TrackInfo> GetTrackInfo();
        string GetProjectName();
        bool OnUndoRedo(MultiCamTrackParam para, Boolean IsUndo);
    }
}
