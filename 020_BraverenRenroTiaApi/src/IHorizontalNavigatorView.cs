using System.Windows;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Horizontal navigator view.
    /// </summary>
    public interface IHorizontalNavigatorView
    {
        /// <summary>
        /// Gets or sets whether the selected item in the hosted collection control is centering in the control.
        /// </summary>
        bool IsCenteringSelectedItem { get; set; }

        /// <summary>
        /// Gets or sets whether the view  supports drag and drop or not.
        /// </summary>
        bool SupportDragAndDrop { get; set; }
    }
}
