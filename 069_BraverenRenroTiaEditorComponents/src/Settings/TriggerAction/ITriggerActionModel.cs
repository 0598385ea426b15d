/*
 * Holds four switches for follow-up actions: a sound, opening the folder, PC shutdown and adding
 * to the database. It reports whether a MyDVD file is exported and raises an event to show a
 * shutdown dialog.
 */
using System;
using System.ComponentModel;

using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TriggerAction
{
    public interface ITriggerActionModel :
        IModel,
        INotifyPropertyChanged
    {
        event EventHandler<ShutDownEventArgs> ShowShutDownDialog;
        bool IsExportMyDVDFile { get; }

        bool EnableAcousticNotification { get; set; }
        bool EnableOpenFolder { get; set; }
        bool EnableShutdownPC { get; set; }
        bool EnableAddObjectIntoDatabase { get; set; }
    }
}
