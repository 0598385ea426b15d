// Stand-in for the WPF Toolkit's AccordionItem: a header that opens or closes its content.
using System.Windows.Data;
using System.Windows.Input;

namespace System.Windows.Controls
{
    public class AccordionItem : HeaderedContentControl
    {
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
            "IsSelected", typeof(bool), typeof(AccordionItem), new FrameworkPropertyMetadata(false, OnIsSelectedChanged));

        private static readonly ControlTemplate ItemTemplate = CreateTemplate();

        private FrameworkElement _header;

        public AccordionItem()
        {
            // A local Template outranks style setters, so styles cannot retemplate this item,
            // unlike the toolkit's, which gets its template from a default style.
            Template = ItemTemplate;
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (_header != null)
            {
                _header.MouseLeftButtonDown -= OnHeaderMouseLeftButtonDown;
            }
            _header = GetTemplateChild("PART_Header") as FrameworkElement;
            if (_header != null)
            {
                _header.MouseLeftButtonDown += OnHeaderMouseLeftButtonDown;
            }
        }

        private void OnHeaderMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the open item closes it, leaving none open; the toolkit's Accordion in its
            // default One selection mode keeps one open.
            IsSelected = !IsSelected;
        }

        private static void OnIsSelectedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AccordionItem item = (AccordionItem)d;
            Accordion owner = ItemsControl.ItemsControlFromItemContainer(item) as Accordion;
            if ((bool)e.NewValue && owner != null)
            {
                owner.OnItemSelected(item);
            }
        }

        /// <summary>
        /// The header on top; the content below it, shown while the item is selected.
        /// </summary>
        private static ControlTemplate CreateTemplate()
        {
            FrameworkElementFactory panel = new FrameworkElementFactory(typeof(DockPanel));

            FrameworkElementFactory header = new FrameworkElementFactory(typeof(ContentPresenter), "PART_Header");
            header.SetValue(ContentPresenter.ContentSourceProperty, "Header");
            header.SetValue(DockPanel.DockProperty, Dock.Top);
            panel.AppendChild(header);

            FrameworkElementFactory content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetValue(ContentPresenter.ContentSourceProperty, "Content");
            content.SetBinding(UIElement.VisibilityProperty, new Binding("IsSelected")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });
            panel.AppendChild(content);

            ControlTemplate template = new ControlTemplate(typeof(AccordionItem));
            template.VisualTree = panel;
            return template;
        }
    }
}
