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
    };

    public enum BrowserItemToolDescription
    {
        SortKeyType,
        SortKey,
        SortKeyDate,
        Tags,
        UserAssetCreator,
        Favorite,
        SoundEffect,
        Locked,
        Start,
        Duration,
        Filled,
        MediaType,
        MediaTypeAndAlbumCover,
        AssetName,
        RatingStars,
        IngestProgress,
        FrameFilled,
        SceneNumber,
        UserRating,
        OfflineIcon,
        FilterMatchingKeywords,
        ActiveScene,
        SRHighlight,
        SceneTimecodeInfo,
        RecordingState,
        LivePlayback,
        StarRatingOverlay,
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
