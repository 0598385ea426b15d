/*
 * Contract of the smart editing model: it reports its bar mode, holds the UI dispatcher, can
 * refresh (optionally clearing first), and exposes an optional output document id.
 */
using System;
using System.ComponentModel;
using System.Windows.Threading;


namespace Braveren.RenroTia.EditorComponents.Smart
{
    #region SmartModel interface

    public interface ISmartModel : AppFramework.WPF.IModel, INotifyPropertyChanged, AppFramework.IPublicInterface
    {
        BarTool.Mode Mode { get; }
        Dispatcher UiDispatcher { get; set; }

        void Refresh(bool clearModel);
        UInt32? OutputDocumentId { get; }
    }

    #endregion
}
