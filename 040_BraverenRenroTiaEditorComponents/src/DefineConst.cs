using System;
using System.Collections.Generic;
using System.Linq;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;
using System.Windows.Threading;
using MECUtil = Braveren.RenroTia.EditorComponents.Util;

namespace Braveren.RenroTia.EditorComponents.Util
{
    /// <summary>
    /// pan and zoom commands
    /// </summary>
	public enum PanZoomCommands
	{
        /// <summary>
        /// fit to the parent
        /// </summary>
		FitCommand,

        /// <summary>
        /// fill the parent
        /// </summary>
		FullCommand
	}

    /// <summary>
    /// add layer location, must match HierarchicalLayer::AddLayerLocation
    /// </summary>
    public enum AddLayerLocation : int
    {
        /// <summary>
        /// add a layer onto the this layer
        /// </summary>
        Onto,

        /// <summary>
        /// add a layer above this layer
        /// </summary>
        Above,

        /// <summary>
        /// add a layer below this layer
        /// </summary>
        Below
    }

    /// <summary>
    /// Represents panel available state according to current control type.
    /// </summary>
    public enum AvalibleDockPanels
    {
        /// <summary>
        /// If only left dock panel for info should be avaliable.
        /// </summary>
        OnlyLeft,
        /// <summary>
        /// If only right dock panel for player canvas should be avaliable.
        /// </summary>
        OnlyRight,
        /// <summary>
        /// if both two dock panels are still avaliable.
        /// </summary>
        All,
        /// <summary>
        /// if no panel should be avaliable.
        /// </summary>
        None
    }

    /// <summary>
    /// Equality for this struct comes from the default value-type comparison over width, height and
    /// pixel format, so two keys with the same three values compare equal and hash alike.
    /// </summary>
    internal struct BitmapKey
    {
        /// <summary>
        /// Width and Height are plain fields with no range check, so zero or negative sizes can be
        /// stored in a key.
        /// </summary>
        public int Width;
        public int Height;
        /// <summary>
        /// Format is part of the key, so bitmaps of the same size but a different pixel format give
        /// different keys.
        /// </summary>
        public System.Windows.Media.PixelFormat Format;
    }

    /// <summary>
    /// Operators that can be executed over a bag and its subbags.
    /// </summary>
    public enum BagKeyframeOperator
    {
        /// <summary>
        /// Operator set to no action.
        /// </summary>
        None,

        /// <summary>
        /// used to indicate that the ckeckbox should be checked or unchecked
        /// </summary>
        KeyfameEnabled,

        /// <summary>
        /// Copies keyframe into memory storage
        /// </summary>
        CopyKeyframe,

        /// <summary>
        /// Deletes keyframes and pastes memeory storage keyframe,
        /// </summary>
        PasteKeyframe,

        /// <summary>
        /// Toggle keyframe.
        /// If keyframe exists - delete it.
        /// If keyframe does not exist - create one.
        /// </summary>
        ToggleKeyframe,
        /// <summary>
        /// indicate to the currenly selected item that o the current time an 
        /// operator is currently being pasted to, hence the current values of
        /// properties are pasted to the operator at the current time
        /// </summary>
        ModifyIsPasteStage,
    };

    /// <summary>
    /// Operators that can be executed over a subprop.
    /// </summary>
	public enum SubPropOperator
	{
        /// <summary>
        /// deletes the subprop
        /// </summary>
        DeleteSubProp,

        /// <summary>
        /// drag the keyframe of that subprop
        /// </summary>
        DragKeyFrameAction,

        /// <summary>
        /// indicate that the keyframe of that subprop will be changed
        /// </summary>
        SubKeyFrameAction,

        /// <summary>
        /// change the sub prop name
        /// </summary>
        ChangeSubPropName,

        /// <summary>
        /// operations of that bag
        /// </summary>
        SubBagKeyframeAction,

        /// <summary>
        /// all keyframe the one click
        /// </summary>
        AllToggleKeyframe
	};

