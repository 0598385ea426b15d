/*
 * Describes a group header model that reports collapsed state, vertical offset and header spacing,
 * raises change notifications, and copies or clones itself.
 */
using Braveren.AppFramework.WPF;
using System;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    internal interface IGroupHeaderModel : IModel, System.ComponentModel.INotifyPropertyChanged, ICloneable
    {
        bool IsCollapsed { get; }
        double GetVerticalOffset();
        double GetHeaderSpacing();
        void CopyFrom(IGroupHeaderModel otherModel);
    }
}
