/*
 * Model contract for background attributes that adds timing values as doubles and a command
 * setting background media to the base title editor model.
 */
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows.Input;

namespace Braveren.RenroTia.Api
{
    public interface IBackgroundAttributesModel : IModel, INotifyPropertyChanged, IBaseTitleEditorModel
    {
        //track in audio editing
        double RecIn { get; set; }

        double VisibleStartTime { get; set; }

        double VisibleTimespan { get; set; }

        double Position { get; set; }

        double Duration { get; set; }

        double FrameLength { get; set; }

        ICommand SetBackgroundMediaCommand { get; }
    }
}