    /// <summary>
    /// types of changes in times
    /// </summary>
    public enum TimeChangeTypes
    {
        /// <summary>
        /// translation with same duration
        /// </summary>
        Translation,

        /// <summary>
        /// start time part
        /// </summary>
        StartTime,

        /// <summary>
        /// end time part
        /// </summary>
        EndTime,

        /// <summary>
        /// open duration
        /// </summary>
        OpenDuration,

        /// <summary>
        /// close timeline
        /// </summary>
        CloseDuration
    }

    /// <summary>
    /// Keyframe content model interface, defines constraint of how keyframe editing module
    /// of interactive titles should be presented in title visual editor
    /// </summary>
    public interface ITitlerKeyframeContentModel
    {
        /// <summary>
        /// Get DragTitleKeyframeParameter
        /// </summary>
        /// <param name="start">clip start position</param>
        /// <param name="time">hit point time</param>
        /// <param name="visibleStartTime">active start time of visible editing window</param>
        /// <param name="panel">the visible panel</param>
        /// <returns>keyframe instance</returns>
        MECUtil.DragTitleKeyframeParameter GetDragParameter(double start, double time, double visibleStartTime, MECUtil.TimelinePanel panel);

        /// <summary>
        /// clips recin position
        /// </summary>
        double RecIn { get; }

        /// <summary>
        /// used to indicate if current selected keyframe can be remove
        /// </summary>
        bool CanDeleteSelectedKeyframe { get; }

        /// <summary>
        /// Get selected content of keyframes
        /// </summary>
        /// <returns>selected content</returns>
        object GetSelectProperties();

        /// <summary>
        /// indicate the time shifted by current selected keyframe
        /// </summary>
        double Duration { get; }

        /// <summary>
        /// indicate if properites of keyframe panel can be grouped
        /// </summary>
        bool CanGroup { get; }

        /// <summary>
        /// indicate if properites of keyframe panel can be ungrouped
        /// </summary>
        bool CanUnGroup { get; }

        /// <summary>
        /// Clears snyc keyframe icon which is no more avariable
        /// </summary>
        void ClearKeyframeSelect();

        /// <summary>
        /// Sync keyframe icon status
        /// </summary>
        void SyncDisplayKeyframe(double shift, object p, double lockTime);
    }

    /// <summary>
    /// used within deserialization
    /// </summary>
    public delegate void DurationChangedHandler(TimelineItem Element, double Timechange, double NewDuration, bool SimulateOn);

    /// <summary>
    /// used within deserialization
    /// </summary>
    public delegate void StartAndDurationChangedHandler(TimelineItem Element, double TimeChange, double NewStart, double NewDuration, bool SimulateOn);

    /// <summary>
    /// iser within deserialization
    /// </summary>
    public delegate void StartChangedHandler(TimelineItem Element, double NewStart, double DeltaTime, bool SimulateOn);

    /// <summary>
    /// This delegate is used by EventManager to notify the layer
    /// about its own removal from hierarchy, so that the layer
    /// can shut down itself.
    /// </summary>
    public delegate void HierarchicalLayerShutdown();

    /// <summary>
    /// "used within deserialization and serialization"
    /// </summary>
    public delegate void PreChangedHandler(TimelineItem Element);

    /// <summary>
    /// indicate the current resizing direction
    /// </summary>
    public enum ResizeDirection
    {
        /// <summary>
        /// resize to north-easy
        /// </summary>
        NorthEast,

        /// <summary>
        /// resize to north-west
        /// </summary>
        NorthWest,

        /// <summary>
        /// resize to south-east
        /// </summary>
        SouthEast,

        /// <summary>
        /// resize to south-west
        /// </summary>
        SouthWest
    }

