/*
 * Abstract user control that routes input from a player preview element to the IMGPlayerModel
 * found in its DataContext. Assigning InlayPreview moves all mouse, key, size and focus handlers
 * to the new element and tells the model whether the inlay is enabled; the input handlers do
 * nothing while no model is present. On Loaded it sets up drag-and-drop on the preview, the
 * clipboard commands, and a handler on the topmost element that commits pending text on a press;
 * Unloaded detaches these. While the model is editing, key presses strip input bindings from the
 * ancestor elements so typed keys reach the editor, and the next key up or text input restores
 * them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.AppFramework.WPF;
using System.Windows.Media;
using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public abstract class IMGPlayerViewControl : UserControl
    {
        /// <summary>
        /// Guards IMGPlayerViewControl_Loaded so repeated Loaded events do not set up drop and
        /// clipboard twice; Unloaded clears it so a later load sets them up again.
        /// </summary>
        private bool _isLoaded = false;
        private DropManager _dropManager;
        /// <summary>
        /// title/dvd video window
        /// </summary>
        protected abstract void OnCanDrop(object sender, DropEventArgs e);
        protected abstract void OnDropped(object sender, DropEventArgs e);

        /// <summary>
        /// 屏蔽所有快捷键
        /// </summary>
        private void RemoveInputBinding()
        {
            // If bindings are already stripped, the ancestors now have none, so the pass below
            // would save nothing and Clear would lose the saved lists; restoring first keeps them.
            if (_isRemovedBinding)
            {
                ReBindingInput();
            }
            lock (this)
            {
                _bindings.Clear();
                // The walk starts at the visual parent, so this control's own bindings stay; each
                // ancestor that has bindings has them copied, cleared and saved under that
                // element.
                UIElement p = VisualTreeHelper.GetParent(this) as UIElement;
                while (p != null)
                {
                    if (p.InputBindings != null && p.InputBindings.Count != 0)
                    {
                        var listbing = new List<InputBinding>();
                        foreach (object item in p.InputBindings)
                        {
                            var binding = item as InputBinding;
                            if (binding != null)
                            {
                                listbing.Add(binding);
                            }
                        }
                        p.InputBindings.Clear();
                        _bindings.Add(p, listbing);
                    }
                    p = VisualTreeHelper.GetParent(p) as UIElement;
                }
                _isRemovedBinding = true;
            }
        }
        /// <summary>
        /// 还原所有快捷键
        /// </summary>
        private void ReBindingInput()
        {
            lock (this)
            {
                // The flag is reset even when nothing was saved, so an empty removal still counts
                // as restored.
                _isRemovedBinding = false;
                if (_bindings.Count == 0)
                {
                    return;
                }

                // Walks from this control up the same visual chain and puts each saved list back
                // on its element; the dictionary is then emptied, so a second call adds nothing.
                UIElement p = this;
                while (p != null)
                {
                    if (_bindings.ContainsKey(p))
                    {
                        foreach (InputBinding binding in _bindings[p])
                        {
                            p.InputBindings.Add(binding);
                        }
                    }
                    p = VisualTreeHelper.GetParent(p) as UIElement;
                }

                _bindings.Clear();
            }
        }

        public FrameworkElement InlayPreview
        {
            set
            {
                // Handlers come off the old element before they go on the new one, so only the
                // current preview drives the model; assigning null disables the inlay through
                // MouseEventHooked.
                if (_inlayPreview != null)
                {
                    _inlayPreview.MouseEnter -= OnMouseEnter;
                    _inlayPreview.MouseLeave -= OnMouseLeave;
                    _inlayPreview.MouseRightButtonDown -= OnMouseRightButtonDown;
                    _inlayPreview.MouseLeftButtonDown -= OnMouseLeftButtonDown;
                    _inlayPreview.MouseMove -= OnMouseMove;
                    _inlayPreview.MouseLeftButtonUp -= OnMouseLeftButtonUp;
                    _inlayPreview.PreviewKeyDown -= OnPreviewKeyDown;
                    _inlayPreview.KeyDown -= OnKeyDown;
                    _inlayPreview.KeyUp -= OnKeyUp;
                    _inlayPreview.SizeChanged -= OnSizeChanged;
                    _inlayPreview.LostKeyboardFocus -= InlayFrame_LostKeyboardFocus;
                    this.MouseEventHooked = false;
                }

                _inlayPreview = value;

                if (_inlayPreview != null)
                {
                    _inlayPreview.MouseEnter += OnMouseEnter;
                    _inlayPreview.MouseLeave += OnMouseLeave;
                    _inlayPreview.MouseRightButtonDown += OnMouseRightButtonDown;
                    _inlayPreview.MouseLeftButtonDown += OnMouseLeftButtonDown;
                    _inlayPreview.MouseMove += OnMouseMove;
                    _inlayPreview.MouseLeftButtonUp += OnMouseLeftButtonUp;
                    _inlayPreview.PreviewKeyDown += OnPreviewKeyDown;
                    _inlayPreview.KeyDown += OnKeyDown;
                    _inlayPreview.KeyUp += OnKeyUp;
                    _inlayPreview.SizeChanged += OnSizeChanged;
                    _inlayPreview.LostKeyboardFocus += InlayFrame_LostKeyboardFocus;
                    this.MouseEventHooked = true;
                }
            }
            get
            {
                return _inlayPreview;
            }
        }

        private System.Windows.FrameworkElement _inlayPreview = null;
        private bool _mouseEventHooked = false;
        /// <summary>
        /// Mirrored into the model's IsInlayEnabled; OnDataContextChanged copies the value to a
        /// model that arrives after the preview was set.
        /// </summary>
        private bool MouseEventHooked
        {
            set
            {
                _mouseEventHooked = value;
                //inlay4 ui need to change when is inlay is editable
                if (MyModel != null)
                {
                    MyModel.IsInlayEnabled = value;
                }
            }
            get { return _mouseEventHooked; }
        }

        public IMGPlayerViewControl()
        {
            this.Loaded += IMGPlayerViewControl_Loaded;
            this.Unloaded += IMGPlayerViewControl_Unloaded;
            this.DataContextChanged += OnDataContextChanged;
            // Text input is taken from this control through TextCompositionManager, not from the
            // preview element, and is forwarded as composed text.
            System.Windows.Input.TextCompositionManager.AddTextInputHandler(this, OnTextComposition);
        }

        void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (MyModel != null)
            {
                MyModel.PropertyChanged -= OnLayerPropertyChanged;
            }
            // A DataContext that is not an IMGPlayerModel leaves MyModel null, which turns the
            // input handlers into no-ops.
            MyModel = this.DataContext as IMGPlayerModel;

            if (MyModel == null)
            {
                return;
            }
            MyModel.PropertyChanged += OnLayerPropertyChanged;
            this.MyModel.IsInlayEnabled = this.MouseEventHooked;

        }

        private void OnLayerPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "InlayHasKeyboardFocus")
            {
                // Focus is only moved when the model asks for it and the preview does not already
                // hold it.
                if (MyModel != null && MyModel.InlayHasKeyboardFocus && Keyboard.FocusedElement != InlayPreview)
                {
                    Keyboard.Focus(InlayPreview);
                }
            }
        }

        void IMGPlayerViewControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (_isLoaded)
            {
                return;
            }
            // Replays the focus request, so a model that already wants keyboard focus gets it once
            // the control is loaded.
            OnLayerPropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs("InlayHasKeyboardFocus"));
            _isLoaded = true;

            // The drop manager is built around the InlayPreview value at load time, and the same
            // OnCanDrop handler answers both the first and the repeated drop checks.
            _dropManager = new DropManager(InlayPreview);
            var style = this.FindResource("TitlePlayerDropFeedbackControl") as Style;
            if (style != null)
            {
                _dropManager.DropFeedBackStyle = style;
            }
            _dropManager.AllowDropFlags = DropFlags.CLIP;
            _dropManager.CanDrop += OnCanDrop;
            _dropManager.CanDropRepeated += OnCanDrop;
            _dropManager.Dropped += OnDropped;

            _clipboardMgr = new ClipboardManager(this, ClipboardManager.Activation.WHENFOCUSWITHIN);
            _clipboardMgr.Activate();
            _clipboardMgr.Cut += _clipboardMgr_Cut;
            _clipboardMgr.Copy += _clipboardMgr_Copy;
            _clipboardMgr.Paste += _clipboardMgr_Paste;
            _clipboardMgr.Activated += _clipboardMgr_Activated;
            
            // Climbs the logical Parent chain to the topmost FrameworkElement. PreviewMouseDown
            // tunnels down from there, so a press anywhere under it commits pending text before
            // the target element handles the press.
            _top = this;
            while (_top.Parent != null && _top.Parent is FrameworkElement)
            {
                _top = _top.Parent as FrameworkElement;
            }
            _top.PreviewMouseDown += top_PreviewMouseDown;
        }
    
        void top_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (MyModel != null)
            {
                MyModel.CommitTextCommand();
            }   
        }

        /// <summary>
        /// Detaches the handlers wired in Loaded so the drop manager, clipboard manager and top
        /// element no longer call into this control; new managers are created on the next load.
        /// </summary>
        void IMGPlayerViewControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _isLoaded = false;
            if (_top != null)
            {
                _top.PreviewMouseDown -= top_PreviewMouseDown;
            }
            if (_dropManager != null)
            {
                _dropManager.CanDrop -= OnCanDrop;
                _dropManager.CanDropRepeated -= OnCanDrop;
                _dropManager.Dropped -= OnDropped;
            }
            if (_clipboardMgr != null)
            {
                _clipboardMgr.Cut -= _clipboardMgr_Cut;
                _clipboardMgr.Copy -= _clipboardMgr_Copy;
                _clipboardMgr.Paste -= _clipboardMgr_Paste;
                _clipboardMgr.Activated -= _clipboardMgr_Activated;
            }
        }

        protected virtual void OnMouseEnter(object sender, MouseEventArgs e)
        {
        }

        protected virtual void OnMouseLeave(object sender, MouseEventArgs e)
        {
        }

        protected virtual void OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (MyModel != null)
            {
                MyModel.InlayHasKeyboardFocus = true;
            }
        }

        void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement feSender = sender as FrameworkElement;
            if (MyModel != null)
            {
                // The first click into an unfocused preview takes keyboard focus for the model and
                // activates the clipboard manager again.
                if (!MyModel.InlayHasKeyboardFocus)
                {
                    MyModel.InlayHasKeyboardFocus = true;
                    _clipboardMgr.Activate();
                }
                
                Point curMousPosition = e.GetPosition(feSender);

                // PreDealPoint may adjust the point through ref; when it returns false the press
                // is dropped without capturing the mouse or notifying the model.
                if (!(MyModel.PreDealPoint(ref curMousPosition)))
                {
                    return;
                }
                // Capturing the mouse keeps move and button-up events coming to the preview even
                // when the pointer leaves it during a drag.
                feSender.CaptureMouse();
                MyModel.MouseButtonDownCommand(curMousPosition, e.ClickCount);
            }
        }

        /// <summary>
        /// Does not forward positions; it only asks the model to return to its natural position,
        /// and subclasses may override it.
        /// </summary>
        protected virtual void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (MyModel != null)
            {
                MyModel.SetNaturalPositionCommand();
            }
        }

        void OnMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement feSender = sender as FrameworkElement;

            if (MyModel != null)
            {
                Point curMousPosition = e.GetPosition(feSender);
                // The up event is always sent and capture always released; the second argument is
                // true when PreDealPoint rejected the point.
                if (!(MyModel.PreDealPoint(ref curMousPosition)))
                {
                    MyModel.MouseButtonUpCommand(curMousPosition, true);
                    feSender.ReleaseMouseCapture();
                    return;
                }
                MyModel.MouseButtonUpCommand(curMousPosition, false);
                feSender.ReleaseMouseCapture();
            }
        }

        void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement feSender = sender as FrameworkElement;

            if (MyModel != null)
            {
                // Reports the preview element's rendered size, not this control's.
                MyModel.UpdateInlaySizeCommand(feSender.ActualWidth, feSender.ActualHeight);
            }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (MyModel != null &&
                (e.Key == Key.Right ||
                e.Key == Key.Left ||
                e.Key == Key.Up ||
                e.Key == Key.Down))
            {
                // Marking arrow keys handled here stops the bubbling KeyDown, so OnKeyDown does
                // not send them to the model a second time.
                e.Handled = true;
                MyModel.KeyDownCommand(e.Key, e.SystemKey, System.Windows.Input.Keyboard.Modifiers, e.IsRepeat);
                return;
            }

            // Stripping happens in the preview phase, before KeyDown bubbles up to ancestors whose
            // bindings would otherwise act on the key.
            if (MyModel != null && MyModel.IsInEdit())
            {
                //把输入快捷键文字或者数字时phototool不会收到快捷键时，无法输入文字KeyDown事件变的函数问题。
                RemoveInputBinding();
            }
        }

        /// <summary>
        /// Saved input bindings keyed by the ancestor they were removed from; filled by
        /// RemoveInputBinding and emptied by ReBindingInput.
        /// </summary>
        private Dictionary<UIElement, List<InputBinding>> _bindings = new Dictionary<UIElement, List<InputBinding>>();
        private bool _isRemovedBinding = false;

        void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (MyModel != null)
            {
                MyModel.KeyDownCommand(e.Key, e.SystemKey, System.Windows.Input.Keyboard.Modifiers, e.IsRepeat);
            }
        }

        protected IMGPlayerModel MyModel { get; set; }
        void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (MyModel != null)
            {
                MyModel.KeyUpCommand(e.Key, e.SystemKey, System.Windows.Input.Keyboard.Modifiers);
            }
            // Runs after every key up, so bindings stay removed only for the span of one key
            // press.
            ReBindingInput();
        }

        void OnTextComposition(object sender, TextCompositionEventArgs e)
        {
            if (MyModel != null)
            {
                MyModel.TextCompositionInputCommand(e.Text);
            }

            // Text input restores the bindings as well, independently of key up.
            ReBindingInput();
        }

        void InlayFrame_LostKeyboardFocus(object sender, RoutedEventArgs e)
        {
            // focus fromInlayFrame to other control want to commit text edit
            if (MyModel != null)
            {
                MyModel.InlayHasKeyboardFocus = false;
            }
        }

        private ClipboardManager _clipboardMgr;

        void _clipboardMgr_Activated(object sender, ClipboardEventArgs e)
        {
            // Each time the clipboard manager activates, the cut, copy and paste flags are
            // refreshed from the model's commands.
            _clipboardMgr.CanCut = MyModel.CutCommand.CanExecute(e);
            _clipboardMgr.CanCopy = MyModel.CopyCommand.CanExecute(e);
            _clipboardMgr.CanPaste = MyModel.PasteCommand.CanExecute(e);
        }

        void _clipboardMgr_Cut(object sender, ClipboardEventArgs e)
        {
            MyModel.CutCommand.Execute(e);
            // After a cut or copy, paste availability is asked again from the model; a paste
            // leaves the flags as they were.
            _clipboardMgr.CanPaste = MyModel.PasteCommand.CanExecute(e);
        }

        void _clipboardMgr_Copy(object sender, ClipboardEventArgs e)
        {
            MyModel.CopyCommand.Execute(e);
            _clipboardMgr.CanPaste = MyModel.PasteCommand.CanExecute(e);
        }

        void _clipboardMgr_Paste(object sender, ClipboardEventArgs e)
        {
            MyModel.PasteCommand.Execute(e);
        }

        /// <summary>
        /// Topmost FrameworkElement found on load, kept so Unloaded can remove the PreviewMouseDown
        /// handler from the same element.
        /// </summary>
        private FrameworkElement _top;

    }
}
