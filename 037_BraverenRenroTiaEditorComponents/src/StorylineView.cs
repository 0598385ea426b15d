/*
 * Connects a storyline panel of clips to a storyline model for dragging, dropping, clipboard
 * actions and keyboard modifier tracking. It turns the mouse position over the panel into
 * drop-zone descriptions that the model uses to preview and then commit a drop. While a drag is in
 * progress, the drop manager's over, dropped and leave events build that description, pass it to
 * the model's DoDragDrop as Execute, AfterExecute or Cancel, and give the panel the fake
 * insertions that open space between clips. A static class handler forwards every element's
 * preview key events to all live instances, which copy Alt, Control, Shift and Insert state into
 * the model. As a range connection pin, it maps time values to screen points and refreshes them on
 * layout and visible-range changes, holding back sync callbacks while a scroll request is pending;
 * Shutdown must run to detach the static subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.TaltaNia;
using ICommand = System.Windows.Input.ICommand;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The view owns its control, drop, drag and clipboard managers, which are all created in the
    /// constructor, and it reads all storyline state through the model cast to
    /// IStorylineModelInternal.
    /// </summary>
    internal class StorylineView : View, IViewRangeConnectionPin<MTime>
    {
        /// <summary>
        /// Opacity given to the drag feedback that OnStorylineBeginDrag hands to the drag manager.
        /// </summary>
        private const double DRAG_FEEDBACK_OPACITY = 0.7;
        /// <summary>
        /// Shrinks drag feedback to two thirds in both the render transform and the
        /// _dragFeedbackSize estimate; for example, a clip 120 pixels wide gives feedback that is
        /// 80 pixels wide.
        /// </summary>
        private const double DRAG_FEEDBACK_SCALE_RATIO = 2.0 / 3.0;
        /// <summary>
        /// Inset in pixels from each edge of the control; IsInsideDragArea treats a point within
        /// this margin as outside, so a drop is refused there and a drag leave there cancels.
        /// </summary>
        private const double INTERNAL_DROPAREA_PADDING = 5;

        /// <summary>
        /// Shared by all instances: each constructor subscribes and Shutdown unsubscribes, and
        /// until then the static delegate keeps the instance reachable.
        /// </summary>
        private static event Action<object, KeyEventArgs> KeyboardKeyStateChanged;

        static StorylineView()
        {
            // Class handlers run once per application domain and cover every UIElement; passing
            // true for handledEventsToo means key presses are still seen after another handler
            // marks them handled.
            EventManager.RegisterClassHandler(typeof(UIElement), System.Windows.UIElement.PreviewKeyDownEvent, new KeyEventHandler(OnKeyboardKeyStateChanged), true);
            EventManager.RegisterClassHandler(typeof(UIElement), System.Windows.UIElement.PreviewKeyUpEvent, new KeyEventHandler(OnKeyboardKeyStateChanged), true);
        }

        // Private class that contains info for a storyline drop zone.  It extends the base type
        // with additional information.
        private class UIStorylineDropZoneInfo : StorylineDropZoneInfo
        {
            // Storyline clips that are not in their final location due to an active
            // drag and drop.  Fake insertions may be positioned at the start, end, or in 
            // between storyline clips.
            public IEnumerable<FakeInsertionInfo> FakeInsertions;

            // True if the drag-and-drop operation is going to cause the storyline
            // to change its layout; as as result of fake clips have transitions.
            public bool AffectsLayout;

             // An invalid drop zone info.
            public new static UIStorylineDropZoneInfo Invalid
            {
                // Builds a fresh object on each access, copying the base invalid marker's index,
                // over-clip and replace flags into the subclass, with FakeInsertions left null and
                // AffectsLayout false.
                get
                {
                    StorylineDropZoneInfo dropZoneInfo = StorylineDropZoneInfo.Invalid;
                    return new UIStorylineDropZoneInfo {
                        StorylineClipIndex = dropZoneInfo.StorylineClipIndex,
                        IsOverClip = dropZoneInfo.IsOverClip,
                        IsTryToReplace = dropZoneInfo.IsTryToReplace
                    };
                }
            }
        }

        #region constructors/destructuors/loaders/shutdowners

        /// <summary>
        /// The order matters: the control must exist before the drop manager and before Panel is
        /// read, because Panel returns the control's inner panel.
        /// </summary>
        public StorylineView()
        {
            _storylineLoadedCommand = new ModelCommand(ExecuteStorylineLoaded, null);
            _storylineOpenContextMenuCommand = new ModelCommand(ExecuteStorylineOpenContextMenu, null);
            _storylineCanDragCallback = StorylineCanDrag;
            _dragFeedbackSize = new Size(0, 0);
            _uiElement = new StorylineViewControl();
            // Bindings in the control resolve against this view, which is how they reach the
            // loaded, context-menu and can-drag members exposed below.
            _uiElement.DataContext = this;

            // Drop manager options
            _dropManager = new DropManager(_uiElement);
            // The manager's own drop feedback is turned off because this view shows drop positions
            // itself through the panel's fake insertions.
            _dropManager.IsShowingDropFeedback = false;
            _dropManager.AllowDropFlags = DropFlags.FileDrop | DropFlags.CustomBinDrop | DropFlags.MediaBinDrop | DropFlags.OutsideDrop;
            _dropManager.CanDrop += OnStorylineCanDrop;
            _dropManager.CanDropRepeated += OnStorylineCanDrop; // using the same logic for 'CanDropRepeated' event
            _dropManager.DragLeave += OnStorylineDragLeave;
            _dropManager.DragOver += OnStorylineDragOver;
            _dropManager.Dropped += OnStorylineDropped;

            // Drag manager options
            _dragManager = new DragManager(Panel);
            _dragManager.CanDrag += OnStorylineCanDrag;
            _dragManager.BeginDrag += OnStorylineBeginDrag;
            // These two events are on the DragManager type, not on this view's instance, so
            // Shutdown has to remove them explicitly.
            DragManager.QueryContinueDrag += OnDragManagerQueryContinueDrag;
            DragManager.DragEnded += OnDragManagerDragEnded;
            
            // Clipboard manager options
            _clipboardManager = new ClipboardManager(_uiElement, ClipboardManager.Activation.WhenHasFocus);
            _clipboardManager.Activated += new ClipboardEventHandler(OnClipboardManagerActivated);
            _clipboardManager.Copy += OnCopy;
            _clipboardManager.Paste += OnPaste;
            _clipboardManager.Cut += OnCut;

            // Listen for key up/down events
            KeyboardKeyStateChanged += OnKeyStateChanged;
        }

        /// <summary>
        /// Removes the three static subscriptions made in the constructor and then lets the base
        /// class finish shutting down.
        /// </summary>
        public override void Shutdown()
        {
            KeyboardKeyStateChanged -= OnKeyStateChanged;
            DragManager.QueryContinueDrag -= OnDragManagerQueryContinueDrag;
            DragManager.DragEnded -= OnDragManagerDragEnded;
            base.Shutdown();
        }

        // Notification that the clipboard is being activated.  This happens when this control
        // gets focus, before any commands are tested.  We use this time to determine if we
        // believe we can respond to the clipboard activities.  This lets focus slide to a child
        // control of this control and still let the element react if it wants to by leaving the
        // capacity to respond allowed.
        private void OnClipboardManagerActivated(object sender, ClipboardEventArgs e)
        {
            // Copy and cut are always allowed at activation, and paste is allowed only when the
            // event carries a data object.
            _clipboardManager.CanCopy = true;
            _clipboardManager.CanCut = true;
            _clipboardManager.CanPaste = (e.DataObject != null);
        }

		// Notify model to cut and update CanPaste property based on available paste functions.
		private void OnCut(object sender, ClipboardEventArgs e)
		{
            StorylineModel.DoEditAction(EditActions.StorylineClipCut);
            // After a cut, the model is asked again whether paste is now possible so that the
            // clipboard manager's paste state follows the model.
            _clipboardManager.CanPaste = StorylineModel.CanDoEditAction(EditActions.StorylineClipPaste).CanDo;
        }

		// Notify model to copy and update CanPaste property based on available paste functions.
		private void OnCopy(object sender, ClipboardEventArgs e)
		{
            StorylineModel.DoEditAction(EditActions.StorylineClipCopy);
            // Same refresh as after a cut: the copy may make a paste available, so the model
            // decides CanPaste.
            _clipboardManager.CanPaste = StorylineModel.CanDoEditAction(EditActions.StorylineClipPaste).CanDo;
        }

		// Notify model to paste.
		private void OnPaste(object sender, ClipboardEventArgs e)
		{
            StorylineModel.DoEditAction(EditActions.StorylineClipPaste);
        }

        #endregion

        #region private properties

        /// <summary>
        /// Every hit test, layout invalidation and fake insertion in this view goes through this
        /// panel.
        /// </summary>
        private GenericStorylinePanel Panel
        {
            get
            {
                return _uiElement.Panel;
            }
        }

        #endregion

        #region public properties

        public override FrameworkElement UIElement
        {
            get
            {
                return _uiElement;
            }
        }

        public override string ViewName
        {
            get
            {
                return "StorylineView";
            }
        }

        public override IModel Model
        {
            get
            {
                return base.Model;
            }

            set
            {
                // When a storyline model is assigned, it receives the control's dispatcher;
                // assigning a model of another type or null leaves the dispatcher alone because
                // the cast below gives null.
                base.Model = value;
                if(StorylineModel != null)
                {
                    StorylineModel.UIDispatcher = _uiElement.Dispatcher;
                }
            }
        }

        protected IStorylineModelInternal StorylineModel
        {
            get
            {
                // Uses an as-cast, so this is null whenever no model is set or the model is of
                // another type.
                return Model as IStorylineModelInternal;
            }
        }

        public override void OnModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.OnModelPropertyChanged(sender, e);
            // Only the IsLogicalDragMode change is handled here; every other property change goes
            // to the base class alone.
            switch(e.PropertyName)
            {
                case "IsLogicalDragMode":
                    // Acts only when the mode has just turned on and the left button is still
                    // held, which means a drag has entered this view.
                    if(StorylineModel.IsLogicalDragMode && Mouse.LeftButton == MouseButtonState.Pressed)
                    {
                        // The user dragged a storyline clip onto an unfocused Gui.
                        // Initiate selection to eliminate the need for two mouse
                        // clicks to restore focus and selection.
                        uint storylineClipIndex = Panel.TranslatePoint(GetMousePosition(Panel));
                        // UInt32.MaxValue is what TranslatePoint returns when the point is not
                        // over any clip, so nothing is selected for empty space or for a clip that
                        // is already selected.
                        if (storylineClipIndex != UInt32.MaxValue && !StorylineModel.IsSelected(storylineClipIndex))
                        {
                            // Passes the same index in all three positions with no selection type,
                            // so the selection is set to the clip under the pointer.
                            StorylineModel.DoEditAction(EditActions.StorylineSelectionSet,
                                                        EditActionType.AfterExecute,
                                                        new EditActionStorylineSelectionSetParameter(storylineClipIndex,
                                                                                                     storylineClipIndex,
                                                                                                     storylineClipIndex,
                                                                                                     SelectionType.None));
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The delegate is created once in the constructor, so every read returns the same instance
        /// bound to StorylineCanDrag.
        /// </summary>
        public Func<bool> StorylineCanDragCallback
        {
            get
            {
                return _storylineCanDragCallback;
            }
        }
        #endregion

        #region keyboard handling

        /// <summary>
        /// Handles the static continue-drag query and copies the drag's modifier key states into
        /// the model on every query, so the model's keyboard modes stay current during a drag.
        /// </summary>
        private void OnDragManagerQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // A view without a storyline model has nothing to update.
            if (StorylineModel == null)
            {
                return;
            }

            // Each flag is tested by masking the drag key states; a nonzero result means the key
            // is held.
            StorylineModel.KeyboardModeAlt = (e.KeyStates & DragDropKeyStates.AltKey) > 0;
            StorylineModel.KeyboardModeControl = (e.KeyStates & DragDropKeyStates.ControlKey) > 0;
            StorylineModel.KeyboardModeShift = (e.KeyStates & DragDropKeyStates.ShiftKey) > 0;

            // Escape or a cancel action ends the drop preview; OnStorylineCancelDrag does nothing
            // unless the model is in drag-drop mode.
            if (e.EscapePressed || e.Action == DragAction.Cancel)
            {
                OnStorylineCancelDrag();
            }
        }

        /// <summary>
        /// Static forwarder for the class handlers; the null check covers the time when no instance
        /// is subscribed.
        /// </summary>
        private static void OnKeyboardKeyStateChanged(object sender, KeyEventArgs e)
        {
            if(KeyboardKeyStateChanged != null)
            {
                KeyboardKeyStateChanged(sender, e);
            }
        }

        /// <summary>
        /// Runs on every instance for each preview key down and key up anywhere in the application,
        /// so the filters below come first.
        /// </summary>
        private void OnKeyStateChanged(object sender, KeyEventArgs e)
        {
            // Ignore repeated key-down notifications like the windows keys.
            if (e.Key == Key.System && e.IsRepeat)
            {
                return;
            }

            if (StorylineModel == null)
            {
                return;
            }

            // Modifier state is read from the keyboard device, not from the event, so it reflects
            // all held keys and not just the key that raised the event.
            ModifierKeys mk = Keyboard.Modifiers;

            // Insert is recognised both on its own and as the system key reported with Alt; the
            // mode follows the key, true on key down and false on key up.
            if (e.Key == Key.System && e.SystemKey == Key.Insert ||
                e.Key == Key.Insert)
            {
                StorylineModel.KeyboardModeIns = e.IsDown;
            }

            // These three are refreshed on every key event, not only on modifier keys, so any key
            // press brings the model up to date.
            StorylineModel.KeyboardModeAlt = (mk & ModifierKeys.Alt) > 0;
            StorylineModel.KeyboardModeControl = (mk & ModifierKeys.Control) > 0;
            StorylineModel.KeyboardModeShift = (mk & ModifierKeys.Shift) > 0;
        }
        #endregion
        #region loading storylines

        public ICommand StorylineLoadedCommand
        {
            get
            {
                return _storylineLoadedCommand;
            }
        }

        /// <summary>
        /// Scans clips from index 0 and centres the view on the first selected clip; if none is
        /// selected, VisibleCenterIndex is left unchanged.
        /// </summary>
        private void ExecuteStorylineLoaded(object parameter)
        {
            if (StorylineModel != null)
            {
                // The count is read once before the loop, so the scan covers the clips that
                // existed when it started.
                for (uint i = 0, count = StorylineModel.ClipsCount; i < count; i++)
                {
                    if (StorylineModel.IsSelected(i))
                    {
                        StorylineModel.VisibleCenterIndex = i;
                        break;
                    }
                }
            }
        }

        #endregion
        #region supressing the context menu

        public ICommand StorylineOpenContextMenuCommand
        {
            get
            {
                return _storylineOpenContextMenuCommand;
            }
        }

        /// <summary>
        /// The cast gives null when the parameter does not carry routed event arguments, and in
        /// that case the menu is not touched.
        /// </summary>
        private void ExecuteStorylineOpenContextMenu(object parameter)
        {
            EventCommandParameter<object, RoutedEventArgs> eventCommandParameter = EventCommandParameter<object, RoutedEventArgs>.Cast(parameter);
            if (eventCommandParameter != null && StorylineModel.IsContextMenuDisabled)
            {
                // Marking the routed event handled stops the context menu from opening while the
                // model disables it.
                eventCommandParameter.EventArgs.Handled = true;
            }
        }

        #endregion
        #region dragging and dropping

        /// <summary>
        /// All four comparisons are strict; for a control 200 wide, X must lie strictly between 5
        /// and 195.
        /// </summary>
        private bool IsInsideDragArea()
        {
            Point p = GetMousePosition(_uiElement);
            return p.X > INTERNAL_DROPAREA_PADDING && p.Y > INTERNAL_DROPAREA_PADDING &&
                p.X < _uiElement.ActualWidth - INTERNAL_DROPAREA_PADDING && p.Y < _uiElement.ActualHeight - INTERNAL_DROPAREA_PADDING;
        }

        // Handles the can drop event to determine whether all methods of storyline drags can be dropped into the application.
        private void OnStorylineCanDrop(object sender, DropEventArgs e)
        {
            // The source must allow copy or move; a drag that allows neither is refused at once.
            if ((e.DragEventArgs.AllowedEffects & System.Windows.DragDropEffects.Copy) == 0 &&
                (e.DragEventArgs.AllowedEffects & System.Windows.DragDropEffects.Move) == 0)
            {
                e.DragEventArgs.Effects = System.Windows.DragDropEffects.None;
                return;
            }

            if (!IsInsideDragArea())
            {
                e.DragEventArgs.Effects = System.Windows.DragDropEffects.None;
                return;
            }

            StorylineDragDropAction action;
            // This check passes true as the second argument, where the drag-over and dropped
            // handlers pass false.
            if (StorylineModel.CanDoDrop(e.DragEventArgs.Data, true, out action))
            {
                // Both effects are offered and the event is marked handled only when the model
                // accepts the data.
                e.DragEventArgs.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
                e.Handled = true;
            }
            else
            {
                e.DragEventArgs.Effects = System.Windows.DragDropEffects.None;
            }
        }

        /// <summary>
        /// Every hit test in this view takes its pointer position from this single helper.
        /// </summary>
        private Point GetMousePosition(System.Windows.Media.Visual relativeTo)
        {
            return MouseUtil.GetPosition(relativeTo);
        }

        // Creates drop zone information for a unique storyline drop action.
        private UIStorylineDropZoneInfo CreateDropZoneInfo(StorylineDragDropAction action)
        {
            // A hidden panel cannot be hit tested, so the zone falls back to index 0 and not over
            // a clip.
            if(!Panel.IsVisible)
            {
                return new UIStorylineDropZoneInfo { IsOverClip = false, StorylineClipIndex = 0 };
            }

            Point mousePoint = GetMousePosition(Panel);
            // x1 and x2 are the left and right edges of the feedback centred on the pointer; with
            // the pointer at 300 and a width of 80, x1 is 260 and x2 is 340. When the width is
            // zero, both equal the pointer's X.
            double x1 = mousePoint.X - _dragFeedbackSize.Width / 2;
            double x2 = mousePoint.X + _dragFeedbackSize.Width / 2;
            
            // Animated storylines walk the visible clips and compute fake insertions; the
            // non-animated path further down uses a single panel hit test.
            if (StorylineModel.IsAnimated)
            {
				// Insertions
				uint visibleStorylineClipIndex1 = StorylineModel.VisibleStartIndex;
                uint visibleStorylineClipIndex2 = StorylineModel.VisibleEndIndex;

                // Each case returns from inside its loop on the first matching clip, so the order
                // of the tests sets the priority between them.
                switch (action)
                {
                    case StorylineDragDropAction.ClipInsert:
                        // Every return below adds two entries that split the feedback width
                        // between a clip index and the one after it, so the two sizes always add
                        // up to the feedback width.
                        IList<FakeInsertionInfo> fakeInsertions = new List<FakeInsertionInfo>();
                        
						// Both visible bounds are included in the walk.
						for (uint visibleStorylineClipIndex = visibleStorylineClipIndex1;
                                  visibleStorylineClipIndex <= visibleStorylineClipIndex2;
                                  visibleStorylineClipIndex++)
                        {
                            Rect visibleClipLayout = Panel.GetRectByIndex(visibleStorylineClipIndex);

                            // The drop extends past the left edge of the panel; insert at this clip.
                            if (x1 < 0)
                            {
                                fakeInsertions.Add(new FakeInsertionInfo
                                {
                                    Size = _dragFeedbackSize.Width,
                                    StorylineIndex = visibleStorylineClipIndex
                                });
                                return new UIStorylineDropZoneInfo
                                {
                                    FakeInsertions = fakeInsertions,
                                    AffectsLayout = true,
                                    IsOverClip = true,
                                    StorylineClipIndex = visibleStorylineClipIndex
                                };
                            }

                            // If the drop is valid for the left wall of this storyline clip
							// then realize the existence of a transition.
							if (visibleStorylineClipIndex == 0 && x2 < visibleClipLayout.Left)
							{
								double first = (x1 * _dragFeedbackSize.Width) / visibleClipLayout.Width;
								double second = _dragFeedbackSize.Width - first;
								fakeInsertions.Add(new FakeInsertionInfo
								{
									Size = second,
									StorylineIndex = visibleStorylineClipIndex
								});
								fakeInsertions.Add(new FakeInsertionInfo
								{
									Size = first,
									StorylineIndex = visibleStorylineClipIndex + 1
								});
								return new UIStorylineDropZoneInfo
								{
									FakeInsertions = fakeInsertions,
									AffectsLayout = true,
									IsOverClip = false,
									StorylineClipIndex = visibleStorylineClipIndex
								};
							}

							// If the drop is overlapping the left wall of this storyline clip
							// then realize the existence of a transition but stay with this index.
							if (visibleClipLayout.Left > x1 && visibleClipLayout.Left < x2)
							{
								double first = ((x1 - ((visibleStorylineClipIndex > 0)
								                     ? Panel.GetRectByIndex(visibleStorylineClipIndex - 1).Right : 0)) * _dragFeedbackSize.Width) / visibleClipLayout.Width;
								double second = _dragFeedbackSize.Width - first;
								fakeInsertions.Add(new FakeInsertionInfo
								{
									Size = second,
									StorylineIndex = visibleStorylineClipIndex
								});
								fakeInsertions.Add(new FakeInsertionInfo
								{
									Size = first,
									StorylineIndex = visibleStorylineClipIndex + 1
								});
								return new UIStorylineDropZoneInfo
								{
									FakeInsertions = fakeInsertions,
									AffectsLayout = true,
									IsOverClip = true,
									StorylineClipIndex = visibleStorylineClipIndex
								};
							}

							// If the drop is overlapping this storyline clip, is going to invoke a replacement (unless it is a gap)
							if(visibleClipLayout.Left <= x1 && visibleClipLayout.Right >= x2)
							{
								double first = ((x1 - ((visibleStorylineClipIndex > 0)
                                    ? Panel.GetRectByIndex(visibleStorylineClipIndex - 1).Right : 0)) * _dragFeedbackSize.Width) / visibleClipLayout.Width;
								double second = _dragFeedbackSize.Width - first;
								fakeInsertions.Add(new FakeInsertionInfo
								{
									Size = second,
									StorylineIndex = visibleStorylineClipIndex
								});
								fakeInsertions.Add(new FakeInsertionInfo
								{
									Size = first,
									StorylineIndex = visibleStorylineClipIndex + 1
								});

								// A real clip becomes a replacement target, while a gap hands the
								// index to the next clip, or keeps the last clip's index, and does
								// not ask to replace.
								if(!StorylineModel.IsGap(visibleStorylineClipIndex))
								{
									// Replacement
									return new UIStorylineDropZoneInfo
									{
										FakeInsertions = fakeInsertions,
										AffectsLayout = true,
										IsOverClip = true,
										IsTryToReplace = true,
										StorylineClipIndex = visibleStorylineClipIndex
									};
								}
								else
								{
									// override gap instead.
									return new UIStorylineDropZoneInfo
									{
										FakeInsertions = fakeInsertions,
										AffectsLayout = true,
										IsOverClip = true,
										StorylineClipIndex =
											(visibleStorylineClipIndex + 1 < StorylineModel.ClipsCount)
												? visibleStorylineClipIndex + 1
												: visibleStorylineClipIndex
									};
								}
							}

							// If the drop is overlapping the right wall of this storyline clip
                            // then realize the existence of a transition but move to the next clip.
							if (x1 < visibleClipLayout.Right && visibleClipLayout.Right < x2)
							{
								double first = ((x1 - ((visibleStorylineClipIndex > 0)
                                    ? Panel.GetRectByIndex(visibleStorylineClipIndex - 1).Right : 0)) * _dragFeedbackSize.Width)/ visibleClipLayout.Width;
								double second = _dragFeedbackSize.Width - first;
								fakeInsertions.Add(new FakeInsertionInfo
								{
									Size = second,
									StorylineIndex = visibleStorylineClipIndex
								});
								fakeInsertions.Add(new FakeInsertionInfo
								{
									Size = first,
									StorylineIndex = visibleStorylineClipIndex + 1
								});
								return new UIStorylineDropZoneInfo
								{
									FakeInsertions = fakeInsertions,
									AffectsLayout = true,
									IsOverClip = true,
									StorylineClipIndex = (visibleStorylineClipIndex + 1 < StorylineModel.ClipsCount) ? visibleStorylineClipIndex + 1 : visibleStorylineClipIndex
								};
							}

							// If the drop is not overlapping this storyline clip, but is to the right
							// then continue enumeration.
							if (x1 > visibleClipLayout.Right && visibleStorylineClipIndex < StorylineModel.ClipsCount - 1)
							{
								Rect visibleClipLayout0 = Panel.GetRectByIndex(visibleStorylineClipIndex + 1);

								// If the drop is to the left of the next clip then stop enumerating
								// and realize that there should be a fake insertion, space precedes
								// the next clip.
								if (visibleClipLayout0.Left > x2)
								{
									double first = ((x1 - visibleClipLayout.Right) * _dragFeedbackSize.Width) / visibleClipLayout.Width;
									double second = _dragFeedbackSize.Width - first;
									fakeInsertions.Add(new FakeInsertionInfo
									{
										Size = second,
										StorylineIndex = visibleStorylineClipIndex + 1
									});
									fakeInsertions.Add(new FakeInsertionInfo
									{
										Size = first,
										StorylineIndex = visibleStorylineClipIndex + 2
									});
									return new UIStorylineDropZoneInfo
									{
										FakeInsertions = fakeInsertions,
										AffectsLayout = true,
										IsOverClip = false,
										StorylineClipIndex = visibleStorylineClipIndex + 1
									};
								}
							}
                        }
						// Fell off the end.
						// Insert to the right of the last clip.
						return new UIStorylineDropZoneInfo
						{
							AffectsLayout = true,
							IsOverClip = false,
							StorylineClipIndex = StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0
						};
                    
                    case StorylineDragDropAction.ClipMove:
                        // Moves never set AffectsLayout, so the drag-over handler does not
                        // invalidate layout for them; each entry here carries the whole feedback
                        // width.
                        fakeInsertions = new List<FakeInsertionInfo>();

                        for (uint visibleStorylineClipIndex = visibleStorylineClipIndex1;
                            visibleStorylineClipIndex <= visibleStorylineClipIndex2;
                            visibleStorylineClipIndex++)
                        {
                            Rect visibleClipLayout = Panel.GetRectByIndex(visibleStorylineClipIndex);
                            double visibleClipCenter = visibleClipLayout.Left + visibleClipLayout.Width/2;

                            // The clip begins to the right of the whole feedback, so the item goes
                            // before this clip.
                            if (visibleClipLayout.Left > x2)
                            {
                                fakeInsertions.Add(new FakeInsertionInfo
                                {
                                    Size = _dragFeedbackSize.Width,
                                    StorylineIndex = visibleStorylineClipIndex
                                });
                                return new UIStorylineDropZoneInfo
                                {
                                    FakeInsertions = fakeInsertions,
                                    IsOverClip = true,
                                    StorylineClipIndex = visibleStorylineClipIndex,
                                };
                            }
                            
                            // x1 falls in the left half of the clip, so the item takes this clip's
                            // place.
                            if (visibleClipCenter > x1 && visibleClipLayout.Left < x1)
                            {
                                fakeInsertions.Add(new FakeInsertionInfo
                                {
                                    Size = _dragFeedbackSize.Width,
                                    StorylineIndex = visibleStorylineClipIndex
                                });
                                return new UIStorylineDropZoneInfo
                                {
                                    FakeInsertions = fakeInsertions,
                                    IsOverClip = true,
                                    StorylineClipIndex = visibleStorylineClipIndex,
                                };
                                
                            }
                            
                            // x2 passes the clip's centre but not its right edge, so the item goes
                            // after it, clamped to the last index.
                            if (visibleClipCenter < x2 && visibleClipLayout.Right > x2)
                            {
                                fakeInsertions.Add(new FakeInsertionInfo
                                {
                                    Size = _dragFeedbackSize.Width,
                                    StorylineIndex = (visibleStorylineClipIndex + 1 < StorylineModel.ClipsCount)
                                                        ? visibleStorylineClipIndex + 1
                                                        : visibleStorylineClipIndex
                                });
                                return new UIStorylineDropZoneInfo
                                {
                                    FakeInsertions = fakeInsertions,
                                    IsOverClip = true,
                                    StorylineClipIndex = (visibleStorylineClipIndex + 1 < StorylineModel.ClipsCount) ? visibleStorylineClipIndex + 1 : visibleStorylineClipIndex,
                                };
                            }

                            // With the previous test false, this means x2 lies in the left half of
                            // the clip, between its left edge and its centre, so the index stays
                            // on this clip.
                            if (visibleClipLayout.Right > x2 && visibleClipLayout.Left < x2)
                            {
                                fakeInsertions.Add(new FakeInsertionInfo
                                {
                                    Size = _dragFeedbackSize.Width,
                                    StorylineIndex = visibleStorylineClipIndex
                                });
                                return new UIStorylineDropZoneInfo
                                {
                                    FakeInsertions = fakeInsertions,
                                    IsOverClip = true,
                                    StorylineClipIndex = visibleStorylineClipIndex,
                                };
                            }
                        }
                        // No visible clip matched, so the item goes at the last clip, or at 0 for
                        // an empty storyline.
                        fakeInsertions.Add(new FakeInsertionInfo
                        {
                            Size = _dragFeedbackSize.Width,
                            StorylineIndex = StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0
                        });
                        return new UIStorylineDropZoneInfo
                        {
                            FakeInsertions = fakeInsertions,
                            IsOverClip = false,
                            StorylineClipIndex = StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0
                        };

                    case StorylineDragDropAction.FilterInsert:
                        // Filters go onto one clip, so only the pointer's X is tested, not the
                        // feedback's extent, and both edges count as inside.
                        for (uint visibleStorylineClipIndex = visibleStorylineClipIndex1;
                            visibleStorylineClipIndex <= visibleStorylineClipIndex2;
                            visibleStorylineClipIndex++)
                        {
                            Rect visibleClipLayout = Panel.GetRectByIndex(visibleStorylineClipIndex);
                            
                            if(visibleClipLayout.Left <= mousePoint.X && visibleClipLayout.Right >= mousePoint.X)
                            {
                                return new UIStorylineDropZoneInfo
                                {
                                    IsOverClip = true,
                                    StorylineClipIndex = visibleStorylineClipIndex,
                                };
                            }
                        }
                        // A pointer past every visible clip targets the last clip, or 0 for an
                        // empty storyline.
                        return new UIStorylineDropZoneInfo {
                            IsOverClip = false,
                            StorylineClipIndex = StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0
                        };

                    default:
                        // Any other action has no drop zone on an animated storyline.
                        return UIStorylineDropZoneInfo.Invalid;
                }
			}
			
            // non-animated / straightforward
            double x = 0;
            // Clip actions hit test at the feedback's left edge and filters at the pointer; any
            // other action hit tests at X = 0.
            switch(action)
            {
                case StorylineDragDropAction.ClipInsert:
                case StorylineDragDropAction.ClipMove:
                    x = x1;
                    break;

                case StorylineDragDropAction.FilterInsert:
                    x = mousePoint.X;
                    break;
            }

            // Only the horizontal position matters for the hit test, so Y is fixed at 0.
            uint storylineClipIndex = Panel.TranslatePoint(new Point(x, 0));
            // The replace flag follows the Shift key, and a miss falls back to the last clip, or
            // to 0 when there are none.
            return new UIStorylineDropZoneInfo {
                IsOverClip = !(storylineClipIndex == UInt32.MaxValue),
                IsTryToReplace = StorylineModel.KeyboardModeShift,
                StorylineClipIndex = (storylineClipIndex != UInt32.MaxValue) ? storylineClipIndex : StorylineModel.ClipsCount > 0 ? StorylineModel.ClipsCount - 1 : 0
            };
        }

        // Creates a drag feedback control.
        private UIElement CreateDragFeedback(int useChildrenLimit)
        {
			// Create a new drag feedback control given up to a 'prefered maximum'
			// number of child UIElements.
			List<UIElement> elements = new List<UIElement>(useChildrenLimit);

            // childLimit counts down the slots left; the clip under the pointer takes the first
            // slot if it is visible.
            int childLimit = useChildrenLimit;
            uint storylineClipIndex1 = Panel.TranslatePoint(GetMousePosition(Panel));
            UIElement dragFeedback = Panel.GetChildFromIndex(storylineClipIndex1);
            // With no child under the pointer, the index is set to UInt32.MaxValue so that the
            // loop below skips no visible clip.
            if (dragFeedback == null)
            {
                storylineClipIndex1 = UInt32.MaxValue;
            }
			else
			{
				// A child that exists but is hidden keeps its index, so the loop also skips it and
				// it never appears in the feedback.
				if(dragFeedback.IsVisible)
				{
					elements.Add(dragFeedback);
					childLimit--;
				}
			}

            // Stops at the last visible clip or as soon as the slots run out; with a limit of 1
            // and a visible clip under the pointer, the loop body never runs.
            for (uint visibleStorylineClipIndex = StorylineModel.VisibleStartIndex;
                      visibleStorylineClipIndex <= StorylineModel.VisibleEndIndex && childLimit > 0;
                      visibleStorylineClipIndex++)
            {
                // Each selected visible clip is inserted at position 0, so they end up before the
                // pointer's clip in reverse order; with the pointer on 5 and clips 2 and 3
                // selected, the list is 3, 2, 5.
                if (visibleStorylineClipIndex != storylineClipIndex1 && StorylineModel.IsSelected(visibleStorylineClipIndex))
                {
                    UIElement childElement = Panel.GetChildFromIndex(visibleStorylineClipIndex);
                    if (childElement != null && childElement.IsVisible)
                    {
                        // Insert the selected clips before the mouse down clip.
                        elements.Insert(0, childElement);
						childLimit--;
                    }
                }
            }

			// Create the drag feedback.
            DragFeedbackControl result = new DragFeedbackControl(elements, 1, false);
            
            // Scale it.
            result.RenderTransform = new ScaleTransform(DRAG_FEEDBACK_SCALE_RATIO, DRAG_FEEDBACK_SCALE_RATIO);
            // Centring the origin makes the two-thirds scale shrink the feedback about its middle.
            result.RenderTransformOrigin = new Point(0.5, 0.5);
            
            return result;
        }

        /// <summary>
        /// True while this view has changed the drag manager's shared feedback offset for the
        /// current drag; RestoreDragFeedbackOverride resets it when the drag ends.
        /// </summary>
        private bool _bOverrideDefaultDragFeedback;
        /// <summary>
        /// The drag manager's offset from before the override, saved once per drag so that it can
        /// be put back.
        /// </summary>
        private Point? _initialDragFeedbackOverrideOffset;

        /// <summary>
        /// Insert actions drag feedback attached to the drag manager, so this sizes that feedback
        /// to the panel's clips and records its scaled size; it runs once per drag because the
        /// override flag is set afterwards.
        /// </summary>
        private void ScaleDragFeedback(StorylineDragDropAction action)
        {
            if (action == StorylineDragDropAction.ClipInsert || action == StorylineDragDropAction.FilterInsert)
            {
                if (!_bOverrideDefaultDragFeedback)
                {
                    if (DragManager.AttachedDragFeedback == null)
                    {
                        // Without attached feedback the size is zero, so CreateDropZoneInfo treats
                        // the dragged item as a point at the pointer.
                        _dragFeedbackSize = new Size(0, 0);
                    }
                    else
                    {
                        _initialDragFeedbackOverrideOffset = DragManager.DragFeedbackOverrideOffset;
                        Size size = DragManager.AttachedDragFeedback.RenderSize;
                        // Scales to the panel's clip width, or to the control's height when the
                        // clip width is NaN or under 1. For example, a clip width of 120 and
                        // feedback 240 wide gives two thirds of 0.5, which is one third.
                        double scale = DRAG_FEEDBACK_SCALE_RATIO * ((double.IsNaN(Panel.ClipSize.Width) || Panel.ClipSize.Width < 1)
                                                                  ? _uiElement.ActualHeight/size.Height
                                                                  : Panel.ClipSize.Width/size.Width);
                        DragManager.AttachedDragFeedback.RenderTransform = new ScaleTransform(scale, scale);
                        DragManager.AttachedDragFeedback.RenderTransformOrigin = new Point(0.5, 0.5);
                        // The offset is half the unscaled size, which matches the centred
                        // transform origin, so the feedback stays centred on the pointer.
                        DragManager.DragFeedbackOverrideOffset = new Point(size.Width/2, size.Height/2);
                        _bOverrideDefaultDragFeedback = true;
                        // Continuing the example, feedback of 240 by 180 gives a recorded size of
                        // 80 by 60, which sets x1 and x2 for the drop zone.
                        _dragFeedbackSize = new Size(size.Width * scale, size.Height * scale);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when any drag managed by DragManager ends; it puts back the saved offset and clears
        /// the override state only if this view changed them.
        /// </summary>
        private void RestoreDragFeedbackOverride()
        {
            if (_bOverrideDefaultDragFeedback)
            {
                DragManager.DragFeedbackOverrideOffset = _initialDragFeedbackOverrideOffset;
                _initialDragFeedbackOverrideOffset = null;
                _bOverrideDefaultDragFeedback = false;
            }
        }

        // Handles the drag over event to update the drop zone feedback of the storyline.
        private void OnStorylineDragOver(object sender, DropEventArgs e)
        {
            StorylineDragDropAction action;
            if (StorylineModel.CanDoDrop(e.DragEventArgs.Data, false, out action))
            {
                // Scaling must run before the zone is built, because CreateDropZoneInfo reads
                // _dragFeedbackSize.
                ScaleDragFeedback(action);
                UIStorylineDropZoneInfo dropZoneInfo = CreateDropZoneInfo(action);
                StorylineModel.DoDragDrop(e.DragEventArgs.Data, EditActionType.Execute, dropZoneInfo);

                // Store those clips which have been displaced by the drag-and-drop
                // operation.  Every control in the panel that is not contained within
                // the collection will be cloaked and invisible.
                Panel.FakeInsertions = dropZoneInfo.FakeInsertions;

                // Notify the storyline UI that it needs to update its layout since 
				// the next specified drop operation could trigger a layout change.
				if(dropZoneInfo.AffectsLayout)
                {
                    Panel.InvalidateLayout();
                }

                // The drop is reported as coming from this view, and both effects are offered, the
                // same as in the can-drop handler.
                e.IsSelfDrop = true;
                e.DragEventArgs.Effects = System.Windows.DragDropEffects.Copy | System.Windows.DragDropEffects.Move;
                e.Handled = true;
            }
        }

        // Handles the dropped operation to determine whether we can drop all storyline drags onto the canvas.
        private void OnStorylineDropped(object sender, DropEventArgs e)
        {
            StorylineDragDropAction action;
            if (StorylineModel.CanDoDrop(e.DragEventArgs.Data, false, out action))
            {
                UIStorylineDropZoneInfo dropZoneInfo = CreateDropZoneInfo(action);
                StorylineModel.DoDragDrop(e.DragEventArgs.Data, EditActionType.AfterExecute, dropZoneInfo);

                // No need for fake insertions when not dragging.
                Panel.FakeInsertions = null;

                // Notify the storyline UI that it needs to update its layout since 
                // the next specified drop operation could trigger a layout change.
                if (dropZoneInfo.AffectsLayout)
                {
                    Panel.InvalidateLayout();
                }

                // Resetting the size means the next drag starts from zero until it is scaled or
                // set again.
                _dragFeedbackSize = new Size(0, 0);
                e.Handled = true;
            }
        }

        private void OnStorylineDragLeave(object sender, DropEventArgs e)
        {
            // Initiate a drag cancel if the mouse leaves the drop area and the storyline is still in drag mode.
            if (!IsInsideDragArea() && StorylineModel.IsDragDropMode)
            {
                // Cancel passes the base invalid zone, and the fake insertions are cleared and
                // laid out again so that displaced clips go back.
                StorylineModel.DoDragDrop(e.DragEventArgs.Data, EditActionType.Cancel, StorylineDropZoneInfo.Invalid);
                Panel.FakeInsertions = null;
                Panel.InvalidateLayout();
            }
        }

        private void OnStorylineCancelDrag()
        {
            if (StorylineModel != null && StorylineModel.IsDragDropMode)
            {
                // No data object is available here, so the cancel passes null data.
                StorylineModel.DoDragDrop(null, EditActionType.Cancel, StorylineDropZoneInfo.Invalid);
                Panel.FakeInsertions = null;
                Panel.InvalidateLayout();
            }
        }

        private void OnDragManagerDragEnded(object sender, DraggingEventArgs e)
        {
            RestoreDragFeedbackOverride();
        }

        /// <summary>
        /// Holds the delegate exposed through StorylineCanDragCallback.
        /// </summary>
        private readonly Func<bool> _storylineCanDragCallback;

        // Determines if the storyline clip client is in the proper state to be dragged.
        private bool StorylineCanDrag()
        {
            // A hidden panel cannot be hit tested, so nothing can be dragged from it.
            if(!Panel.IsVisible)
            {
                return false;
            }

            // We support a number of drag modes.  First determine the index of the
            // storyline clip that is the subject of the drag independently of those
            // modes because it is common to all.
            uint storylineClipIndex = Panel.TranslatePoint(GetMousePosition(Panel));
            // A miss is passed on as UInt32.MaxValue with IsOverClip false, and the model decides
            // whether dragging is allowed.
            return StorylineModel.CanDoDrag(new StorylineDropZoneInfo {
                IsOverClip = !(storylineClipIndex == UInt32.MaxValue),
                StorylineClipIndex = storylineClipIndex
            });
        }

        /// <summary>
        /// The drag manager's check uses the same rule as the exposed callback.
        /// </summary>
        private void OnStorylineCanDrag(object sender, CanDragEventArgs e)
        {
            e.CanDrag = StorylineCanDrag();
        }

        private IDataObject CreateStorylineMoveDataObject()
        {
            DataObject dataObject = new DataObject();
            // The data object carries only the Storyline format, with the value 0.
            DataObjectHelper.SetData(dataObject, DragDropFormats.Storyline, 0);// They can only move.
            return dataObject;
        }

        /// <summary>
        /// Starts a drag from the clip under the pointer; over empty space it returns and leaves
        /// the event arguments unchanged.
        /// </summary>
        private void OnStorylineBeginDrag(object sender, DraggingEventArgs e)
        {
            Point mousePoint = GetMousePosition(Panel);
            uint storylineClipIndex = Panel.TranslatePoint(mousePoint);
            if (storylineClipIndex == UInt32.MaxValue)
            {
                return;
            }

            // The expected feedback size comes from the panel's clip size scaled by two thirds,
            // ready for the drop-zone geometry.
            _dragFeedbackSize = new Size(Panel.ClipSize.Width * DRAG_FEEDBACK_SCALE_RATIO,
                                         Panel.ClipSize.Height * DRAG_FEEDBACK_SCALE_RATIO);

            UIElement dragFeedback;

            // Dragging an unselected clip first selects it alone, so the feedback shows that clip
            // only; dragging a selected clip shows the selection, up to the control's preferred
            // maximum.
            if (!StorylineModel.IsSelected(storylineClipIndex))
            {
                StorylineModel.DoEditAction(EditActions.StorylineSelectionSet,
                                            EditActionType.AfterExecute,
                                            new EditActionStorylineSelectionSetParameter(storylineClipIndex,
                                                                                         storylineClipIndex,
                                                                                         storylineClipIndex,
                                                                                         SelectionType.None));
                dragFeedback = CreateDragFeedback(1);
            }
            else
            {
                dragFeedback = CreateDragFeedback(DragFeedbackControl.PreferredMaximumNumberOfUIElements);
            }

            e.DragFeedback = dragFeedback;
            // The offset is half the unscaled clip size, which puts the pointer at the centre of
            // the feedback.
            e.DragFeedbackOffset = new Point(Panel.ClipSize.Width/2, Panel.ClipSize.Height/2);
            e.DragFeedbackOpacity = DRAG_FEEDBACK_OPACITY;

            // They can really only move.
            e.AllowedEffects = DragDropEffects.Move;

            e.DataObject = CreateStorylineMoveDataObject();
        }
        #endregion
        #region Sync Connection

        /// <summary>
        /// Screen point for the start of the connected range; the setter raises a change only when
        /// the point actually moves.
        /// </summary>
        public Point ConnectionStart
        {
            get
            {
                return _connectionStart;
            }
            private set
            {
                if (!_connectionStart.Equals(value))
                {
                    _connectionStart = value;
                    OnPropertyChanged("ConnectionStart");
                }
            }
        }

        public Point ConnectionEnd
        {
            get
            {
                return _connectionEnd;
            }
            private set
            {
                if (!_connectionEnd.Equals(value))
                {
                    _connectionEnd = value;
                    OnPropertyChanged("ConnectionEnd");
                }
            }
        }

        /// <summary>
        /// Runs a pending sync callback once the panel has no scroll request, shown by a NaN
        /// offset, and then recomputes both connection points.
        /// </summary>
        private void NotifyConnectionChanged()
        {
            if (_pendingSyncRequestCallback != null && Double.IsNaN(Panel.RequestScrollToOffset))
            {
                // The field is cleared before the callback runs, so a nested call into this method
                // cannot run the same callback twice.
                Action callback = _pendingSyncRequestCallback;
                _pendingSyncRequestCallback = null;
                callback();
            }
            ConnectionStart = TranslateValue(_connectionStartValue);
            ConnectionEnd = TranslateValue(_connectionEndValue); 
        }

        /// <summary>
        /// Calling Disconnect first keeps the handlers from being subscribed twice when the control
        /// connects again.
        /// </summary>
        private void ConnectControl()
        {
            Disconnect();

            _isConnected = true;
            // Visible-range and layout changes both refresh the connection points, which is also
            // when a pending sync callback can run.
            Panel.VisibleRangeChanged += NotifyConnectionChanged;
            Panel.LayoutUpdated += OnStorylinePanelLayoutUpdated;
            NotifyConnectionChanged();
        }

        /// <summary>
        /// Also drops any pending sync callback, so that callback never runs after disconnecting.
        /// </summary>
        public void Disconnect()
        {
            _isConnected = false;
            _pendingSyncRequestCallback = null;
            Panel.VisibleRangeChanged -= NotifyConnectionChanged;
            Panel.LayoutUpdated -= OnStorylinePanelLayoutUpdated;
        }

        private void OnStorylinePanelLayoutUpdated(object sender, EventArgs e)
        {
            NotifyConnectionChanged();
        }

        /// <summary>
        /// Returns false and stores the callback while the panel has a scroll request pending;
        /// NotifyConnectionChanged calls it later. A newer call replaces any stored callback.
        /// </summary>
        public bool CheckSyncReady(Action syncReadyCallback)
        {
            if (!Double.IsNaN(Panel.RequestScrollToOffset))
            {
                _pendingSyncRequestCallback = syncReadyCallback;
                return false;
            }
            _pendingSyncRequestCallback = null;
            return true;
        }

        /// <summary>
        /// Scrolls the panel so that the time value lines up horizontally with screen point p, then
        /// refreshes the connection if connected; without a scroll owner it does nothing.
        /// </summary>
        public void SyncValue(MTime value, Point p)
        {
            if (Panel.ScrollOwner == null)
            {
                return;
            }

            if (Panel.IsVisible)
            {
                // Scrolling happens only when the value's current screen X differs from p's X.
                if (TranslateValue(value).X != p.X)
                {
                    // The new offset is the value's content X minus p's position within the
                    // viewport; with the value at 1000, p at panel X 450 and an offset of 300, the
                    // offset becomes 850.
                    Panel.ScrollOwner.ScrollToHorizontalOffset(Panel.TranslateTime(value) - (Panel.PointFromScreen(p).X - Panel.ScrollOwner.HorizontalOffset));
                    _pendingSyncRequestCallback = null;
                    // Clearing the request and the callback marks the panel as settled for
                    // CheckSyncReady.
                    Panel.RequestScrollToOffset = Double.NaN;
                }
            }
            if (_isConnected)
            {
                NotifyConnectionChanged();
            }
        }

        /// <summary>
        /// Stores the time range and connects on first use; ConnectControl already notifies, so a
        /// first call recomputes the points twice.
        /// </summary>
        public void SetConnectionRange(MTime startValue, MTime endValue)
        {
            _connectionStartValue = startValue;
            _connectionEndValue = endValue;

            if (!_isConnected)
            {
                ConnectControl();
            }

            NotifyConnectionChanged();
        }

        private Point TranslateValue(MTime value)
        {
            bool bOutOfView;
            return TranslateValue(value, out bOutOfView);
        }

        /// <summary>
        /// A hidden panel gives the origin and out of view. Otherwise out of view means outside the
        /// model's visible time range, but the point is still computed.
        /// </summary>
        public Point TranslateValue(MTime value, out bool bOutOfView)
        {
            bOutOfView = true;
            if (!Panel.IsVisible)
            {
                return new Point();
            }

            bOutOfView = StorylineModel.VisibleStartTime > value || StorylineModel.VisibleEndTime < value;

            // The X position is truncated to a whole pixel before it is converted to screen
            // coordinates, and Y is always 0.
            return Panel.PointToScreen(new Point(Math.Truncate(Panel.TranslateTime(value)), 0));
        }

        #endregion

        #region private data

        private readonly StorylineViewControl _uiElement;
        /// <summary>
        /// Width of the dragged item used for x1 and x2 in the drop zone; it is set at drag begin
        /// or when feedback is scaled, and reset to zero after a drop.
        /// </summary>
        private Size _dragFeedbackSize;
        private readonly DropManager _dropManager;
        private readonly DragManager _dragManager;
        private readonly ClipboardManager _clipboardManager;
        private readonly ModelCommand _storylineLoadedCommand;
        private readonly ModelCommand _storylineOpenContextMenuCommand;

        /// <summary>
        /// Time bounds of the connected range; NotifyConnectionChanged turns them into
        /// ConnectionStart and ConnectionEnd.
        /// </summary>
        private MTime _connectionStartValue;
        private MTime _connectionEndValue;
        private Point _connectionStart;
        private Point _connectionEnd;

        /// <summary>
        /// True between ConnectControl and Disconnect; SyncValue refreshes the connection points
        /// only while this is set.
        /// </summary>
        private bool _isConnected;
        /// <summary>
        /// Callback from CheckSyncReady that waits until the panel's scroll request clears; it is
        /// cleared by SyncValue, Disconnect and the next ready check.
        /// </summary>
        private Action _pendingSyncRequestCallback;

        #endregion
    }
}
