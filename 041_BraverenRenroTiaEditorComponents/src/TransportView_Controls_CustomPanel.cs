/*
 * A WPF panel that lays out transport-control children in one horizontal row. Each child carries
 * an attached flag value saying which element it is, and the Elements mask chooses which flags are
 * shown. Measuring sums the widths of the enabled children and, while the row is too wide, drops
 * element groups in a fixed order, leaving the reduced mask in _elements and the remaining width
 * in _dWidth. Arranging reads that state, so it relies on a prior measure pass. It then hides the
 * dropped children and centres the row, either around the PlayToCenter child relative to a tagged
 * ancestor Grid or as a whole.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class TransportView_Controls_CustomPanel : Panel
    {
        /// <summary>
        /// Because the default is PlayToCenter, a child that never had Element set is treated as
        /// the PlayToCenter element, and changing a child's value remeasures the layout.
        /// </summary>
        [System.Windows.Localizability(System.Windows.LocalizationCategory.NeverLocalize)]
        public static readonly DependencyProperty ElementProperty =
            DependencyProperty.RegisterAttached("Element",
                typeof(TransportElements), typeof(TransportView_Controls_CustomPanel),
                new FrameworkPropertyMetadata(TransportElements.PlayToCenter,
                    FrameworkPropertyMetadataOptions.AffectsMeasure));

        /// <summary>
        /// The default mask is All, and changing it remeasures both this panel and its parent.
        /// </summary>
        public static readonly DependencyProperty ElementsProperty =
            DependencyProperty.Register("Elements",
                typeof(TransportElements), typeof(TransportView_Controls_CustomPanel),
                new FrameworkPropertyMetadata(TransportElements.All, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsParentMeasure));

        /// <summary>
        /// Working copy of Elements after MeasureOverride has removed groups to fit;
        /// ArrangeOverride and the offset helpers read this copy, not Elements.
        /// </summary>
        private TransportElements _elements;

        /// <summary>
        /// Summed desired width of the children still enabled after fitting, used by
        /// GetDefaultOffset.
        /// </summary>
        private double _dWidth;

        public static void SetElement(DependencyObject element, TransportElements elem)
        {
            element.SetValue(ElementProperty, elem);
        }

        public static TransportElements GetElement(DependencyObject element)
        {
            return (TransportElements)element.GetValue(ElementProperty);
        }

        [System.Windows.Localizability(System.Windows.LocalizationCategory.NeverLocalize)]
        public TransportElements Elements
        {
            get => (TransportElements)GetValue(ElementsProperty);
            set => SetValue(ElementsProperty, value);
        }

        /// <summary>
        /// True only when the child's flags contain every bit of elem, so a child tagged with
        /// several flags matches each of them.
        /// </summary>
        private bool IsElement(TransportElements elem, FrameworkElement el)
        {
            if(el.GetValue(ElementProperty) is TransportElements) 
            { 
                var t = (TransportElements)el.GetValue(ElementProperty);
                return (t & elem) == elem;
            }
            return false;
        }

        /// <summary>
        /// True when the child shares any bit with the mask; a child whose flag value is zero is
        /// never enabled.
        /// </summary>
        private bool IsElementEnabled(TransportElements lookin_els, FrameworkElement el)
        {
            var elem = (TransportElements)el.GetValue(ElementProperty);
            return (lookin_els & elem) != 0;
        }

        /// <summary>
        /// Returns early when no bit of oftype is left in flags, so a group is never subtracted
        /// twice; otherwise it subtracts the width of each matching child and clears those bits.
        /// </summary>
        private void DisableAllElements(ref TransportElements flags, ref double TotalWidth, TransportElements oftype)
        {
            if ((flags & oftype) == 0) 
            { 
                return;
            }
            foreach (FrameworkElement f in this.InternalChildren)
            {
                if (IsElement(oftype, f)) 
                { 
                    TotalWidth -= f.DesiredSize.Width; 
                }
            }
            flags &= ~oftype;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            bool reorganize = true;
            double height = 0;
            _dWidth = 0;

            _elements = Elements;
            foreach (FrameworkElement element in this.InternalChildren)
            {
                // Every child is measured, including disabled ones, so DesiredSize is valid for
                // later width sums.
                element.Measure(availableSize);
                if (IsElementEnabled(_elements, element))
                {
                    _dWidth += element.DesiredSize.Width;
                    height = Math.Max(height, element.DesiredSize.Height);
                }
            }

            var rootmodel = ((this.DataContext as TransportModel)?.FindRootModel() as IMovieEditorModel);

            // now we'll fit items into panel
            for (int i = 0; reorganize && _dWidth > availableSize.Width; i++)
            {
                // Each loop pass removes one group, in this order, until the row fits; after case
                // 8 the default ends the loop even if it still overflows. For example, with 300
                // available and 360 needed, removing a 40-wide PlaySpeed leaves 320, then removing
                // a 30-wide PlayPreview leaves 290 and the loop stops. If a group is absent, the
                // pass changes nothing and moves on.
                switch (i)
                {
                    case 0: // step one: we will remove play speed
                        DisableAllElements(ref _elements, ref _dWidth, TransportElements.PlaySpeed);
                        break;
                    case 1:
                        DisableAllElements(ref _elements, ref _dWidth, TransportElements.PlayPreview);
                        break;
                    case 2:
                        DisableAllElements(ref _elements, ref _dWidth, TransportElements.Forward);
                        break;
                    case 3:
                        DisableAllElements(ref _elements, ref _dWidth, TransportElements.FrameForward);
                        break;
                    case 4:
                        DisableAllElements(ref _elements, ref _dWidth, TransportElements.FrameBackward);
                        break;
                    case 5:
                        // SwapInOutPoints is dropped only when a root model is found and it is not
                        // in three- or four-point mode; otherwise this pass keeps it.
                        if (rootmodel != null && rootmodel.TimelineModel.IsThreeOrFourPointsMode == false)
                        {
                            DisableAllElements(ref _elements, ref _dWidth, TransportElements.SwapInOutPoints);
                        }
                        break;
                    case 6:
                        DisableAllElements(ref _elements, ref _dWidth, TransportElements.Backward);
                        break;
                    case 7:
                        DisableAllElements(ref _elements, ref _dWidth, TransportElements.OutPoint);
                        break;
                    case 8:
                        DisableAllElements(ref _elements, ref _dWidth, TransportElements.InPoint);
                        break;
                    default:
                        reorganize = false;
                        break;
                }
            }
            // Finite available dimensions are returned unchanged; infinite ones become the fitted
            // width and the tallest enabled child measured before any removal.
            Size desSize = availableSize;

            if (double.IsInfinity(desSize.Width))
                desSize.Width = _dWidth;

            if (double.IsInfinity(desSize.Height))
                desSize.Height = height;

            return desSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            base.ArrangeOverride(finalSize);

            double xPosition = 0;
            double offset = 0;
            // The reduced mask decides the centring mode, so if PlayToCenter was removed, the
            // default centring is used.
            bool isPlayToCenter = (((_elements & TransportElements.PlayToCenter) != 0));

            // Nearest visual ancestor Grid whose injected-element flag is set, or null.
            var grid = FindVisualParentByProp<Grid>(this, true);

            if (isPlayToCenter)
            {
                double inWidth = 0;
                double w = finalSize.Width;

                if (grid != null)
                {
                    if (grid.Tag != null)
                    {
                        // When the Grid has a Tag, the Tag's desired width (0 if it is not a
                        // UIElement) shifts the centre point, and the Grid's width replaces the
                        // panel width, so centring follows the Grid.
                        inWidth = (grid.Tag as UIElement)?.DesiredSize.Width ?? 0;
                        w = grid.DesiredSize.Width;
                    }
                }

                offset = GetPlayToCenterOffset(w, inWidth);

                double total_w = 0.0;
                // If the row starting at the centring offset would run past the panel's right
                // edge, the panel falls back to centring the whole row.
                foreach (FrameworkElement element in this.InternalChildren)
                {
                    if (IsElementEnabled(_elements, element))
                    {
                        total_w += element.DesiredSize.Width;
                        if (total_w + offset > finalSize.Width)
                        {
                            offset = GetDefaultOffset(finalSize.Width);
                            break;
                        }
                    }
                }
            }
            else
                offset = GetDefaultOffset(finalSize.Width);

            foreach (FrameworkElement element in this.InternalChildren)
            {
                if (IsElementEnabled(_elements, element))
                {
                    // Centres each child vertically inside the panel height.
                    double midPoint = (finalSize.Height - element.DesiredSize.Height) / 2;
                    // Enabled children are set visible on every pass because an earlier arrange
                    // may have hidden them.
                    element.Visibility = Visibility.Visible;
                    element.Arrange(new Rect(new System.Windows.Point(offset + xPosition, midPoint), new Size(element.DesiredSize.Width, element.DesiredSize.Height)));
                    xPosition += element.DesiredSize.Width;
                }
                else
                    element.Visibility = Visibility.Hidden;
            }

            return finalSize;
        }

        /// <summary>
        /// Centres the whole fitted row, clamped at 0 so an overflowing row starts at the left
        /// edge; for example, width 400 and _dWidth 300 give 50.
        /// </summary>
        private double GetDefaultOffset(double finalWidth)
        {
            return Math.Max(0, (finalWidth - _dWidth) / 2);
        }

        /// <summary>
        /// Sums the widths of the enabled children before the first PlayToCenter child plus half of
        /// its width, stopping at the next enabled child, and subtracts that sum and offs from half
        /// of finalWidth, clamped at 0. For example, finalWidth 600, offs 100, 80 before and a
        /// 40-wide centre child give 300 - 200 = 100.
        /// </summary>
        private double GetPlayToCenterOffset(double finalWidth, double offs)
        {
            bool beforeCenterElement = true;
            double total_w = 0.0;
            foreach (FrameworkElement element in this.InternalChildren)
            {
                if (IsElementEnabled(_elements, element))
                {
                    bool is_plus_one = ((TransportElements)element.GetValue(ElementProperty) == TransportElements.PlayToCenter);
                    if (is_plus_one)
                    {
                        total_w += element.DesiredSize.Width / 2;
                        beforeCenterElement = !beforeCenterElement;
                    }
                    else if (beforeCenterElement == false)
                        break;
                    else
                        total_w += element.DesiredSize.Width;
                }
            }
            return Math.Max(0, finalWidth / 2 - (total_w + offs));
        }

        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Returns closest parent of type T and with property value defined by 'injected' parameter
        /// </summary>
        private static T FindVisualParentByProp<T>(DependencyObject element, bool injected) where T : DependencyObject
        {
            // The walk starts at the element itself and checks the injected flag on every
            // ancestor, returning the first one that matches both criteria.
            for (DependencyObject i = element; i != null; i = System.Windows.Media.VisualTreeHelper.GetParent(i))
            {
                bool e = TransportViewHelper.GetHasInjectedElement(i);
                if (i is T typed_i && e == injected)
                {
                    // an element that has correct property value, too
                    return typed_i;
                }
            }
            // there was not an element that matches both 'by type' and 'by property' criteria
            return null;
        }
    }
}
