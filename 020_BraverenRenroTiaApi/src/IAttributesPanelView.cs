/*
 * View contract for the attributes panel, exposing which attribute edit type is current.
 */
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using System.ComponentModel;
using System.Windows.Controls;

namespace Braveren.RenroTia.Api
{
    public interface IAttributesPanelView : IView, INotifyPropertyChanged
    {
        AttributeEditType CurrentType { get; set; }
    }
}
