/*
 * Model for a tag tree of project bins; its own single member is the selected Tag, which can be
 * read and set.
 */
using System.ComponentModel;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;

using Braveren.RenroTia.EditorComponents.MediaBrowser;

namespace Braveren.RenroTia.EditorComponents.Export.Settings.TargetDrive
{
    public interface IProjectBinsTagTreeModel :
        IModel,
        INotifyPropertyChanged
    {
        Tag SelectedTag { get; set; }
    }
}
