/*
 * A view contract whose only own member selects keyframes by a rectangle.
 */
using System.Windows;
using Braveren.AppFramework.WPF;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    public interface IMotionAttributesKeyframeView : IView, INotifyPropertyChanged
    {
        void SelectKeyframe(Rect rec);
    }
}
