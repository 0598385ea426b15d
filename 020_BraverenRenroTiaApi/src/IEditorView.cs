using System.Runtime.CompilerServices;
using System.Windows;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Interface defining methods provided by all Editor Views
    /// </summary>
    public interface IEditorView : Braveren.AppFramework.WPF.IView, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Returns null when the view has no media rectangle to report.
        /// </summary>
        Rect? GetMediaRect();

        /// <summary>
        /// Starts the ease-in animation chosen by index after a delay; when bInitOnly is set, it
        /// only prepares the starting state. MediaRect may be null.
        /// </summary>
        bool EaseIn(int AnimationIndex, int Delay, bool bInitOnly, Rect? MediaRect);

        /// <summary>
        /// Starts the ease-out animation chosen by index after a delay.
        /// </summary>
        bool EaseOut(int AnimationIndex, int Delay);

        /// <summary>
        /// Link string exposed by the view.
        /// </summary>
        string EstoreLink { get; }
    }
}
