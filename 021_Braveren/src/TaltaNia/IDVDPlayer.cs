/*
 * DVD player with a settable first menu and IMGMode render mode, plus property-change
 * notifications.
 */
using System.ComponentModel;

namespace Braveren.TaltaNia
{
    public interface IDVDPlayer : IPlayer, INotifyPropertyChanged
    {
        int FirstMenu { get; set; }

        IMGMode RenderMode { get; set; }
    }
}
