/*
 * Provides the interactive timeline editor control: hit tests under the mouse choose an EditStates
 * value, and mouse and drag events turn that state into edit actions on the SequenceModel. A press
 * stores its time, track and point in the nested EditStateMachine and advances an area state to a
 * wait state. Moves past a few pixels advance it to a moving state that sends Hover actions, and
 * the release sends the Complete action and recomputes the state from the mouse position.
 * Drag-and-drop from the browser or the file explorer is cached on each DragOver and replayed once
 * per rendered frame, so insert previews never run more often than the screen redraws. Handlers
 * are attached in OnLoaded and detached in OnUnloaded or Shutdown, and the static keyboard event
 * depends on that pairing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Braveren.TaltaNia;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using Braveren.RenroTia.Api;
using IDataObject = System.Windows.IDataObject;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using Braveren.AppFramework;
using System.Threading;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.LocalizationTools;
using PinnacleServices = Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
  /// <summary>
  /// Interaction logic for BasicTimelineControl.xaml
  /// </summary>
  public partial class BasicTimelineControl : BasicSelectionControl, IBasicControlInfo
  {
    /// <summary>
    /// Feature-flag service read in the constructor to strip drag flags from the track header tree,
    /// and again in trackHeaderTree_BeginDrag to add the Copy effect.
    /// </summary>
    private IPixieHandler _pixie;
    /// <summary>
    /// Activates on keyboard focus; its Copy, Cut and Paste events are routed to the matching
    /// SequenceModel edit actions below.
    /// </summary>
    private ClipboardManager _clipboardMgr;
    /// <summary>
    /// Statistics source whose mouse distance and event count are multiplied in IsMouseFast to
    /// decide whether a clip move hover is sent with noMove set.
    /// </summary>
    private Braveren.AppFramework.IStatistics _istat;
    /// <summary>
    /// One-shot follow-up for fast clip moves: DoClipMove starts it after a noMove hover, and
    /// MoveTimerTick re-sends the hover without noMove and then stops it.
    /// </summary>
    private DispatcherTimer _moveTimer;
    /// <summary>
    /// Set when a press in static trim mode has already placed a trim point, so the release in a
    /// wait state does not place a second one; a mouse move or that release clears it.
    /// </summary>
    private bool _skipMouseUp = false;
    /// <summary>
    /// Set after a release placed a trim point; the next mouse move only clears it and returns, so
    /// that single move does not recompute the edit state.
    /// </summary>
    private bool _skipMouseMove = false;
    /// <summary>
    /// Filled by ref from IsMouseOverRollingArea while GetEditStateUnderMouse picks
    /// clipWaitForRolling, then passed into EditActionParameterRolling by DoClipRolling.
    /// </summary>
    private uint _rollingClipIndex;
    /// <summary>
    /// Rolling type reported with _rollingClipIndex and forwarded unchanged to the rolling edit
    /// action.
    /// </summary>
    private int _rollingType;
    /// <summary>
    /// Filled by ref from IsMouseOverStretchLine when clipWaitForStretch is chosen, and read back
    /// by DoClipStretch.
    /// </summary>
    private uint _stretchClipIndex;
    /// <summary>
    /// Stretch type reported with _stretchClipIndex and forwarded unchanged to the stretch edit
    /// action.
    /// </summary>
    private int _stretchType;
    /// <summary>
    /// True once trim mode has turned a transition wait state into trimMovingRec; it is passed as
    /// isAdjustTran to DoClipTrim on every move and cleared on release.
    /// </summary>
    private bool _adjustTransition;
    /// <summary>
    /// Focus target that could not be focused because a modal window held keyboard focus;
    /// OnGotKeyboardFocus applies it once CanSetFocusOnElement allows it.
    /// </summary>
    private IInputElement _pendingLastFocusRequest;
    /// <summary>
    /// Guards OnLoaded and OnUnloaded so handlers attach and detach once per load cycle;
    /// DoFocusOnTimeline does nothing while it is false.
    /// </summary>
    private bool _isLoaded;
    /// <summary>
    /// Track control found under the drop source by DoDragInsert; every DoDragInsert* helper reads
    /// its TrackStructure.TrackIndex, so they must run after DoDragInsert has set it.
    /// </summary>
    private BasicTrackControl trackDropTargetControl;
    /// <summary>
    /// Last DragOver arguments, kept by TriggerDragOverDisplay and replayed by
    /// OnCompositionTargetRendering on the next frame.
    /// </summary>
    private DragEventArgs _dragOverArgs;

    /// <summary>
    /// Track Header Width Change Event
    /// </summary>
    public static readonly RoutedEvent TrackHeaderWidthChangedEvent =
        EventManager.RegisterRoutedEvent(
        "TrackHeaderWidthChanged",
        RoutingStrategy.Bubble,
        typeof(TrackWidthChangedEventHandler),
        typeof(BasicTimelineControl));

    /// <summary>
    /// Track Width Change Event
    /// </summary>
    public static readonly RoutedEvent TrackWidthChangedEvent =
        EventManager.RegisterRoutedEvent(
        "TrackWidthChanged",
        RoutingStrategy.Bubble,
        typeof(TrackWidthChangedEventHandler),
        typeof(BasicTimelineControl));

    /// <summary>
    /// Open Midea Clip Event
    /// </summary>
    public static readonly RoutedEvent TimelineOpenMideaClipEvent =
        EventManager.RegisterRoutedEvent(
        "TimelineOpenMideaClip",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(BasicTimelineControl));

    /// <summary>
    /// Open Mask Clip Event
    /// </summary>
    public static readonly RoutedEvent TimelineOpenMaskClipEvent =
        EventManager.RegisterRoutedEvent(
        "TimelineOpenMaskClip",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(BasicTimelineControl));

    /// <summary>
    /// Open Title Clip Event
    /// </summary>
    public static readonly RoutedEvent TimelineOpenTitlerClipEvent =
        EventManager.RegisterRoutedEvent(
        "TimelineOpenTitlerClip",
        RoutingStrategy.Bubble,
        typeof(RoutedEventHandler),
        typeof(BasicTimelineControl));

    /// <summary>
    /// EditStateMachine
    /// </summary>
    public class EditStateMachine
    {
      /// <summary>
      /// Timeline time under the press; every drag delta is measured from it, and DoClipMove shifts
      /// it when the view scrolls so the offset between press and mouse is kept.
      /// </summary>
      private double _mouseDownTime;
      /// <summary>
      /// Latest timeline time of a drag; the edit actions receive MouseToTime minus MouseDownTime
      /// as the delta, for example 12.5 - 10 = 2.5.
      /// </summary>
      private double _mouseToTime;
      /// <summary>
      /// Track under the press; adjust, trim, rolling and stretch actions all name this track
      /// rather than the one under the mouse now.
      /// </summary>
      private uint _mouseDownTrackIndex;
      /// <summary>
      /// Target track of a clip move; DoClipMove updates it only while the mouse is over a track,
      /// so leaving the tracks keeps the last valid target.
      /// </summary>
      private uint _mouseToTrackIndex;
      /// <summary>
      /// Track last seen by GetEditStateUnderMouse on hover; OnEditStateChanged uses it to pick the
      /// trim-mode tooltip.
      /// </summary>
      private uint _mouseMoveToTrackIndex;
      /// <summary>
      /// Press point in control coordinates; drags start when the mouse leaves a square of
      /// CLIPCOPY_MOVEPIXEL around it.
      /// </summary>
      private Point _mouseDownPoint;
      /// <summary>
      /// Whether the clip or clip mask under the press was already selected; the move and release
      /// logic decide from it whether to select first.
      /// </summary>
      private bool _selected;
      /// <summary>
      /// Written by GetEditStateUnderMouse from IsMousePointingToTrimPoint and read by
      /// OnEditStateChanged to choose the tooltip.
      /// </summary>
      private bool _isMouseInTrimRegion;
      /// <summary>
      /// Idle state; Reset returns here.
      /// </summary>
      private EditStates _editState = EditStates.selectionRect;
      /// <summary>
      /// Clip mask index under the press, or -1 when the press was not over a clip mask; a value
      /// other than -1 lets clip moves continue outside the track area.
      /// </summary>
      private int _clipMaskIndex = -1;
      /// <summary>
      /// Y position of the press in trackTree coordinates, sent with every clip move action.
      /// </summary>
      private double _mouseDownYPos;
      /// <summary>
      /// Latest Y position in trackTree coordinates during a clip move, sent with every clip move
      /// action.
      /// </summary>
      private double _mouseToYPos;
      /// <summary>
      /// 
      /// </summary>
      public delegate void EditStateChangeEventHandler();
      /// <summary>
      /// 
      /// </summary>
      public event EditStateChangeEventHandler EditStateChangeEvent;

      /// <summary>
      /// Mouse Down Point
      /// </summary>
      public Point MouseDownPoint
      {
        get { return _mouseDownPoint; }
        set { _mouseDownPoint = value; }
      }

      /// <summary>
      /// 
      /// </summary>
      public double MouseDownTime
      {
        get { return _mouseDownTime; }
        set { _mouseDownTime = value; }
      }

      /// <summary>
      /// 
      /// </summary>
      public double MouseToTime
      {
        get { return _mouseToTime; }
        set { _mouseToTime = value; }
      }

      /// <summary>
      /// 
      /// </summary>
      public uint MouseDownTrackIndex
      {
        get { return _mouseDownTrackIndex; }
        set { _mouseDownTrackIndex = value; }
      }

      /// <summary>
      /// The index to clip mask if we are drag over a clip mask,
      /// otherwise, it's -1.
      /// </summary>
      public int ClipMaskIndex
      {
        get { return _clipMaskIndex; }
        set { _clipMaskIndex = value; }
      }

      /// <summary>
      /// This is the last known mouse Y poition of the current
      /// mouse action (move or drag-drop) if we are dragging.
      /// </summary>
      public double MouseToYPos
      {
        get { return _mouseToYPos; }
        set { _mouseToYPos = value; }
      }

      /// <summary>
      /// This is the Y position of the mouse down position for the current
      /// mouse action (move or drag-drop) if we are dragging.
      /// </summary>
      public double MouseDownYPos
      {
        get { return _mouseDownYPos; }
        set { _mouseDownYPos = value; }
      }

      /// <summary>
      /// 
      /// </summary>
      public uint MouseToTrackIndex
      {
        get { return _mouseToTrackIndex; }
        set { _mouseToTrackIndex = value; }
      }

      /// <summary>
      /// track index during mouse move
      /// </summary>
      public uint MouseMoveToTrackIndex
      {
        get { return _mouseMoveToTrackIndex; }
        set { _mouseMoveToTrackIndex = value; }
      }

      /// <summary>
      /// 
      /// </summary>
      public bool Selected
      {
        get { return _selected; }
        set { _selected = value; }
      }

      /// <summary>
      /// 
      /// </summary>
      public bool IsMouseInTrimRegion
      {
        get { return _isMouseInTrimRegion; }
        set { _isMouseInTrimRegion = value; }
      }

      /// <summary>
      /// 
      /// </summary>
      public EditStates EditState
      {
        get { return _editState; }
        set
        {
          // Only a real change is stored and announced, so setting the current state again does
          // not refresh the cursor or tooltip.
          if (value != _editState)
          {
            _editState = value;
            ResDebug.wPrintf(RD.User, RD.BasicTimelineControl, "EditStates::EditState " + _editState.ToString() + "\n");
            // Subscribers such as the outer control update cursor, selection rectangle visibility
            // and tooltip from the new state.
            OnEditStateChanged();
          }
        }
      }

      private void OnEditStateChanged()
      {
        if (EditStateChangeEvent != null)
          EditStateChangeEvent();
      }

      /// <summary>
      /// 
      /// </summary>
      public bool IsStateWaiting
      {
        get
        {
          // States a press has armed but that the mouse has not yet moved far enough to start;
          // clipWaitForRolling, clipWaitForStretch, the transition waits and createMaskWaitMove
          // are not listed, so UpdateEditStateIfNotMoving may replace them on hover.
          switch (_editState)
          {
            case EditStates.clipAdjustAreaLeftTransWaitMove:
            case EditStates.clipAdjustAreaRightTransWaitMove:
            case EditStates.clipAdjustWaitForMoveLeft:
            case EditStates.clipAdjustWaitForMoveRight:
            case EditStates.clipAdjustFadeWaitForMoveLeft:
            case EditStates.clipAdjustFadeWaitForMoveRight:
            case EditStates.clipAdjustBothWaitForMove:
            case EditStates.clipMoveWaitForMove:
              return true;
          }
          return false;
        }
      }

      /// <summary>
      /// 
      /// </summary>
      public bool IsStateMoving
      {
        get
        {
          // States in which a drag is under way; while any of these or a waiting state is set,
          // hover hit tests do not overwrite the state.
          switch (_editState)
          {
            case EditStates.trimMovingRec:
            case EditStates.trimMovingFade:
            case EditStates.clipAdjustAreaLeftTransMoving:
            case EditStates.clipAdjustAreaRightTransMoving:
            case EditStates.clipAdjustingLeft:
            case EditStates.clipAdjustingRight:
            case EditStates.clipAdjustFadeing:
            case EditStates.clipAdjustBothing:
            case EditStates.clipMoving:
            case EditStates.clipMovingCancel:
            case EditStates.selectionRectSelecting:
            case EditStates.transitionMoving:
            case EditStates.leftTransitionMoving:
            case EditStates.rightTransitionMoving:
            case EditStates.createMaskMoving:
            case EditStates.clipRolling:
            case EditStates.clipStretching:
              return true;
          }
          return false;
        }
      }

      /// <summary>
      /// 
      /// </summary>
      public bool IsStateWaitingOrMoving { get { return IsStateWaiting || IsStateMoving; } }

      /// <summary>
      /// 
      /// </summary>
      public void Reset()
      {
        // Setting selectionRect goes through the EditState setter, so the change event fires
        // unless the state is already selectionRect.
        EditState = EditStates.selectionRect;
      }

      /// <summary>
      /// 
      /// </summary>
      public void SwitchToNextState()
      {
        // Hover area states advance to their wait state on press and wait states advance to their
        // moving state once a drag starts; a state without a case, including every moving state,
        // off and selectionRect, is left unchanged.
        switch (EditState)
        {
          case EditStates.clipAdjustAreaRight:
            EditState = EditStates.clipAdjustWaitForMoveRight;
            break;
          case EditStates.clipAdjustAreaRightTrans:
            EditState = EditStates.clipAdjustAreaRightTransWaitMove;
            break;
          case EditStates.clipAdjustAreaLeft:
            EditState = EditStates.clipAdjustWaitForMoveLeft;
            break;
          case EditStates.clipAdjustAreaLeftTrans:
            EditState = EditStates.clipAdjustAreaLeftTransWaitMove;
            break;
          case EditStates.clipAdjustBothArea:
            EditState = EditStates.clipAdjustBothWaitForMove;
            break;
          case EditStates.clipAdjustFadeAreaLeft:
            EditState = EditStates.clipAdjustFadeWaitForMoveLeft;
            break;
          case EditStates.clipAdjustFadeAreaRight:
            EditState = EditStates.clipAdjustFadeWaitForMoveRight;
            break;
          case EditStates.clipMoveArea:
            EditState = EditStates.clipMoveWaitForMove;
            break;
          // A press in a gap turns directly into a rubber-band selection.
          case EditStates.selectionClearArea:
            EditState = EditStates.selectionRectSelecting;
            break;
          case EditStates.clipAdjustWaitForMoveLeft:
            EditState = EditStates.clipAdjustingLeft;
            break;
          case EditStates.clipAdjustAreaLeftTransWaitMove:
            EditState = EditStates.clipAdjustAreaLeftTransMoving;
            break;
          case EditStates.clipAdjustWaitForMoveRight:
            EditState = EditStates.clipAdjustingRight;
            break;
          case EditStates.clipAdjustAreaRightTransWaitMove:
            EditState = EditStates.clipAdjustAreaRightTransMoving;
            break;
          case EditStates.clipAdjustBothWaitForMove:
            EditState = EditStates.clipAdjustBothing;
            break;
          // Both fade wait states and a transition edge wait all lead to the same fade adjusting
          // state.
          case EditStates.clipAdjustFadeWaitForMoveLeft:
          case EditStates.clipAdjustFadeWaitForMoveRight:
          case EditStates.transitionWaitDragEdge:
            EditState = EditStates.clipAdjustFadeing;
            break;
          case EditStates.clipMoveWaitForMove:
            EditState = EditStates.clipMoving;
            break;
          case EditStates.clipWaitForRolling:
            EditState = EditStates.clipRolling;
            break;
          case EditStates.clipWaitForStretch:
            EditState = EditStates.clipStretching;
            break;
          case EditStates.transitionWaitMove:
            EditState = EditStates.transitionMoving;
            break;
          case EditStates.leftTransitionWaitMove:
            EditState = EditStates.leftTransitionMoving;
            break;
          case EditStates.rightTransitionWaitMove:
            EditState = EditStates.rightTransitionMoving;
            break;
          case EditStates.createMaskWaitMove:
            EditState = EditStates.createMaskMoving;
            break;
        }
      }
    }
    /// <summary>
    /// One machine per control; the constructor subscribes to its change event so cursor and
    /// tooltip follow every state change.
    /// </summary>
    private EditStateMachine _editStateMachine = new EditStateMachine();
    /// <summary>
    /// 
    /// </summary>
    public EditStateMachine StateMachine { get { return _editStateMachine; } }
    /// <summary>
    /// Mirrors whether DragManager shows its default feedback; see ShowDragFeedback.
    /// </summary>
    private bool _showDragFeedback = true;
    /// <summary>
    /// eaDragInsert marks that no insert action is pending; DoDragInsertCancel only cancels, and
    /// then restores this value, when something else was stored.
    /// </summary>
    private Braveren.RenroTia.Api.EditActions _insertAction = Braveren.RenroTia.Api.EditActions.eaDragInsert;
    /// <summary>
    /// Holds the database object list taken from an explorer drag, used in place of the drag's own
    /// data for inserts and imports.
    /// </summary>
    private IDataObject _dragData = new DataObject();
    /// <summary>
    /// True until the first hover of a three- or four-point drag; that hover may decide that the
    /// drag itself sets the mark-in.
    /// </summary>
    private bool _first34PointDragSimulate = true;
    /// <summary>
    /// -1 while dragging over existing tracks; a value of 0 or more makes the rendering callback
    /// insert on a new track at that index.
    /// </summary>
    private int _dragOverInsertTrack = -1;

    /// <summary>
    /// Constructor for BasicTimelineControl
    /// </summary>
    public BasicTimelineControl()
    {
      // Loaded and Unloaded attach and detach the model and keyboard handlers, guarded by
      // _isLoaded.
      Loaded += new RoutedEventHandler(OnLoaded);
      Unloaded += new RoutedEventHandler(OnUnloaded);
      // handledEventsToo is true so a deferred focus request is replayed even when a child already
      // handled the focus event.
      AddHandler(GotKeyboardFocusEvent, new KeyboardFocusChangedEventHandler(OnGotKeyboardFocus), true);

      // Wheel callbacks are assigned before InitializeComponent so they are already set while the
      // XAML tree is built.
      ZoomByWheelCallback = DoZoomByWheel;
      ScrubByWheelCallback = DoScrubByWheel;
      InitializeComponent();

      // Services are fetched once; IsMouseFast and the feature checks below rely on them being
      // non-null.
      _istat = AppFramework.PublicInterface.Get<Braveren.AppFramework.IStatistics>();
      _pixie = AppFramework.PublicInterface.Get<IPixieHandler>();
      // When the feature is off, the self-drop flag is subtracted from the tree's drag flags so
      // track headers are not dropped onto the tree itself.
      if (!_pixie.IsFeatureEnabled(PixieFeatureenum.NRT_BROWSER_TO_TIMELINE_EDL))
      {
        // Disable Dragging
        this.trackHeaderTree.AllowDragFlags =
            this.trackHeaderTree.AllowDragFlags - (int)DragFlags.AllowSelfDrop;
      }

      // When track insert is off, the insert flag is subtracted the same way.
      if (!_pixie.IsFeatureEnabled(PixieFeatureenum.NRT_TIMELINE_TRACK_INSERT))
      {
        // Disable Insert
        this.trackHeaderTree.AllowDragFlags =
            this.trackHeaderTree.AllowDragFlags - (int)DragFlags.AllowInsert;

      }

      _editStateMachine.EditStateChangeEvent += OnEditStateChanged;
      // This DispatcherTimer constructor starts the timer immediately, so it is stopped on the
      // next line; DoClipMove starts it when needed.
      _moveTimer = new DispatcherTimer(new TimeSpan(0, 0, 0, 0, 50),
        DispatcherPriority.Send, new EventHandler(MoveTimerTick), Dispatcher);
      _moveTimer.Stop();

      // Clipboard commands become active when this control gets focus; the handlers below forward
      // them to the model.
      _clipboardMgr = new ClipboardManager(this, ClipboardManager.Activation.Focus);
      _clipboardMgr.Activated += OnClipboardManagerActivated;
      _clipboardMgr.Copy += OnCopy;
      _clipboardMgr.Paste += OnPaste;
      _clipboardMgr.Cut += OnCut;
    }

    private void OnTrackHeaderSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // The header column's rendered width feeds the property that raises
      // TrackHeaderWidthChangedEvent.
      TrackHeaderWidth = e.NewSize.Width;
    }

    private void OnTrackSizeChanged(object sender, SizeChangedEventArgs e)
    {
      // The track column's rendered width feeds the property that raises TrackWidthChangedEvent.
      TrackWidth = e.NewSize.Width;
    }

    /// <summary>
    /// Rendered width of the track header column, kept in sync by OnTrackHeaderSizeChanged.
    /// </summary>
    private double _trackHeaderWidth;
    /// <summary>
    /// 
    /// </summary>
    public double TrackHeaderWidth
    {
      get { return _trackHeaderWidth; }
      set
      {
        // Exact comparison suppresses repeated notifications when layout reports the same width.
        if (_trackHeaderWidth != value)
        {
          _trackHeaderWidth = value;
          OnPropertyChanged("TrackHeaderWidth");
          // The bubbling routed event lets ancestors align their own columns with the new width.
          RaiseEvent(new TrackWidthChangedEventArgs(TrackHeaderWidthChangedEvent, _trackHeaderWidth));
        }
      }
    }

    /// <summary>
    /// Rendered width of the track area, kept in sync by OnTrackSizeChanged.
    /// </summary>
    private double _trackWidth;
    /// <summary>
    /// 
    /// </summary>
    public double TrackWidth
    {
      get { return _trackWidth; }
      set
      {
        if (_trackWidth != value)
        {
          _trackWidth = value;
          OnPropertyChanged("TrackWidth");
          // Raised after the property notification, carrying the stored width.
          RaiseEvent(new TrackWidthChangedEventArgs(TrackWidthChangedEvent, _trackWidth));
        }
      }
    }

    #region BasicTimelineControl DependencyProperties

    /// <summary>
    /// ScrollToTrackIndexProperty DependencyProperty
    /// </summary>
    public static readonly DependencyProperty ScrollToTrackIndexProperty =
        DependencyProperty.Register("ScrollToTrackIndex", typeof(int), typeof(BasicTimelineControl),
        new UIPropertyMetadata((int)-1, new PropertyChangedCallback(OnScrollToTrackIndexPropertyChanged)));
    #endregion BasicTimelineControl DependencyProperties

    /// <summary>
    /// Focuses the timeline when the control becomes visible.
    /// </summary>
    protected override void OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Each time the control becomes visible the timeline grid is asked for focus, which may be
      // deferred while a modal window is open.
      if (this.IsVisible)
      {
        DoFocusOnTimeline();
      }
    }

    /// <summary>
    /// Runs on every keyboard focus arrival in this control and uses it to apply a focus request
    /// deferred by DoFocusOnTimeline.
    /// </summary>
    private void OnGotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      DependencyObject newFocus = e.NewFocus as DependencyObject;
      // Focus moving to a non-visual element gives nothing to work with.
      if (null == newFocus)
        return;

      //
      // Preserve timeline keyboardshortcuts when dialogs are opened 
      // to set keyframe properties.
      //
      if (_pendingLastFocusRequest != null && CanSetFocusOnElement(_pendingLastFocusRequest as DependencyObject))
      {
        // Focus is moved only when the element can take it, but the focus scope's focused element
        // is recorded either way.
        if (_pendingLastFocusRequest.Focusable)
          _pendingLastFocusRequest.Focus();
        if (_pendingLastFocusRequest is DependencyObject)
        {
          // Always update the focused element of the focus scope on actual focus change
          FocusManager.SetFocusedElement(
              FocusManager.GetFocusScope(_pendingLastFocusRequest as DependencyObject),
              _pendingLastFocusRequest);
        }
        // The request is applied once and then dropped.
        _pendingLastFocusRequest = null;
      }
    }

    private void SetPendingFocusRequest(IInputElement focusRequest)
    {
      // A null request is ignored so an earlier pending request is kept.
      if (focusRequest != null)
        _pendingLastFocusRequest = focusRequest;
    }

    #region Edit State Machine

    /// <summary>
    /// Attaches the static key-state event and the model's open-media event once per load and
    /// starts in the idle state.
    /// </summary>
    private void OnLoaded(object sender, RoutedEventArgs e)
    {
      if (!_isLoaded)
      {
        _isLoaded = true;
        // KeyboardKeyStateChanged is static, so this subscription keeps the control referenced
        // until OnUnloaded removes it.
        KeyboardKeyStateChanged += OnKeyStateChanged;
        SequenceModel.OpenMediaClip += new EventHandler(OnOpenMediaClip);
        // Any state left from a previous load cycle is discarded.
        _editStateMachine.Reset();
      }
    }

    /// <summary>
    /// Detaches what OnLoaded attached and turns off every drag flag whose setter holds a
    /// subscription.
    /// </summary>
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
      if (_isLoaded)
      {
        // OnOpenMediaClip is detached on unload, and the drag state is cleared.
        KeyboardKeyStateChanged -= OnKeyStateChanged;
        if (SequenceModel != null)
          SequenceModel.OpenMediaClip -= new EventHandler(OnOpenMediaClip);
        // Setting this false removes the CompositionTarget.Rendering handler.
        ReceiveDragOver = false;
        // Setting this false removes the DragManager.QueryContinueDrag handler.
        IsListenToDragging = false;
        IsExplorerDataDraging = false;
        // Clearing the flag lets the next Loaded attach everything again.
        _isLoaded = false;
      }
    }

    /// <summary>
    /// Called by the timeline view as it closes: the control lets go of its sequence model (its
    /// refresh and open-media events) and of the key-state handler.
    /// </summary>
    public void Shutdown()
    {
      // Removing the open-media handler first covers the case where the control is not loaded,
      // when OnUnloaded skips its work.
      if (SequenceModel != null)
        SequenceModel.OpenMediaClip -= OnOpenMediaClip;
      // The event arguments are not read by OnUnloaded, so passing null is enough.
      OnUnloaded(this, null);
      // Clearing the dependency property runs OnSequenceModelChanged, which detaches
      // GlobalRefreshEvent from the old model.
      ClearValue(SequenceModelProperty);
    }

    /// <summary>
    /// 
    /// </summary>
    public bool AllTracksLocked
    {
      // True only when every track is protected or is the master audio track; a sequence with no
      // tracks therefore gives true, while a missing sequence gives false.
      get
      {
        // No sequence counts as not locked, so the lock button offers to lock.
        if (Sequence == null)
          return false;

        uint trackCount = Sequence.GetTrackCount();
        // Example: tracks protected, unprotected master audio, protected gives true; one
        // unprotected video track gives false at that track.
        for (uint trackIndex = 0; trackIndex < trackCount; trackIndex++)
        {
          // check if track is protected.
          bool isTrackProtected = Sequence.IsTrackProtected(trackIndex);
          // check if track is the master audio track.
          bool isMasterAudioTrack = Sequence.GetTrackSourceCategories(trackIndex) ==
              Braveren.TaltaNia.SourceCategories.MasterAudio;
          // if the track is not protected and is not master audio track, it's not all tracks locked, return false.
          if (!isTrackProtected && !isMasterAudioTrack)
            return false;
        }
        // Reached only when the loop found no unprotected non-master track.
        return true;
      }
    }

    /// <summary>
    /// 
    /// </summary>
    public bool AllTracksAudioOffMonitoring
    {
      // False as soon as one track's categories equal exactly Audio or Audio plus Video; a track
      // with Video only, or any other value, does not count.
      get
      {
        if (Sequence == null)
          return false;
        // With zero tracks the loop does not run and the result is true.
        uint trackCount = Sequence.GetTrackCount();
        for (uint i = 0; i < trackCount; i++)
        {
          Braveren.TaltaNia.SourceCategories sourceCategories = Sequence.GetTrackSourceCategories(i);
          if (sourceCategories == (SourceCategories.Audio | SourceCategories.Video) ||
             sourceCategories == Braveren.TaltaNia.SourceCategories.Audio)
            return false;
        }
        return true;
      }
    }
    /// <summary>
    /// 
    /// </summary>
    public bool AllTracksVideoOffMonitoring
    {
      // Mirror of the audio check: false as soon as a track's categories are exactly Video or
      // Audio plus Video.
      get
      {
        if (Sequence == null)
          return false;
        // With zero tracks the result is true.
        uint trackCount = Sequence.GetTrackCount();
        for (uint i = 0; i < trackCount; i++)
        {
          Braveren.TaltaNia.SourceCategories sourceCategories = Sequence.GetTrackSourceCategories(i);
          if (sourceCategories == (SourceCategories.Audio | SourceCategories.Video) ||
                sourceCategories == Braveren.TaltaNia.SourceCategories.Video)
            return false;
        }
        return true;
      }
    }

    /// <summary>
    /// Protects every track when at least one is unprotected, and unprotects them all when every
    /// track is already locked.
    /// </summary>
    private void masterLockStateButton_Click(object sender, RoutedEventArgs e)
    {
      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaTrackProtect,
          Braveren.RenroTia.Api.EditActionType.Complete,
          new EditActionParameterBool(!AllTracksLocked));
    }

    /// <summary>
    /// Sends the video source action for every track, passing whether all tracks are currently off
    /// for video as the flag.
    /// </summary>
    private void masterRedEyeStateButton_Click(object sender, RoutedEventArgs e)
    {
      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaTrackSourceSet,
          Braveren.RenroTia.Api.EditActionType.Complete,
          new EditActionParameterTrackSourceSet(
              Braveren.TaltaNia.SourceCategories.Video,
              Sequence.GetTrackCount(), AllTracksVideoOffMonitoring));
    }

    /// <summary>
    /// Sends the audio source action for every track, passing whether all tracks are currently off
    /// for audio as the flag.
    /// </summary>
    private void masterAudioStateButton_Click(object sender, RoutedEventArgs e)
    {
      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaTrackSourceSet,
          Braveren.RenroTia.Api.EditActionType.Complete,
          new EditActionParameterTrackSourceSet(
              Braveren.TaltaNia.SourceCategories.Audio,
              Sequence.GetTrackCount(), AllTracksAudioOffMonitoring));
    }

    /// <summary>
    /// Flips solo on or off without changing the chosen solo mode.
    /// </summary>
    private void SoloBtClick(object sender, RoutedEventArgs e)
    {
      MyModel.SoloModeEnabled = !MyModel.SoloModeEnabled;
    }

    /// <summary>
    /// Check marks mirror MyModel.SoloMode: SourceAndBackground checks SoloComposite and All checks
    /// Solo, and any other mode leaves both unchecked.
    /// </summary>
    void cm_Opened(object sender, RoutedEventArgs e)
    {
      SoloComposite.IsChecked = (MyModel.SoloMode == SoloContextMode.SourceAndBackground);
      Solo.IsChecked = (MyModel.SoloMode == SoloContextMode.All);
      // Placement is set on every open so it stays attached to btn.
      cm.PlacementTarget = btn;
      cm.Placement = PlacementMode.Bottom;
    }

    /// <summary>
    /// The open is deferred through the dispatcher so it runs after this click has finished
    /// routing.
    /// </summary>
    void arrow_Click(object sender, RoutedEventArgs e)
    {
      Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { cm.IsOpen = true; }));
      // Handled stops the click from reaching the solo toggle behind the arrow.
      e.Handled = true;
    }

    /// <summary>
    /// Choosing a solo item both sets the mode and switches solo on; a click from any other sender
    /// changes nothing.
    /// </summary>
    void SoloMenuItemClick(object sender, RoutedEventArgs e)
    {
      if (sender == SoloComposite)
      {
        MyModel.SoloMode = SoloContextMode.SourceAndBackground;
        MyModel.SoloModeEnabled = true;
        return;
      }

      if (sender == Solo)
      {
        MyModel.SoloMode = SoloContextMode.All;
        MyModel.SoloModeEnabled = true;
      }
    }

    #region Clipboard

    /// <summary>
    /// Copy and cut are always offered; paste is offered only when the clipboard event carries a
    /// data object.
    /// </summary>
    private void OnClipboardManagerActivated(object sender, ClipboardEventArgs e)
    {
      ClipboardManager mgr = sender as ClipboardManager;
      mgr.CanCopy = true;
      mgr.CanCut = true;
      // A null data object disables paste.
      mgr.CanPaste = e.DataObject != null;
    }

    /// <summary>
    /// After a cut the model is asked again whether paste is possible, since the cut has just
    /// changed what can be pasted.
    /// </summary>
    private void OnCut(object sender, ClipboardEventArgs e)
    {
      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaCut);
      ClipboardManager mgr = sender as ClipboardManager;
      mgr.CanPaste = SequenceModel.CanDoEditAction(Braveren.RenroTia.Api.EditActions.eaPaste).CanDo;
    }

    /// <summary>
    /// Copy works like cut but leaves the timeline unchanged; paste availability is re-queried the
    /// same way.
    /// </summary>
    private void OnCopy(object sender, ClipboardEventArgs e)
    {
      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaCopy);
      ClipboardManager mgr = sender as ClipboardManager;
      mgr.CanPaste = SequenceModel.CanDoEditAction(Braveren.RenroTia.Api.EditActions.eaPaste).CanDo;
    }

    /// <summary>
    /// Paste forwards straight to the model, which decides where the data goes.
    /// </summary>
    private void OnPaste(object sender, ClipboardEventArgs e)
    {
      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaPaste);
    }
    #endregion	// Clipboard

    /// <summary>
    /// The property that can be bound to by XAML to scroll the element to.
    /// Set this to -1 to prevent any scrolling from happening.
    /// </summary>
    public int ScrollToTrackIndex
    {
      // Reads the bound target track index; -1 means no scroll is requested.
      get { return (int)GetValue(ScrollToTrackIndexProperty); }
      set { SetValue(ScrollToTrackIndexProperty, value); }
    }

    /// <summary>
    /// Values of -1 or less are ignored; a dependency property callback only fires on change, so
    /// scrolling to the same track again needs a reset to -1 first.
    /// </summary>
    private static void OnScrollToTrackIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      if ((int)e.NewValue <= -1)
        return;
      (d as BasicTimelineControl).OnScrollToTrackIndexChanged();
    }

    private void OnScrollToTrackIndexChanged()
    {
      // GetTrackControl may not find a container for the index, for example before layout, in
      // which case nothing scrolls.
      FrameworkElement target = trackTree.GetTrackControl(ScrollToTrackIndex);
      if (target != null)
        target.BringIntoView();
    }
    #endregion Timeline scroll target TrackIndex

    /// <summary>
    /// 
    /// </summary>
    public Braveren.RenroTia.Api.IFeatureService FeatureServiceHelper { get { return SequenceModel; } }

    /// <summary>
    /// Null when the sequence model is not a TimelineModel; most callers assume it is one.
    /// </summary>
    private TimelineModel MyModel { get { return SequenceModel as TimelineModel; } }
    /// <summary>
    /// Reads the top in the control's coordinates but stores a fraction of its height on the model,
    /// clamped to 0..1.
    /// </summary>
    private double SelectionRectTop
    {
      get { return selectionRectControl.SelectionRectTop; }
      set
      {
        // A zero-height control would divide by zero, so the value is dropped.
        if (selectionRectControl.ActualHeight <= 0)
          return;

        // Example: height 400 and value 100 store 0.25; a value of -20 stores 0.
        MyModel.SelectionRectTopPercent = Math.Max(0.0, Math.Min(1.0, value / selectionRectControl.ActualHeight));
      }
    }
    /// <summary>
    /// Same scheme as SelectionRectTop for the lower edge.
    /// </summary>
    private double SelectionRectBottom
    {
      get { return selectionRectControl.SelectionRectBottom; }
      set
      {
        if (selectionRectControl.ActualHeight <= 0)
          return;

        // Example: height 400 and value 500 store 1.0, clamping drags below the control.
        MyModel.SelectionRectBottomPercent = Math.Max(0.0, Math.Min(1.0, value / selectionRectControl.ActualHeight));
      }
    }

    #region Selection Rect Control
    /// <summary>
    /// Moves the rubber band's lower edge and end time to the mouse and scrolls vertically so that
    /// edge stays visible; e may be null, and then the current mouse position is used.
    /// </summary>
    private void UpdateSelectionRect(MouseEventArgs e)
    {
      Point point = GetMousePoint(e, selectionRectControl);
      ResDebug.wPrintf(RD.User, RD.BasicTimelineControl, "BasicTimelineControl::UpdateSelectionRect:" + point.ToString() + "\n");
      // Written through the clamped setter; the scroll checks below read it back.
      SelectionRectBottom = point.Y;
      MyModel.SelectionRectEndTime = selectionRectControl.GetTimeFromX(point.X);
      // Scroll if needed
      if (SelectionRectBottom > (timelineScroller.VerticalOffset + timelineScroller.ViewportHeight))
        timelineScroller.ScrollToVerticalOffset(SelectionRectBottom - timelineScroller.ViewportHeight);
      else if (SelectionRectBottom < timelineScroller.VerticalOffset)
        timelineScroller.ScrollToVerticalOffset(SelectionRectBottom);
    }

    /// <summary>
    /// Turns the finished rubber band into one selection action, or a select-none action when the
    /// band has no height.
    /// </summary>
    private void DoSelectionRect()
    {
      // Start and end are ordered so a band dragged right-to-left selects the same span.
      double startTime = Math.Min(MyModel.SelectionRectStartTime, MyModel.SelectionRectEndTime);
      double endTime = Math.Max(MyModel.SelectionRectStartTime, MyModel.SelectionRectEndTime);
      // A click without vertical movement leaves top equal to bottom and clears the selection.
      if (SelectionRectBottom != SelectionRectTop)
      {
        Rect rect;
        if (SelectionRectTop <= SelectionRectBottom)
        {
          // Only the band's vertical extent matters; a one-unit-wide strip is enough to meet the
          // track panels.
          rect = new Rect(0, SelectionRectTop, 1, SelectionRectBottom - SelectionRectTop);
        }
        else
        {
          rect = new Rect(0, SelectionRectBottom, 1, SelectionRectTop - SelectionRectBottom);
        }
        // Fills _minTrackIndex and _maxTrackIndex with the tracks the strip touches.
        GetTracksInRect(rect);
        // When no track panel is met the sentinels stay at int.MaxValue and int.MinValue, the max
        // check fails and nothing is selected.
        if (_maxTrackIndex >= 0 && _minTrackIndex >= 0)
        {
          SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSelect,
            Braveren.RenroTia.Api.EditActionType.Complete,
            new EditActionParameterSelect((uint)_minTrackIndex, (uint)_maxTrackIndex, startTime, endTime, KeyboardSelectionType, true));
        }
      }
      else
      {
        SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSelectNone,
            Braveren.RenroTia.Api.EditActionType.Complete);
      }
    }

    /// <summary>
    /// Lowest track index found by the last GetTracksInRect, or int.MaxValue when none was found.
    /// </summary>
    private int _minTrackIndex;
    /// <summary>
    /// Highest track index found by the last GetTracksInRect, or int.MinValue when none was found.
    /// </summary>
    private int _maxTrackIndex;

    /// <summary>
    /// This function will enumerate through the Sequence Panel's internal tracks
    /// and returns the min/max indices corrospoding to the tracks that intersect
    /// the given bounding box.  Used by the selection rectangle.
    /// </summary>
    /// <param name="rect">In Sequnce Panel coords (panel[0,0] == rect[0,0])</param>
    public void GetTracksInRect(Rect rect)
    {
      // Sentinels chosen so the first track found replaces both.
      _minTrackIndex = int.MaxValue;
      _maxTrackIndex = int.MinValue;
      GeometryHitTestParameters hitParams =
          new GeometryHitTestParameters(
              new RectangleGeometry(rect));

      // The filter callback collects the track indices; the result callback only keeps the walk
      // going.
      VisualTreeHelper.HitTest(trackTreeGrid,
          HitTestTrackFilterCB,
          HitTestTrackResultCB,
          hitParams);
    }

    /// <summary>
    /// Widens the min and max track range for every GenericTrackPanel with a track structure that
    /// the hit-test walk visits.
    /// </summary>
    private HitTestFilterBehavior HitTestTrackFilterCB(DependencyObject d)
    {
      if (d is GenericTrackPanel)
      {
        GenericTrackPanel uIElement = d as GenericTrackPanel;
        if (uIElement.TrackStructure != null)
        {
          // Example: panels for tracks 2, 5 and 3 leave min 2 and max 5.
          int   trackIndex = (int)uIElement.TrackStructure.TrackIndex;

          if (trackIndex > _maxTrackIndex)
            _maxTrackIndex = trackIndex;

          if (trackIndex < _minTrackIndex)
            _minTrackIndex = trackIndex;
        }
      }

      // Continue lets the walk reach nested panels as well.
      return HitTestFilterBehavior.Continue;
    }

    private HitTestResultBehavior HitTestTrackResultCB(HitTestResult result)
    {
      // Continue so the walk never stops early and every intersecting panel passes through the
      // filter.
      return HitTestResultBehavior.Continue;
    }

    #endregion Selection Rect Control

    /// <summary>
    /// Allows focus unless a modal loop is running and keyboard focus sits in a window other than
    /// the destination's.
    /// </summary>
    private bool CanSetFocusOnElement(System.Windows.DependencyObject focusDestination)
    {
      //
      // Preserve timeline keyboardshortcuts when dialogs are opened 
      // to set keyframe properties.
      //
      DependencyObject currentFocusScope = Keyboard.FocusedElement as DependencyObject;
      // Nothing focused means nothing to protect.
      if (currentFocusScope == null)
        return true;

      Window wndCurrentFocusWindow = Window.GetWindow(currentFocusScope);
      // Focus in the same window, an unparented focused element, or no modal loop all allow the
      // move.
      if (wndCurrentFocusWindow == null || wndCurrentFocusWindow == Window.GetWindow(focusDestination) || !ComponentDispatcher.IsThreadModal)
        return true;

      // A modal dialog in another window keeps its focus; the caller defers the request instead.
      return false;
    }
    /// <summary>
    /// Focuses the track focus grid when allowed, or queues it for OnGotKeyboardFocus; nothing
    /// happens before the control is loaded.
    /// </summary>
    private void DoFocusOnTimeline()
    {
      if (_isLoaded)
      {
        if (CanSetFocusOnElement(trackFocusGrid))
        {
          trackFocusGrid.Focus();
          // The focus scope is updated too so the grid is restored when the scope regains focus.
          FocusManager.SetFocusedElement(FocusManager.GetFocusScope(trackFocusGrid), trackFocusGrid);
        }
        else
        {
          // Defer focus
          SetPendingFocusRequest(trackFocusGrid);
        }
      }
    }

    /// <summary>
    /// Set when the visible time range changes other than by auto-scroll; DoClipMove consumes it to
    /// shift the press time.
    /// </summary>
    private bool _viewHasChanged;
    private void OnViewTimesChanged()
    {
      _viewHasChanged = true;
    }

    /// <summary>
    /// </summary>
    protected override void OnTimeSpanChanged()
    {
      base.OnTimeSpanChanged();
      // A zoom changes the time under a still mouse, so the next clip move must rebase its press
      // time.
      OnViewTimesChanged();
    }

    /// <summary>
    /// </summary>
    protected override void OnStartTimeChanged()
    {
      // While auto-scrolling the mouse stands still but the time under it changes, so each active
      // drag re-sends its hover with the current time.
      base.OnStartTimeChanged();
      // Without auto-scroll a start-time change is a plain view change and only flags
      // _viewHasChanged.
      if (AutoScroll != 0)
      {
        switch (_editStateMachine.EditState)
        {
          case EditStates.clipAdjustAreaLeftTransMoving:
          case EditStates.clipAdjustAreaRightTransMoving:
          case EditStates.clipAdjustingLeft:
          case EditStates.clipAdjustingRight:
          case EditStates.clipAdjustBothing:
            // GetMouseTime with null reads the live mouse position because no event is at hand.
            _editStateMachine.MouseToTime = GetMouseTime(null);
            // Same hover that DoClipAdjust would send; the both flag is set only for
            // clipAdjustBothing.
            SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaClipAdjust,
                Braveren.RenroTia.Api.EditActionType.Hover,
                new EditActionParameterClipAdjust(_editStateMachine.MouseToTime - _editStateMachine.MouseDownTime,
                    _editStateMachine.MouseDownTime, _editStateMachine.MouseDownTrackIndex, _editStateMachine.EditState == EditStates.clipAdjustBothing));
            break;
          case EditStates.clipAdjustFadeing:
            // Fade adjustments re-send their hover with the new mouse time as well.
            _editStateMachine.MouseToTime = GetMouseTime(null);
            SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaClipAdjustFade,
                Braveren.RenroTia.Api.EditActionType.Hover,
                new EditActionParameterClipAdjust(_editStateMachine.MouseToTime - _editStateMachine.MouseDownTime,
                    _editStateMachine.MouseDownTime, _editStateMachine.MouseDownTrackIndex, false));
            break;
          case EditStates.clipMoving:
            // The clip move target time follows the scrolled view while the target track stays
            // unchanged.
            _editStateMachine.MouseToTime = GetMouseTime(null);
            SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaClipMove,
                Braveren.RenroTia.Api.EditActionType.Hover,
                new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex, _editStateMachine.MouseToTrackIndex,
                _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, false)
                );
            break;
          case EditStates.selectionRectSelecting:
            // Null makes the rubber band read the current mouse position.
            UpdateSelectionRect(null);
            break;
          case EditStates.trimMovingRec:
          case EditStates.trimMovingFade:
            MouseEventArgs nothing = null;
            // Delta between the time now under the mouse and the press time, as DoClipTrim
            // computes it.
            double deltaTime = GetMouseTime(nothing) - _editStateMachine.MouseDownTime;
            double? downTime = null;
            uint? trackIndex = null;
            bool? trimMovingFade = (_editStateMachine.EditState == EditStates.trimMovingFade);
            if (trimMovingFade != null)
            {
              downTime = _editStateMachine.MouseDownTime;
              trackIndex = _editStateMachine.MouseDownTrackIndex;
            }
            SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaTrim,
                Braveren.RenroTia.Api.EditActionType.Hover,
                new EditActionParameterTrim(deltaTime, trimMovingFade, downTime, trackIndex)
                );
            break;
        }
      }
      else
        OnViewTimesChanged();
    }

    /// <summary>
    /// Tells whether the press lies within a tolerance of a trim point on the track under the
    /// mouse; each point is a time with a side flag, true meaning the zone lies after it and false
    /// before it.
    /// </summary>
    private bool IsMouseInTrimPointRegion(MouseButtonEventArgs args)
    {
      uint trackIndex;
      int clipMaskTrackIndex;
      if (GetTrackIndexUnderMouse(args, out trackIndex, out clipMaskTrackIndex))
      {
        double mouseTime = GetMouseTime(args);
        ITrack track = Sequence.GetTrack(trackIndex);
        // Trim points come from the model for this track; with none the answer is false.
        List<KeyValuePair<double, bool>> trimPoints = MyModel.GetTrimPoints(track);
        if (trimPoints.Count > 0)
        {
          uint clipIndex;
          double distance;
          if (GetClipIndexUnderMouse(args, out clipIndex, trackIndex))
          {
            // Over a clip the tolerance is a third of the clip or a pixel limit, whichever is
            // smaller; example: clip 6 s, trim mode, 20 s shown across 1000 px gives 200 px = 4 s,
            // so the tolerance is 2 s.
            double clipDistance = MyModel.IsTrimMode ? ADJUST_TRIMMODE_DISTANCEPIXELS_MAX : ADJUST_DISTANCEPIXELS_MAX;
            double clipLength = track.GetDuration(clipIndex);
            distance = Math.Min(clipLength / 3, GetTimeFromWidth(clipDistance));
          }
          else
          {
            // When the press is in a gap, clipIndex is the start of the empty range, which this
            // code uses as the next clip; missing neighbours give infinity.
            double distanceNext = (track.GetClipCount() > clipIndex) ? track.GetRecIn(clipIndex) - (MTime)mouseTime : MTime.PInfinity;
            double distancePrev = (clipIndex > 0) ? (MTime)mouseTime - (track.GetRecIn(clipIndex - 1) + track.GetDuration(clipIndex - 1)) : MTime.PInfinity;
            double sum = distancePrev + distanceNext;
            // The gap tolerance is derived from the two gap distances and then bounded by the
            // minimum and gap pixel limits converted to time.
            distance = Math.Max(GetTimeFromWidth(ADJUST_TRIMMODE_DISTANCEPIXELS_MIN), Math.Min(sum / 3, GetTimeFromWidth(ADJUST_DISTANCEPIXELSGAP_MAX)));
          }

          foreach (KeyValuePair<double, bool> item in trimPoints)
          {
            // Example: point at 10 s with flag true and tolerance 2 s matches a press at 10.5 s
            // but not at 9.5 s.
            if ((item.Value && item.Key + distance > mouseTime && mouseTime > item.Key) ||
               (!item.Value && item.Key - distance < mouseTime && mouseTime < item.Key))
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// True when the mouse is in a clip's inner part, away from its edge zones, or in a gap far
    /// enough from the nearest clip; isInGap and nearClipIndex report what was found.
    /// </summary>
    private bool IsMouseInMoveRegion(MouseEventArgs e, out bool isInGap, out int nearClipIndex, double distanceMinPixels, double distanceMaxPixels, double distanceMaxPixelsGap)
    {
      isInGap = false;
      nearClipIndex = -1;
      uint trackIndex;
      int clipMaskTrackIndex;
      if (GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex))
      {
        double mouseTime = GetMouseTime(e);
        uint clipIndex;
        ITrack track = Sequence.GetTrack(trackIndex);
        if (GetClipIndexUnderMouse(e, out clipIndex, trackIndex))
        {
          // CLIP part
          // the width of the clip.
          double difftime = track.GetDuration(clipIndex);
          // Clip duration converted to pixels at the current zoom.
          double widthTime = GetWidthFromTime(difftime);

          // the clip is too narrow, then return false.
          if (widthTime < distanceMinPixels)
            return false;

          double leftTransitionLength = 0;
          double leftTransitionDuration = 0;
          double leftTransitionStart = 0;
          bool leftTransitionImportSetting = false;
          double rightTransitionLength = 0;
          double rightTransitionDuration = 0;
          double rightTransitionStart = 0;
          bool rightTransitionImportSetting = false;
          double transitionWidth = 0;
          double rightTransitionWidth = 0;
          // Transition widths are only used to shift the bounds in trim mode.
          if (track.GetClipTransitionIn(clipIndex, ref leftTransitionLength, ref leftTransitionDuration, ref leftTransitionStart, ref leftTransitionImportSetting))
          {
            transitionWidth = leftTransitionLength + leftTransitionDuration;
          }
          if (track.GetClipTransitionOut(clipIndex, ref rightTransitionLength, ref rightTransitionDuration, ref rightTransitionStart, ref rightTransitionImportSetting))
          {
            rightTransitionWidth = rightTransitionLength + rightTransitionDuration;
          }

          // In trim mode the fade area measures the zone between fade-in and fade-out points
          // instead of the clip bounds.
          bool over100 = IsMouseInFadeArea(e);

          double start = (double)((over100 && MyModel.IsTrimMode) ?
            track.GetRecFadeIn(clipIndex) + (MTime)transitionWidth : track.GetRecIn(clipIndex));
          double end = (over100 && MyModel.IsTrimMode) ? (double)track.GetRecFadeOut(
            clipIndex) + rightTransitionWidth : start + difftime;

          // Calculate the length of the move area, adjust the value between 1~distanceMax
          double moveareaLen = (end - start) / 6;
          // The edge zone is at least one pixel and at most distanceMaxPixels.
          double maxValue = Math.Max(1, Math.Min(GetWidthFromTime(moveareaLen), distanceMaxPixels));
          moveareaLen = GetTimeFromWidth(maxValue);

          // Reported even when the result is false, so callers know which clip's edge is under the
          // mouse.
          nearClipIndex = (int)clipIndex;
          // Check if it's in the inner region of the clip. If yes, return true, otherwise, return false.
          return (mouseTime > start + moveareaLen) && (mouseTime < end - moveareaLen) ? true : false;
        }
        else
        {
          isInGap = true;

          // GAP part
          uint numClips = track.GetClipCount();
          double mindiff = 0.0;
          double diff = 0.0;

          // It's big enough, return true.
          if (numClips == 0)
            return true;

          // Which side the mouse right before (when in gap) a clip.
          if (clipIndex == 0)
          {
            diff = track.GetRecIn(0);
            mindiff = diff - mouseTime;
            nearClipIndex = 0;
          }
          else if (clipIndex == numClips)
          {
            diff = track.GetRecIn(numClips - 1) +
              track.GetDuration(numClips - 1);
            mindiff = mouseTime - diff;
            nearClipIndex = (int)numClips - 1;
          }
          else
          {
            // Between two clips the nearer neighbour is chosen; example: previous ends at 10 s,
            // next starts at 16 s, mouse at 11 s gives durPrev 1, durNext 5, the previous clip and
            // mindiff 1.
            double durPrev = (Braveren.TaltaNia.MTime)mouseTime -
              (track.GetRecIn(clipIndex - 1) + track.GetDuration(
              clipIndex - 1));
            double durNext = track.GetRecIn(clipIndex) - (Braveren.TaltaNia.MTime)mouseTime;

            diff = durPrev + durNext;
            nearClipIndex = (int)((durPrev > durNext) ? clipIndex : clipIndex - 1);
            mindiff = (durPrev > durNext) ?
              durNext : durPrev;
          }

          // The length of the GAP.
          double fullLen = diff / 3;

          // Adjust the gap size in distanceMinPixels~distanceMaxPixelsGap
          double gapMaxValue = Math.Max(distanceMinPixels, Math.Min(GetWidthFromTime(fullLen), distanceMaxPixelsGap));
          // Calculate the length
          fullLen = GetTimeFromWidth(gapMaxValue);

          // mindiff is the distance between the mouse position and the nearest clip end.
          // fullLen is the size of the edit zone next to the clip.
          return mindiff > fullLen ? true : false;
        }
      }
      // Without a track under the mouse the position counts as a gap, which callers treat as a
      // place to start a rubber band.
      isInGap = true;
      return true;
    }

    private bool IsMouseInAdjustBothRegion(MouseEventArgs e
        , out uint leftClipIndex
        , out uint rightClipIndex
        , out bool nearRightClip
        , out bool noGap
        )
    {
      rightClipIndex = 0;
      leftClipIndex = 0;
      nearRightClip = false;
      noGap = false;
      uint trackIndex;
      int clipMaskTrackIndex;
      if (GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex))
      {
        uint clipIndex;
        ITrack track = Sequence.GetTrack(trackIndex);
        if (GetClipIndexUnderMouse(e, out clipIndex, trackIndex))
        {
          // CLIP Part
          double mouseTime = GetMouseTime(e);
          Braveren.TaltaNia.MTime start = track.GetRecIn(clipIndex);
          Braveren.TaltaNia.MTime end = start + track.GetDuration(clipIndex);
          Braveren.TaltaNia.MTime left = end - (Braveren.TaltaNia.MTime)mouseTime;
          Braveren.TaltaNia.MTime right = (Braveren.TaltaNia.MTime)mouseTime - start;

          if (left < right) // Which part is cloer to the mouse position
          {
            leftClipIndex = clipIndex;
            rightClipIndex = Math.Min(clipIndex + 1, track.GetClipCount() - 1);
            noGap = (end != track.GetRecIn(rightClipIndex));

            if (GetWidthFromTime(left) < ADJUSTBOTH_DISTANCEPIXELS_RIGHT)
              return true;
          }
          else
          {
            rightClipIndex = clipIndex; // The right side
            leftClipIndex = (uint)Math.Max((int)clipIndex - 1, 0);
            nearRightClip = true;
            noGap = (start != (track.GetRecIn(leftClipIndex) + track.GetDuration(leftClipIndex)));

            if (GetWidthFromTime(right) < ADJUSTBOTH_DISTANCEPIXELS_LEFT)
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Decides which side of a clip or gap the mouse leans to; the result is false only when no
    /// track is under the mouse or the track under it has no clips.
    /// </summary>
    private bool IsMousePointingToLeftOrRight(MouseEventArgs e, out bool isPointingToRight, out bool isMask, out bool isOverClip)
    {
      isPointingToRight = false;
      isMask = false;
      isOverClip = false;
      uint trackIndex;
      int clipMaskTrackIndex;
      if (GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex))
      {
        uint clipIndex;
        ITrack track = Sequence.GetTrack(trackIndex);
        double mouseTime = GetMouseTime(e);
        // Mask tracks are reported so the caller can refuse edge states in their gaps.
        isMask = (track.GetTrackType() == TrackType.Mask);
        if (GetClipIndexUnderMouse(e, out clipIndex, trackIndex))
        {
          isOverClip = true;
          // CLIP part
          double leftTransitionLength = 0;
          double leftTransitionDuration = 0;
          double leftTransitionStart = 0;
          bool leftTransitionImportSetting = false;
          double rightTransitionLength = 0;
          double rightTransitionDuration = 0;
          double rightTransitionStart = 0;
          bool rightTransitionImportSetting = false;
          double leftTransitionWidth = 0;
          double rightTransitionWidth = 0;
          if (track.GetClipTransitionIn(clipIndex, ref leftTransitionLength, ref leftTransitionDuration, ref leftTransitionStart, ref leftTransitionImportSetting))
          {
            leftTransitionWidth = leftTransitionLength + leftTransitionDuration;
          }
          if (track.GetClipTransitionOut(clipIndex, ref rightTransitionLength, ref rightTransitionDuration, ref rightTransitionStart, ref rightTransitionImportSetting))
          {
            rightTransitionWidth = rightTransitionLength + rightTransitionDuration;
          }

          // Inside the fade area the sides are measured from the fade points shifted by the
          // transition widths rather than from the clip bounds.
          bool over100 = IsMouseInFadeArea(e);
          Braveren.TaltaNia.MTime start = over100 ? track.GetRecFadeIn(clipIndex) + (MTime)leftTransitionWidth : track.GetRecIn(clipIndex);
          Braveren.TaltaNia.MTime end = over100 ?
            track.GetRecFadeOut(
            clipIndex) + (MTime)rightTransitionWidth
            : start + track.GetDuration(
            clipIndex);

          Braveren.TaltaNia.MTime left = end - (Braveren.TaltaNia.MTime)mouseTime;
          Braveren.TaltaNia.MTime right = (Braveren.TaltaNia.MTime)mouseTime - start;

          // Over a clip, nearer its end points right; example: clip 10..16 s with mouse at 15 s
          // gives left 1 and right 5, so right.
          isPointingToRight = left < right;
          return true;
        }
        else // GAP Part
        {
          // STANDALONE CLIP or EMPTY TRACK
          // Which side the mouse right before (when in gap) a clip.
          if (track.GetClipCount() == 0)
          {
            // No clips
            return false;
          }

          // Where is the next left clip
          uint endClipIndex = track.GetClipCount() - 1;
          uint startClipIndex;
          uint indexCnt;

          // End
          double end =
          (double)(track.GetRecIn(endClipIndex) + track.GetDuration(endClipIndex));
          // A gap after the last clip leans left.
          if (mouseTime >= end)
          {
            isPointingToRight = false;
            return true;
          }

          // Start
          Sequence.GetRange(trackIndex, (MTime)mouseTime
                    , (MTime)end, out startClipIndex, out indexCnt);

          // No clips?
          if ((indexCnt - startClipIndex) == 0)
          {
            isPointingToRight = false;
            return true;
          }

          // A position at or before zero leans right.
          if (mouseTime <= 0)
          {
            isPointingToRight = true;
            return true;
          }

          // Start
          Sequence.GetRange(trackIndex, (MTime)0
                    , (MTime)mouseTime, out startClipIndex, out indexCnt);

          // No overlaps?
          if ((indexCnt - startClipIndex) == 0)
          {
            // then it's far right
            isPointingToRight = true;
            return true;
          }


          // Grab the end
          Braveren.TaltaNia.MTime prevClipEnd =
          track.GetRecIn(indexCnt - 1) + track.GetDuration(indexCnt - 1);


          // End
          Sequence.GetRange(trackIndex, (MTime)mouseTime
                    , (MTime)(VisibleStartTime + VisibleTimespan), out startClipIndex, out indexCnt);


          // Grab the start of the next clip.
          Braveren.TaltaNia.MTime nextClipStart =
          track.GetRecIn(startClipIndex);

          Braveren.TaltaNia.MTime left = prevClipEnd - (Braveren.TaltaNia.MTime)mouseTime;
          Braveren.TaltaNia.MTime right = (Braveren.TaltaNia.MTime)mouseTime - nextClipStart;

          // Both values are negative here; example: previous ends at 10 s, next starts at 16 s,
          // mouse at 11 s gives left -1 and right -5, so false, while 15 s gives -5 and -1, so
          // true.
          isPointingToRight = left < right;

          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Left-side form of IsMousePointingToTrimTrans.
    /// </summary>
    private bool IsMousePointingToLeftTrimTrans(MouseEventArgs e, out bool bAdjustFade)
    {
      return IsMousePointingToTrimTrans(e, true, out bAdjustFade);
    }
    /// <summary>
    /// Right-side form of IsMousePointingToTrimTrans.
    /// </summary>
    private bool IsMousePointingToRightTrimTrans(MouseEventArgs e, out bool bAdjustFade)
    {
      return IsMousePointingToTrimTrans(e, false, out bAdjustFade);
    }

    /// <summary>
    /// Decides whether a clip edge under the fade half of a track should act as a transition trim;
    /// bAdjustFade is set when the clip has a transition on that side.
    /// </summary>
    private bool IsMousePointingToTrimTrans(MouseEventArgs e, bool leftTrimTrans, out bool bAdjustFade)
    {
      uint trackIndex;
      int clipMaskTrackIndex;
      bool bIsOverClip = false;
      bAdjustFade = false;
      // Without a track there is nothing to trim.
      if (!GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex))
      {
        return false;
      }
      uint clipIndex;
      if (GetClipIndexUnderMouse(e, out clipIndex, trackIndex))
        bIsOverClip = true;

      bool overFadeArea = false;
      BasicTrackControl trk = (BasicTrackControl)GetTrackControlUnderMouse(e, typeof(BasicTrackControl));
      if (trk != null)
      {
        Point p = e.GetPosition(trk);
        // The upper half of the track control counts as the fade area; example: height 60 means Y
        // below 30.
        overFadeArea = p.Y < (trk.Height / 2);
        // A gap never counts as fade area even in the upper half.
        if (!bIsOverClip)
          overFadeArea = false;
      }
      else
        IsMouseOverFadeArea(e, out overFadeArea);

      // Outside the fade area no transition trim applies.
      if (!overFadeArea)
        return false;

      double leftTransitionLength = 0;
      double leftTransitionDuration = 0;
      double leftTransitionStart = 0;
      bool leftTransitionImportSetting = false;
      double rightTransitionLength = 0;
      double rightTransitionDuration = 0;
      double rightTransitionStart = 0;
      bool rightTransitionImportSetting = false;
      double leftTransitionWidth = 0;
      double rightTransitionWidth = 0;
      ITrack track = Sequence.GetTrack(trackIndex);
      uint startClipIndex;
      uint endClipIndex;
      // Clip index range visible on screen, compared with the current trim selection below.
      track.GetRange((MTime)VisibleStartTime, (MTime)VisibleEndTime, out startClipIndex, out endClipIndex);

      uint trimTrackIndex;
      Braveren.TaltaNia.TrimType trimType;
      uint trimClipIndex;
      Braveren.TaltaNia.TrimType trimLocationType;
      // Current trim selection of the track, used to see whether another visible clip holds it.
      track.Trim_GetSelection(out trimTrackIndex, out trimType, out trimClipIndex, out trimLocationType);
      Braveren.TaltaNia.TrimCode trimCodeFlags = Sequence.GetTrimCode(trackIndex);
      // Left side: when another visible clip holds the trim selection or the trim code matches one
      // of the listed codes, the hit counts only if the clip has an in-transition.
      if (leftTrimTrans)
      {
        if (track.GetClipTransitionIn(clipIndex, ref leftTransitionLength, ref leftTransitionDuration, ref leftTransitionStart, ref leftTransitionImportSetting))
        {
          leftTransitionWidth = leftTransitionLength + leftTransitionDuration;
        }
        if (((startClipIndex <= trimTrackIndex) && (trimTrackIndex < endClipIndex) && (trimTrackIndex != clipIndex)) ||
          ((startClipIndex <= trimClipIndex) && (trimClipIndex < endClipIndex) && (trimClipIndex != clipIndex)) ||
          (trimCodeFlags == Braveren.TaltaNia.TrimCode.TC___ROTC || trimCodeFlags == Braveren.TaltaNia.TrimCode.TC_RI_ROTC))
        {
          if (leftTransitionWidth != 0)
          {
            bAdjustFade = true;
            return true;
          }
          return false;
        }
        else
          return trimCodeFlags == Braveren.TaltaNia.TrimCode.TC_RI__TC;
      }
      else
      {
        if (track.GetClipTransitionOut(clipIndex, ref rightTransitionLength, ref rightTransitionDuration, ref rightTransitionStart, ref rightTransitionImportSetting))
        {
          rightTransitionWidth = rightTransitionLength + rightTransitionDuration;
        }
        // Right side mirrors the left, using the out-transition and the listed codes.
        if (((startClipIndex <= trimTrackIndex) && (trimTrackIndex < endClipIndex) && (trimTrackIndex != clipIndex)) ||
          ((startClipIndex <= trimClipIndex) && (trimClipIndex < endClipIndex) && (trimClipIndex != clipIndex)) ||
          (trimCodeFlags == Braveren.TaltaNia.TrimCode.TC_RI__TC || trimCodeFlags == (Braveren.TaltaNia.TrimCode.TC_RI_ROTC | Braveren.TaltaNia.TrimCode.TC_RI__TC)))
        {
          if (rightTransitionWidth != 0)
          {
            bAdjustFade = true;
            return true;
          }
          return false;
        }
        else
          return trimCodeFlags == Braveren.TaltaNia.TrimCode.TC___ROTC;
      }
    }

    /// <summary>
    /// Detects whether the mouse is over an empty spot of an effect (mask) track.
    /// </summary>
    private bool IsMouseOverEffectTrackGap(MouseEventArgs e)
    {
      // True only over empty space of a Mask-type track, which Ctrl plus press can turn into mask
      // creation.
      uint trackIndex;
      int clipMaskTrackIndex;
      if (!GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex))
      {
        return false;
      }
      ITrack track = Sequence.GetTrack(trackIndex);

      uint clipIndex;
      // Over a clip the position is not a gap.
      if (GetClipIndexUnderMouse(e, out clipIndex, trackIndex))
        return false;

      // In an empty spot over an Effect track?
      if (track.GetTrackType() != TrackType.Mask)
        // NO
        return false;

      return true;
    }

    /// <summary>
    /// Only gaps can match: it computes the edge time of the neighbouring clip on the side the
    /// mouse leans to and checks whether a gap trim point sits at that time.
    /// </summary>
    private bool IsMousePointingToTrimPoint(MouseEventArgs e, bool isPointingToRight)
    {
      uint trackIndex;
      int clipMaskTrackIndex;
      if (GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex))
      {
        uint clipIndex;
        ITrack track = Sequence.GetTrack(trackIndex);

        // Fetch the trim points.
        List<KeyValuePair<double, bool>> gtps = MyModel.GetGapTrimPoints(track);
        if (gtps.Count == 0)
          return false;

        double mouseTime = GetMouseTime(e);

        // Positions over a clip are never matched.
        if (!GetClipIndexUnderMouse(e, out clipIndex, trackIndex))
        {
          // GAP Part
          if (track.GetClipCount() == 0)
          {
            // No clips
            return false;
          }

          // Where is the next left clip
          uint endClipIndex = track.GetClipCount() - 1;
          uint startClipIndex;
          uint indexCnt;

          Braveren.TaltaNia.MTime startTime;
          // Leaning right: the time taken is the start of the clip found after the mouse.
          if (isPointingToRight)
          {
            //
            // Asking from 0 -> Cursor, is get a clip(left side of cursor)?

            // Start
            Sequence.GetRange(trackIndex, (MTime)0
                      , (MTime)mouseTime, out startClipIndex, out indexCnt);

            // Nothing?
            if ((indexCnt - startClipIndex) == 0)
            {
              // then this is the start of the clip
              startTime = track.GetRecIn(startClipIndex);
            }
            else
            {
              // End of the last clip, bounding the forward search.
              double end =
          (double)(track.GetRecIn(endClipIndex) + track.GetDuration(endClipIndex));

              // Since mouse start[overlaps], the [start] is should be 1st clip
              Sequence.GetRange(trackIndex, (MTime)mouseTime
                        , (MTime)end, out startClipIndex, out indexCnt);

              // Use next clips start
              startTime = track.GetRecIn(indexCnt - 1);
            }

          }
          else
          {
            // Asking from Cursor -> 0, is get a clip(right side of cursor)?
            // Start
            Sequence.GetRange(trackIndex, (MTime)0
                      , (MTime)mouseTime, out startClipIndex, out indexCnt);

            // Use next clips start
            startTime = track.GetRecIn(indexCnt - 1) + track.GetDuration(indexCnt - 1);
          }
          foreach (KeyValuePair<double, bool> item in gtps)
          {
            // Times are compared with a near-zero test instead of equality to absorb
            // floating-point error.
            if (DoubleUtil.IsZero(Math.Abs(item.Key - startTime.Seconds)))
              return true;
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Asks the nearest ancestor of the hit element that implements IBasicClipInternalAreaInfo;
    /// with no such ancestor the answer is false.
    /// </summary>
    private bool IsMouseInFadeArea(MouseEventArgs e)
    {
      IBasicClipInternalAreaInfo areaInfo = VisualTree.FindAssignableParent(e.OriginalSource as DependencyObject, typeof(IBasicClipInternalAreaInfo)) as IBasicClipInternalAreaInfo;
      if (areaInfo != null && areaInfo.IsMouseInFadeTrimPointSelectionArea(e))
        return true;
      return false;
    }

    /// <summary>
    /// Reports whether the clip under the mouse, or the clip mask under it when there is one, is
    /// the selected one.
    /// </summary>
    private bool IsClipSelectedUnderMouse(MouseEventArgs e)
    {
      uint trackIndex;
      int clipMaskTrackIndex;
      uint clipIndex;
      if (GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex))
      {
        if (GetClipIndexUnderMouse(e, out clipIndex, trackIndex))
        {
          ITrack track = Sequence.GetTrack(trackIndex);
          // A clip mask under the mouse is checked against the clip's selected mask index instead
          // of the clip's own selection.
          int clipMaskIndex = GetClipMaskIndex(e);
          if (clipMaskIndex != -1)
          {
            // the clip mask exist, test if the mouse is over the clip mask
            IClipMaskCollection cmcol = track.GetClipMaskEffects(clipIndex);
            return cmcol.GetSelectedClipMaskIndex() == clipMaskIndex;
          }
          else
            return track.IsSelected(clipIndex);
        }
      }
      return false;
    }

    /// <summary>
    /// Returns the time at the mouse position.
    /// </summary>
    private double GetMouseTime(System.Windows.Input.MouseEventArgs e)
    {
      // Both steps use control coordinates, including the header column.
      double x = GetMousePoint(e, this).X;
      double time = GetTimeFromX(x);
      return time;
    }

    /// <summary>
    /// </summary>
    public override
    double GetTimeFromX(double x)
    {
      // Removes the header column, then scales by the visible span; example: header 200 px, track
      // area 1000 px, 30 s shown from 60 s, x = 700 gives 60 + 500 * 30 / 1000 = 75 s; a
      // zero-width track area gives 0.
      double temp = x - trackHeaderTree.ActualWidth;
      double tw = (double)trackTree.ActualWidth;
      if (tw > 0)
        return ((double)VisibleStartTime) +
          (temp * (double)VisibleTimespan / tw);
      else
        return 0;
    }

    /// <summary>
    /// </summary>
    public override
    double GetXFromTime(double time)
    {
      // Inverse of GetTimeFromX: 75 s with the same numbers gives 15 / 30 * 1000 + 200 = 700; with
      // no visible span the header edge is returned.
      if (VisibleTimespan > 0)
        return (double)(((double)(time) - VisibleStartTime) / VisibleTimespan *
          (trackTree.ActualWidth)) +
          ((double)trackHeaderTree.ActualWidth);
      else
        return trackHeaderTree.ActualWidth;
    }

    /// <summary>
    /// </summary>
    private double GetWidthFromTime(double time)
    {
      // Duration to pixels at the current zoom; example: 3 s with 30 s over 1000 px gives 100 px,
      // and 0 when no span is shown.
      if (VisibleTimespan > 0)
        return (double)((double)time / VisibleTimespan *
          (trackTree.ActualWidth));
      else
        return 0;
    }

    /// <summary>
    /// Retrieves the time
    /// </summary>
    public double GetTimeFromWidth(double w)
    {
      // Pixels to duration; example: 15 px with 20 s over 1000 px gives 0.3 s, and 0 when the
      // track area has no width.
      double fw = (double)trackTree.ActualWidth;
      if (fw > 0)
        return w * VisibleTimespan / fw;
      else
        return 0;
    }

    /// <summary>
    /// Queries the clips covering a zero-length range at the mouse time; a non-empty range means a
    /// clip is under the mouse, and clipIndex is the range start either way.
    /// </summary>
    private bool GetClipIndexUnderMouse(MouseEventArgs e, out uint clipIndex, uint trackIndex)
    {
      // Returns the clipIndex of a clip under the mouse cursor.
      uint start;
      uint end;
      double mouseTime = GetMouseTime(e);

      if (Sequence == null)
      {
        clipIndex = 0;
        return false;
      }
      Sequence.GetRange(trackIndex, (MTime)mouseTime,
          (MTime)mouseTime, out start, out end);
      // When false, callers use this value as the index of the next clip, so 0 means before the
      // first clip and the clip count means after the last.
      clipIndex = start;
      // Intentionally not end - start - 1
      return (end - start != 0);
    }

    /// <summary>
    /// Chooses the hover state for the mouse position by testing in priority order: protected
    /// track, rolling tool, stretch tool, fade handles, transition edges, transitions, Ctrl over an
    /// empty mask gap, move region, then clip edges.
    /// </summary>
    private EditStates GetEditStateUnderMouse(MouseEventArgs e)
    {
      // With no sequence nothing can be edited.
      if (Sequence == null)
        return EditStates.off;

      // Outside the track area, for example over the ruler, a press starts a rubber band.
      if (IsMouseInTrackArea(e))
      {
        uint trackIndex;
        int clipMaskTrackIndex;
        if (GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex))
        {
          // A protected track only allows rubber-band selection.
          if (Sequence.IsTrackProtected(trackIndex))
          {
            return EditStates.selectionRect;
          }
        }
        else
          return EditStates.off;

        // The clip control under the mouse, or null over gaps and non-clip elements.
        IBasicClipInternalAreaInfo clController = e.OriginalSource is DependencyObject ? VisualTree.FindAssignableParent(e.OriginalSource as DependencyObject, typeof(IBasicClipInternalAreaInfo)) as IBasicClipInternalAreaInfo : null;

        // Rolling and stretch handles are only live with their tool chosen and trim mode off.
        if (MyModel.TimelineEditTool == Braveren.TaltaNia.TimelineEditTools.Rolling &&
                !MyModel.IsTrimMode &&
                clController != null &&
                clController.IsMouseOverRollingArea(e, ref _rollingClipIndex, ref _rollingType))
        {
          return EditStates.clipWaitForRolling;
        }

        if (MyModel.TimelineEditTool == Braveren.TaltaNia.TimelineEditTools.Stretch &&
                !MyModel.IsTrimMode &&
                clController != null &&
                clController.IsMouseOverStretchLine(e, ref _stretchClipIndex, ref _stretchType))
        {
          return EditStates.clipWaitForStretch;
        }

        // The fade handle region of a non-mask clip picks the fade state for the side returned
        // below.
        if (!MyModel.IsTrimMode &&
            clController != null && !clController.IsMaskClip && clController.IsMouseInAdjustFadeRegion(e))
        {
          bool isFadePointingToRight;
          bool isMask, isOverClip;
          bool pointingToLeft = IsMousePointingToLeftOrRight(e, out isFadePointingToRight, out isMask, out isOverClip);
          // When IsMousePointingToLeftOrRight returns false or reports left, the left fade state
          // is chosen.
          return !pointingToLeft || !isFadePointingToRight ? EditStates.clipAdjustFadeAreaLeft : EditStates.clipAdjustFadeAreaRight;
        }
        else if (clController != null)
        {
          // A transition's drag edges take precedence over the transition body.
          if (clController.IsOverLeftTransitionDragArea || clController.IsOverRightTransitionDragArea)
            return EditStates.transitionWaitDragEdge;
        }

        if (clController != null && clController.IsOverLeftTransition)
          return EditStates.leftTransitionWaitMove;
        if (clController != null && clController.IsOverRightTransition)
          return EditStates.rightTransitionWaitMove;

        // Ctrl over a gap of a mask track creates a mask only when that track is empty; otherwise
        // it falls back to a rubber band.
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
          if (IsMouseOverEffectTrackGap(e))
          {
            ITrack track = Sequence.GetTrack(trackIndex);
            if (track.GetClipCount() == 0)
              return EditStates.createMaskWaitMove;
            return EditStates.selectionRect;
          }
        }

        bool isInGap;
        int clipIndex;

        // Calculate the distance according whether it's in the TrimMode.
        double distance = ADJUST_DISTANCEPIXELS_MAX;
        double distanceMin = ADJUST_DISTANCEPIXELS_MIN;
        if (MyModel.IsTrimMode)
        {
          distance = ADJUST_TRIMMODE_DISTANCEPIXELS_MAX;
          distanceMin = ADJUST_TRIMMODE_DISTANCEPIXELS_MIN;
        }

        // IS in the move region, i.e. the inner part of the clip.
        if (IsMouseInMoveRegion(e, out isInGap, out clipIndex, distanceMin, distance, ADJUST_DISTANCEPIXELSGAP_MAX) &&
        (!MyModel.IsStaticTrimMode | isInGap))
        {
          // The clip interior arms a move, a gap arms a rubber band that clears the selection.
          if (isInGap == false)
            return EditStates.clipMoveArea;
          else
            return EditStates.selectionClearArea;
        }
        bool isPointingToRight;
        bool isMask1, isOverClip1;
        if (IsMousePointingToLeftOrRight(e, out isPointingToRight, out isMask1, out isOverClip1))
        {
          // Remembered for the tooltip chosen in OnEditStateChanged.
          _editStateMachine.IsMouseInTrimRegion = IsMousePointingToTrimPoint(e, isPointingToRight);
          _editStateMachine.MouseMoveToTrackIndex = trackIndex;
          EditStates returnState = EditStates.selectionRect;
          if (isPointingToRight)
          {
            bool trimFadeOnly;
            if (IsMousePointingToRightTrimTrans(e, out trimFadeOnly))
            {
              if (!trimFadeOnly)
                return EditStates.clipAdjustAreaRightTrans;
              else
                return EditStates.clipAdjustFadeAreaRight;
            }
            else
            {
              // In a gap of a mask track edges are not adjustable, so the idle state is returned.
              if (!isMask1 || isOverClip1)
                return EditStates.clipAdjustAreaRight;
              else
                return returnState;
            }
          }
          else
          {
            bool trimFadeOnly;
            if (IsMousePointingToLeftTrimTrans(e, out trimFadeOnly))
            {
              if (!trimFadeOnly)
                return EditStates.clipAdjustAreaLeftTrans;
              else
                return EditStates.clipAdjustFadeAreaLeft;
            }
            else
            {
              if (!isMask1 || isOverClip1)
                return EditStates.clipAdjustAreaLeft;
              else
                return returnState;
            }
          } // if (isPointingToRight)
        } // if (IsMousePointingToLeftOrRight(e, out
        // Reached when the mouse is over a track that has no clips and no other state applied.
        return EditStates.off;
      } // if (IsMouseInTrackArea(e ..
      return EditStates.selectionRect;
    }

    /// <summary>
    /// Hover stores a snapped, ordered preview range on the track structure; Complete clears that
    /// preview and adds the mask clip for the same range.
    /// </summary>
    private void DoCreateMask(MouseEventArgs e, Braveren.RenroTia.Api.EditActionType editActionType)
    {
      uint trackIndex = _editStateMachine.MouseDownTrackIndex;

      double mouseEndTime = GetMouseTime(e);
      // Magnetic
      mouseEndTime = Sequence.SnapToMagnetic((MTime)mouseEndTime, MyModel.MagneticFrames);


      double mouseStartTime = _editStateMachine.MouseDownTime;
      // Magnetic
      mouseStartTime = Sequence.SnapToMagnetic((MTime)mouseStartTime, MyModel.MagneticFrames);

      // Dragging leftward swaps the ends; example: press at 8 s and mouse at 3 s give 3..8.
      if (mouseStartTime > mouseEndTime)
      {
        double t = mouseStartTime;
        mouseStartTime = mouseEndTime;
        mouseEndTime = t;
      }

      // The range never starts before time zero.
      if (mouseStartTime < 0)
        mouseStartTime = 0;

      // Hover
      if (editActionType == Braveren.RenroTia.Api.EditActionType.Hover)
      {
        TrackStructure[(int)trackIndex].MaskCreateStartTime = mouseStartTime;
        TrackStructure[(int)trackIndex].MaskCreateEndTime = mouseEndTime;
      }
      else // Complete
      {
        // Reset the create mask range
        TrackStructure[(int)trackIndex].MaskCreateStartTime = MTime.Unassigned;
        TrackStructure[(int)trackIndex].MaskCreateEndTime = MTime.Unassigned;
        SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaAddMaskClip,
                            editActionType,
                            new EditActionParameterMaskClipInsert(trackIndex, mouseStartTime, mouseEndTime));
      }
    }

    private void DoClipStretch(MouseEventArgs e, Braveren.RenroTia.Api.EditActionType editActionType)
    {
      // Stretch delta from the press; example: press at 10 s, mouse at 12.5 s gives 2.5.
      double deltaTime = GetMouseTime(e) - _editStateMachine.MouseDownTime;

      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaRollStretch,
          editActionType,
          new EditActionParameterRolling(_editStateMachine.MouseDownTrackIndex,
                          _stretchClipIndex, _stretchType, deltaTime)
          );
    }

    private void DoClipRolling(MouseEventArgs e, Braveren.RenroTia.Api.EditActionType editActionType)
    {
      // Rolling delta from the press, computed like the stretch delta.
      double deltaTime = GetMouseTime(e) - _editStateMachine.MouseDownTime;

      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaRollRolling,
                          editActionType,
                          new EditActionParameterRolling(_editStateMachine.MouseDownTrackIndex,
                                          _rollingClipIndex, _rollingType, deltaTime)
                          );
    }

    /// <summary>
    /// Sends a trim by the delta from the press; the press time and track are attached when
    /// fadeArea is given, and hovers are skipped while auto-scroll runs.
    /// </summary>
    private void DoClipTrim(MouseEventArgs e, Braveren.RenroTia.Api.EditActionType editActionType, bool? fadeArea, bool isAdjustTran = false)
    {
      double deltaTime = GetMouseTime(e) - _editStateMachine.MouseDownTime;
      double? downTime = null;
      uint? trackIndex = null;
      IProjectSettingsInspectorControlPanelModel psPanel = AppFramework.PublicInterface.Get<IProjectSettingsInspectorControlPanelModel>();
      if (fadeArea != null)
      {
        downTime = _editStateMachine.MouseDownTime;
        trackIndex = _editStateMachine.MouseDownTrackIndex;
      }

      // Updates AutoScroll first so the check below sees the current state.
      DoAutoScroll();
      bool maintainTimeline = (psPanel != null && psPanel.IsOverLapOrMaintainTimeline);
      // Hovers during auto-scroll are sent by OnStartTimeChanged instead; Complete and Cancel
      // always go through.
      if (!IsAutoScrolling || editActionType != Braveren.RenroTia.Api.EditActionType.Hover)
      {
        // The transition form also carries the project panel's overlap or maintain-timeline
        // setting.
        if (isAdjustTran)
          SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaTrim,
                  editActionType,
                  new EditActionParameterTrim(deltaTime, fadeArea, downTime, trackIndex, false, isAdjustTran, maintainTimeline));
        else
          SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaTrim,
                                editActionType,
                                new EditActionParameterTrim(deltaTime, fadeArea, downTime, trackIndex));
      }
    }

    /// <summary>
    /// Re-sends the last clip move hover with noMove false once the mouse has paused, then stops so
    /// it fires only once per start.
    /// </summary>
    void MoveTimerTick(object sender, EventArgs e)
    {
      EditActionParameterClipMove param = new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex, _editStateMachine.MouseToTrackIndex,
                                                            _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, false);
      param.FromClipMaskIndex = _editStateMachine.ClipMaskIndex;
      param.MouseToYPos = _editStateMachine.MouseToYPos;
      param.MouseDownYPos = _editStateMachine.MouseDownYPos;

      SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaClipMove,
                        Braveren.RenroTia.Api.EditActionType.Hover,
                      param);

      _moveTimer.Stop();
    }

    /// <summary>
    /// Updates the move target and sends one clip move action; on the first call from the wait
    /// state (init true) it needs a track or a clip mask under the mouse, and it returns whether
    /// anything was sent.
    /// </summary>
    private bool DoClipMove(MouseEventArgs e, Braveren.RenroTia.Api.EditActionType editActionType, bool noMove, bool init)
    {
      uint clipTrackIndex = 0;
      bool isOver;
      int clipMaskTrackIndex;
      isOver = GetTrackIndexUnderMouse(e, out clipTrackIndex, out clipMaskTrackIndex);
      if (isOver || !init || _editStateMachine.ClipMaskIndex != -1)
      {
        if (isOver)
          _editStateMachine.MouseToTrackIndex = clipTrackIndex;
        // After a view change the press time is shifted by how far the time under the mouse
        // jumped; example: MouseToTime 20 s and current time 22 s add 2 s, so the clip's offset
        // from the mouse is kept.
        if (_viewHasChanged)
        {
          double deltaTime = GetMouseTime(e) - _editStateMachine.MouseToTime;
          _editStateMachine.MouseDownTime = _editStateMachine.MouseDownTime + deltaTime;
          _viewHasChanged = false;
        }
        _editStateMachine.MouseToTime = GetMouseTime(e);
        // Store the last known mouse position
        Point pt = GetMousePoint(e, trackTree);
        _editStateMachine.MouseToYPos = pt.Y;
        DoAutoScroll();
        if (!IsAutoScrolling || editActionType != Braveren.RenroTia.Api.EditActionType.Hover)
        {
          EditActionParameterClipMove param = new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex, _editStateMachine.MouseToTrackIndex,
                                                                _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, noMove);
          param.FromClipMaskIndex = _editStateMachine.ClipMaskIndex;
          param.MouseToYPos = _editStateMachine.MouseToYPos;
          param.MouseDownYPos = _editStateMachine.MouseDownYPos;

          SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaClipMove,
                            editActionType,
                            param);

          // Start/Stop move timer
          if (noMove && editActionType == Braveren.RenroTia.Api.EditActionType.Hover)
            _moveTimer.Start();
          else
            _moveTimer.Stop();
        }
        // True even when the hover was skipped for auto-scroll, since the move is still valid.
        return true;
      }
      return false;
    }

    /// <summary>
    /// Sends an edge adjustment by the delta from the press; example: press at 10 s and mouse at
    /// 11.2 s gives 1.2, and both selects the two-sided form.
    /// </summary>
    private void DoClipAdjust(MouseEventArgs e, Braveren.RenroTia.Api.EditActionType editActionType, bool both)
    {
      DoAutoScroll();
      if (!IsAutoScrolling || editActionType != Braveren.RenroTia.Api.EditActionType.Hover)
      {
        // MouseToTime is updated only when the action is sent, so auto-scroll hovers keep the
        // earlier value.
        _editStateMachine.MouseToTime = GetMouseTime(e);
        SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaClipAdjust,
                      editActionType,
                      new EditActionParameterClipAdjust(_editStateMachine.MouseToTime - _editStateMachine.MouseDownTime,
                          _editStateMachine.MouseDownTime, _editStateMachine.MouseDownTrackIndex, both));
      }
    }

    /// <summary>
    /// Sends a fade adjustment by the delta from the press, skipping hovers while auto-scroll runs.
    /// </summary>
    private void DoClipAdjustFade(MouseEventArgs e, Braveren.RenroTia.Api.EditActionType editActionType)
    {
      DoAutoScroll();
      if (!IsAutoScrolling || editActionType != Braveren.RenroTia.Api.EditActionType.Hover)
      {
        uint startTime;
        uint endTime;
        Sequence.GetRange(_editStateMachine.MouseDownTrackIndex, (MTime)_editStateMachine.MouseDownTime,
            (MTime)_editStateMachine.MouseDownTime, out startTime, out endTime);
        _editStateMachine.MouseToTime = GetMouseTime(e);
        SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaClipAdjustFade,
                      editActionType,
                      new EditActionParameterClipAdjust(_editStateMachine.MouseToTime - _editStateMachine.MouseDownTime,
                          _editStateMachine.MouseDownTime, _editStateMachine.MouseDownTrackIndex, false));
      }
    }

    /// <summary>
    /// Only hover states are refreshed from the mouse position; waiting and moving states stay put
    /// for the whole drag.
    /// </summary>
    private void UpdateEditStateIfNotMoving(MouseEventArgs e)
    {
      if (!_editStateMachine.IsStateWaitingOrMoving)
        _editStateMachine.EditState = GetEditStateUnderMouse(e);
    }

    /// <summary>
    /// Thread-pool timer armed on press; if no move or release arrives within 500 ms its callback
    /// replays a move with the stored press arguments.
    /// </summary>
    private Timer _mouseDownTimer;
    /// <summary>
    /// Sender stored with the press for the replayed move.
    /// </summary>
    private object _mouseDownObj;
    /// <summary>
    /// Press arguments stored for the replayed move.
    /// </summary>
    private MouseButtonEventArgs _mouseDownArgs;
    /// <summary>
    /// Records the press position, time and track, computes the state under the mouse, and advances
    /// it to its waiting or moving form, capturing the mouse where the drag needs it.
    /// </summary>
    private void OnTimelineMouseDown(object sender, MouseButtonEventArgs e)
    {
      // Another button pressed while the left is held is swallowed so it cannot disturb the
      // left-button edit.
      if (e.LeftButton == MouseButtonState.Pressed && e.ChangedButton != MouseButton.Left)
      {
        e.Handled = true;
        return;
      }

      IsDragMove = false;

      // No editing while the keyframe view is shown or the timeline is disabled.
      if (SequenceModel == null || SequenceModel.IsShowViewkeyframes || !MyModel.IsTimelineEnabled)
        return;

      uint clipTrackIndex;
      ResDebug.wPrintf(RD.User, RD.BasicTimelineControl, "BasicTimelineControl::basicTimelineControl_MouseDown \n");
      // A double-click waiting for release ignores further presses.
      if (_editStateMachine.EditState == EditStates.openClipEditor)
      {
        return;
      }
      int clipMaskIndex;
      // A new press starts with no view change to rebase against.
      _viewHasChanged = false;
      _editStateMachine.MouseDownPoint = GetMousePoint(e, this);
      _editStateMachine.MouseDownTime = GetTimeFromX(_editStateMachine.MouseDownPoint.X);
      // The track and clip mask found here stay the reference for the whole gesture.
      bool isOver = GetTrackIndexUnderMouse(e, out clipTrackIndex, out clipMaskIndex);
      _editStateMachine.MouseDownTrackIndex = clipTrackIndex;
      _editStateMachine.ClipMaskIndex = clipMaskIndex;
      Point pt = GetMousePoint(e, trackTree);
      _editStateMachine.MouseDownYPos = pt.Y;
      // Presses over the header column only matter for Ctrl on an empty mask track header, which
      // starts mask creation at time 0; all other header presses return.
      if (_editStateMachine.MouseDownPoint.X < trackHeaderTree.ActualWidth)
      {
        //  Fix TRACKREQ 1067 new mask track does not work.
        bool do_return = false;
        if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
        {
          BraverenTreeView treeView = e.Source as BraverenTreeView;
          if (treeView != null)
          {
            TrackHeaderModel trackHeaderRoot = treeView.SelectedItem as TrackHeaderModel;
            if (trackHeaderRoot != null && trackHeaderRoot.IsMaskTrack)
            {
              // The track index is the header's position in the tree's items.
              clipTrackIndex = (uint)treeView.Items.IndexOf(trackHeaderRoot);
              ITrack track = Sequence.GetTrack(clipTrackIndex);
              if (track.GetClipCount() == 0)
              {
                _editStateMachine.MouseDownTime = 0d;
                _editStateMachine.MouseDownTrackIndex = clipTrackIndex;
                _editStateMachine.EditState = EditStates.createMaskWaitMove;
                do_return = true;
              }
            }
          }
        }

        if (!do_return)
          return;
      }
      else
      {
        // Only a left double-click over a clip, outside the edge states, opens an editor;
        // everything else is swallowed.
        if (e.ClickCount == 2)
        {
          // A left double click over a clip opens the clip editor.
          uint clipIndex1;
          if ((!isOver)
              || ((MouseButton.Left != e.ChangedButton) || (!GetClipIndexUnderMouse(e, out clipIndex1, clipTrackIndex)))
              || ((((_editStateMachine.EditState == EditStates.clipAdjustAreaLeft) ||
                            (_editStateMachine.EditState == EditStates.clipAdjustAreaLeftTrans)) ||
                           (_editStateMachine.EditState == EditStates.clipAdjustAreaRight)) ||
                           (_editStateMachine.EditState == EditStates.clipAdjustAreaRightTrans)))
          {
            e.Handled = true;
            return;
          }
          else
          {
            if (MyModel.IsTrimMode)
            {
              // Trim mode is turned off before the editor opens.
              MyModel.ToggleTrimModeCommand.Execute(null);
            }
            // A double-click on a clip mask is consumed without arming the editor.
            if (clipMaskIndex == -1)
              _editStateMachine.EditState = EditStates.openClipEditor;
            e.Handled = true;
            return;
          }
        }
        // The state is recomputed at the press, replacing whatever the last hover set.
        _editStateMachine.EditState = GetEditStateUnderMouse(e);
        _editStateMachine.Selected = IsClipSelectedUnderMouse(e);
      }

      switch (_editStateMachine.EditState)
      {
        case EditStates.clipWaitForRolling:
          // Non-left presses return unhandled so other handlers, such as context menus, still see
          // them.
          if (e.ChangedButton != MouseButton.Left)
            return;

          e.Handled = true;
          _editStateMachine.SwitchToNextState();
          break;
        case EditStates.clipWaitForStretch:
          if (e.ChangedButton != MouseButton.Left)
            return;

          e.Handled = true;
          _editStateMachine.SwitchToNextState();
          break;
        case EditStates.clipAdjustBothArea:
          if (e.ChangedButton != MouseButton.Left)
            return;
          _editStateMachine.SwitchToNextState();
          e.Handled = true;
          break;

        case EditStates.clipAdjustFadeAreaLeft:
        case EditStates.clipAdjustFadeAreaRight:
          if (e.ChangedButton != MouseButton.Left)
            return;
          _editStateMachine.SwitchToNextState();
          e.Handled = true;
          break;

        case EditStates.clipAdjustAreaLeftTrans:
        case EditStates.clipAdjustAreaRightTrans:
        case EditStates.clipAdjustAreaLeft:
        case EditStates.clipAdjustAreaRight:
          if (e.ChangedButton != MouseButton.Left)
            return;
          // In static trim mode a press on an edge away from existing trim points places a trim
          // point at once, and the release must not place another.
          if (MyModel.IsStaticTrimMode &&
              !IsMouseInTrimPointRegion(e)
              )
          {
            bool isOverFadeArea = IsMouseInFadeArea(e);

            SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetTrimPoint,
                       Braveren.RenroTia.Api.EditActionType.Complete,
                       new EditActionParameterSetTrimPoint(_editStateMachine.MouseDownTime,
                       _editStateMachine.MouseDownTrackIndex, isOverFadeArea, false));
            _skipMouseUp = true;
          }
          _editStateMachine.SwitchToNextState();
          e.Handled = true;
          break;
        case EditStates.clipMoveArea:
          _editStateMachine.SwitchToNextState();
          e.Handled = true;
          break;
        case EditStates.transitionWaitMove:
        case EditStates.leftTransitionWaitMove:
        case EditStates.rightTransitionWaitMove:
          // Non-left presses on transitions reset to idle.
          if (e.ChangedButton != MouseButton.Left)
          {
            _editStateMachine.Reset();
            return;
          }
          _editStateMachine.SwitchToNextState();
          // Capture keeps move and release events coming while the mouse leaves the control.
          CaptureMouse();
          e.Handled = true;
          break;
        case EditStates.selectionClearArea:
        case EditStates.selectionRect:
          if (e.ChangedButton != MouseButton.Left)
          {
            _editStateMachine.Reset();
            return;
          }
          // Top and bottom start at the press so a click without movement gives a zero-height
          // band.
          Point p = GetMousePoint(e, selectionRectControl);
          SelectionRectTop = p.Y;
          SelectionRectBottom = p.Y;
          MyModel.SelectionRectStartTime = _editStateMachine.MouseDownTime;
          MyModel.SelectionRectEndTime = _editStateMachine.MouseDownTime;
          _editStateMachine.SwitchToNextState();
          CaptureMouse();
          e.Handled = true;
          break;
        // Other states, such as createMaskWaitMove from the header path, advance the same way;
        // createMaskWaitMove becomes createMaskMoving.
        default:
          _editStateMachine.SwitchToNextState();
          e.Handled = true;
          break;
      } // switch(_editState)
      // Only one press timer is pending at a time.
      if (_mouseDownTimer == null)
      {
        _mouseDownObj = sender;
        _mouseDownArgs = e;
        _mouseDownTimer = new Timer(OnMouseDownTimerCallback, null, 500, 500);
      }
    }

    /// <summary>
    /// Runs on a thread-pool thread, so the replayed move is marshalled back through the
    /// dispatcher.
    /// </summary>
    void OnMouseDownTimerCallback(object state)
    {
      if (_mouseDownTimer != null)
      {
        _mouseDownTimer.Dispose();
        _mouseDownTimer = null;
      }
      Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() => { OnTimelineMouseMove(_mouseDownObj, _mouseDownArgs); }));
    }

    /// <summary>
    /// Set from the timeline features; when true the ruler accepts drops and IsMouseInTrackArea
    /// reaches up by the ruler's height.
    /// </summary>
    private bool _allowDropOnRuler = false;
    private bool AllowDropOnRuler
    {
      get { return _allowDropOnRuler; }
      set
      {
        _allowDropOnRuler = value;
        // The ruler's drop flag follows the property value.
        ruler.AllowDrop = _allowDropOnRuler;
      }
    }

    /// <summary>
    /// Runs before the regular move handlers; it turns off insert mode and disables scrubber hit
    /// testing over rolling handles so presses reach the clip.
    /// </summary>
    private void OnTimelinePreviewMouseMove(object sender, MouseEventArgs e)
    {
      // A scrubber drag owns the mouse and nothing else changes.
      if (scrubber.IsDragging)
        return;

      MyModel.IsInsertMode = false;

      if (CheckOverRolling(e))
      {
        scrubber.IsHitTestVisible = false;
        scrubberGrid.IsHitTestVisible = false;
      }
      else
      {
        scrubber.IsHitTestVisible = true;
        scrubberGrid.IsHitTestVisible = true;
      }
    }

    // suppress drag-zoom if the mouse is over a rolling clip.
    // return true if the mouse is over a rolling clip.
    private bool CheckOverRolling(MouseEventArgs e)
    {
      var point = Mouse.GetPosition(timelineGrid);
      BasicClipControl clip = null;

      RectangleGeometry mouseRect = new RectangleGeometry(new Rect(point.X, point.Y, 1.0, 1.0));
      VisualTreeHelper.HitTest(
          timelineGrid,
          (o) =>
          {
            if (o is BasicClipControl)
            {
              // Hidden clip controls and everything under them are left out of the test.
              return (o as UIElement).Visibility == System.Windows.Visibility.Hidden ? HitTestFilterBehavior.ContinueSkipSelfAndChildren : HitTestFilterBehavior.Continue;
            }
            return HitTestFilterBehavior.Continue;
          },
          (result) =>
          {
            if (result == null || result.VisualHit == null)
              return HitTestResultBehavior.Continue;

            // The first hit inside a BasicClipControl ends the walk.
            clip = VisualTree.FindParent<BasicClipControl>(result.VisualHit);
            if (clip != null)
              return HitTestResultBehavior.Stop;

            return HitTestResultBehavior.Continue;
          },
          new GeometryHitTestParameters(mouseRect));

      if (clip != null)
      {
        uint clipTrackIndex = 0;
        int clipMaskTrackIndex = 0;
        // The ref values are only there to satisfy the call and are discarded.
        return clip.IsMouseOverRollingArea(e, ref clipTrackIndex, ref clipMaskTrackIndex);
      }

      return false;
    }

    /// <summary>
    /// Hover updates the state; with the left button down it drives the active drag by sending
    /// Hover actions, and with it up it completes drags that are still set.
    /// </summary>
    private void OnTimelineMouseMove(object sender, MouseEventArgs e)
    {
      // Any move cancels the pending press replay.
      if (_mouseDownTimer != null)
      {
        _mouseDownTimer.Dispose();
        _mouseDownTimer = null;
      }

      // A move clears the flag left by the press.
      if (_skipMouseUp)
      {
        _skipMouseUp = false;
      }

      // The move right after a trim-point release is dropped once.
      if (_skipMouseMove)
      {
        _skipMouseMove = false;
        return;
      }
      if (Sequence == null || !MyModel.IsTimelineEnabled)
        return;



      uint clipIndex, trackIndex;
      int clipMaskTrackIndex;
      Point mouse;

      // When no track is found the index stays 0, so track 0 is used.
      GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex);
      ITrack track = Sequence.GetTrack(trackIndex);


      // A pending double-click open ignores moves until release.
      if (_editStateMachine.EditState == EditStates.openClipEditor)
      {
        return;
      }

      // Read before the state is refreshed, because createMaskWaitMove is not a waiting or moving
      // state and the refresh may replace it.
      bool isMaskCreating = (_editStateMachine.EditState == EditStates.createMaskWaitMove);

      UpdateEditStateIfNotMoving(e);

      // With the left button up, any rolling, stretch, linked transition or mask drag still set is
      // completed here.
      if (e.LeftButton != MouseButtonState.Pressed) // right key is pressed
      {
        if (isMaskCreating)
        {
          // When mask creation was armed but the hover changed the state, every track's preview
          // range is reset.
          if (_editStateMachine.EditState != EditStates.createMaskWaitMove)
          {
            if (TrackStructure != null)
            {
              int count = TrackStructure.Count;
              for (int i = 0; i < count; i++)
              {
                var ts = TrackStructure[i];
                if (ts != null)
                {
                  ts.MaskCreateStartTime = MTime.Unassigned;
                  ts.MaskCreateEndTime = MTime.Unassigned;
                }
              }
            }
          }
        }

        // there was an edit operation in progress that needs to be completed.
        bool doesHook = false;
        if (_editStateMachine.EditState == EditStates.clipRolling)
        {
          DoClipRolling(e, Braveren.RenroTia.Api.EditActionType.Complete);
          doesHook = true;
        }
        else if (_editStateMachine.EditState == EditStates.clipStretching)
        {
          DoClipStretch(e, Braveren.RenroTia.Api.EditActionType.Complete);
          doesHook = true;
        }
        else
        {
          // A linked in-transition drag completes as a drop-link action at the current mouse time.
          if (_editStateMachine.EditState == EditStates.leftTransitionMoving)
          {
            if (IsTransInLinked(track))
            {
              _editStateMachine.MouseToTime = GetMouseTime(null);
              SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetLocatorDropLink,
                  Braveren.RenroTia.Api.EditActionType.Complete,
                  new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex,
                      _editStateMachine.MouseDownTrackIndex,
                      _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, false)
                      );
              doesHook = true;
            }
          }
          else if (_editStateMachine.EditState == EditStates.createMaskMoving)
          {
            DoCreateMask(e, Braveren.RenroTia.Api.EditActionType.Complete);
            doesHook = true;
          }
          else if (_editStateMachine.EditState == EditStates.rightTransitionMoving)
          {
            if (IsTransOutLinked(track))
            {
              _editStateMachine.MouseToTime = GetMouseTime(null);
              SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetLocatorDropLink,
                  Braveren.RenroTia.Api.EditActionType.Complete,
                  new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex,
                      _editStateMachine.MouseDownTrackIndex,
                      _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, false)
                      );
              doesHook = true;
            }
          }
          else if (_editStateMachine.EditState == EditStates.createMaskWaitMove)
          {
            double mouseTime = GetMouseTime(e);
            // Magnetic
            mouseTime = Sequence.SnapToMagnetic((MTime)mouseTime, MyModel.MagneticFrames);
            TrackStructure[(int)trackIndex].MaskCreateStartTime = mouseTime;
            TrackStructure[(int)trackIndex].MaskCreateEndTime = MTime.Unassigned;
          }
        }

        // After completing here the control goes back to hover, releases capture and stops
        // auto-scroll, as a release would.
        if (doesHook)
        {
          e.Handled = true;
          _editStateMachine.EditState = GetEditStateUnderMouse(e);
          ReleaseMouseCapture();
          AutoScroll = 0;
        }
      }
      else // LeftButton == Pressed
      {
        // Are we dragging? (LBN and mouse is thresholded from MouseDown position)
        ResDebug.wPrintf(RD.User, RD.MouseMove, "BasicTimelineControl::basicTimelineControl_MouseMove \n");
        mouse = GetMousePoint(e, this);
        // Dragging means leaving a 5-pixel square around the press; example: press at (100,40),
        // mouse at (104,44) is not dragging, (106,40) is.
        bool isDragging = (mouse.X < _editStateMachine.MouseDownPoint.X - CLIPCOPY_MOVEPIXEL) ||
            (mouse.X > _editStateMachine.MouseDownPoint.X + CLIPCOPY_MOVEPIXEL) ||
            (mouse.Y < _editStateMachine.MouseDownPoint.Y - CLIPCOPY_MOVEPIXEL) ||
            (mouse.Y > _editStateMachine.MouseDownPoint.Y + CLIPCOPY_MOVEPIXEL);
        switch (_editStateMachine.EditState)
        {
          case EditStates.createMaskMoving:
            DoCreateMask(e, Braveren.RenroTia.Api.EditActionType.Hover);
            e.Handled = true;
            break;
          // Linked in-transition drags only react to horizontal movement beyond the threshold.
          case EditStates.leftTransitionMoving:
            {
              if (IsTransInLinked(track))
              {
                uint leftClipIndex;
                GetTrackIndexUnderMouse(e, out leftClipIndex, out clipMaskTrackIndex);
                if (mouse.X < (_editStateMachine.MouseDownPoint.X - CLIPCOPY_MOVEPIXEL) ||
                       (mouse.X > _editStateMachine.MouseDownPoint.X + CLIPCOPY_MOVEPIXEL))
                {
                  _editStateMachine.MouseToTime = GetMouseTime(null);
                  SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetLocatorDropLink,
                      Braveren.RenroTia.Api.EditActionType.Hover,
                      new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex,
                          _editStateMachine.MouseDownTrackIndex,
                          _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, false)
                          );
                }
                e.Handled = true;
              }
              break;
            }
          case EditStates.rightTransitionMoving:
            {
              if (IsTransOutLinked(track))
              {
                uint rightClipIndex;
                GetTrackIndexUnderMouse(e, out rightClipIndex, out clipMaskTrackIndex);
                if (mouse.X < (_editStateMachine.MouseDownPoint.X - CLIPCOPY_MOVEPIXEL) ||
                        (mouse.X > _editStateMachine.MouseDownPoint.X + CLIPCOPY_MOVEPIXEL))
                {
                  _editStateMachine.MouseToTime = GetMouseTime(null);
                  SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetLocatorDropLink,
                      Braveren.RenroTia.Api.EditActionType.Hover,
                                new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex,
                                _editStateMachine.MouseDownTrackIndex,
                                _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, false)
                      );
                }
                e.Handled = true;
              }
              break;
            }
          case EditStates.clipRolling:
            DoClipRolling(e, Braveren.RenroTia.Api.EditActionType.Hover);
            e.Handled = true;
            break;
          case EditStates.clipStretching:
            DoClipStretch(e, Braveren.RenroTia.Api.EditActionType.Hover);
            e.Handled = true;
            break;
          case EditStates.trimMovingRec:
            DoClipTrim(e, Braveren.RenroTia.Api.EditActionType.Hover, false, _adjustTransition);
            e.Handled = true;
            break;
          case EditStates.trimMovingFade:
            DoClipTrim(e, Braveren.RenroTia.Api.EditActionType.Hover, true);
            e.Handled = true;
            break;

          // Clip press not yet moved far enough: selects the clip if needed and starts the move
          // once the threshold is passed.
          case EditStates.clipMoveWaitForMove:

            // Are we over a different track header?
            GetTrackIndexUnderMouse(e, out trackIndex, out clipMaskTrackIndex);

            // In Ctrl mode, staying on the pressed track within the horizontal threshold keeps
            // waiting.
            if (MyModel.ControlMode &&
                (trackIndex == _editStateMachine.MouseDownTrackIndex) &&
                (mouse.X >= _editStateMachine.MouseDownPoint.X - CLIPCOPY_MOVEPIXEL) &&
                (mouse.X <= _editStateMachine.MouseDownPoint.X + CLIPCOPY_MOVEPIXEL))
            {
              break;
            }

            // An unselected clip, or any clip under the slip or slide tool, is selected first so
            // the move applies to it; the clip's ObjectId rides along as the notification.
            if (!_editStateMachine.Selected ||
                (SequenceModel.TimelineEditTool == Braveren.TaltaNia.TimelineEditTools.Slip) ||
                (SequenceModel.TimelineEditTool == Braveren.TaltaNia.TimelineEditTools.Slide))
            {
              if (GetClipIndexUnderMouse(e, out clipIndex, trackIndex))
              {
                IBaseClip clip = track.GetClip(clipIndex);
                Api.CommandNofifyParameter notify = new Api.CommandNofifyParameter() { EditID = clip.ObjectId };
                SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSelect,
                    Braveren.RenroTia.Api.EditActionType.Complete,
                    new EditActionParameterSelect(_editStateMachine.MouseDownTrackIndex,
                        _editStateMachine.MouseDownTrackIndex, _editStateMachine.MouseDownTime, _editStateMachine.MouseDownTime,
                        KeyboardSelectionType, true)
                        { UserData = notify });
              }
            }
            if (isDragging)
            {
              IsDragMove = true;
            }
            // When the first move cannot start, for example off the tracks, the state keeps
            // waiting.
            if (isDragging &&
                !DoClipMove(e, Braveren.RenroTia.Api.EditActionType.Hover, false, true))
              break;
            // The state becomes clipMoving only after the threshold; capture is taken either way.
            if (isDragging)
              _editStateMachine.SwitchToNextState();
            CaptureMouse();
            e.Handled = true;
            break;
          case EditStates.clipMoving:
          case EditStates.clipMovingCancel:
            if (e.LeftButton != MouseButtonState.Pressed)
            {
              _editStateMachine.Reset();
            }
            else if (!IsMouseInTrackArea(e) &&
                     _editStateMachine.ClipMaskIndex == -1)
            {
              if (_editStateMachine.EditState == EditStates.clipMoving)
              {
                _moveTimer.Stop();
                SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaClipMove, Braveren.RenroTia.Api.EditActionType.Cancel);
              }
              _editStateMachine.EditState = EditStates.clipMovingCancel;
              AutoScroll = 0;
              e.Handled = true;
            }
            else
            {
              // Returning to the track area resumes moving; the next hover rebuilds the preview.
              _editStateMachine.EditState = EditStates.clipMoving;
              if (isDragging)
              {
                IsDragMove = true;
              }
              // A fast mouse sends a noMove hover, which arms the follow-up timer.
              if (!isDragging ||
                  DoClipMove(e, Braveren.RenroTia.Api.EditActionType.Hover, IsMouseFast(), false))
                e.Handled = true;
              // popup the THUMBNAIL
              Refresh_PopupThumbnail();
            }
            break;
          case EditStates.clipAdjustAreaLeftTransWaitMove:
          case EditStates.clipAdjustAreaRightTransWaitMove:
            // In trim mode a transition edge turns into a transition trim only over the fade half
            // and with one of the two listed trim codes; otherwise it keeps waiting.
            if (MyModel.IsTrimMode)
            { // force into mode
              bool isOverFadeArea = false;
              BasicTrackControl trk = (BasicTrackControl)GetTrackControlUnderMouse(e, typeof(BasicTrackControl));
              if (trk != null)
              {
                Point p = e.GetPosition(trk);
                isOverFadeArea = p.Y < (trk.Height / 2);
              }
              else
                IsMouseOverFadeArea(e, out isOverFadeArea);

              if (isOverFadeArea)
              {
                Braveren.TaltaNia.TrimCode tc = Sequence.GetTrimCode(trackIndex);
                if (tc != Braveren.TaltaNia.TrimCode.Unknown && (tc == Braveren.TaltaNia.TrimCode.TC___ROTC || tc == Braveren.TaltaNia.TrimCode.TC_RI__TC))
                {
                  DoClipTrim(e, Braveren.RenroTia.Api.EditActionType.Hover, false, true);
                  // Every later move and the release pass this flag to DoClipTrim.
                  _adjustTransition = true;
                  _editStateMachine.EditState = EditStates.trimMovingRec;
                }
              }
            }
            else
            {
              // The state here is a transition wait state, so the both argument is false.
              DoClipAdjust(e, Braveren.RenroTia.Api.EditActionType.Hover,
                _editStateMachine.EditState == EditStates.clipAdjustBothWaitForMove);
              _editStateMachine.SwitchToNextState();
            }
            CaptureMouse();
            e.Handled = true;
            break;
          case EditStates.clipAdjustWaitForMoveLeft:
          case EditStates.clipAdjustWaitForMoveRight:
          case EditStates.clipAdjustBothWaitForMove:
          case EditStates.trimPointFade:
            // In trim mode an edge drag becomes a plain or fade trim, decided by the fade half of
            // the track and the trim code.
            if (MyModel.IsTrimMode)
            { // force into mode
              bool isOverFadeArea = false;
              BasicTrackControl trk = (BasicTrackControl)GetTrackControlUnderMouse(e, typeof(BasicTrackControl));
              if (trk != null)
              {
                Point p = e.GetPosition(trk);
                isOverFadeArea = p.Y < (trk.Height / 2);
              }
              else
                IsMouseOverFadeArea(e, out isOverFadeArea);
              // left adjust trimpoint is move the right trim on left clip "OUT" point
              // right adjust trimpoint is move the left trim on the right clip "IN" point
              // so in effect we need to negate the area
              if (isOverFadeArea)
              {
                Braveren.TaltaNia.TrimCode tc = Sequence.GetTrimCode(trackIndex);
                if (tc != Braveren.TaltaNia.TrimCode.Unknown && (tc == Braveren.TaltaNia.TrimCode.TC___ROTC || tc == Braveren.TaltaNia.TrimCode.TC_RI__TC))
                  // over IN side, setting try on OUT side, this is a no-op
                  isOverFadeArea = false;

              }
              // The first trim hover is sent before the state changes.
              DoClipTrim(e, Braveren.RenroTia.Api.EditActionType.Hover, isOverFadeArea, false);

              if (isOverFadeArea)
                _editStateMachine.EditState = EditStates.trimMovingFade;
              else
                _editStateMachine.EditState = EditStates.trimMovingRec;
            }
            else
            {
              // Outside trim mode the edge adjust hover is sent, then the state advances to
              // adjusting.
              DoClipAdjust(e, Braveren.RenroTia.Api.EditActionType.Hover,
                 _editStateMachine.EditState == EditStates.clipAdjustBothWaitForMove);
              _editStateMachine.SwitchToNextState();
            }
            CaptureMouse();
            e.Handled = true;
            break;
          case EditStates.clipAdjustAreaLeftTransMoving:
          case EditStates.clipAdjustAreaRightTransMoving:
          case EditStates.clipAdjustingLeft:
          case EditStates.clipAdjustingRight:
          case EditStates.clipAdjustBothing:
            if (e.LeftButton != MouseButtonState.Pressed)
              _editStateMachine.Reset();
            else
            {
              // Each move re-sends the adjustment from the press, not from the last move.
              DoClipAdjust(e, Braveren.RenroTia.Api.EditActionType.Hover,
                _editStateMachine.EditState == EditStates.clipAdjustBothing);
              e.Handled = true;
            }
            break;
          case EditStates.clipAdjustFadeWaitForMoveLeft:
          case EditStates.clipAdjustFadeWaitForMoveRight:
            // The first fade hover is sent before advancing to clipAdjustFadeing.
            DoClipAdjustFade(e, Braveren.RenroTia.Api.EditActionType.Hover);
            _editStateMachine.SwitchToNextState();
            CaptureMouse();
            e.Handled = true;
            break;
          case EditStates.clipAdjustFadeing:
            if (e.LeftButton != MouseButtonState.Pressed)
              _editStateMachine.Reset();
            else
              DoClipAdjustFade(e, Braveren.RenroTia.Api.EditActionType.Hover);
            break;

          case EditStates.selectionRectSelecting:
            // The band follows the mouse and auto-scroll runs near the horizontal borders.
            UpdateSelectionRect(e);
            DoAutoScroll();
            e.Handled = true;
            break;
        }
      }//end LeftButton == Pressed
    }

    /// <summary>
    /// Completes the active gesture with Complete actions, handles clicks without drags, then
    /// recomputes the hover state and releases capture.
    /// </summary>
    private void OnTimelineMouseUp(object sender, MouseButtonEventArgs e)
    {
      IsDragMove = false;

      if (_mouseDownTimer != null)
      {
        _mouseDownTimer.Dispose();
        _mouseDownTimer = null;
      }

      // Another button released while the left is held is swallowed, like in the press handler.
      if (e.LeftButton == MouseButtonState.Pressed && e.ChangedButton != MouseButton.Left)
      {
        e.Handled = true;
        return;
      }

      // medTechDB00013246 - Check to see if this window or control is enabled. If so, continue.
      if (MyModel != null && !MyModel.IsTimelineEnabled)
        return;

      ResDebug.wPrintf(RD.User, RD.BasicTimelineControl, "BasicTimelineControl::basicTimelineControl_MouseUp \n");

      // Handle any edits that occur when the mouse button is released
      uint leftClipTrackIndex;
      int clipMaskTrackIndex;

      Point mouse = GetMousePoint(e, this);
      // The pressed track, not the one under the mouse, owns the edit being finished.
      ITrack track = Sequence.GetTrack(_editStateMachine.MouseDownTrackIndex);
      // Same 5-pixel threshold as on move, measured from the press.
      bool isDragging = ((mouse.X < _editStateMachine.MouseDownPoint.X - CLIPCOPY_MOVEPIXEL) ||
          (mouse.X > _editStateMachine.MouseDownPoint.X + CLIPCOPY_MOVEPIXEL) ||
          (mouse.Y < _editStateMachine.MouseDownPoint.Y - CLIPCOPY_MOVEPIXEL) ||
          (mouse.Y > _editStateMachine.MouseDownPoint.Y + CLIPCOPY_MOVEPIXEL));


      switch (_editStateMachine.EditState)
      {
        // A double-click release opens an editor for the clip under the mouse, choosing the editor
        // from the clip's kind.
        case EditStates.openClipEditor:
          {
            uint currentClipIdx;
            if (GetClipIndexUnderMouse(e, out currentClipIdx, _editStateMachine.MouseDownTrackIndex))
            {
              //Check track lock state first.
              if (Sequence.IsTrackProtected(_editStateMachine.MouseDownTrackIndex))
              {
                // A locked track shows an error instead of opening.
                SequenceModel.ShowTrackLockErrorMessage();
              }
              else
              {
                IBaseClip item = track.GetClip(currentClipIdx);

                // A title clip is only opened when the feature is enabled.
                bool canOpen = true;
                // Title clips open only when the feature flag is on.
                if (item.ObjectType == ObjectType.Title && null != this.FeatureServiceHelper)
                {
                  if (!this.FeatureServiceHelper.IsFeatureEnabled[PixieFeatureenum.NRT_MTBIPOLAR.ToString()])
                  {
                    canOpen = false;
                  }
                }
                if (canOpen)
                {
                  PinnacleServices.AssetDb.IDbObject clipDBObject = SequenceHelper.GetClipDbObject(item);
                  string assetType = null;
                  PinnacleServices.AssetDb.IAssetTypeRegistry typeRegistry = Braveren.AppFramework.PublicInterface.Get<PinnacleServices.AssetDb.IAssetTypeRegistry>();
                  // Clips whose database record has the montage template asset type are opened as
                  // MontageTemplate.
                  if (clipDBObject != null && clipDBObject.Record.AssetType == typeRegistry.GetTypeIdByName(ProjectFileTypes.ProjectMontageTemplateAssetName))
                    assetType = "MontageTemplate";

                  IEffectSource clipMask = item == null ? null : item.As<IEffectSource>();

                  bool isSelected = true;
                  ITransition trans = null;
                  ITransition lastIn = track.GetFadeIn(currentClipIdx);
                  ITransition lastOut = track.GetFadeOut(currentClipIdx);
                  isSelected = track.IsSelected(currentClipIdx);
                  if (lastIn != null && lastIn.IsSelect)
                    trans = lastIn;
                  else if (lastOut != null && lastOut.IsSelect)
                    trans = lastOut;
                  // A selected transition on either side, or an unselected clip, opens the
                  // transition editor type.
                  if (trans != null || !isSelected)
                    assetType = "Transition";
                  // Non-effect clips go to the titler when the model says so; otherwise the
                  // generic editor opens for a selected clip with no selected transition,
                  // defaulting to SubTL.
                  if (clipMask == null)
                  {
                    if (SequenceModel.IsOpenTitler(_editStateMachine.MouseDownTrackIndex, currentClipIdx, null, assetType))
                      RaiseEvent(new RoutedEventArgs(BasicTimelineControl.TimelineOpenTitlerClipEvent, this));
                    else if (!SequenceModel.IsOpenMediaEditor(_editStateMachine.MouseDownTrackIndex, currentClipIdx, null, assetType) && trans == null && isSelected)
                      this.SequenceModel.OpenEditor(_editStateMachine.MouseDownTrackIndex, currentClipIdx, null, assetType == null ? "SubTL" : assetType);
                  }
                  else
                    RaiseEvent(new RoutedEventArgs(BasicTimelineControl.TimelineOpenMaskClipEvent, this));
                }
              }
            }
          }
          e.Handled = true;
          break;
        case EditStates.createMaskMoving:
          DoCreateMask(e, Braveren.RenroTia.Api.EditActionType.Complete);
          e.Handled = true;
          break;
        case EditStates.clipRolling:
          DoClipRolling(e, Braveren.RenroTia.Api.EditActionType.Complete);
          e.Handled = true;
          break;
        case EditStates.clipStretching:
          DoClipStretch(e, Braveren.RenroTia.Api.EditActionType.Complete);
          e.Handled = true;
          break;
        case EditStates.trimMovingRec:
          DoClipTrim(e, Braveren.RenroTia.Api.EditActionType.Complete, false, _adjustTransition);
          _adjustTransition = false;
          e.Handled = true;
          break;
        case EditStates.trimMovingFade:
          DoClipTrim(e, Braveren.RenroTia.Api.EditActionType.Complete, true);
          e.Handled = true;
          break;
        case EditStates.clipMovingCancel:
          e.Handled = true;
          break;
        // A release after dragging sends the final move; a click without a drag sends nothing.
        case EditStates.clipMoving:
          if (!isDragging ||
              DoClipMove(e, Braveren.RenroTia.Api.EditActionType.Complete, false, false))
            e.Handled = true;
          // close the Thumbnail.
          IsPopupGridVis = false;
          break;
        case EditStates.clipAdjustAreaLeftTransMoving:
        case EditStates.clipAdjustAreaRightTransMoving:
        case EditStates.clipAdjustingLeft:
        case EditStates.clipAdjustingRight:
        case EditStates.clipAdjustBothing:
          DoClipAdjust(e, Braveren.RenroTia.Api.EditActionType.Complete,
            _editStateMachine.EditState == EditStates.clipAdjustBothing);
          e.Handled = true;
          break;
        case EditStates.clipAdjustFadeing:
          DoClipAdjustFade(e, Braveren.RenroTia.Api.EditActionType.Complete);
          e.Handled = true;
          break;

        // A horizontal drag on a linked in-transition completes as a drop-link; a click sets the
        // transition locator with a selection, passing whether the left button was released.
        case EditStates.leftTransitionMoving:
          {
            GetTrackIndexUnderMouse(e, out leftClipTrackIndex, out clipMaskTrackIndex);
            if (mouse.X < (_editStateMachine.MouseDownPoint.X - CLIPCOPY_MOVEPIXEL) ||
                   (mouse.X > _editStateMachine.MouseDownPoint.X + CLIPCOPY_MOVEPIXEL))
            {
              if (IsTransInLinked(track))
              {
                _editStateMachine.MouseToTime = GetMouseTime(null);
                SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetLocatorDropLink,
                    Braveren.RenroTia.Api.EditActionType.Complete,
                    new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex,
                        _editStateMachine.MouseDownTrackIndex,
                        _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, false)
                        );
              }
            }
            else
            {
              SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetLocatorTransIn,
                  Braveren.RenroTia.Api.EditActionType.Complete,
                  new EditActionParameterSelect(_editStateMachine.MouseDownTrackIndex,
                      _editStateMachine.MouseDownTrackIndex, _editStateMachine.MouseDownTime, _editStateMachine.MouseDownTime,
                      KeyboardSelectionType, e.ChangedButton == MouseButton.Left));
            }
            e.Handled = true;
          }
          break;
        // Same as the left transition: drag completes a drop-link on a linked out-transition, a
        // click sets the locator.
        case EditStates.rightTransitionMoving:
          {
            GetTrackIndexUnderMouse(e, out leftClipTrackIndex, out clipMaskTrackIndex);
            if (mouse.X < (_editStateMachine.MouseDownPoint.X - CLIPCOPY_MOVEPIXEL) ||
                    (mouse.X > _editStateMachine.MouseDownPoint.X + CLIPCOPY_MOVEPIXEL))
            {
              if (IsTransOutLinked(track))
              {
                _editStateMachine.MouseToTime = GetMouseTime(null);
                SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetLocatorDropLink,
                    Braveren.RenroTia.Api.EditActionType.Complete,
                                new EditActionParameterClipMove(_editStateMachine.MouseDownTrackIndex,
                                _editStateMachine.MouseDownTrackIndex,
                                _editStateMachine.MouseDownTime, _editStateMachine.MouseToTime, false)
                    );
              }
            }
            else
            {
              SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetLocatorTransIn,
                  Braveren.RenroTia.Api.EditActionType.Complete,
                  new EditActionParameterSelect(_editStateMachine.MouseDownTrackIndex,
                      _editStateMachine.MouseDownTrackIndex, _editStateMachine.MouseDownTime, _editStateMachine.MouseDownTime,
                      KeyboardSelectionType, e.ChangedButton == MouseButton.Left));
            }
            e.Handled = true;
          }
          break;

        case EditStates.selectionRectSelecting:
          // The finished band becomes a selection; a right-button release is left unhandled.
          DoSelectionRect();
          AutoScroll = 0;
          if (e.ChangedButton != MouseButton.Right)
            e.Handled = true;
          break;

        case EditStates.clipAdjustAreaLeftTransWaitMove:
        case EditStates.clipAdjustAreaRightTransWaitMove:
        case EditStates.clipAdjustWaitForMoveLeft:
        case EditStates.clipAdjustWaitForMoveRight:
          // A click on an edge without a drag sets a trim point when dynamic trim mode or trim
          // mode is on, unless the press already set one.
          if (e.ChangedButton != MouseButton.Right)
          {
            if (_skipMouseUp)
            {
              _skipMouseUp = false;
            }
            else
            {
              bool isOverFadeArea = IsMouseInFadeArea(e);

              if (MyModel.ProjectSettings.IsDynamicTrimMode || MyModel.IsTrimMode)
              {
                SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetTrimPoint,
                           Braveren.RenroTia.Api.EditActionType.Complete,
                           new EditActionParameterSetTrimPoint(_editStateMachine.MouseDownTime,
                           _editStateMachine.MouseDownTrackIndex, isOverFadeArea, false));
                // The move that follows this release is skipped once.
                _skipMouseMove = true;
              }
              e.Handled = true;
            }
          }
          break;
        case EditStates.clipAdjustFadeWaitForMoveLeft:
        case EditStates.clipAdjustFadeWaitForMoveRight:
          if (e.ChangedButton != MouseButton.Right)
          {
            // A click on a fade edge sets a trim point with both flags set.
            if (MyModel.ProjectSettings.IsDynamicTrimMode || MyModel.IsTrimMode)
            {
              SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetTrimPoint,
                         Braveren.RenroTia.Api.EditActionType.Complete,
                         new EditActionParameterSetTrimPoint(_editStateMachine.MouseDownTime,
                         _editStateMachine.MouseDownTrackIndex, true, true));
            }
            e.Handled = true;
          }
          break;

        case EditStates.clipAdjustBothWaitForMove:
          if (e.ChangedButton != MouseButton.Right)
          {
            // A click on a two-sided edge sets a trim point with the fade flag off and the second
            // flag on.
            if (MyModel.ProjectSettings.IsDynamicTrimMode || MyModel.IsTrimMode)
            {
              SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetTrimPoint,
                         Braveren.RenroTia.Api.EditActionType.Complete,
                         new EditActionParameterSetTrimPoint(_editStateMachine.MouseDownTime,
                         _editStateMachine.MouseDownTrackIndex, false, true));
            }
            e.Handled = true;
          }
          break;
        case EditStates.clipMoveWaitForMove:
          // if clip is selected and user does right mouse click, then do nothing
          if (e.ChangedButton != MouseButton.Right || !_editStateMachine.Selected)
          {
            uint clipIndex1;
            if (GetClipIndexUnderMouse(e, out clipIndex1, _editStateMachine.MouseDownTrackIndex))
            {
              int clickClipMaskIndex = GetClipMaskIndex(e);
              if (clickClipMaskIndex != -1)
              {
                // User clicked on top of a clip mask -- this selects the clip mask
                SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSetSelectedClipMask,
                                      Braveren.RenroTia.Api.EditActionType.Complete,
                                      new EditActionParameterClipMask(_editStateMachine.MouseDownTrackIndex,
                                      clipIndex1, (uint)clickClipMaskIndex, 0));
              }
              else
              {
                SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaSelect,
                    Braveren.RenroTia.Api.EditActionType.Complete,
                    new EditActionParameterSelect(_editStateMachine.MouseDownTrackIndex,
                        _editStateMachine.MouseDownTrackIndex, _editStateMachine.MouseDownTime, _editStateMachine.MouseDownTime,
                        KeyboardSelectionType, e.ChangedButton == MouseButton.Left));
              }
            }
            if (e.ChangedButton != MouseButton.Right)
              e.Handled = true;
          }
          break;
      } // switch (_editState) ...
      // Every release ends with a fresh hover state, released capture and stopped auto-scroll.
      _editStateMachine.EditState = GetEditStateUnderMouse(e);
      ReleaseMouseCapture();
      AutoScroll = 0;
    }
    #region Track Headers
    /// <summary>
    /// The header tree only accepts drops of its own tracks.
    /// </summary>
    private void trackHeaderTree_CanDrop(object sender, DropEventArgs e)
    {
      if (!e.IsSelfDrop)
        e.DragEventArgs.Effects = DragDropEffects.None;
    }
    /// <summary>
    /// Turns a header drop into a track rearrange, or a copy with Ctrl, adjusting the target index
    /// for the side of the row it was dropped on.
    /// </summary>
    private void trackHeaderTree_Dropped(object sender, DropEventArgs e)
    {
      if (e.DropFlags == DropFlags.None)
        return;
      string format = "DragHandleSelfBraverenTreeView";
      string basicname = "BraverenTreeViewSelection";

      IDataObject data = e.DragEventArgs.Data;
      if (data.GetDataPresent(format) == true)
      {
        Braveren.AppFramework.WPF.BraverenTreeView.BraverenTreeViewDragData selectionData = (Braveren.AppFramework.WPF.BraverenTreeView.BraverenTreeViewDragData)data.GetData(basicname);
        if (selectionData.Item != null && selectionData.NodeItemsSource != null)
        {
          ItemsControl relatedParentItemsControl = trackHeaderTree.GetParentNode(e.RelatedTarget as DependencyObject);
          int relatedIndex = relatedParentItemsControl.ItemContainerGenerator.IndexFromContainer(e.RelatedTarget as DependencyObject);
          int dataindex = selectionData.NodeItemsSource.IndexOf(selectionData.Item);

          bool copytrackmode = Keyboard.Modifiers == ModifierKeys.Control;
          if (!copytrackmode)
          {
            // Example for a move: track 1 dropped below track 3 goes to 2, and track 3 dropped
            // above track 1 goes to 2; a target equal to the source does nothing.
            if (dataindex < relatedIndex && e.DropFlags == DropFlags.DropBelow)
              relatedIndex--;
            else if (relatedIndex < dataindex && e.DropFlags == DropFlags.DropAbove)
              relatedIndex++;
            if (relatedIndex == dataindex)
              return;
          }
          else
          {
            // In copy mode dropping above a row inserts after it, so the index grows by one.
            if (e.DropFlags == DropFlags.DropAbove)
              relatedIndex++;
          }
          SequenceModel.DoEditAction(Braveren.RenroTia.Api.EditActions.eaRearrangeTrack,
                      Braveren.RenroTia.Api.EditActionType.Complete,
                      new EditActionParameterTrackMove(dataindex, relatedIndex, copytrackmode));
          e.DragEventArgs.Handled = true;
        }
      }
    }

    private bool IsDraggingAllowed(DragEventArgs e)
    {
      return false;
    }

    /// <summary>
    /// False installs an empty element as DragManager's feedback override, hiding the default drag
    /// visual; true removes the override.
    /// </summary>
    private bool ShowDragFeedback
    {
      get { return _showDragFeedback; }
      set
      {
        _showDragFeedback = value;
        if (_showDragFeedback)
          DragManager.DragFeedbackOverride = null;
        else
        {
          // An existing override is kept instead of being replaced.
          if (DragManager.DragFeedbackOverride == null)
            DragManager.DragFeedbackOverride = new FrameworkElement();
        }
      }
    }
    private void ResetDragManagerFeedback()
    {
      // Put back to normal if we exited the tracks.
      ShowDragFeedback = true;
    }

    /// <summary>
    /// Browser or explorer data over a non-mask track shows Copy; anything else shows no effect,
    /// and the default drag visual is hidden either way.
    /// </summary>
    private void DropFeedbackOn(DragEventArgs e)
    {
      if ((MyModel.IsBrowserDragData(e.Data)) || IsExplorerDataDraging)
      {
        if (!IsMouseInMaskTrackArea())
          e.Effects = DragDropEffects.Copy;
        else
          e.Effects = DragDropEffects.None;
      }
      else
      {
        e.Effects = DragDropEffects.None;
      }
      ShowDragFeedback = false;
    }
    /// <summary>
    /// Shows no effect and restores the default drag visual.
    /// </summary>
    private void DropFeedbackOff(DragEventArgs e)
    {
      e.Effects = DragDropEffects.None;
      ShowDragFeedback = true;
    }

    /// <summary>
    /// Restores the default drag visual and stops auto-scroll.
    /// </summary>
    private void ResetDrag()
    {
      ShowDragFeedback = true;
      AutoScroll = 0;
    }
    #endregion // Track Headers

    private bool IsMouseOverTrimHandles(MouseEventArgs e, out bool fadeArea)
    {
      fadeArea = false;

      if (e != null)
      {
        string name = (e.OriginalSource as FrameworkElement).Name;
        if (name.StartsWith("trim"))
        {
          fadeArea = name.StartsWith("trimFade");
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// True with fadeArea set when the mouse is in a clip's fade area; a null event gives false.
    /// </summary>
    private bool IsMouseOverFadeArea(MouseEventArgs e, out bool fadeArea)
    {
      fadeArea = false;
      if (e != null && IsMouseInFadeArea(e))
      {
        fadeArea = true;
        return true;
      }
      return false;
    }

    /// <summary>
    /// True when the mouse is horizontally within the track area and vertically between the top, or
    /// the ruler's top when ruler drops are allowed, and the lower of the track and viewport
    /// heights.
    /// </summary>
    private bool IsMouseInTrackArea(MouseEventArgs e)
    {
      Window win = VisualTree.FindAssignableParent<Window>(this);
      // Events delivered while the window is inactive never count as inside.
      if (win != null && !win.IsActive)
        // Mouse up event call without window is activated, e.g. right clicking mouse button on the windows taskbar
        // around timeline window with mouse button down.
        return false;

      double pY = GetMousePoint(e, timelineScroller).Y;
      double pTX = GetMousePoint(e, trackTree).X;

      ResDebug.wPrintf(RD.User, RD.BasicTimelineControl, "BasicTimelineControl::IsMouseInTrackArea pScrollerY: " + pY.ToString() + " pTrackTreeX : " + pTX.ToString() + " \n");

      double idY = 0;
      // Example: with ruler drops allowed and a 30-pixel ruler, Y = -20 is still inside.
      if (AllowDropOnRuler)
        idY = this.ruler.ActualHeight;

      double thr = Math.Min(trackTree.ActualHeight, timelineScroller.ActualHeight);

      return ((pTX >= 0) && (pTX < trackTree.ActualWidth)
               && (pY >= -idY) && (pY < thr));
    }

    /// <summary>
    /// Set while an insert preview follows a drag over the tracks.
    /// </summary>
    private bool _isInDragSimulateMode;
    bool IsInDragSimulateMode
    {
      get { return _isInDragSimulateMode; }
      // Used for refreshing in trackTree.
      set
      {
        // Mirrored into the IsDragMode dependency property.
        _isInDragSimulateMode = value; // true if showing insert while mouse-over
        IsDragMode = value;
      }
    }

    /// <summary>
    /// Fast means distance times event count above 100; example: 12 times 10 = 120 is fast, 8 times
    /// 10 = 80 is not.
    /// </summary>
    private bool IsMouseFast()
    {
      double distance;
      int count;
      _istat.GetMouseStatistics(out distance, out count);
      ResDebug.wPrintf(RD.User, RD.MouseStats, "MouseStatistics dist=" + distance.ToString() + " mps=" + count.ToString() + " dist*mps=" + (distance * count).ToString() + "\n");
      bool res = false;
      if (distance * count > 100.0)
      {
        ResDebug.wPrintf(RD.User, RD.MouseStats, "Mouse is fast! \n");
        res = true;
      }
      return res;
    }

    /// <summary>
    /// Runs once per frame with the cached DragOver: inside a non-mask track area in insert mode it
    /// shows an insert hover, and leaving cancels the preview once.
    /// </summary>
    private void DoDragInsertSimulate(DragEventArgs e)
    {
      DoAutoScroll();
      if (IsMouseInTrackArea(null) && !IsMouseInMaskTrackArea() && MyModel.IsInsertMode)
      {
        DropFeedbackOn(e);
        IsInDragSimulateMode = true;
        // Browser drags carry the hint on their own data; explorer drags on _dragData, which later
        // inserts use.
        if (_isListenToDragging && !IsExplorerDataDraging)
          e.Data.SetData(DragDropFormats.InsertClipHint, "UseLibraryMarkInMarkOut");
        else if (IsExplorerDataDraging)
          this._dragData.SetData(DragDropFormats.InsertClipHint, "UseLibraryMarkInMarkOut");
        DoDragInsert(e, Braveren.RenroTia.Api.EditActionType.Hover);
        e.Handled = true;
      }
      else if (IsInDragSimulateMode || IsMouseInMaskTrackArea())
      {
        DropFeedbackOff(e);
        DoDragInsertCancel();
        ResetDrag();
        IsInDragSimulateMode = false;
      }
    }

    /// <summary>
    /// Undoes what a drag preview set: the mark-in from a three- or four-point drag, and the
    /// pending insert action through a Cancel.
    /// </summary>
    private void DoDragInsertCancel()
    {
      _first34PointDragSimulate = true;
      if (_setMarkInWhile34PointDrag)
      {
        TimelineModel MyModel = this.SequenceModel as TimelineModel;
        MyModel.MarkIn = 0;
        MyModel.IsMarkInOutMode = false;
        MyModel.MarkInState = false;//It fixes the case where a drag with selecting 4-points would set the MarkIn.
      }
      _setMarkInWhile34PointDrag = false;

      if (_insertAction != Braveren.RenroTia.Api.EditActions.eaDragInsert)
      {
        SequenceModel.DoEditAction(_insertAction,
            Braveren.RenroTia.Api.EditActionType.Cancel);
        ResetDrag();
        _insertAction = Braveren.RenroTia.Api.EditActions.eaDragInsert;
      }
    }

    private bool _setMarkInWhile34PointDrag = false;

    /// <summary>
    /// Focuses the timeline and, unless cancelling, sends the insert for browser or explorer data
    /// onto the track control under the drop source.
    /// </summary>
    private void DoDragInsert(DragEventArgs e,
                              Braveren.RenroTia.Api.EditActionType actionType)
    {
      this.Focus();

      if (actionType == Braveren.RenroTia.Api.EditActionType.Cancel)
      {
        DoDragInsertCancel();
        return;
      }

      trackDropTargetControl = VisualTree.FindAssignableParent<BasicTrackControl>(e.OriginalSource as DependencyObject);
      // Drops outside any track control do nothing.
      if (trackDropTargetControl != null)
      {
        if (MyModel.IsBrowserDragData(e.Data) || IsExplorerDataDraging)
        {
          DoDragInsertBrowserDragData(e, actionType);
        }
      }
    }

    /// <summary>
    /// Effect drags are added as effect clips at the drop time on the target track.
    /// </summary>
    private void DoDragInsertFilterDragData(DragEventArgs e,
                              Braveren.RenroTia.Api.EditActionType actionType,
                              double time)
    {
      uint trackIndex = trackDropTargetControl.TrackStructure.TrackIndex;

      _insertAction = Braveren.RenroTia.Api.EditActions.eaAddEffectClip;
      SequenceModel.DoEditActionHandleErrors(_insertAction, actionType,
        new EditActionParameterEffectAdd(trackIndex, time, e.Data, false, 0)
        );
      e.Handled = true;
    }

    /// <summary>
    /// Completes a three- or four-point insert with _insertAction, clearing the insert and mark
    /// flags the preview set before the action runs.
    /// </summary>
    private void DoDragInsertDoIt(DragEventArgs e, Braveren.RenroTia.Api.EditActionType actionType, double time)
    {
      bool ripple = MyModel.ShiftMode;
      uint trackIndex = trackDropTargetControl.TrackStructure.TrackIndex;
      bool mag = MyModel.IsMagneticMode;
      bool fillOption = SequenceModel.KeyboardModeShift;

      _setMarkInWhile34PointDrag = false;
      _first34PointDragSimulate = true;
      MyModel.IsInsertMode = false;
      MyModel.IsInsertAllowed = false;
      MyModel.IsScrubbing = false;
      MyModel.SkipRefreshMarkInOut = false;

      if (_isExplorerDataDraging)
      {
        // Explorer drops insert the database objects kept in _dragData rather than the drag's own
        // data.
        SequenceModel.DoEditActionHandleErrors(_insertAction, actionType,
        new EditActionParameterClipInsert(trackIndex, _dragData, time, false, false, ripple, false, fillOption, true)
        );
      }
      else
      {
        SequenceModel.DoEditActionHandleErrors(_insertAction, actionType,
        new EditActionParameterClipInsert(trackIndex, e.Data, time, false, false, ripple, false, fillOption, true)
        );
      }
      // Handled
      e.Handled = true;
    }

    /// <summary>
    /// Transition drags are inserted at the drop time with the magnetic setting applied.
    /// </summary>
    private void DoDragInsertTransitionDragData(DragEventArgs e,
                                                Braveren.RenroTia.Api.EditActionType actionType,
                                                 double time)
    {
      bool ripple = MyModel.ShiftMode;
      uint trackIndex = trackDropTargetControl.TrackStructure.TrackIndex;
      bool mag = MyModel.IsMagneticMode;
      bool fillOption = SequenceModel.KeyboardModeShift;

      _insertAction = Braveren.RenroTia.Api.EditActions.eaClipInsert;
      SequenceModel.DoEditActionHandleErrors(_insertAction, actionType,
        new EditActionParameterClipInsert(trackIndex, e.Data, time, false, true, ripple, mag, fillOption, false)
        );
      // Handled
      e.Handled = true;
    }

    /// <summary>
    /// Picks the insert kind for a browser or explorer drag at the current mouse time, aligned to
    /// frame length.
    /// </summary>
    private void DoDragInsertBrowserDragData(DragEventArgs e,
                                            Braveren.RenroTia.Api.EditActionType actionType)
    {

      Braveren.TaltaNia.MTime time = (Braveren.TaltaNia.MTime)GetMouseTime(null);

      // Aligned to the frame grid so previews and the final insert land on frames.
      time = time.Align(MyModel.FrameLength);

      ResDebug.wPrintf(RD.User, RD.BasicTimelineControl, "BasicTimelineControl::DoDragInsert Time:" + time.ToString() + "\n");

      if (MyModel.IsFilterDragData(e.Data))
      {
        DoDragInsertFilterDragData(e, actionType, time);
        return;
      }

      if (MyModel.IsTransitionDragData(e.Data))
      {
        DoDragInsertTransitionDragData(e, actionType, time);
        return;
      }

      bool ripple = MyModel.ShiftMode;
      uint trackIndex = trackDropTargetControl.TrackStructure.TrackIndex;
      bool mag = MyModel.IsMagneticMode;
      bool fillOption = SequenceModel.KeyboardModeShift;
      // In three- or four-point mode the marks decide the insert range.
      if (MyModel.IsThreeOrFourPointsMode)
      {
        MyModel.SkipRefreshMarkInOut = true;
        _insertAction = Braveren.RenroTia.Api.EditActions.eaInsertWithMarks;
        // The first hover without marks lets the drag itself set the mark-in, which a cancel later
        // undoes.
        if (actionType == Braveren.RenroTia.Api.EditActionType.Hover && !MyModel.MarkInState && !MyModel.MarkOutState && _first34PointDragSimulate)
        {
          _first34PointDragSimulate = false;
          _setMarkInWhile34PointDrag = true;
        }
        if (_setMarkInWhile34PointDrag)
        {
          DoDragInsertSetMarkInWhileThreeFourPointDrag(e, actionType, time);
        }
        // Complete performs the insert; Hover only refreshes the marks preview for the track.
        if (EditActionType.Complete == actionType)
        {
          DoDragInsertDoIt(e, actionType, time);
        }
        else if (EditActionType.Hover == actionType)
        {
          SequenceModel.DoEditActionHandleErrors(Braveren.RenroTia.Api.EditActions.eaUpdateDragAndDropInsertWithMarks, Braveren.RenroTia.Api.EditActionType.Hover,
            new EditActionParameterTrackIndex(trackIndex));
        }
      }
      else
      {
        // Any other drag is a plain clip insert, previewed on hover and performed on Complete.
        _insertAction = Braveren.RenroTia.Api.EditActions.eaClipInsert;
        if (IsExplorerDataDraging)
          SequenceModel.DoEditActionHandleErrors(_insertAction, actionType,
          new EditActionParameterClipInsert(trackIndex, _dragData, time, false, true, ripple, mag, fillOption, false)
          );
        else
          SequenceModel.DoEditActionHandleErrors(_insertAction, actionType,
              new EditActionParameterClipInsert(trackIndex, e.Data, time, false, true, ripple, mag, fillOption, false)
              );
      }
      e.Handled = true;
    }

    /// <summary>
    /// Sets the mark-in at the drag time, moves the view there and turns on insert mode.
    /// </summary>
    private void DoDragInsertSetMarkInWhileThreeFourPointDrag(DragEventArgs e,
                                              Braveren.RenroTia.Api.EditActionType actionType,
                                               double time)
    {
      bool ripple = MyModel.ShiftMode;
      uint trackIndex = trackDropTargetControl.TrackStructure.TrackIndex;
      bool mag = MyModel.IsMagneticMode;
      bool fillOption = SequenceModel.KeyboardModeShift;
      ITrack track = (SequenceModel as TimelineModel).Sequence.GetTrack(trackIndex);

      Point mousePosition = e.GetPosition(trackTreeGrid);
      // With magnetic mode, an empty track and the mouse within 10 pixels of the left edge, the
      // mark-in snaps to 0.
      if (mag && mousePosition.X < 10 && track.GetClipCount() == 0)
      {
        time = 0;
      }

      MyModel.MarkIn = time;
      MyModel.MarkInState = true;
      MyModel.IsMarkInOutMode = true;
      MyModel.MoveView(time);
      MyModel.InsertScrubberTime = MyModel.MarkIn;
      MyModel.IsInsertMode = true;
      MyModel.IsInsertAllowed = true;

      e.Handled = true;
    }

    /// <summary>
    /// Inserts the dragged media on a new track at trackIndex, or cancels the pending insert.
    /// </summary>
    private void DoDragInsertNewTrack(DragEventArgs e,
                                      Braveren.RenroTia.Api.EditActionType actionType, uint trackIndex)
    {
      this.Focus();

      if (actionType == Braveren.RenroTia.Api.EditActionType.Cancel)
      {
        DoDragInsertCancel();
        return;
      }

      if (MyModel.IsBrowserDragData(e.Data) || IsExplorerDataDraging)
      {
        IsInDragSimulateMode = true;

        double time = GetMouseTime(null);
        _insertAction = Braveren.RenroTia.Api.EditActions.eaClipInsert;

        if (IsExplorerDataDraging)
          SequenceModel.DoEditAction(_insertAction, actionType,
        new EditActionParameterClipInsert(trackIndex, _dragData, time, true, true, false)
        );
        else
          SequenceModel.DoEditAction(_insertAction, actionType,
              new EditActionParameterClipInsert(trackIndex, e.Data, time, true, true, false)
              );
        e.Handled = true;
      }
    }

    #region Track Header's Drag N Drop Handlers
    /// <summary>
    /// Adds Copy to the header drag's effects when the feature is on.
    /// </summary>
    private void trackHeaderTree_BeginDrag(object sender, DraggingEventArgs e)
    {
      if (_pixie.IsFeatureEnabled(PixieFeatureenum.NRT_BROWSER_TO_TIMELINE_EDL))
      {
        e.AllowedEffects |= DragDropEffects.Copy;
      }
      return;
    }

    /// <summary>
    /// Header drags are blocked while a track name is edited, in the multi-camera window, and for
    /// Ctrl on an empty mask track, the same case in which OnTimelineMouseDown starts mask
    /// creation.
    /// </summary>
    private void trackHeaderTree_CanDrag(object sender, CanDragEventArgs e)
    {
      e.CanDrag = !_trackNameEditMode && !MyModel.IsMultiCamEditWindow;
      if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
      {
        BraverenTreeView treeView = sender as BraverenTreeView;
        if (treeView != null)
        {
          TrackHeaderModel trackHeaderRoot = treeView.SelectedItem as TrackHeaderModel;
          if (trackHeaderRoot != null && trackHeaderRoot.IsMaskTrack)
          {
            int trackIndex = treeView.Items.IndexOf(trackHeaderRoot);

            ITrack track = Sequence.GetTrack((uint)trackIndex);
            if (track.GetClipCount() == 0)
              e.CanDrag = false;
          }
        }
      }
      e.Handled = true;
      return;
    }
    #endregion // Track Headers Drag N Drop Handlers

    #region Timeline Drag 'N Drop Related

    /// <summary>
    /// Set by each DragOver and cleared after the next rendered frame handles it.
    /// </summary>
    private bool _receiveDragOver;
    // This flag seems to corrolate with when data is has been confirmed to be released into the timeline as a clip, rather than as media in a browser tab or explorer.
    private bool ReceiveDragOver
    {
      // The rendering handler is always removed first, so at most one subscription exists and it
      // goes away when the flag is false.
      get { return _receiveDragOver; }
      set
      {
        _receiveDragOver = value;
        // Setting a new CompositionTarget_Rendering - used for request a callback to handle rendering
        CompositionTarget.Rendering -= new EventHandler(OnCompositionTargetRendering);
        if (_receiveDragOver)
        {
          // Add rendering call after drag over to tackle
          // rendering separately from an interval of
          // mouse callbacks.
          CompositionTarget.Rendering += new EventHandler(OnCompositionTargetRendering);
        }
      }
    }

    /// <summary>
    /// Reads the header model of the track under the current mouse, track 0 when none is found.
    /// </summary>
    private bool IsMouseInMaskTrackArea()
    {
      uint trackIndex;
      int clipMaskTrackIndex;
      GetTrackIndexUnderMouse(null, out trackIndex, out clipMaskTrackIndex);
      return MyModel.TrackHeaderModels[(int)trackIndex].IsMaskTrack;
    }

    /// <summary>
    /// Replays the last DragOver once per rendered frame, for a new track or existing tracks, then
    /// clears the flag.
    /// </summary>
    private void OnCompositionTargetRendering(object sender, EventArgs e)
    {
      // This is done on a callback from the rendering thread to get
      // any mouse movement events that may have been skipped, but we
      // still want to display.
      if (ReceiveDragOver)
      {
        if (_dragOverInsertTrack >= 0)
          DoDragInsertNewTrack(_dragOverArgs, Braveren.RenroTia.Api.EditActionType.Hover, (uint)_dragOverInsertTrack);
        else
          DoDragInsertSimulate(_dragOverArgs);

        ReceiveDragOver = false; // reset
        // Over a mask track the drag stops being listened to.
        if (IsMouseInMaskTrackArea())
        {
          IsListenToDragging = false;
          IsExplorerDataDraging = false;
        }
      }
    }

    /// <summary>
    /// Caches the event and target and arms the next frame's replay.
    /// </summary>
    private void TriggerDragOverDisplay(DragEventArgs e, int insertTrack)
    {
      // This triggers the caching of the last drag over event, which means
      // we're retrying to display something as well.
      _dragOverInsertTrack = insertTrack;
      _dragOverArgs = e;
      ReceiveDragOver = true;
    }

    /// <summary>
    /// Rejects drags that are not listened to or when the timeline is disabled; inside the track
    /// area it caches the event for the next frame.
    /// </summary>
    private void OnBasicTimelineControlDragOver(object sender, DragEventArgs e)
    {
      if ((!IsListenToDragging && !IsExplorerDataDraging) || (MyModel != null && !MyModel.IsTimelineEnabled))
      {
        e.Effects = DragDropEffects.None;
        e.Handled = true;
      }
      else
      {
        // Outside the track area the event is left unhandled.
        if (!IsMouseInTrackArea(null))
          return;
        // Holding P during the drag inverts the magnetic tool setting.
        if (Keyboard.IsKeyDown(Key.P))
          MyModel.IsMagneticMode = !MyModel.IsMagneticToolMode;
        else
          MyModel.IsMagneticMode = MyModel.IsMagneticToolMode;

        TriggerDragOverDisplay(e, -1);
        e.Handled = true;
      }
    }

    /// <summary>
    /// Whether the last drag query found the mouse in the track area.
    /// </summary>
    private bool _isInDragArea;
    /// <summary>
    /// Entering restores the default drag visual; leaving ends insert mode, cancels the preview and
    /// stops listening.
    /// </summary>
    bool IsInDragArea
    {
      get { return _isInDragArea; }
      set
      {
        if (_isInDragArea != value)
        {
          _isInDragArea = value;
          if (_isInDragArea)
            ResetDragManagerFeedback();
          else
          {
            MyModel.IsInsertMode = false;
            DoDragInsertCancel();
            IsListenToDragging = false;
            IsExplorerDataDraging = false;
          }
        }
      }
    }

    /// <summary>
    /// Whether this control listens to DragManager.QueryContinueDrag.
    /// </summary>
    private bool _isListenToDragging;
    /// <summary>
    /// The subscription is removed before the value changes and added back only when true, so it
    /// never doubles.
    /// </summary>
    private bool IsListenToDragging
    {
      get { return _isListenToDragging; }
      set
      {
        if (_isListenToDragging != value)
        {
          DragManager.QueryContinueDrag -= OnQueryContinueDrag;
          _isListenToDragging = value;
          if (_isListenToDragging)
            DragManager.QueryContinueDrag += OnQueryContinueDrag;
        }
      }
    }

    /// <summary>
    /// True while the current drag carries file explorer data held in _dragData.
    /// </summary>
    private bool _isExplorerDataDraging = false;
    private bool IsExplorerDataDraging
    {
      get { return _isExplorerDataDraging; }
      set
      {
        if (_isExplorerDataDraging != value)
        {
          _isExplorerDataDraging = value;
        }
      }
    }

    /// <summary>
    /// Classifies the drag: browser data is listened to directly; explorer data is converted to
    /// database objects stored in _dragData.
    /// </summary>
    private void OnBasicTimelineControlDragEnter(object sender, DragEventArgs e)
    {
      if (MyModel != null && !MyModel.IsTimelineEnabled)
      {
        e.Effects = DragDropEffects.None;
        e.Handled = true;
        return;
      }
      this.Focus();

      System.Collections.Generic.IList<Braveren.TaltaNia.AssetDb.IDbObject> dbObjects = new System.Collections.Generic.List<Braveren.TaltaNia.AssetDb.IDbObject>();
      if (MyModel.IsBrowserDragData(e.Data))
      {
        IsListenToDragging = true;
        IsExplorerDataDraging = false;
      }
      else if ((dbObjects = MyModel.GetExplorerDragData(e.Data)).Count != 0)
      {
        _dragData.SetData(DragDropFormats.DbObjectList, dbObjects);
        IsListenToDragging = false;
        IsExplorerDataDraging = true;
      }
      // Entering over the track area turns insert mode on.
      if (IsMouseInTrackArea(null))
        MyModel.IsInsertMode = true;
    }

    /// <summary>
    /// On leave, whether the mouse is still in the track area decides the drag area state.
    /// </summary>
    private void OnBasicTimelineControlDragLeave(object sender, DragEventArgs e)
    {
      if (MyModel != null && !MyModel.IsTimelineEnabled && !IsExplorerDataDraging)
      {
        e.Effects = DragDropEffects.None;
        e.Handled = true;
        return;
      }
      IsInDragArea = IsMouseInTrackArea(null);
    }

    /// <summary>
    /// Escape counts as leaving the drag area, and modifier keys are copied to the model while
    /// dragging.
    /// </summary>
    private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
    {
      IsInDragArea = IsMouseInTrackArea(null) && !e.EscapePressed;
      MyModel.KeyboardModeAlt = (int)(e.KeyStates & DragDropKeyStates.AltKey) > 0;
      MyModel.KeyboardModeControl = (int)(e.KeyStates & DragDropKeyStates.ControlKey) > 0;
      MyModel.KeyboardModeShift = (int)(e.KeyStates & DragDropKeyStates.ShiftKey) > 0;
    }

    /// <summary>
    /// Ends the drag: explorer files are imported into the current library first, then the insert
    /// is completed.
    /// </summary>
    private void OnBasicTimelineControlDrop(object sender, DragEventArgs e)
    {
      if (MyModel != null && !MyModel.IsTimelineEnabled)
        return;

      IsListenToDragging = false;
      ReceiveDragOver = false;
      if (IsExplorerDataDraging)
      {
        DoImportFromExplorer(_dragData);
      }

      DoDragInsert(e, Braveren.RenroTia.Api.EditActionType.Complete);
      e.Handled = true;

      // The backing field is cleared directly so the leave cleanup in IsInDragArea does not run.
      _isInDragArea = false;
      IsExplorerDataDraging = false;

      AutoScroll = 0;
    }

    /// <summary>
    /// Imports the data dropped from the file explorer into the current library.
    /// </summary>
    /// <param name="data">The dropped data</param>
    public void DoImportFromExplorer(IDataObject data)
    {
      // The library model used is the one of the current rich library; without a library model
      // nothing is imported.
      var viewModel = JalreVia.GetCurrentRichLibraryModel();

      Braveren.RenroTia.Api.IMediaLibraryModel model = viewModel.LibraryModel;

      if (model == null)
        return;

      model.DoMediaImportToCurLibrary(data);
    }
    #endregion

    private bool _trackNameEditMode;
    /// <summary>
    /// Set while a track name is being edited; header drags are refused meanwhile.
    /// </summary>
    public bool TrackNameEditMode
    {
      get { return _trackNameEditMode; }
      set { _trackNameEditMode = value; }
    }

    #region UI interactions
    /// <summary>
    /// Modifier or trim mode changes refresh the cursor; document or focus requests refocus the
    /// timeline.
    /// </summary>
    protected override void OnSequenceModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      base.OnSequenceModelPropertyChanged(sender, e);
      switch (e.PropertyName)
      {
        case "AltMode":
        case "ControlMode":
        case "IsTrimMode":
          UpdateCursorMode();
          break;
        case "Document":
        case "DoFocusOnTimeline":
          DoFocusOnTimeline();
          break;
      }
    }

    private string _tlToolTipInfo = string.Empty;
    /// <summary>
    /// Read-only from outside; the setter raises a notification only on change.
    /// </summary>
    public string TLToolTipInfo
    {
      get { return _tlToolTipInfo; }
      private set
      {
        if (_tlToolTipInfo != value)
        {
          _tlToolTipInfo = value;
          OnPropertyChanged("TLToolTipInfo");
        }
      }
    }

    /// <summary>
    /// True once a clip press has moved past the drag threshold; press and release clear it.
    /// </summary>
    private bool _IsDragMove;
    public bool IsDragMove
    {
      get { return _IsDragMove; }
      set
      {
        if (_IsDragMove != value)
        {
          _IsDragMove = value;
          OnPropertyChanged("IsDragMove");
        }
      }
    }

    /// <summary>
    /// Read-only dependency property written by IsInDragSimulateMode and by OnEditStateChanged,
    /// whichever runs last.
    /// </summary>
    private static readonly DependencyPropertyKey IsDragModePropertyKey =
        DependencyProperty.RegisterReadOnly("IsDragMode", typeof(bool), typeof(BasicTimelineControl),
        new PropertyMetadata(false));
    public static readonly DependencyProperty IsDragModeProperty = IsDragModePropertyKey.DependencyProperty;
    public bool IsDragMode
    {
      get { return (bool)GetValue(IsDragModeProperty); }
      private set { SetValue(IsDragModePropertyKey, value); }
    }

    /// <summary>
    /// Keeps cursor, selection rectangle visibility, IsDragMode and the edge tooltip in step with
    /// the current state.
    /// </summary>
    private void OnEditStateChanged()
    {
      UpdateCursorMode();
      if (MyModel != null)
        MyModel.SelectionRectVisible = (_editStateMachine.EditState == EditStates.selectionRectSelecting);
      // Clip moves also count as drag mode for bindings.
      IsDragMode = _editStateMachine.EditState == EditStates.clipMoving;
      switch (_editStateMachine.EditState)
      {
        case EditStates.clipAdjustAreaLeftTrans:
        case EditStates.clipAdjustAreaLeftTransWaitMove:
        case EditStates.clipAdjustAreaRightTrans:
        case EditStates.clipAdjustAreaRightTransWaitMove:
        case EditStates.clipAdjustAreaLeft:
        case EditStates.clipAdjustAreaRight:
        case EditStates.clipAdjustWaitForMoveLeft:
        case EditStates.clipAdjustWaitForMoveRight:
        case EditStates.clipAdjustBothArea:
          // In trim mode the tooltip is chosen by whether the hovered track has a trim selection
          // and whether the mouse is on a trim point at an edge.
          if (MyModel.IsTrimMode)
          {
            Braveren.TaltaNia.TrimType trimType;
            Braveren.TaltaNia.TrimType locationType;
            uint TrackIndex;
            uint ClipIndex;
            ITrack track = Sequence.GetTrack(_editStateMachine.MouseMoveToTrackIndex);
            if (track != null)
            {
              bool edit = track.Trim_GetSelection(out TrackIndex, out locationType, out ClipIndex, out trimType);
              if (edit)
              {
                bool isNearLeftEdge = ((_editStateMachine.EditState == EditStates.clipAdjustAreaLeft ||
                      _editStateMachine.EditState == EditStates.clipAdjustAreaLeftTrans)) && _editStateMachine.IsMouseInTrimRegion;
                bool isNearRightEdge = ((_editStateMachine.EditState == EditStates.clipAdjustAreaRight ||
                      _editStateMachine.EditState == EditStates.clipAdjustAreaRightTrans)) && _editStateMachine.IsMouseInTrimRegion;
                if (isNearLeftEdge || isNearRightEdge)
                  MyModel.ToolTipTrackInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TrimModeOverPoint");
                else
                  MyModel.ToolTipTrackInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TrimModeCurrentTrack");
              }
              else
                MyModel.ToolTipTrackInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.TrimModeOtherTrack");
            }
          }
          else
          {
            // Outside trim mode the tooltip depends on dynamic trim mode; without the settings
            // panel it is left as it was.
            Braveren.RenroTia.Api.IProjectSettingsInspectorControlPanelModel psPanel =
              AppFramework.PublicInterface.Get<Braveren.RenroTia.Api.IProjectSettingsInspectorControlPanelModel>();
            if (psPanel != null)
            {
              if (!psPanel.IsDynamicTrimMode)
                MyModel.ToolTipTrackInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.AdjustCut");
              else
                MyModel.ToolTipTrackInfo = Braveren.LocalizationTools.LocalizationHelper.GetString("Braveren.RenroTia.EditorComponents.MovieEditorComponents.StartTrimMode");
            }
          }
          break;

        default:
          // Every other state clears the tooltip.
          MyModel.ToolTipTrackInfo = null;
          break;
      } // end switch (_editState)
    }
    #endregion // UI Interactions

    #region Cursor Handling
    /// <summary>
    /// Defines the various cursors to use in the BasicTimelineControl
    /// </summary>
    public enum CursorModes
    {
      None,
      Move,
      MoveSlip,
      MoveSlide,
      MoveRolling,
      MoveStretch,
      MoveAlt,
      MoveAltCopy,
      MoveCopy,
      AdjustLeft,
      AdjustRight,
      AdjustFadeLeft,
      AdjustFadeRight,
      TrimMode,
      TrimPointMode,
      TrimHandleClear,
      TrimAdjustLeft,
      TrimAdjustRight,
      TrimAdjustBoth,
      Adjusting,
      TransitionMove,
      CreateMask
    };
    /// <summary>
    /// CursorModePropertyKey DependencyPropertyKey
    /// </summary>
    static readonly DependencyPropertyKey CursorModePropertyKey =
        DependencyProperty.RegisterReadOnly("CursorMode", typeof(CursorModes), typeof(BasicTimelineControl),
        new PropertyMetadata(CursorModes.None));
    /// <summary>
    /// CursorMode DependencyProperty
    /// </summary>
    public static readonly DependencyProperty CursorModeProperty = CursorModePropertyKey.DependencyProperty;
    /// <summary>
    /// CursorMode
    /// </summary>
    public CursorModes CursorMode
    {
      get { return (CursorModes)GetValue(CursorModeProperty); }
      private set
      {
        // Only this class can set the cursor mode, through the read-only key.
        SetValue(CursorModePropertyKey, value);
      }
    }

    /// <summary>
    /// Maps the edit state to a cursor; edge states pick trim variants in dynamic trim mode or trim
    /// mode, and moves pick slip, slide or copy by tool and Ctrl.
    /// </summary>
    private void UpdateCursorMode()
    {
      switch (_editStateMachine.EditState)
      {
        case EditStates.trimPointEmptyTrack:
          CursorMode = CursorModes.None;
          break;
        case EditStates.trimPointFade:
        case EditStates.trimMovingRec:
        case EditStates.trimMovingFade:
          CursorMode = CursorModes.TrimMode;
          break;
        case EditStates.clipAdjustAreaLeft:
        case EditStates.clipAdjustWaitForMoveLeft:
          // Example: clipAdjustAreaLeft with trim mode on gives TrimAdjustLeft; with both trim
          // modes off it gives AdjustLeft.
          CursorMode = ((MyModel.ProjectSettings.IsDynamicTrimMode || MyModel.IsTrimMode) ? CursorModes.TrimAdjustLeft : CursorModes.AdjustLeft);
          break;
        case EditStates.clipAdjustAreaLeftTrans:
        case EditStates.clipAdjustAreaLeftTransWaitMove:
          CursorMode = CursorModes.AdjustFadeLeft;
          break;
        case EditStates.clipAdjustAreaRight:
        case EditStates.clipAdjustWaitForMoveRight:
          CursorMode = ((MyModel.ProjectSettings.IsDynamicTrimMode || MyModel.IsTrimMode) ? CursorModes.TrimAdjustRight : CursorModes.AdjustRight);
          break;
        case EditStates.clipAdjustAreaRightTrans:
        case EditStates.clipAdjustAreaRightTransWaitMove:
          CursorMode = CursorModes.AdjustFadeRight;
          break;
        case EditStates.clipAdjustFadeAreaLeft:
        case EditStates.clipAdjustFadeWaitForMoveLeft:
          CursorMode = CursorModes.AdjustFadeLeft;
          break;
        case EditStates.clipAdjustFadeAreaRight:
        case EditStates.clipAdjustFadeWaitForMoveRight:
          CursorMode = CursorModes.AdjustFadeRight;
          break;
        case EditStates.clipAdjustBothArea:
        case EditStates.clipAdjustBothWaitForMove:
          CursorMode = CursorModes.TrimAdjustBoth;
          break;
        case EditStates.clipAdjustAreaLeftTransMoving:
        case EditStates.clipAdjustAreaRightTransMoving:
        case EditStates.clipAdjustingLeft:
        case EditStates.clipAdjustingRight:
        case EditStates.clipAdjustFadeing:
        case EditStates.clipAdjustBothing:
          CursorMode = CursorModes.Adjusting;
          break;
        case EditStates.clipMoving:
          // A moving clip shows the tool's cursor, or the copy cursor while Ctrl is down.
          if (MyModel.TimelineEditTool == Braveren.TaltaNia.TimelineEditTools.Slide)
            CursorMode = CursorModes.MoveSlide;
          else if (MyModel.TimelineEditTool == Braveren.TaltaNia.TimelineEditTools.Slip)
            CursorMode = CursorModes.MoveSlip;
          else
            CursorMode = (MyModel.ControlMode ? CursorModes.MoveCopy : CursorModes.Move);
          break;
        case EditStates.clipMoveArea:
          if (MyModel.TimelineEditTool == Braveren.TaltaNia.TimelineEditTools.Slide)
            CursorMode = CursorModes.MoveSlide;
          else if (MyModel.TimelineEditTool == Braveren.TaltaNia.TimelineEditTools.Slip)
            CursorMode = CursorModes.MoveSlip;
          else
            CursorMode = CursorModes.None;
          break;
        case EditStates.clipWaitForRolling:
        case EditStates.clipRolling:
          CursorMode = CursorModes.MoveRolling;
          break;
        case EditStates.clipWaitForStretch:
        case EditStates.clipStretching:
          CursorMode = CursorModes.MoveStretch;
          break;
        case EditStates.transitionWaitMove:
        case EditStates.transitionMoving:
        case EditStates.leftTransitionWaitMove:
        case EditStates.leftTransitionMoving:
        case EditStates.rightTransitionWaitMove:
        case EditStates.rightTransitionMoving:
          CursorMode = CursorModes.TransitionMove;
          break;
        case EditStates.createMaskWaitMove:
        case EditStates.createMaskMoving:
          CursorMode = CursorModes.CreateMask;
          break;
        case EditStates.transitionWaitDragEdge:
          CursorMode = CursorModes.Adjusting;
          break;
        default:
          CursorMode = CursorModes.None;
          break;
      }
    }
    #endregion

    #region Keyboard Related Stuff

    /// <summary>
    /// Class handlers on every UIElement, registered with handledEventsToo, so key changes anywhere
    /// in the application reach every loaded timeline.
    /// </summary>
    static BasicTimelineControl()
    {
      EventManager.RegisterClassHandler(typeof(UIElement), UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnKeyboardKeyStateChanged), true);
      EventManager.RegisterClassHandler(typeof(UIElement), UIElement.PreviewKeyUpEvent, new KeyEventHandler(OnKeyboardKeyStateChanged), true);
    }

    // Rollup all keyboard events into this event handler.
    private static event Action<object, KeyEventArgs> KeyboardKeyStateChanged;
    /// <summary>
    /// Forwards each key event to the instances subscribed in OnLoaded.
    /// </summary>
    private static void OnKeyboardKeyStateChanged(object sender, KeyEventArgs e)
    {
      if (KeyboardKeyStateChanged != null)
        KeyboardKeyStateChanged(sender, e);
    }

    /// <summary>
    /// When alt,ctrl,shift change we pass the changes to BasicTimelineControl
    /// </summary>
    private void OnKeyStateChanged(object sender, System.Windows.Input.KeyEventArgs e)
    {
      // Prevent repeating alt keydowns
      if (e.Key == System.Windows.Input.Key.System && e.IsRepeat)
        return;

      ModifierKeys mods = Keyboard.Modifiers;

      // Insert is tracked both as a plain key and as a system key.
      if ((e.Key == Key.System && e.SystemKey == Key.Insert) ||
         (e.Key == Key.Insert))
        MyModel.KeyboardModeIns = e.IsDown;

      // Modifier flags are read from the keyboard's current state rather than from the event's
      // key.
      MyModel.KeyboardModeAlt = ((int)mods & (int)ModifierKeys.Alt) > 0;
      MyModel.KeyboardModeControl = ((int)mods & (int)ModifierKeys.Control) > 0;
      MyModel.KeyboardModeShift = ((int)mods & (int)ModifierKeys.Shift) > 0;

      /* Avalon doesn't seem to generate mouse move event when control is down
      * Check with the next release as this is a windows issue */
      if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
      {
        // A Ctrl change raises a synthetic MouseMove on this control, so the move handlers can
        // re-evaluate the state under the unmoved mouse.
        if (!e.IsRepeat)
        {
          MouseEventArgs newEvent = new MouseEventArgs(Mouse.PrimaryDevice, 0);
          newEvent.RoutedEvent = Mouse.MouseMoveEvent;
          RaiseEvent(newEvent);
        }
      }
    }

    /// <summary>
    /// Turns the model's open-media notification into a routed event for ancestors.
    /// </summary>
    public void OnOpenMediaClip(object sender, EventArgs e)
    {
      RaiseEvent(new RoutedEventArgs(BasicTimelineControl.TimelineOpenMideaClipEvent, this));
    }
    #endregion // Keyboard Related Stuff

    /// <summary>
    /// Moves the global refresh subscription from the old model to the new one and reapplies
    /// features and computed properties.
    /// </summary>
    protected override void OnSequenceModelChanged(DependencyPropertyChangedEventArgs e)
    {
      base.OnSequenceModelChanged(e);
      RefreshSequenceProperties();

      if (e.OldValue != null)
      {
        (e.OldValue as SequenceModel).GlobalRefreshEvent -= OnViewRefresh;
      }

      if (e.NewValue != null)
      {
        (e.NewValue as SequenceModel).GlobalRefreshEvent += OnViewRefresh;
      }
      UpdateFeatures();
    }

    /// <summary>
    /// The three computed track properties are announced so bindings re-read them.
    /// </summary>
    private void RefreshSequenceProperties()
    {
      OnPropertyChanged("AllTracksLocked");
      OnPropertyChanged("AllTracksAudioOffMonitoring");
      OnPropertyChanged("AllTracksVideoOffMonitoring");
    }

    /// <summary>
    /// Every view refresh updates cursor and tooltip; sequence-level changes also re-announce the
    /// computed track properties.
    /// </summary>
    private void OnViewRefresh(System.Collections.Generic.IList<Braveren.TaltaNia.ObjectChangedInfo> changeInfos, Braveren.RenroTia.Api.ViewChangeStates viewChangeState, bool bForceRefresh)
    {
      OnEditStateChanged();
      switch (viewChangeState)
      {
        case Braveren.RenroTia.Api.ViewChangeStates.vcsChanged:
        case Braveren.RenroTia.Api.ViewChangeStates.vcsSelection:
        case Braveren.RenroTia.Api.ViewChangeStates.vcsMarkInOut:
        case Braveren.RenroTia.Api.ViewChangeStates.vcsTimeChange:
          if (RefreshDetection.IsSequenceInChangedInfos(Sequence, changeInfos))
            RefreshSequenceProperties();
          break;
      }
    }

    #region Zoom
    /// <summary>
    /// RangeStartTime
    /// </summary>
    public double RangeStartTime
    {
      // Start of the sequence's active range, or 0 when there is no sequence or no active range.
      get
      {
        if (Sequence != null)
        {
          Braveren.TaltaNia.MTime inTime;
          Braveren.TaltaNia.MTime outTime;
          if (Sequence.GetActiveRange(out inTime, out outTime))
            return inTime;
          else
            return 0;
        }
        return 0;
      }
    }
    /// <summary>
    /// RangeEndTime
    /// </summary>
    public double RangeEndTime
    {
      // End of the sequence's active range, or 0 when there is no sequence or no active range.
      get
      {
        if (Sequence != null)
        {
          Braveren.TaltaNia.MTime inTime;
          Braveren.TaltaNia.MTime outTime;
          if (Sequence.GetActiveRange(out inTime, out outTime))
            return outTime;
          else
            return 0;
        }
        return 0;
      }
    }
    #endregion // Zoom

    #region scroller

    /// <summary>
    /// Sets AutoScroll from how far the mouse is inside a 50-pixel band at either side; example:
    /// width 1200, mouse at 1190, 60 s shown gives 40 / 50 * 0.5 = 0.4, and with a 200-pixel header
    /// a mouse at 210 gives -0.4.
    /// </summary>
    private void DoAutoScroll()
    {
      double mousePos = GetMousePoint(null, this).X;

      // One step is the visible span divided by 120.
      double scrollContext = VisibleTimespan / 120.0;
      // The left band starts after the header column and only scrolls back while the view is past
      // time 0.
      if (mousePos > ActualWidth - 50.0)
        AutoScroll = ((mousePos - (ActualWidth - 50.0)) / 50.0) * scrollContext;
      else if (mousePos < (50.0 + trackHeaderTree.ActualWidth) && VisibleStartTime > 0.0)
        AutoScroll = ((mousePos - (50.0 + trackHeaderTree.ActualWidth)) / 50.0) * scrollContext;
      else
        AutoScroll = 0.0;
    }

    /// <summary>
    /// Quick and Dirty to avoid problems when dragging mask clips over
    /// the scroll border
    /// </summary>
    protected bool IsAutoScrolling
    {
      get
      {
        // Any non-zero AutoScroll counts as auto-scrolling.
        return !(
          AutoScroll == 0.0
         );
      }
    }

    protected override void OnAutoScrollChanged()
    {
      // The model mirrors the flag.
      if (SequenceModel != null)
        (SequenceModel as TimelineModel).IsAutoScrolling = IsAutoScrolling;
    }

    #endregion scroller

    #region Time Transformation

    /// <summary>
    /// </summary>
    Point GetMousePoint(MouseEventArgs e, FrameworkElement visual)
    {
      // Null event arguments fall back to the live mouse position, which is why handlers without
      // an event can share these helpers.
      if (e == null)
        return MouseUtil.GetPosition(visual);
      else
        return e.GetPosition(visual);
    }

    /// <summary>
    /// Hit tests trackTree at the mouse and returns the hit visual when it is of the requested
    /// type, or its nearest ancestor of that type.
    /// </summary>
    private DependencyObject GetTrackControlUnderMouse(MouseEventArgs e, Type type)
    {
      Point ptMouse = GetMousePoint(e, trackTree);
      HitTestResult htr = VisualTreeHelper.HitTest(trackTree, ptMouse);
      if (htr == null)
        return null;

      if (type.IsAssignableFrom(htr.VisualHit.GetType()))
        return htr.VisualHit;

      return VisualTree.FindAssignableParent(htr.VisualHit, type) as DependencyObject;
    }

    /// <summary>
    /// Returns the ClipMaskIndex For the GenericClipMaskPanel you are mouse over.
    /// Otherwise, -1
    /// </summary>
    private int GetClipMaskIndex(MouseEventArgs e)
    {
      // Set the trackIndex
      GenericClipMaskPanel gcmPanel = (GenericClipMaskPanel)GetTrackControlUnderMouse(e, typeof(GenericClipMaskPanel));
      // Without a clip mask panel under the mouse the index is -1.
      if (gcmPanel == null)
      {
        return -1;
      }

      // The mask index comes from the panel's data context; another data context gives -1.
      ClipMaskStructure cMaskStruct = gcmPanel.DataContext as ClipMaskStructure;

      if (cMaskStruct == null)
      {
        return -1;
      }

      return cMaskStruct.MaskIndex;
    }

    /// <summary>
    /// Returns the n'th track under the mouse
    /// by casting HitTest elements.
    /// </summary>
    private bool GetTrackIndexUnderMouse(MouseEventArgs e, out uint trackIndex, out int clipMaskTrackIndex)
    {
      // Set the trackIndex
      clipMaskTrackIndex = -1;
      // Defaults returned on every failure: track 0 and clip mask -1.
      trackIndex = 0;
      // temporary fix for when sequence is null
      if (Sequence == null)
      {
        return false;
      }

      // All three hit tests use the same mouse point.
      BasicTrackControl clipTrack = (BasicTrackControl)GetTrackControlUnderMouse(e, typeof(BasicTrackControl));
      BasicClipMaskTrackControl clipMaskTrack = (BasicClipMaskTrackControl)GetTrackControlUnderMouse(e, typeof(BasicClipMaskTrackControl));
      GenericClipMaskPanel gcmPanel = (GenericClipMaskPanel)GetTrackControlUnderMouse(e, typeof(GenericClipMaskPanel));
      if (gcmPanel == null)
      {
        // Without a direct hit on a mask panel, a Border under the mouse is checked for a mask
        // panel among its parent Grid's children.
        Border border = (Border)GetTrackControlUnderMouse(e, typeof(Border));
        Grid gd = border == null ? null : border.Parent as Grid;
        if (gd != null)
        {
          gcmPanel = VisualTree.FindChild<GenericClipMaskPanel>(gd);
        }
      }

      if (gcmPanel != null)
      {
        clipMaskTrackIndex = gcmPanel.ClipMaskIndex;
      }
      // A regular track control wins over a clip mask track control.
      BasicControl trackControl = clipTrack != null ? (BasicControl)clipTrack : clipMaskTrack;
      if (trackControl != null)
      {
        // Indices beyond the sequence's track count are rejected.
        if (trackControl.TrackStructure.TrackIndex >= Sequence.GetTrackCount())
          return false;
        trackIndex = trackControl.TrackStructure.TrackIndex;
        return true;
      }

      Point ptMouse = GetMousePoint(e, trackTree);
      HitTestResult htr = VisualTreeHelper.HitTest(trackTree, ptMouse);
      if (htr == null)
        return false;

      // The trim arrows overlay also carries a track structure and serves as a last fallback.
      TrimArrowsControl trimControl = VisualTree.FindAssignableParent<TrimArrowsControl>(htr.VisualHit);
      if (trimControl != null)
      {
        if (trimControl.TrackStructure.TrackIndex >= Sequence.GetTrackCount())
          return false;
        trackIndex = trimControl.TrackStructure.TrackIndex;
        return true;
      }

      return false;
    }

    #endregion // Time Transformation

    /// <summary>
    /// </summary>
    private void DisableTrackHeaders()
    {
      // Hides the header tree and expander and collapses the scrubber's header column.
      trackHeaderTree.Visibility = System.Windows.Visibility.Collapsed;
      trackExpanderGrid.Visibility = System.Windows.Visibility.Collapsed;
      scrubberGrid.ColumnDefinitions[0].Width = new GridLength(0);
    }

    /// <summary>
    /// Applies the model's feature flags: HideTrackHeader hides the headers, and this method does
    /// not show them again; ruler drops follow their flag both ways.
    /// </summary>
    private void UpdateFeatures()
    {
      if (SequenceModel != null)
      {
        TimelineFeatures features = (SequenceModel as TimelineModel).Features;

        if ((features & TimelineFeatures.HideTrackHeader) != 0)
          DisableTrackHeaders();

        // Turn on/off droppable state?
        AllowDropOnRuler = (features & TimelineFeatures.AllowDropOnRuler) != 0;
      }
    }

    /// <summary>
    /// </summary>
    public GenericPanelRenderLogic RenderLogic
    {
      // This control always renders with full control logic.
      get { return GenericPanelRenderLogic.FullControl; }
    }

    private void OnKeyframesViewCloseClick(object sender, RoutedEventArgs e)
    {
      SequenceModel.HideViewkeyframes();
    }
    #region popup thumbnail in timeline playing position.
    /// <summary>
    /// Whether the thumbnail popup is visible; the checks below hide it whenever they fail.
    /// </summary>
    private bool _isPopupGridVis;

    /// <summary>
    /// Whether the Popup Thumbnail Panel is Visible.
    /// </summary>
    public bool IsPopupGridVis
    {
      get { return _isPopupGridVis; }
      set
      {
        if (_isPopupGridVis != value)
        {
          _isPopupGridVis = value;
          OnPropertyChanged("IsPopupGridVis");
        }
      }
    }

    /// <summary>
    /// Incremented on each refresh so the bound thumbnail reloads even when the other values did
    /// not change.
    /// </summary>
    private int _popupReloadTrigger = 0;
    /// <summary>
    /// It's passed to the OnTrigger of popup thumbnail control.
    /// </summary>
    public int PopupReloadTrigger
    {
      get { return _popupReloadTrigger; }
      set
      {
        if (_popupReloadTrigger != value)
        {
          _popupReloadTrigger = value;
          OnPropertyChanged("PopupReloadTrigger");
        }
      }
    }

    private uint _popupTrackIndex;
    /// <summary>
    /// The popup thumbnail is relative with which track index
    /// </summary>
    public uint PopupTrackIndex
    {
      get { return _popupTrackIndex; }
      set
      {
        if (_popupTrackIndex != value)
        {
          _popupTrackIndex = value;
          OnPropertyChanged("PopupTrackIndex");
        }
      }
    }

    private uint _popupClipIndex;
    /// <summary>
    /// The popup thumbnail is relative with which clip index
    /// </summary>
    public uint PopupClipIndex
    {
      get { return _popupClipIndex; }
      set
      {
        if (_popupClipIndex != value)
        {
          _popupClipIndex = value;
          OnPropertyChanged("PopupClipIndex");
        }
      }
    }

    private Braveren.TaltaNia.MTime _popupPosition;
    /// <summary>
    /// The popup thumbnail is relative with which timecode/position
    /// </summary>
    public Braveren.TaltaNia.MTime PopupPosition
    {
      get { return _popupPosition; }
      private set
      {
        if (_popupPosition != value)
        {
          _popupPosition = value;
          OnPropertyChanged("PopupPosition");
        }
      }
    }

    private IImageSource _popupSource;
    /// <summary>
    /// a INTERFACE pointer to the Image Source.
    /// </summary>
    public IImageSource PopupSource
    {
      get { return _popupSource; }
      private set
      {
        if (_popupSource != value)
        {
          _popupSource = value;
          OnPropertyChanged("PopupSource");
        }
      }
    }

    private Thickness _popupMargin = new Thickness(0, 0, 0, 0);
    /// <summary>
    /// The Thickness of the popup thumbnail view
    /// </summary>
    public Thickness PopupMargin
    {
      get { return _popupMargin; }
      set
      {
        if (_popupMargin != value)
        {
          _popupMargin = value;
          OnPropertyChanged("PopupMargin");
        }
      }
    }

    /// <summary>
    /// Refresh the popup thumbnail of the playhead to the playing position
    /// </summary>
    private void Refresh_PopupThumbnail()
    {
      // Hides the popup when the runtime turns floating thumbnails off; otherwise the index check
      // runs first because it sets the track and clip that the position check reads.
      IRuntime runtimeService = Braveren.AppFramework.PublicInterface.Get<IRuntime>();
      if (runtimeService != null && runtimeService.FloatingPreviewThumbnail == false)
      {
        IsPopupGridVis = false;
        return;
      }

      if (Check_PopupThumbnailTrackClipIndex() && Check_PopupThumbnailPosition())
      {
        Refresh_PopupThumbnailMargin();
        Refresh_PopupThumbnailSource();
        // Counter bump triggers the reload.
        PopupReloadTrigger++;
      }
    }

    private void Refresh_PopupThumbnailSource()
    {
      if (Sequence == null)
        return;

      PopupSource = Sequence.As<IImageSource>();
    }

    /// <summary>
    /// Places the popup above the track and left of the scrubber; example: scrubber at x 700,
    /// header 200, popup 160 wide gives 700 - 200 - 160 - 30 = 310, and negative values clamp to 0.
    /// </summary>
    private void Refresh_PopupThumbnailMargin()
    {
      TimelineModel rootModel = DataContext as TimelineModel;

      if (rootModel == null || SequenceModel == null)
        return;

      double popTop = rootModel.GetHeightByTrackIndex((int)_popupTrackIndex) - popupThumbnailGrid.ActualHeight;
      double popLeft = GetXFromTime(SequenceModel.ScrubberTime) - trackHeaderTree.ActualWidth - popupThumbnailGrid.ActualWidth - 30;

      // Thickness is a struct held in the field, so it is edited in place and the notification is
      // raised by hand.
      _popupMargin.Top = popTop < 0 ? 0 : popTop;
      _popupMargin.Left = popLeft < 0 ? 0 : popLeft;

      OnPropertyChanged("PopupMargin");
    }

    /// <summary>
    /// Shows the frame before the end of the chosen clip only when the next clip starts within one
    /// frame of it.
    /// </summary>
    private bool Check_PopupThumbnailPosition()
    {
      if (Sequence == null)
      {
        IsPopupGridVis = false;
        return false;
      }
      ITrack track = Sequence.GetTrack(_popupTrackIndex);
      if (track == null)
      {
        IsPopupGridVis = false;
        return false;
      }

      // Example with a 0.04 s frame: a clip from 10 to 14 s gives 13.96 s.
      Braveren.TaltaNia.MTime curClipEnd = track.GetRecIn(_popupClipIndex) + track.GetDuration(_popupClipIndex) - SequenceModel.VideoFormat.FrameLength;
      Braveren.TaltaNia.MTime nextClipBegin = track.GetRecIn(_popupClipIndex + 1);

      // Next clip at 14 s gives 0.04, not above one frame, so it shows; at 14.5 s the popup hides.
      if ((nextClipBegin - curClipEnd) > SequenceModel.VideoFormat.FrameLength)
      {
        IsPopupGridVis = false;
        return false;
      }

      PopupPosition = curClipEnd;

      return true;
    }

    /// <summary>
    /// Really, here is to determine the first selected clip and its correct trackindex and clipindex
    /// </summary>
    /// <returns></returns>
    private bool Check_PopupThumbnailTrackClipIndex()
    {
      // Finds the selected clip whose start is nearest to the scrubber and targets the clip before
      // it.
      if (Sequence == null || SequenceModel == null)
      {
        IsPopupGridVis = false;
        return false;
      }

      IsPopupGridVis = true;
      uint tracksCount = Sequence.GetTrackCount();
      double minRange = double.MaxValue;
      bool play3Enable = false;

      for (uint trackIdx = 0; trackIdx < tracksCount; trackIdx++)
      {
        ITrack track = Sequence.GetTrack(trackIdx);
        uint clipsCount = track.GetClipCount();

        for (uint i = 0; i < clipsCount; i++)
        {
          if (track.IsSelected(i))
          {
            // Distance between the clip start and the scrubber time.
            Braveren.TaltaNia.MTime res = (Braveren.TaltaNia.MTime)Math.Abs((double)(track.GetRecIn(i) - (Braveren.TaltaNia.MTime)SequenceModel.ScrubberTime));
            if (res < (Braveren.TaltaNia.MTime)minRange)
            {
              minRange = res;
              // A clip at index 0 has no previous clip, so a nearest match there disables the
              // popup even if an earlier candidate had set the indices.
              if (i > 0)
              {
                play3Enable = true;
                PopupTrackIndex = trackIdx;
                PopupClipIndex = i - 1;
              }
              else
              {
                play3Enable = false;
              }
            }
          }
        }
      }
      if (play3Enable)
        return true;

      IsPopupGridVis = false;
      return false;
    } // end checktrackclipidx
    #endregion popup thumbnail in timeline playing position.

    #region Duplicted implementations
    /// <summary>
    /// </summary>
    public System.Action<int> ZoomByWheelCallback { get; private set; }

    /// <summary>
    /// </summary>
    public System.Action<int, bool> ScrubByWheelCallback { get; private set; }

    /// <summary>
    /// </summary>
    private void DoZoomByWheel(int diff)
    {
      // Wheel zoom only applies inside the track area.
      if (IsMouseInTrackArea(null))
      {
        // Sequence.SequenceZoomOutPercent,
        // Sequence.SequenceZoomInPercent == 1.3, 0.7692307692307692
        double factor = (diff < 0) ? 1.3 : (1.0 / 1.3);
        Braveren.TaltaNia.MTime origin =
          (Braveren.TaltaNia.MTime)GetTimeFromX(MouseUtil.GetPosition(this).X);
        // The zoom origin must lie strictly inside the visible range.
        if ((origin > (Braveren.TaltaNia.MTime)VisibleStartTime) &&
            (origin < (Braveren.TaltaNia.MTime)VisibleEndTime))
        {
          // Suppressing zoom level persistance on mouse wheel
          // zoom as this was causing lost timeline zoom level
          // after project open/close
          MyModel.Zoom(factor, (Braveren.TaltaNia.MTime)origin, true);
        }
      }
    }

    /// <summary>
    /// </summary>
    private void DoScrubByWheel(int deltaSign, bool bForceFrameScrub)
    {
      // The step grows with the visible span: one frame up to 120, ten frames up to 300, 1 up to
      // 1200 and 10 beyond; a forced frame scrub always steps one frame.
      double frameScrubThreshold = MyModel.FrameLength;

      if (!bForceFrameScrub)
      {
        if (VisibleTimespan > 120 && VisibleTimespan <= 300)
          frameScrubThreshold = 10 * MyModel.FrameLength;
        else if (VisibleTimespan > 300 && VisibleTimespan <= 1200)
          frameScrubThreshold = 1;
        else if (VisibleTimespan > 1200)
          frameScrubThreshold = 10;
      }

      // A negative wheel delta moves forward, a positive one backward.
      MyModel.Scrub((Braveren.TaltaNia.MTime)(deltaSign < 0 ? frameScrubThreshold : -frameScrubThreshold));
    }

    #endregion // Duplicated implementations

    /// <summary>
    /// Suppressed while the left button is held; over a clip that has no clip render element under
    /// the mouse, it opens a clip context menu view, with a Mask hint for effect sources.
    /// </summary>
    protected override void OnContextMenuOpening(ContextMenuEventArgs e)
    {
      if (Mouse.LeftButton == MouseButtonState.Pressed)
      {
        e.Handled = true;
      }

      if (!IsMouseInTrackArea(null))
        return;

      IBasicClipRenderInfo clController = e.OriginalSource is DependencyObject ? VisualTree.FindAssignableParent(e.OriginalSource as DependencyObject, typeof(IBasicClipRenderInfo)) as IBasicClipRenderInfo : null;

      uint clipTrackIndex;
      int clipMaskTrackIndex;
      // When the source is inside a clip render element, or no track is under the mouse, the
      // default menu handling runs.
      if (clController == null && GetTrackIndexUnderMouse(null, out clipTrackIndex, out clipMaskTrackIndex))
      {
        uint clipIndex;
        if (GetClipIndexUnderMouse(null, out clipIndex, clipTrackIndex))
        {
          // The clip menu model is built on the timeline clip at the mouse.
          ISequenceClipModel model = new TimelineClipModel((SequenceModel)MyModel, clipTrackIndex, clipIndex);
          IModel clipContextMenuModel = new ClipContextMenuModel(model);

          IEffectSource clip = model.BaseClip == null ? null : model.BaseClip.As<IEffectSource>();

          string viewHint = clip != null ? "Mask" : string.Empty;

          BaseContextMenuView view = ModelViewManager.GetView(clipContextMenuModel, new MvViewHint(MvExpertLevel.Expert, viewHint)) as BaseContextMenuView;
          if (view != null)
          {
            view.PrepareOpen();
            view.MenuElement.IsOpen = true;
            e.Handled = true;
          }
          else
          {
            // Without a registered view the default menu handling runs.
            base.OnContextMenuOpening(e);
          }

        }
        else
        {
          base.OnContextMenuOpening(e);
        }
      }
      else
      {
        base.OnContextMenuOpening(e);
      }
    }

    private void MarkInOut_SetMarkInOut(double arg1, double arg2, bool arg3)
    {
      // Forwards mark in and out to the root timeline model when one is the layout root's data
      // context.
      if (LayoutRoot.DataContext != null && LayoutRoot.DataContext is TimelineModel)
      {
        (LayoutRoot.DataContext as TimelineModel).SetMarkInOut(arg1, arg2, arg3);
      }
    }

    /// <summary>
    /// True when the clip at the press time has an in-transition that is either not import-set or,
    /// when import-set, starts within a frame of the previous clip's end.
    /// </summary>
    private bool IsTransInLinked(ITrack track)
    {
      if (track != null)
      {
        if (Sequence != null)
        {
          uint leftClipIndex;
          uint rightClipIndex;
          Sequence.GetRange(Sequence.GetTrackIndex(track), (MTime)_editStateMachine.MouseDownTime, (MTime)_editStateMachine.MouseDownTime, out leftClipIndex, out rightClipIndex);
          double leftTransitionLength = 0;
          double leftTransitionDuration = 0;
          double leftTransitionStart = 0;
          bool leftTransitionImportSetting = false;
          if (track.GetClipTransitionIn(leftClipIndex, ref leftTransitionLength, ref leftTransitionDuration, ref leftTransitionStart, ref leftTransitionImportSetting))
          {
            if (leftTransitionImportSetting)
            {
              if (leftClipIndex > 0)
              {
                var leftTime = track.GetClipTime((uint)leftClipIndex, 0);
                var rightTime = track.GetClipTime((uint)leftClipIndex - 1, 1);
                // Example with a 0.04 s frame: previous clip ends at 9.98 s and this one starts at
                // 10 s gives 0.02, so it is linked.
                if ((leftTime - rightTime) < MyModel.FrameLength)
                {
                  return true;
                }
              }
            }
            else
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    /// <summary>
    /// Mirror of IsTransInLinked for the out-transition and the following clip.
    /// </summary>
    private bool IsTransOutLinked(ITrack track)
    {
      if (track != null)
      {
        if (Sequence != null)
        {
          uint leftClipIndex;
          uint rightClipIndex;
          Sequence.GetRange(Sequence.GetTrackIndex(track), (MTime)_editStateMachine.MouseDownTime, (MTime)_editStateMachine.MouseDownTime, out leftClipIndex, out rightClipIndex);
          double leftTransitionLength = 0;
          double leftTransitionDuration = 0;
          double leftTransitionStart = 0;
          bool leftTransitionImportSetting = false;
          if (track.GetClipTransitionOut(leftClipIndex, ref leftTransitionLength, ref leftTransitionDuration, ref leftTransitionStart, ref leftTransitionImportSetting))
          {
            if (leftTransitionImportSetting)
            {
              // The following clip must exist for the import-set case to count.
              if (leftClipIndex + 1 < track.GetClipCount())
              {
                var leftTime = track.GetClipTime((uint)leftClipIndex, 1);
                var rightTime = track.GetClipTime((uint)leftClipIndex + 1, 0);
                if ((rightTime - leftTime) < MyModel.FrameLength)
                {
                  return true;
                }
              }
            }
            else
            {
              return true;
            }
          }
        }
      }
      return false;
    }

    private void ResetSequenceLevelKnobButtonClick(object sender, RoutedEventArgs e)
    {
      // Runs the reset command only when the model provides one.
      if (MyModel.ResetVolumeCommand != null)
      {
        MyModel.ResetVolumeCommand.Execute(null);
      }
    }

  }
  public partial class BasicTimelineControl : BasicSelectionControl, IBasicControlInfo
  {
    #region States
    private const int DRAGOVERINSERTTRACKDELAYCOUNTER = 8;
    /// <summary>
    /// Pixel distance in any direction a press must move before it counts as a drag.
    /// </summary>
    private const double CLIPCOPY_MOVEPIXEL = 5;
    /// <summary>
    /// Upper pixel bound for a clip's edge zone outside trim mode.
    /// </summary>
    private const double ADJUST_DISTANCEPIXELS_MAX = 15;
    /// <summary>
    /// Minimum clip width in pixels outside trim mode for an inner move zone to exist.
    /// </summary>
    private const double ADJUST_DISTANCEPIXELS_MIN = 2;
    /// <summary>
    /// Upper pixel bound for the edge zone next to a clip in a gap.
    /// </summary>
    private const double ADJUST_DISTANCEPIXELSGAP_MAX = 15;
    /// <summary>
    /// Upper pixel bound for a clip's edge zone in trim mode.
    /// </summary>
    private const double ADJUST_TRIMMODE_DISTANCEPIXELS_MAX = 200;
    /// <summary>
    /// Minimum clip width in pixels for an inner move zone in trim mode.
    /// </summary>
    private const double ADJUST_TRIMMODE_DISTANCEPIXELS_MIN = 20;
    private const double ADJUSTBOTH_DISTANCEPIXELS_LEFT = 4;
    private const double ADJUSTBOTH_DISTANCEPIXELS_RIGHT = 4;
    private const bool TRIMBOTH = false;

    #endregion // States

    /// <summary>
    /// Each gesture runs from an area state on hover, through a WaitMove state after the press, to
    /// a moving state once dragged; off and selectionRect are idle, and openClipEditor waits for a
    /// double-click release.
    /// </summary>
    public enum EditStates
    {
      // Trim modes
      off,
      trimPointEmptyTrack,
      trimPointFade,
      trimMovingRec,
      trimMovingFade,
      // standard modes
      clipAdjustAreaLeftTrans,
      clipAdjustAreaLeftTransWaitMove,
      clipAdjustAreaLeftTransMoving,
      clipAdjustAreaRightTrans,
      clipAdjustAreaRightTransWaitMove,
      clipAdjustAreaRightTransMoving,
      clipAdjustAreaLeft,
      clipAdjustAreaRight,
      clipAdjustWaitForMoveLeft,
      clipAdjustWaitForMoveRight,
      clipAdjustingLeft,
      clipAdjustingRight,
      clipAdjustFadeAreaLeft,
      clipAdjustFadeAreaRight,
      clipAdjustFadeWaitForMoveLeft,
      clipAdjustFadeWaitForMoveRight,
      clipAdjustFadeing,
      clipAdjustBothArea,
      clipAdjustBothWaitForMove,
      clipAdjustBothing,
      clipMoveArea,
      clipMoveWaitForMove,
      clipMoving,
      clipMovingCancel,
      selectionClearArea,
      selectionRect,
      selectionRectSelecting,
      transitionWaitDragEdge,
      transitionWaitMove,
      transitionMoving,
      leftTransitionWaitMove,
      leftTransitionMoving,
      rightTransitionWaitMove,
      rightTransitionMoving,
      createMaskWaitMove,
      createMaskMoving,
      openClipEditor,
      clipWaitForRolling,
      clipRolling,
      clipWaitForStretch,
      clipStretching,
    }
  }
}
