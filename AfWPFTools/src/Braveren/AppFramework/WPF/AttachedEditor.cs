/*
 * Shows a TextBox as an adorner over a TextBlock while EditState is true, and removes it when the
 * edit ends. Attach and Detach, called through the AbstractTextBlock attached property, set the
 * target. EditState changes, key presses and focus loss then drive BeginEdit, Commit and EndEdit.
 * The _adorner field is the only edit state: it is non-null exactly while an edit box is shown, so
 * repeated calls to these steps do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// The in-place editor of a TextBlock it is attached to (AbstractTextBlock.Editor): while
    /// EditState is true a TextBox in EditElementStyle lies over the text block. Enter, or
    /// leaving the box, takes its text into Text and runs CommandOnActionKey with it; Escape drops
    /// the edit. Either ends the edit (EditState false). Being a Freezable, its bindings see the
    /// text block's DataContext.
    /// </summary>
    public class AttachedEditor : Freezable
    {
        public static readonly DependencyProperty CommandOnActionKeyProperty = DependencyProperty.Register(
            "CommandOnActionKey", typeof(System.Windows.Input.ICommand), typeof(AttachedEditor));

        public static readonly DependencyProperty EditStateProperty = DependencyProperty.Register(
            "EditState", typeof(bool), typeof(AttachedEditor),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnEditStateChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(AttachedEditor),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty EditElementStyleProperty = DependencyProperty.Register(
            "EditElementStyle", typeof(Style), typeof(AttachedEditor));

        /// <summary>
        /// The text block being edited; null when detached.
        /// </summary>
        private TextBlock _target;
        private EditAdorner _adorner;

        public System.Windows.Input.ICommand CommandOnActionKey
        {
            get { return (System.Windows.Input.ICommand)GetValue(CommandOnActionKeyProperty); }
            set { SetValue(CommandOnActionKeyProperty, value); }
        }

        public bool EditState
        {
            get { return (bool)GetValue(EditStateProperty); }
            set { SetValue(EditStateProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public Style EditElementStyle
        {
            get { return (Style)GetValue(EditElementStyleProperty); }
            set { SetValue(EditElementStyleProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            // Freezable requires this for cloning; it returns a fresh editor with no target.
            return new AttachedEditor();
        }

        internal void Attach(TextBlock target)
        {
            _target = target;
            // Work is needed here only if an edit was already requested; otherwise the next
            // EditState change opens it.
            if (_target != null && EditState)
            {
                if (_target.IsLoaded)
                {
                    BeginEdit();
                }
                else
                {
                    // The edit was asked for before the text block was shown.
                    _target.Loaded += OnTargetLoaded;
                }
            }
        }

        internal void Detach()
        {
            EndEdit();
            if (_target != null)
            {
                // Drops a pending Loaded wait, so a detached editor does not open an edit box
                // later.
                _target.Loaded -= OnTargetLoaded;
            }
            _target = null;
        }

        private void OnTargetLoaded(object sender, RoutedEventArgs e)
        {
            // The handler unhooks itself after one call. EditState is checked again because it may
            // have been cleared while waiting.
            _target.Loaded -= OnTargetLoaded;
            if (EditState)
            {
                BeginEdit();
            }
        }

        private static void OnEditStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AttachedEditor editor = (AttachedEditor)d;
            if ((bool)e.NewValue)
            {
                editor.BeginEdit();
            }
            else
            {
                editor.EndEdit();
            }
        }

        private void BeginEdit()
        {
            // With no target, or with an edit box already open, there is nothing to do.
            if (_target == null || _adorner != null)
            {
                return;
            }
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(_target);
            // Without an adorner layer above the text block, no box is shown and nothing else
            // changes.
            if (layer == null)
            {
                return;
            }
            // Starts from Text when it is set, otherwise from the text block's own text, so an
            // unbound editor edits what is displayed.
            TextBox box = new TextBox { Text = Text ?? _target.Text };
            if (EditElementStyle != null)
            {
                box.Style = EditElementStyle;
            }
            box.KeyDown += OnEditKeyDown;
            box.LostKeyboardFocus += OnEditLostFocus;
            // Focus and selection wait until the box is loaded in the adorner layer, so typing
            // replaces the whole text straight away.
            box.Loaded += delegate
            {
                box.Focus();
                box.SelectAll();
            };
            _adorner = new EditAdorner(_target, box);
            layer.Add(_adorner);
        }

        private void EndEdit()
        {
            if (_adorner == null)
            {
                return;
            }
            EditAdorner adorner = _adorner;
            // Cleared first, so any EndEdit or Commit reached while this one runs returns at once.
            // The box's handlers are unhooked before it leaves the layer.
            _adorner = null;
            adorner.Box.KeyDown -= OnEditKeyDown;
            adorner.Box.LostKeyboardFocus -= OnEditLostFocus;
            // The layer is looked up again from the adorned element because the one found in
            // BeginEdit is not stored.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(adorner.AdornedElement);
            if (layer != null)
            {
                layer.Remove(adorner);
            }
        }

        private void Commit()
        {
            if (_adorner == null)
            {
                return;
            }
            // The text is read before EndEdit removes the box.
            string text = _adorner.Box.Text;
            EndEdit();
            Text = text;
            System.Windows.Input.ICommand command = CommandOnActionKey;
            // The command receives the edited text as its parameter and is skipped when CanExecute
            // refuses it; Text is updated either way.
            if (command != null && command.CanExecute(text))
            {
                command.Execute(text);
            }
            // This runs EndEdit again through the property callback, which now returns at once.
            EditState = false;
        }

        private void OnEditKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Commit();
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                // Escape discards the box's text, leaving Text and the command untouched.
                EndEdit();
                EditState = false;
                e.Handled = true;
            }
        }

        private void OnEditLostFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Moving focus elsewhere, by clicking or tabbing, commits the edit just as Enter does.
            Commit();
        }

        /// <summary>
        /// Holds the edit box over the text block, at least as wide as it.
        /// </summary>
        private class EditAdorner : Adorner
        {
            private readonly TextBox _box;

            public EditAdorner(UIElement adornedElement, TextBox box)
                : base(adornedElement)
            {
                _box = box;
                // Together with VisualChildrenCount and GetVisualChild, this makes the box a
                // visual child of the adorner, so it is rendered and receives input.
                AddVisualChild(box);
            }

            public TextBox Box
            {
                get { return _box; }
            }

            protected override int VisualChildrenCount
            {
                get { return 1; }
            }

            protected override Visual GetVisualChild(int index)
            {
                return _box;
            }

            protected override Size MeasureOverride(Size constraint)
            {
                _box.Measure(constraint);
                // Example: a box wanting 80×22 over a 120×16 text block measures as 120×22.
                return new Size(System.Math.Max(_box.DesiredSize.Width, AdornedElement.RenderSize.Width), _box.DesiredSize.Height);
            }

            protected override Size ArrangeOverride(Size finalSize)
            {
                // Arranging also raises the height to the text block's, so the same case arranges
                // at 120×22, while a 120×30 block would give 120×30.
                Size size = new Size(System.Math.Max(_box.DesiredSize.Width, AdornedElement.RenderSize.Width), System.Math.Max(_box.DesiredSize.Height, AdornedElement.RenderSize.Height));
                _box.Arrange(new Rect(size));
                return size;
            }
        }
    }
}
