/*
 * Presents the storyline model found in the DataContext as a templated WPF control built from an
 * items panel and a scroll viewer, and keeps the model and the scroll position in step in both
 * directions. Scrolling recomputes the visible clip indices and times, while external writes to
 * those same properties become a requested horizontal offset that scrolls the viewer. Drag and
 * drop is routed through a DropManager and a DragManager: hovering asks the model to preview a
 * drop with Condition, dropping commits it with Do, and leaving or cancelling reverts it with
 * Undo. Cut, copy and paste from a focus-activated ClipboardManager become model edit actions. Key
 * state from a static, application-wide key handler is mirrored into the model's keyboard mode
 * flags while the control is loaded. Most members use the template parts and the model without
 * null checks, so the template must be applied and the DataContext set before they run.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;
using Braveren.AppFramework.WPF;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents 
{
	/// <summary>
	/// Implementation of a <see cref="T:System.Windows.Controls.UserControl"/> for the storyline control. 
	/// </summary>
	internal class StorylineListBox : UserControl, IModelChangeTrackerTarget<StorylineListBox>
	{
		/// <summary>
		/// Margin kept clear inside the control's edges; a pointer within 5 units of any edge
		/// counts as outside the drag area in IsInsideDragArea.
		/// </summary>
		private const double INTERNAL_DROPAREA_PADDING = 5.0;
	
		/// <summary>
		/// Set from the template in OnApplyTemplate; while null, the viewport falls back to the
		/// control's own size and both offsets read as 0.
		/// </summary>
		private ScrollViewer _scrollOwner;
		/// <summary>
		/// Template part that maps between points, times and clip indices; it is dereferenced
		/// without null checks throughout.
		/// </summary>
		private IStorylinePanel _panel;
		/// <summary>
		/// Guards OnLoaded so a repeated Loaded event does not subscribe to the static events
		/// twice.
		/// </summary>
		private bool _isLoaded;
		/// <summary>
		/// Scaled size of the drag feedback. CreateDropZoneInfo uses its width to find the
		/// feedback's front and back edges; it is reset to zero after a drop.
		/// </summary>
		private Size _dragFeedbackSize;
		/// <summary>
		/// True while an override created by CheckCreateDragFeedbackOverride is installed, so it is
		/// built only once per drag rather than on every DragOver.
		/// </summary>
		private bool _bOverrideDefaultDragFeedback;
		/// <summary>
		/// DragManager's override from before this control replaced it; cleared by
		/// CheckRemoveDragFeedbackOverride.
		/// </summary>
		private UIElement _initialDragFeedbackOverride;
		/// <summary>
		/// Offset that belonged to the saved override; null when nothing is saved.
		/// </summary>
		private Point? _initialDragFeedbackOverrideOffset;

		// ChangeTracker
		private readonly ModelChangeTracker<StorylineListBox> _storylineModelTracker;
		/// <summary>
		/// Points to StorylineCanDrag and is exposed through CanDragCallback, so other code can ask
		/// whether a drag may start at the current mouse position.
		/// </summary>
		private readonly Func<bool>					_canDragCallback;

		// Dragging
		private readonly DropManager _dropManager;
		/// <summary>
		/// Handles drags that start on this control, while _dropManager handles drags that arrive
		/// on it.
		/// </summary>
		private readonly DragManager _dragManager;

		// Clipboard
		private readonly ClipboardManager _clipboardManager;

		/// <summary>
		/// Identifies the <see cref="P:DragFeedbackOpacity"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DragFeedbackOpacityProperty = DependencyProperty.Register("DragFeedbackOpacity", typeof(double), typeof(StorylineListBox), new PropertyMetadata(0.7));

		/// <summary>
		/// Identifies the <see cref="P:DragFeedbackScaleRatio"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty DragFeedbackScaleRatioProperty = DependencyProperty.Register("DragFeedbackScaleRatio", typeof(double), typeof(StorylineListBox), new PropertyMetadata(0.6666666666666666));

		/// <summary>
		/// Identifies the <see cref="P:InsertionIndicatorOffset"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty InsertionIndicatorOffsetProperty = DependencyProperty.Register("InsertionIndicatorOffset", typeof(double), typeof(StorylineListBox));
		
		/// <summary>
		/// Identifies the <see cref="P:ScrubberOffset"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ScrubberOffsetOffsetProperty = DependencyProperty.Register("ScrubberOffset", typeof(double), typeof(StorylineListBox));

		/// <summary>
		/// Identifies the <see cref="P:IsScrolling"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty IsScrollingProperty = DependencyProperty.Register("IsScrolling", typeof(bool), typeof(StorylineListBox));

		/// <summary>
		/// Identifies the <see cref="P:VisibleStartIndex"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleStartIndexProperty = DependencyProperty.Register("VisibleStartIndex", typeof(uint), typeof(StorylineListBox), new PropertyMetadata(OnVisibleStartIndexChanged));

		/// <summary>
		/// Identifies the <see cref="P:VisibleEndIndex"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleEndIndexProperty = DependencyProperty.Register("VisibleEndIndex", typeof(uint), typeof(StorylineListBox), new PropertyMetadata(OnVisibleEndIndexChanged));

		/// <summary>
		/// Identifies the <see cref="P:VisibleCenterIndex"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleCenterIndexProperty = DependencyProperty.Register("VisibleCenterIndex", typeof(uint), typeof(StorylineListBox), new PropertyMetadata(OnVisibleCenterIndexChanged));

		/// <summary>
		/// Identifies the <see cref="P:VisibleStartTime"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleStartTimeProperty = DependencyProperty.Register("VisibleStartTime", typeof(MTime), typeof(StorylineListBox), new PropertyMetadata(OnVisibleStartTimeChanged));

		/// <summary>
		/// Identifies the <see cref="P:VisibleEndTime"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty VisibleEndTimeProperty = DependencyProperty.Register("VisibleEndTime", typeof(MTime), typeof(StorylineListBox), new PropertyMetadata(OnVisibleEndTimeChanged));

		/// <summary>
		/// Identifies the <see cref="P:RequestScrollToOffsetProperty"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty RequestScrollToOffsetProperty = DependencyProperty.Register("RequestScrollToOffset", typeof(double), typeof(StorylineListBox), new PropertyMetadata(Double.NaN, OnRequestScrollToOffsetChanged));

		/// <summary>
		/// Flag to prevent unnecessary infinite loop c.f. OnVisibleStartIndexChanged and OnScrollChanged
		/// </summary>
		private bool IsExternalScrollingDisabled = false;

		/// <summary>
		/// KeyboardKeyStateChanged event.
		/// </summary>
		private static event Action<object, KeyEventArgs> KeyboardKeyStateChanged;

		
		/// <summary>
		/// Runs once per type. The class handlers are registered on UIElement with handledEventsToo
		/// set to true, so every PreviewKeyDown and PreviewKeyUp in the application reaches
		/// OnKeyboardKeyStateChanged, including events already marked handled.
		/// </summary>
		static StorylineListBox()
		{
			// Register EventManager event handler
			EventManager.RegisterClassHandler(typeof(UIElement), UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnKeyboardKeyStateChanged), true);
			// Key up must be forwarded as well as key down, or the mirrored modifier and Insert
			// flags would stay set after release.
			EventManager.RegisterClassHandler(typeof(UIElement), UIElement.PreviewKeyUpEvent, new KeyEventHandler(OnKeyboardKeyStateChanged), true);

			ModelChangeTracker<StorylineListBox>.Init();
		}
		

		/// <overloads>
		/// <para>
		/// Braveren.RenroTia.EditorComponents.<b>StorylineListBox</b>: Implementation of a UserControl for the storyline control.
		/// </para>
		/// <para>
		/// Braveren.RenroTia.EditorComponents.<b>StorylineListBox</b>: Creates new instance. 
		/// </para>
		/// </overloads>
		/// <summary>
		/// Creates a new instance.
		/// </summary>
		public StorylineListBox()
		{
			// Loaded and Unloaded control the subscriptions to static events; those subscriptions
			// would otherwise keep instances reachable.
			Loaded += OnLoaded;
			Unloaded += OnUnloaded;

			// The tracker reports property changes of the storyline model to
			// OnStorylineModelPropertyChanged.
			_storylineModelTracker = new ModelChangeTracker<StorylineListBox>(this, OnStorylineModelPropertyChanged);
			_canDragCallback = StorylineCanDrag;
			_dragFeedbackSize = new Size(0.0, 0.0);
			_bOverrideDefaultDragFeedback = false;
			_initialDragFeedbackOverrideOffset = null;


			// Set up drag and drop management
			_dropManager = new DropManager(this);
			// The control draws no drop feedback of its own; feedback comes from the drag feedback
			// override and the model's Condition preview.
			_dropManager.IsShowingDropFeedback = false;
			_dropManager.AllowDropFlags = DropFlags.DropMedia | 
				DropFlags.DropBins | DropFlags.Drop3DTemplate | 
				DropFlags.DropMgtElementsAndBins | DropFlags.DropDataObject |
				DropFlags.DropSelectionSets;
			// The first check and every repeated check during the same drag use one handler, so
			// acceptance is re-evaluated as the pointer moves.
			_dropManager.CanDrop += OnStorylineCanDrop;
			_dropManager.CanDropRepeated += OnStorylineCanDrop;
			_dropManager.DragLeave += OnStorylineDragLeave;
			_dropManager.DragOver += OnStorylineDragOver;
			_dropManager.Dropped += OnStorylineDropped;

			// The drag pipeline is: CanDrag decides whether dragging may begin, then BeginDrag
			// supplies feedback, effects and the data object.
			_dragManager = new DragManager(this);
			_dragManager.CanDrag += OnStorylineCanDrag;
			_dragManager.BeginDrag += OnStorylineBeginDrag;


			// Clipboard
			_clipboardManager = new ClipboardManager(this, ClipboardManager.Activation.WhenFocused);
			// Activation.WhenFocused means that clipboard commands apply only while this control
			// has focus; Activated refreshes what can be done.
			_clipboardManager.Activated += OnClipboardManagerActivated;
			_clipboardManager.Copy += OnCopy;
			_clipboardManager.Paste += OnPaste;
			_clipboardManager.Cut += OnCut;
		}

		#region --- Public Properties ---

		/// <summary>
		/// Gets or sets the opacity of the drag feedback.
		/// </summary>
		/// <value>The default value is 0.7. The opacity value must range from 0.0 (completely transparent) to 1.0 (completely opaque).</value>
		public double DragFeedbackOpacity
		{
			get { return (double)GetValue(DragFeedbackOpacityProperty); }
			set { SetValue(DragFeedbackOpacityProperty, value); }
		}

		/// <summary>
		/// Gets or sets the scale ratio of the drag feedback.
		/// </summary>
		/// <value>The default value is 0.666..</value>
		public double DragFeedbackScaleRatio
		{
			get { return (double)GetValue(DragFeedbackScaleRatioProperty); }
			set { SetValue(DragFeedbackScaleRatioProperty, value); }
		}
		
		/// <summary>
		/// Gets the horizontal offset of the insertion marker relative to the <see cref="P:StorylineListBox"/>.
		/// </summary>
		public double InsertionIndicatorOffset
		{
			get { return (double)GetValue(InsertionIndicatorOffsetProperty); }
			// Written in ArrangeOverride on every arrange pass.
			private set { SetValue(InsertionIndicatorOffsetProperty, value); }
		}
		
		/// <summary>
		/// Gets the horizontal offset of the scrubber marker relative to the <see cref="P:StorylineListBox"/>.
		/// </summary>
		public double ScrubberOffset
		{
			get { return (double)GetValue(ScrubberOffsetOffsetProperty); }
			// Recomputed in ArrangeOverride and whenever the model reports a ScrubberTime change.
			private set { SetValue(ScrubberOffsetOffsetProperty, value); }
		}

		/// <summary>
		/// Gets indicates whether the storyline list box is currently scrolling.
		/// </summary>
		public bool IsScrolling
		{
			get { return (bool)GetValue(IsScrollingProperty); }
			private set { SetValue(IsScrollingProperty, value); }
		}

		/// <summary>
		/// Set by UpdateVisibleRange after scrolling; a write from outside, while not scrolling,
		/// scrolls the viewer to that clip.
		/// </summary>
		public uint VisibleStartIndex
		{
			get { return (uint)GetValue(VisibleStartIndexProperty); }
			set { SetValue(VisibleStartIndexProperty, value); }
		}
		/// <summary>
		/// Converts the clip index to its start time and then to a pixel offset, and requests a
		/// scroll to it. IsExternalScrollingDisabled suppresses this while OnScrollChanged is
		/// updating, so scroll-driven updates do not ask for another scroll.
		/// </summary>
		private static void OnVisibleStartIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			StorylineListBox listbox = d as StorylineListBox;
			if (listbox != null && !listbox.IsExternalScrollingDisabled)
			{
				MTime time = listbox.StorylineModel.GetStart(listbox.VisibleStartIndex);
				listbox.RequestScrollToOffset = listbox.TranslateTime(time);
			}
		}

		public uint VisibleEndIndex
		{
			get { return (uint)GetValue(VisibleEndIndexProperty); }
			set { SetValue(VisibleEndIndexProperty, value); }
		}
		private static void OnVisibleEndIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			StorylineListBox listbox = d as StorylineListBox;
			if (listbox != null && !listbox.IsExternalScrollingDisabled && listbox.StorylineModel.ClipsCount > 0)
			{
				// The end time is start plus duration; subtracting the viewport width aligns the
				// clip's end with the right edge of the viewport. If that end translates to 1200
				// and the viewport is 400 wide, the requested offset is 800.
				MTime time = listbox.StorylineModel.GetStart(listbox.VisibleEndIndex) + listbox.StorylineModel.GetDuration(listbox.VisibleEndIndex);
				listbox.RequestScrollToOffset = listbox.TranslateTime(time) - listbox.ViewportWidth;
			}
		}

		public uint VisibleCenterIndex
		{
			get { return (uint)GetValue(VisibleCenterIndexProperty); }
			set { SetValue(VisibleCenterIndexProperty, value); }
		}
		private static void OnVisibleCenterIndexChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			StorylineListBox listbox = d as StorylineListBox;
			if (listbox != null && !listbox.IsExternalScrollingDisabled && listbox.StorylineModel.ClipsCount > 0)
			{
				// Aims at the clip's midpoint minus half the viewport, which centres the clip. If
				// the midpoint translates to 1100 and the viewport is 400 wide, the requested
				// offset is 900.
				MTime time = listbox.StorylineModel.GetStart(listbox.VisibleCenterIndex) + listbox.StorylineModel.GetDuration(listbox.VisibleCenterIndex) / 2;
				listbox.RequestScrollToOffset = listbox.TranslateTime(time) - listbox.ViewportWidth / 2;
			}
		}

		public MTime VisibleStartTime
		{
			get { return (MTime)GetValue(VisibleStartTimeProperty); }
			set { SetValue(VisibleStartTimeProperty, value); }
		}
		private static void OnVisibleStartTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			StorylineListBox listbox = d as StorylineListBox;
			if (listbox != null && !listbox.IsExternalScrollingDisabled)
			{
				// Puts the given time at the left edge of the viewport.
				listbox.RequestScrollToOffset = listbox.TranslateTime(listbox.VisibleStartTime);
			}
		}

		public MTime VisibleEndTime
		{
			get { return (MTime)GetValue(VisibleEndTimeProperty); }
			set { SetValue(VisibleEndTimeProperty, value); }
		}
		private static void OnVisibleEndTimeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			StorylineListBox listbox = d as StorylineListBox;
			if (listbox != null && !listbox.IsExternalScrollingDisabled)
			{
				// Puts the given time at the right edge of the viewport.
				listbox.RequestScrollToOffset = listbox.TranslateTime(listbox.VisibleEndTime) - listbox.ViewportWidth;
			}
		}

		/// <summary>
		/// Defaults to NaN, which means no request. WPF calls the change callback only when the
		/// value changes, so requesting the same offset twice in a row scrolls only once.
		/// </summary>
		public double RequestScrollToOffset
		{
			get { return (double)GetValue(RequestScrollToOffsetProperty); }
			private set { SetValue(RequestScrollToOffsetProperty, value); }
		}
		/// <summary>
		/// Ignores NaN and forwards any other offset to the scroll viewer.
		/// </summary>
		private static void OnRequestScrollToOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			StorylineListBox listbox = d as StorylineListBox;
			if (!Double.IsNaN(listbox.RequestScrollToOffset))
				listbox.RequestScrollToHorizontalOffset(listbox.RequestScrollToOffset);
		}
		/// <summary>
		/// Does nothing until the template has supplied a scroll viewer.
		/// </summary>
		private void RequestScrollToHorizontalOffset(double offset)
		{
			if (_scrollOwner != null)
				_scrollOwner.ScrollToHorizontalOffset(offset);
		}

		/// <summary>
		/// Inclusive count, e.g. start 3 and end 7 give 5. It relies on VisibleEndIndex not being
		/// below VisibleStartIndex, because uint subtraction would wrap.
		/// </summary>
		private uint VisibleClipsCount 
		{
			get { return VisibleEndIndex - VisibleStartIndex + 1; }
		}

		/// <summary>
		/// Falls back to ActualWidth before the template supplies a scroll viewer, as
		/// ViewportHeight falls back to ActualHeight.
		/// </summary>
		private double ViewportWidth
		{
			get { return _scrollOwner == null ? ActualWidth : _scrollOwner.ViewportWidth; }
		}

		private double ViewportHeight
		{
			get { return _scrollOwner == null ? ActualHeight : _scrollOwner.ViewportHeight; }
		}

		private double HorizontalOffset
		{
			get { return _scrollOwner == null ? 0.0 : _scrollOwner.HorizontalOffset; }
		}

		private double VerticalOffset
		{
			get { return _scrollOwner == null ? 0.0 : _scrollOwner.VerticalOffset; }
		}

		/// <summary>
		/// Exposes StorylineCanDrag so other code can query drag availability without raising a
		/// DragManager event.
		/// </summary>
		public Func<bool> CanDragCallback
		{
			get { return _canDragCallback; }
		}
		#endregion

		#region --- IModelChangeTrackerTarget<StorylineListBox> Members ---

		/// <summary>
		/// Satisfies IModelChangeTrackerTarget by returning the tracker created in the constructor.
		/// </summary>
		public ModelChangeTracker<StorylineListBox> ChangeTracker
		{
			get { return _storylineModelTracker; }
		}
		#endregion


		/// <summary>
		/// The panel is looked up first because the scroll viewer branch hands it the viewer as
		/// ScrollOwner. Subscribing to ScrollChanged here is what drives UpdateVisibleRange.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			_panel = Template.FindName("PART_ItemsPanel", this) as IStorylinePanel;

			// Search for ScrollViewer 
			_scrollOwner = Template.FindName("PART_ScrollViewer", this) as ScrollViewer;
			if (_scrollOwner != null)
			{
				_panel.ScrollOwner = _scrollOwner;
				_scrollOwner.ScrollChanged += OnScrollChanged;
			}
		}

		#region --- Private Methods ---

		/// <summary>
		/// Null whenever the DataContext is not an IStorylineModelInternal; most callers
		/// dereference it directly.
		/// </summary>
		protected IStorylineModelInternal StorylineModel
		{
			get { return DataContext as IStorylineModelInternal; }
		}

		/// <summary>
		/// On entering logical drag mode with the left button held, the clip under the mouse is
		/// selected alone unless it is already selected; UInt32.MaxValue from TranslatePoint means
		/// no clip is under the point. A ScrubberTime change moves the scrubber marker straight
		/// away.
		/// </summary>
		private void OnStorylineModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case "IsLogicalDragMode":
					if (StorylineModel.IsLogicalDragMode && Mouse.LeftButton == MouseButtonState.Pressed)
					{
						UInt32 index = _panel.TranslatePoint(GetPanelMousePosition());
						if (index != UInt32.MaxValue && !StorylineModel.IsSelected(index))
						{
							StorylineModel.DoEditAction(EditActions.StorylineSelectionSet, EditActionType.Do, new EditActionStorylineSelectionSetParameter(index, index, index, SelectionType.Replace));
						}
					}
					break;
				case "ScrubberTime":
					ScrubberOffset = _panel.TranslateTime(StorylineModel.ScrubberTime, this);
					break;
			}
		}

		/// <summary>
		/// Recomputes both marker offsets on every arrange, so they follow zoom and layout changes;
		/// OnScrollChanged invalidates arrange when the extent width changes.
		/// </summary>
		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			ScrubberOffset = _panel.TranslateTime(StorylineModel.ScrubberTime, this);

			// Calculate the horizontal offset of the insertion marker
			InsertionIndicatorOffset = _panel.TranslateTime(StorylineModel.GetStart(StorylineModel.InsertStorylineIndex), this);

			return base.ArrangeOverride(arrangeBounds);
		}

		/// <summary>
		/// Translates the viewport's left and right edges into panel indices, then clamps them.
		/// </summary>
		private void UpdateVisibleRange()
		{
			// Determine start and end index of visible clips
			VisibleStartIndex = _panel.TranslatePoint(new Point(HorizontalOffset, 0.0));
			VisibleEndIndex = _panel.TranslatePoint(new Point(HorizontalOffset + ViewportWidth, 0.0));

			// The right edge may lie past the last clip, and the clamp handles that case.
			ConstraintVisibleRange();
		}

		/// <summary>
		/// Clamps the end index to the last clip; an index past the end, including UInt32.MaxValue,
		/// becomes ClipsCount - 1, e.g. 9 with 10 clips. The centre is the end minus half the
		/// count: start 2 and end 6 give a count of 5 and a centre of 6 - 2 = 4.
		/// </summary>
		private void ConstraintVisibleRange()
		{
			if (VisibleEndIndex > StorylineModel.ClipsCount - 1)
				VisibleEndIndex = StorylineModel.ClipsCount - 1;

			VisibleCenterIndex = VisibleEndIndex - VisibleClipsCount / 2;

			// The visible times span from the start of the first visible clip to the end of the
			// last visible clip. GetStart and GetDuration take an index, so at least one clip is needed.
			if (StorylineModel.ClipsCount > 0)
			{
				VisibleStartTime = StorylineModel.GetStart(VisibleStartIndex);
				VisibleEndTime = StorylineModel.GetStart(VisibleEndIndex) + StorylineModel.GetDuration(VisibleEndIndex);
			}
		}


		/// <summary>
		/// When the extent width changes without horizontal movement (e.g. on zoom), the offset is
		/// rescaled so the same relative position stays in view. An extent growing from 1000 to
		/// 2000 (a change of 1000) moves an offset of 300 to 2000 / 1000 * 300 = 600. Requiring
		/// ExtentWidth &gt; ExtentWidthChange keeps the old extent positive, so the division is by
		/// a positive number.
		/// </summary>
		private void OnScrollChanged(object sender, ScrollChangedEventArgs e)
		{
			if (e.ExtentWidthChange != 0.0)
			{
				if (e.HorizontalChange == 0.0 && e.ExtentWidth > 0.0 && e.ExtentWidth > e.ExtentWidthChange)
				{
					double offset = e.ExtentWidth / (e.ExtentWidth - e.ExtentWidthChange) * e.HorizontalOffset;
					// Uses the hard variant where the viewer supports it, so the correction jumps
					// instead of going through ordinary scrolling.
					ScrollToHorizontalOffset(offset, true);
				}

				InvalidateArrange();
			}

			// The flag is raised around UpdateVisibleRange so the visible index and time callbacks
			// do not request a scroll that originated from scrolling.
			IsExternalScrollingDisabled = true;
			UpdateVisibleRange();
			IsExternalScrollingDisabled = false;
		}

		/// <summary>
		/// Subscribes to the static keyboard event and to DragManager.QueryContinueDrag only once
		/// per load.
		/// </summary>
		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			if (_isLoaded)
				return;

			KeyboardKeyStateChanged += OnKeyStateChanged;
			DragManager.QueryContinueDrag += OnDragManagerQueryContinueDrag;

			_isLoaded = true;
		}

		/// <summary>
		/// Removes the static subscriptions so unloaded instances no longer receive key or drag
		/// callbacks.
		/// </summary>
		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			_isLoaded = false;

			KeyboardKeyStateChanged -= OnKeyStateChanged;
			DragManager.QueryContinueDrag -= OnDragManagerQueryContinueDrag;
		}

		/// <summary>
		/// Copy and cut are always offered; paste is offered only when the clipboard holds a data
		/// object.
		/// </summary>
		private void OnClipboardManagerActivated(object sender, ClipboardEventArgs e)
		{
			_clipboardManager.CanCopy = true;
			_clipboardManager.CanCut = true;
			_clipboardManager.CanPaste = e.DataObject != null;
		}

		/// <summary>
		/// After cutting, the model decides whether its clipboard content can be pasted, and that
		/// result replaces CanPaste.
		/// </summary>
		private void OnCut(object sender, ClipboardEventArgs e)
		{
			StorylineModel.DoEditAction(EditActions.Cut);

			// Determine whether DataObject can be pasted
			_clipboardManager.CanPaste = StorylineModel.CanDoEditAction(EditActions.Paste).CanDo;
		}

		/// <summary>
		/// Same paste refresh as OnCut, after copying.
		/// </summary>
		private void OnCopy(object sender, ClipboardEventArgs e)
		{
			StorylineModel.DoEditAction(EditActions.Copy);

			// Determine whether DataObject can be pasted
			_clipboardManager.CanPaste = StorylineModel.CanDoEditAction(EditActions.Paste).CanDo;
		}

		/// <summary>
		/// Paste availability was already settled by activation, cut or copy.
		/// </summary>
		private void OnPaste(object sender, ClipboardEventArgs e)
		{
			StorylineModel.DoEditAction(EditActions.Paste);
		}


		#region --- Keyboard Handling ---

		/// <summary>
		/// Called whenever <see langword="KeyEventManager"/> receives an <see langword="PreviewKeyDown"/> or <see langword="PreviewKeyUp"/> event.
		/// </summary>
		private static void OnKeyboardKeyStateChanged(object sender, KeyEventArgs e)
		{
			// Forwards each key event from the class handler to every loaded instance subscribed
			// in OnLoaded.
			if (KeyboardKeyStateChanged != null)
				KeyboardKeyStateChanged(sender, e);
		}

		/// <summary>
		/// Called whenever the <see cref="E:KeyboardKeyStateChanged"/> event is raised.
		/// </summary>
		private void OnKeyStateChanged(object sender, KeyEventArgs e)
		{
			// Note: Key. On a Swedish keyboard, the key [^] is represented as System.Key with value System (112)
			// rather than Dead (133)
			if (e.Key == Key.System && e.IsRepeat)
				return;

			// Store which modifier keys are down
			ModifierKeys modifierKeys = Keyboard.Modifiers;

			// Insert is tracked by its pressed state; with Alt held WPF reports it as Key.System
			// with SystemKey Insert, so both forms are checked. The modifier flags below are read
			// from Keyboard.Modifiers, so they reflect all keys held and not only the key in this
			// event.
			if ((e.Key == Key.System && e.SystemKey == Key.Insert) || e.Key == Key.Insert)
				StorylineModel.KeyboardModeIns = e.IsDown;

			// Single property notification
			StorylineModel.KeyboardModeAlt		= (modifierKeys & ModifierKeys.Alt)		> 0;
			StorylineModel.KeyboardModeControl	= (modifierKeys & ModifierKeys.Control) > 0;
			StorylineModel.KeyboardModeShift	= (modifierKeys & ModifierKeys.Shift)	> 0;
		}

		#endregion

		/// <summary>
		/// Called before the ContextMenu property changes. 
		/// </summary>
		protected override void OnContextMenuOpening(ContextMenuEventArgs e)
		{
			// Check whether timeline is protected
			if (StorylineModel.IsProtected || StorylineModel.IsStaticTrimMode)
				e.Handled = true;
		}

		#region --- Drag/Drop Helpers ---

		/// <summary>
		/// During a drag, modifier state is taken from the drag key states, so the model's flags
		/// keep following the keys while the pointer is captured by the drag. Escape or a cancel
		/// action reverts the previewed drop.
		/// </summary>
		private void OnDragManagerQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
		{
			// Proper stateless update of alt, control and shift properties
			StorylineModel.KeyboardModeAlt		= (e.KeyStates & DragDropKeyStates.AltKey) > 0;
			StorylineModel.KeyboardModeControl	= (e.KeyStates & DragDropKeyStates.ControlKey) > 0;
			StorylineModel.KeyboardModeShift	= (e.KeyStates & DragDropKeyStates.ShiftKey) > 0;

			// Allow user to cancel drag/drop
			if (e.EscapePressed || e.Action == DragAction.Cancel)
				OnStorylineCancelDrag();
		}

		/// <summary>
		/// Reads the position through MouseUtil relative to the given visual.
		/// </summary>
		private Point GetMousePosition(System.Windows.Media.Visual relativeTo)
		{
			return MouseUtil.GetPosition(relativeTo);
		}

		/// <summary>
		/// Panel coordinates are the ones TranslatePoint and GetRectByIndex work in.
		/// </summary>
		private Point GetPanelMousePosition()
		{
			return GetMousePosition(_panel as Visual);
		}

		/// <summary>
		/// Strict bounds inside the padding: with ActualWidth 500, X must lie strictly between 5
		/// and 495. The point is in panel coordinates while the bounds use this control's size.
		/// </summary>
		private bool IsInsideDragArea(Point p)
		{			
			return p.X > INTERNAL_DROPAREA_PADDING
				&& p.Y > INTERNAL_DROPAREA_PADDING
				&& p.X < ActualWidth - INTERNAL_DROPAREA_PADDING
				&& p.Y < ActualHeight - INTERNAL_DROPAREA_PADDING;
		}


		/// <summary>
		/// Works out where a dragged item would land. Without media the answer is index 0, not over
		/// a clip.
		/// </summary>
		private StorylineDropZoneInfo CreateDropZoneInfo(StorylineDragDropAction action)
		{
			if (!StorylineModel.IsMediaPresent)
				return new StorylineDropZoneInfo { IsOverClip = false, StorylineClipIndex = 0 };

			Point point = GetPanelMousePosition();

			// The feedback is centred on the mouse, so its front and back edges sit half its width
			// either side: a width of 120 at X 400 gives 340 and 460.
			double frontX = point.X - _dragFeedbackSize.Width / 2;
			double backX = point.X + _dragFeedbackSize.Width / 2;

			// When several clips are displayed, we have a multitude of cases to take 
			// into account in order to tell whether an external clip should be inserted or replaced
			if (StorylineModel.IsAnimated)
			{
				// Animated mode scans the model's visible range, not this control's
				// VisibleStartIndex and VisibleEndIndex properties.
				UInt32 visibleStartIndex = StorylineModel.VisibleStartIndex;
				UInt32 visibleEndIndex = StorylineModel.VisibleEndIndex;

				switch (action)
				{
					// Visible clips are checked left to right and the first match wins. A front
					// edge left of 0 targets the first visible clip. A clip whose left edge falls
					// inside the feedback, or which fully contains it, is marked for replacement,
					// except for a gap, where the next clip is targeted. A clip whose right edge
					// alone falls inside the feedback sends the insert to the next clip.
					case StorylineDragDropAction.ClipInsert:
						for (UInt32 visibleIndex = visibleStartIndex; visibleIndex <= visibleEndIndex; ++visibleIndex)
						{
							Rect rect = _panel.GetRectByIndex(visibleIndex);

							if (frontX < 0)
								return new StorylineDropZoneInfo { IsOverClip = true, StorylineClipIndex = visibleIndex };
							else if (rect.Left > frontX && rect.Left < backX) 
							{
								if (StorylineModel.IsGap(visibleIndex))
									return new StorylineDropZoneInfo { IsOverClip= true, StorylineClipIndex = visibleIndex + 1 < StorylineModel.ClipsCount ? visibleIndex + 1 : visibleIndex };
								else
									return new StorylineDropZoneInfo { IsOverClip = true, IsTryToReplace = true, StorylineClipIndex = visibleIndex };
							}
							else if (rect.Left <= frontX && rect.Right >= backX) 
							{
								if (StorylineModel.IsGap(visibleIndex))
									return new StorylineDropZoneInfo { IsOverClip= true, StorylineClipIndex = visibleIndex + 1 < StorylineModel.ClipsCount ? visibleIndex + 1 : visibleIndex };
								else
									return new StorylineDropZoneInfo { IsOverClip = true, IsTryToReplace = true, StorylineClipIndex = visibleIndex };
							}
							else if (frontX < rect.Right && rect.Right < backX)
							{
								return new StorylineDropZoneInfo { IsOverClip = true, StorylineClipIndex = visibleIndex + 1 < StorylineModel.ClipsCount ? visibleIndex + 1 : visibleIndex };
							}
						}

						// Did not find visible clip in drop zone
						return new StorylineDropZoneInfo { IsOverClip = false, StorylineClipIndex = (UInt32)(StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0) };

					// Moves never replace. A clip starting after the back edge takes the item
					// before it; a front edge in a clip's left half targets that clip; a back edge
					// in a clip's right half targets the next clip; a back edge in the left half
					// targets that clip.
					case StorylineDragDropAction.ClipMove:
						for (UInt32 visibleIndex = visibleStartIndex; visibleIndex <= visibleEndIndex; ++visibleIndex)
						{	
							Rect rect = _panel.GetRectByIndex(visibleIndex);							
							double center = rect.Left + rect.Width / 2;

							if (rect.Left > backX)
								return new StorylineDropZoneInfo { IsOverClip = true, StorylineClipIndex = visibleIndex };
							else if (center > frontX && rect.Left < frontX) 
								return new StorylineDropZoneInfo { IsOverClip = true, StorylineClipIndex = visibleIndex };
							else if (center < backX && rect.Right > backX)
								return new StorylineDropZoneInfo { IsOverClip = true, StorylineClipIndex = visibleIndex + 1 < StorylineModel.ClipsCount ? visibleIndex + 1 : visibleIndex };
							else if (rect.Right > backX && rect.Left < backX)
								return new StorylineDropZoneInfo { IsOverClip = true, StorylineClipIndex = visibleIndex };
						}

						// Did not find visible clip in drop zone
						return new StorylineDropZoneInfo { IsOverClip = false, StorylineClipIndex = (UInt32)(StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0) };

					// Filters go onto the clip under the mouse point itself, with inclusive edges;
					// the feedback width plays no part.
					case StorylineDragDropAction.FilterInsert:
						for (UInt32 visibleIndex = visibleStartIndex; visibleIndex <= visibleEndIndex; ++visibleIndex)
						{
							Rect rect = _panel.GetRectByIndex(visibleIndex);
							if (rect.Left <= point.X && rect.Right >= point.X)
								return new StorylineDropZoneInfo { IsOverClip = true, StorylineClipIndex = visibleIndex };
						}
						// Did not find visible clip in drop zone
						return new StorylineDropZoneInfo { IsOverClip = false, StorylineClipIndex = (UInt32)(StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0) };

				}
			}
			else // Only one clip is displayed - dropzone is the entire storyline control
			{
				// A single displayed clip is resolved by translating one X: the feedback's front
				// edge for clip insert and move, the mouse X for filters. Replacement depends only
				// on Shift, and a miss falls back to the last clip, or 0 when empty.
				double positionX = 0.0;

				switch (action)
				{
					case StorylineDragDropAction.ClipInsert:
					case StorylineDragDropAction.ClipMove:
						positionX = frontX;
						break;
					case StorylineDragDropAction.FilterInsert:
						positionX = point.X;
						break;
				}
				
				UInt32 storylineIndex = _panel.TranslatePoint(new Point(positionX, 0.0));
				return new StorylineDropZoneInfo
				{ 
					IsOverClip = storylineIndex != UInt32.MaxValue, 
					IsTryToReplace = StorylineModel.KeyboardModeShift,
					StorylineClipIndex = (UInt32)(storylineIndex != UInt32.MaxValue ? storylineIndex : StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0),
				};
			}
			
			// Reached only in animated mode, for an action none of the three cases handles.
			return StorylineDropZoneInfo.Invalid;
		}


		/// <summary>
		/// Only external clip and filter inserts get a scaled copy of the attached feedback, and
		/// only once per drag. If the panel's clip width is NaN or below 1, scaling follows the
		/// control's height; otherwise it follows the clip width. With a ratio of 2/3, a clip width
		/// of 150 and feedback 300 wide, the scale is 1/3.
		/// </summary>
		private void CheckCreateDragFeedbackOverride(StorylineDragDropAction action)
		{
			if (action == StorylineDragDropAction.ClipInsert || action == StorylineDragDropAction.FilterInsert)
			{
				if (!_bOverrideDefaultDragFeedback)
				{
					_initialDragFeedbackOverride = DragManager.DragFeedbackOverride;
					_initialDragFeedbackOverrideOffset = DragManager.DragFeedbackOverrideOffset;
					
					Size dragFeedbackSize = DragManager.AttachedDragFeedback.RenderSize;

					double ratio = (double.IsNaN(_panel.ClipSize.Width) || _panel.ClipSize.Width < 1) ? (DragFeedbackScaleRatio * (ActualHeight / dragFeedbackSize.Height)) : (DragFeedbackScaleRatio * (_panel.ClipSize.Width / dragFeedbackSize.Width));

					DragFeedbackControl dragFeedback = new DragFeedbackControl(DragManager.AttachedDragFeedback, false);
					dragFeedback.RenderTransform = new ScaleTransform(ratio, ratio);
					dragFeedback.RenderTransformOrigin = new Point(0.5, 0.5);

					DragManager.DragFeedbackOverride = dragFeedback;
					// The offset is half the unscaled size; because the scale is applied around
					// the centre, the scaled feedback stays centred on the pointer.
					DragManager.DragFeedbackOverrideOffset = new Point(dragFeedbackSize.Width / 2, dragFeedbackSize.Height / 2);
					
					_bOverrideDefaultDragFeedback = true;
					
					// Stores the scaled size that CreateDropZoneInfo uses for the front and back
					// edges.
					_dragFeedbackSize = new Size(dragFeedbackSize.Width * ratio, dragFeedbackSize.Height * ratio);
				}
			}
		}

		/// <summary>
		/// Clears the saved values and the flag so the next qualifying drag builds a new override.
		/// </summary>
		private void CheckRemoveDragFeedbackOverride()
		{
			if (_bOverrideDefaultDragFeedback)
			{
				// Forget about drag feedback override
				_initialDragFeedbackOverride = null;
				_initialDragFeedbackOverrideOffset = null;
				_bOverrideDefaultDragFeedback = false;
			}
		}

		/// <summary>
		/// Collects up to useChildrenLimit visible clip elements for drag feedback. The clip under
		/// the mouse is added first, then each selected visible clip is inserted at the front. With
		/// a limit of 3, the mouse over clip 5 and clips 2, 3 and 4 selected, the list becomes [5],
		/// then [2, 5], then [3, 2, 5], and the loop stops.
		/// </summary>
		private UIElement CreateDragFeedback(int useChildrenLimit)
		{
			List<UIElement> children = new List<UIElement>(useChildrenLimit);

			int childrenLeftToAdd = useChildrenLimit;

			UInt32 mousePositionIndex = _panel.TranslatePoint(GetPanelMousePosition());
			UIElement child = _panel.GetChildFromIndex(mousePositionIndex);
			// No element under the mouse means no index is excluded from the selection scan. If an
			// element exists but is hidden, it is left out and its index is still skipped below.
			if (child == null)
			{
				// In this case we can assume that the mouse pointer is between clips, so we do not apply effects to the particular clip it's
				// moved over
				mousePositionIndex = UInt32.MaxValue;
			}
			else if (child.IsVisible)
			{
				children.Add(child);
				childrenLeftToAdd -= 1;
			}

			for (UInt32 storylineIndex = StorylineModel.VisibleStartIndex;
				storylineIndex <= StorylineModel.VisibleEndIndex && childrenLeftToAdd > 0; 
				 storylineIndex++)
			{
				UInt32 clipIndex = StorylineModel.StorylineIndexToClipIndex(storylineIndex);

				if (storylineIndex != mousePositionIndex && StorylineModel.IsSelected(storylineIndex))
				{
					UIElement uiElement = _panel.GetChildFromIndex(storylineIndex);
					if (uiElement != null && uiElement.IsVisible)
					{
						// But insert the effected child at the first position
						children.Insert(0, uiElement);
						childrenLeftToAdd -= 1;
					}
				}
			}

			DragFeedbackControl feedbackControl = new DragFeedbackControl(children, 1, false);
			// The whole feedback is scaled by DragFeedbackScaleRatio around its centre.
			feedbackControl.RenderTransform = new ScaleTransform(DragFeedbackScaleRatio, DragFeedbackScaleRatio);
			feedbackControl.RenderTransformOrigin = new Point(0.5, 0.5);
			return feedbackControl;
		}

		#endregion

		#region --- DropManager Event Handlers ---

		/// <summary>
		/// Rejects drags that allow neither Copy nor Move, pointers inside the edge padding, and
		/// data the model cannot accept. The event is marked handled only on acceptance.
		/// </summary>
		private void OnStorylineCanDrop(object sender, DropEventArgs e)
		{
			// The user must desire the drag&drop as insert or replace
			if ((e.DragEventArgs.AllowedEffects & DragDropEffects.Copy) == 0 && (e.DragEventArgs.AllowedEffects & DragDropEffects.Move) == 0)
			{
				e.DragEventArgs.Effects = DragDropEffects.None;
				return;
			}

			if (!IsInsideDragArea(GetPanelMousePosition()))
			{
				e.DragEventArgs.Effects = DragDropEffects.None;
				return;
			}

			StorylineDragDropAction dragAction;
			if (StorylineModel.CanDoDrop(e.DragEventArgs.Data, true, out dragAction))
			{
				e.DragEventArgs.Effects = DragDropEffects.Copy | DragDropEffects.Move;
				e.Handled = true;
			}
			else
			{
				e.DragEventArgs.Effects = DragDropEffects.None;
			}
		}

		/// <summary>
		/// Installs the insert feedback override first, because CreateDropZoneInfo relies on the
		/// feedback size it stores, then asks the model to preview the drop as a Condition.
		/// </summary>
		private void OnStorylineDragOver(object sender, DropEventArgs e)
		{
			StorylineDragDropAction dragAction;
			if (StorylineModel.CanDoDrop(e.DragEventArgs.Data, false, out dragAction))
			{
				CheckCreateDragFeedbackOverride(dragAction);

				StorylineModel.DoDragDrop(e.DragEventArgs.Data, EditActionType.Condition, CreateDropZoneInfo(dragAction));

				e.IsSelfDrop = true;
				e.DragEventArgs.Effects = DragDropEffects.Copy | DragDropEffects.Move;
				e.Handled = true;
			}
		}

		/// <summary>
		/// Commits the drop with Do, then resets the feedback size and forgets the override so the
		/// next drag starts clean.
		/// </summary>
		private void OnStorylineDropped(object sender, DropEventArgs e)
		{
			StorylineDragDropAction dragAction;
			if (StorylineModel.CanDoDrop(e.DragEventArgs.Data, false, out dragAction))
			{
				StorylineModel.DoDragDrop(e.DragEventArgs.Data, EditActionType.Do, CreateDropZoneInfo(dragAction));
				_dragFeedbackSize = new Size(0.0, 0.0);
				
				CheckRemoveDragFeedbackOverride();

				e.Handled = true;
			}
		}

		/// <summary>
		/// A leave counts only when the pointer is really outside the padded area; then the preview
		/// is reverted with Undo.
		/// </summary>
		private void OnStorylineDragLeave(object sender, DropEventArgs e)
		{
			if (!IsInsideDragArea(GetPanelMousePosition()))
			{
				StorylineModel.DoDragDrop(e.DragEventArgs.Data, EditActionType.Undo, StorylineDropZoneInfo.Invalid);
				CheckRemoveDragFeedbackOverride();
			}
		}

		/// <summary>
		/// Reverts only when a model exists and is in drag-drop mode, so an Escape with no drop
		/// preview does nothing.
		/// </summary>
		private void OnStorylineCancelDrag()
		{
			if (StorylineModel != null && StorylineModel.IsDragDropMode)
			{
				StorylineModel.DoDragDrop(null, EditActionType.Undo, StorylineDropZoneInfo.Invalid);
				CheckRemoveDragFeedbackOverride();
			}
		}
		#endregion

		#region --- DragManager Event Handlers ---

		/// <summary>
		/// Needs media; the clip under the mouse, or none for UInt32.MaxValue, is passed to the
		/// model to decide.
		/// </summary>
		private bool StorylineCanDrag()
		{
			// Must have a media to perfrom this
			if (!StorylineModel.IsMediaPresent)
				return false;

			UInt32 storylineIndex = _panel.TranslatePoint(GetPanelMousePosition());
			return StorylineModel.CanDoDrag(new StorylineDropZoneInfo { IsOverClip = storylineIndex != UInt32.MaxValue, StorylineClipIndex = storylineIndex });
		}

		private void OnStorylineCanDrag(object sender, CanDragEventArgs e)
		{
			e.CanDrag = StorylineCanDrag();
		}
		
		/// <summary>
		/// The payload is only the Storyline format marker with value 0; what is being moved comes
		/// from the model's selection.
		/// </summary>
		private IDataObject CreateStorylineMoveDataObject()
		{
			DataObject dataObject = new DataObject();
			DataObjectHelper.SetData(dataObject, DragDropFormats.Storyline, 0);
			return dataObject;
		}

		/// <summary>
		/// Starts no feedback when no clip is under the mouse. An unselected clip is first selected
		/// alone and dragged on its own; a selected clip drags up to the preferred maximum of
		/// selected clips. Only Move is allowed.
		/// </summary>
		private void OnStorylineBeginDrag(object sender, DraggingEventArgs e)
		{
			Point point = GetPanelMousePosition();
			UInt32 mousePositionIndex = _panel.TranslatePoint(point);
			if (mousePositionIndex == UInt32.MaxValue)
				return;

			// Sets the feedback size used by CreateDropZoneInfo, since a drag from inside the
			// control does not go through CheckCreateDragFeedbackOverride.
			_dragFeedbackSize = new Size(_panel.ClipSize.Width * DragFeedbackScaleRatio, _panel.ClipSize.Height * DragFeedbackScaleRatio);

			UIElement child;

			if (!StorylineModel.IsSelected(mousePositionIndex))
			{
				// Fake a MouseLeftButtonDown by dragging message
				StorylineModel.DoEditAction(EditActions.StorylineSelectionSet, EditActionType.Do, new EditActionStorylineSelectionSetParameter (mousePositionIndex, mousePositionIndex, mousePositionIndex, SelectionType.Replace));

				child = CreateDragFeedback(1);
			}
			else
			{
				child = CreateDragFeedback(DragFeedbackControl.PreferredMaximumNumberOfUIElements);
			}

			e.DragFeedback = child;
			// Half of the unscaled clip size, matching the centred scale transform used in
			// CreateDragFeedback.
			e.DragFeedbackOffset = new Point(_panel.ClipSize.Width / 2, _panel.ClipSize.Height / 2);
			e.DragFeedbackOpacity = DragFeedbackOpacity;
			e.AllowedEffects = DragDropEffects.Move;
			e.DataObject = CreateStorylineMoveDataObject();
		}

		#endregion

		#endregion


		/// <summary>
		/// Uses the hard variant only when it is asked for and the viewer is a SoftScrollViewer;
		/// otherwise it scrolls normally, and does nothing without a scroll viewer.
		/// </summary>
		public void ScrollToHorizontalOffset(double offset, bool bScrollHard)
		{
			// Use hard scrolling
			if (bScrollHard && _scrollOwner is SoftScrollViewer)
			{
				(_scrollOwner as SoftScrollViewer).ScrollToHorizontalOffsetHard(offset);
			}
			// Regular behavior - scroll to next tick
			else if (_scrollOwner != null)
			{
				_scrollOwner.ScrollToHorizontalOffset(offset);
			}
		}

		/// <summary>
		/// Converts a model time into a horizontal position relative to this control, through the
		/// panel.
		/// </summary>
		public double TranslateTime(MTime time)
		{
			return _panel.TranslateTime(time, this);
		}
	}
}