    /// <summary>
    /// How a value dimension is expressed. (absolute or relative)
    /// </summary>
    public enum DurationTypeEnum
    {
        /// <summary>
        /// duration is expressed relative to a media duration. 
        /// For example, 100% of the media duration.
        /// </summary>
        RelativeDuration,
        /// <summary>
        /// duration is expressed as a value.
        /// For example, 40 frames, timecode, 
        /// 56.34 seconds, 4 beats, 5.2 notes, 4 minutes, etc.
        /// </summary>
        AbsoluteDuration
    }

    /// <summary>
    /// Used to indicate current control mode(view mode or edit mode)
    /// </summary>
    public enum CurrentControlType
    {
        /// <summary>
        /// Indicate the vtc is in view mode
        /// </summary>
        ViewMode,
        /// <summary>
        /// Indicate the vtc is in free edit mode
        /// </summary>
        FreeEditMode,
        /// <summary>
        /// Indicate the vtc is in full edit mode
        /// </summary>
        FullEditMode        
    }

    /// <summary>
    /// Enumerations to indicate which interface (page) of property panel is required.
    /// </summary>
    public enum PageType
    {
        /// <summary>
        /// indicate the properties panel should display basic interface.
        /// </summary>
        Base,

        /// <summary>
        /// indicate the properties panel should display keyframes interface for pan&zoom.
        /// </summary>
        PanAndZoom,

        /// <summary>
        /// indicate the properties panel should display keyframes interface for mask.
        /// </summary>
        Mask
    }

    /// <summary>
    /// Enumerations to express which media type can be acceptable by drop zoom control.
    /// </summary>
    [Flags]
    public enum DropZoneControlMedia
    {
        /// <summary>
        /// No media.
        /// </summary>
        None = 0,
        /// <summary>
        /// Video.
        /// </summary>
        Video = 1,
        /// <summary>
        /// Still.
        /// </summary>
        Still = 2,
        /// <summary>
        /// Audio.
        /// </summary>
        Audio = 4,
        /// <summary>
        /// AdobefxGenerator or Background.
        /// </summary>
        Effect = 8,
        /// <summary>
        /// Cuts to black or transparent.
        /// </summary>
        NoEffect = 16,

        /// <summary>
        /// This value has no doc comment; as a Flags member it takes the next free bit after
        /// NoEffect, so it can be combined with the media bits without overlapping them. Keep each
        /// new member a distinct power of two, since a value such as 3 would read as Video plus
        /// Still.
        /// </summary>
        SupportVisiableMedia = 32,
    };

    /// <summary>
    /// Elements define the bottom layout of editor window before
    /// a track is dragged.
    /// </summary>
    public enum EditorBottomBarBorderElements
    {
        /// <summary>
        /// Border of info panel.
        /// </summary>
        InfoBorder = 0,

        /// <summary>
        /// Border between pre-stack and post-stack panels.
        /// </summary>
        BeforeAfterLeftBorder,

        /// <summary>
        /// Border of first group of stacks.
        /// </summary>
        FirstGroupBorder,

        /// <summary>
        /// Border of second group of stacks.
        /// </summary>
        SecondGroupBorder,

        /// <summary>
        /// Border of third group of stacks.
        /// </summary>
        ThirdGroupBorder
    }

    /// <summary>
    /// Represents different modes of info player layout.
    /// </summary>
    public enum InfoPlayerMode
    {
        /// <summary>
        /// only expand info panel
        /// </summary>
        Info,

        /// <summary>
        /// expand info or player panel according to the requirement
        /// </summary>
        InfoAndPlayer,

        /// <summary>
        /// Keeps info contant when playing (including playing by keyboard commands)
        /// </summary>
        InfoAndPlayerAsInfo,

        /// <summary>
        /// Expand player as player when playing or scrubbing.
        /// </summary>
        InfoAndPlayerAsPlayer,

        /// <summary>
        /// expand player as player when scrubbing, keep as info while stop playing
        /// </summary>
        InfoAndPlayerAsPlayerStopped,

