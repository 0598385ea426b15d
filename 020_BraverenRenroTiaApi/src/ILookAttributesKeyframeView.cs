/*
 * View for look-attribute keyframes; SelectKeyframe receives a WPF Rect that describes the
 * selection.
 */
using System.ComponentModel;
using System.Windows;
using Braveren.AppFramework.WPF;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface ILookAttributesKeyframeView : IView, System.ComponentModel.INotifyPropertyChanged
    {
        void SelectKeyframe(Rect rec);
    }
}
