using Braveren.AppFramework.WPF;
using System;
using System.ComponentModel;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Number is placed last and can serve as the count of real placements.
    /// </summary>
    public enum BrowserItemToolPlacement
    {
        NotDefined,
        Overlay,
        Content,
        Number,
        // The tool's place on the thumbnail: the inner area, its side slots and the border corners.
        Center,
        TopLeft,
        TopRight,
        Left,
        Right,
        BottomLeft,
        BottomRight,
    };

    /// <summary>
    /// SlotPosition orders tools within their Placement; DetachFromLibrary releases the tool's tie
    /// to the library when the item goes away.
    /// </summary>
    public interface IBrowserItemToolModel : IModel, INotifyPropertyChanged
    {
        BrowserItemToolPlacement Placement { get; }

        Int32 SlotPosition { get; }

        BrowserItemToolDescription ToolDescription { get; set; }

        Boolean IsVisible { get; set; }

        void UpdateFromBrowserItemModel(IBrowserItemModel browserItem);

        void DetachFromLibrary();
    }
}