        /// <summary>
        /// expand player as player when playing or scrubbing in full screen mode
        /// </summary>
        InfoAndPlayerAsFullScreenPlayer,
    }

    /// <summary>
    /// Represents Info and Player panes.
    /// </summary>
    internal enum InfoPlayerPane
    {
        /// <summary>
        /// info pane
        /// </summary>
        Info,
        /// <summary>
        /// player pane
        /// </summary>
        Player,
        /// <summary>
        /// neither does exist
        /// </summary>
        Nothing
    }

    /// <summary>
    /// Delegate for interaction with nested MosaicWindows
    /// </summary>
    /// <param name="item">The item the event involves.</param>
    public delegate void NestedItemChangedDelegate(INestedWindowItem item);

    /// <summary>
    /// INestedWindowItem component interface
    /// </summary>
    public interface INestedWindowItem
    {
        /// <summary>
        /// This event is raised whenever an item becomes activated.
        /// </summary>
        event NestedItemChangedDelegate OnActivated;

        /// <summary>
        /// This event is raised whenever an item becomes closed.
        /// </summary>
        event NestedItemChangedDelegate OnClosed;

        /// <summary>
        /// Gets whether the item is in Drag mode.
        /// </summary>
        bool IsDragging{ get; }

        /// <summary>
        /// Gets whether the item is in Docked mode.
        /// </summary>
        bool IsDocked { get; }

        /// <summary>
        /// Gets whether the item is activated.
        /// </summary>
        bool IsActivated { get; }

        /// <summary>
        /// Gets whether the item is closable.
        /// </summary>
        bool CanClose { get; }

        /// <summary>
        /// Closes the item.
        /// </summary>
        void Close();
    }

    /// <summary>
    /// Generic interface to be implemented by an item which is scrollable.
    /// "used in InPointPanel ScrollViewer"
    /// </summary>
    public interface IScrollItem
    {
        /// <summary>
        /// Sets the viewport on this item.
        /// </summary>
        /// <param name="viewportRect">The viewport of the item.</param>
        /// <param name="transPt">The translation of the item.</param>
        void SetViewport(Rect viewportRect, Point transPt);
    }

    /// <summary>
    /// when an item in the ItemsPanel is selected
    /// apply a toggle button style applied to that item
    /// </summary>
    public interface IItemsPanelItem
    {
        /// <summary>
        /// get the selected state of the item
        /// </summary>
        bool IsSelected { get; }
    }

    /// <summary>
    /// hierarchical operator property data, contains operator properties got by GetModel, subbaags, etc., to help binding
    /// "for customized tab only"
    /// </summary>
    public interface IOperatorPropertyData
    {
        /// <summary>
        /// bag properies in the property panel
        /// </summary>
        List<ValuePropertyBase> BagProp { get; }

        /// <summary>
        /// pgmFxID to Bag property items
        /// </summary>
        MultiMap<string, int> Bag2FX { get; }

        /// <summary>
        /// Maps subbag spec to corresponding presentation.
        /// </summary>
        Dictionary<IOperatorEditorGroupDescription, ValuePropertyBag> SubBags { get; }

        /// <summary>
        /// groups which are used so far
        /// </summary>
        List<string> GroupUsageList { get; }

        /// <summary>
        /// indicate how the parameter is added to the group
        /// </summary>
        OperatorPropertyBag.GroupUsageActions GroupUsageAction { get; }

        /// <summary>
        /// operator environment
        /// </summary>
        IConditionEnvironment Environment { get; }

        /// <summary>
        /// parameter should be converted to proper sub class of ValuePropertyBase
        /// </summary>
        /// <param name="par">parameter got by OperatorModel</param>
        /// <param name="parent">parent bag of the parameter</param>
        void IParameterToSubProp(IParameter par, ValuePropertyBag parent);

        /// <summary>
        /// subscribe the customized grid to this event
        /// </summary>
        void OnPropertySetted(object sender, PropertySettedArgs e);
    }
}
