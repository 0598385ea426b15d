/*
 * Lays out tool controls around and over a browser item's thumbnail. Each child's attached
 * Placement puts it in one of four zones: a top band (TopLeft, TopRight), a bottom band
 * (BottomLeft, BottomRight), the centered inner area (Center), or a left or right column of equal
 * slots (Left, Right). MeasureOverride works out the band heights first, then the centered tools,
 * then the slot heights and the column tools. ArrangeOverride positions every child using band
 * heights stored during measure, so it depends on a measure pass having run before it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.Util
{
  /// <summary>
  /// Layout-class for displaying tools on browser items.
  /// </summary>
  public class BrowserItemThumbnailToolPanel : Panel
  {
    #region Dependency Properties

    /// <summary>
    /// Left and Right are added straight into the width, while a NaN Top or Bottom means that band
    /// is sized to its tallest tool instead of to a fixed height.
    /// </summary>
    public static readonly DependencyProperty BorderThicknessProperty =
        DependencyProperty.Register(
                    "BorderThickness",
                    typeof(Thickness),
                    typeof(BrowserItemThumbnailToolPanel),
                    new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Sets how many equal slots the left column's height is split into; values below one are
    /// treated as one when slot heights are computed.
    /// </summary>
    public static readonly DependencyProperty InnerAreaLeftSlotCountProperty =
        DependencyProperty.Register(
                    "InnerAreaLeftSlotCount",
                    typeof(int),
                    typeof(BrowserItemThumbnailToolPanel),
                    new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty InnerAreaRightSlotCountProperty =
        DependencyProperty.Register(
                    "InnerAreaRightSlotCount",
                    typeof(int),
                    typeof(BrowserItemThumbnailToolPanel),
                    new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Top and Bottom shrink the height shared by the slots, Left and Right inset the Left and
    /// Right tools from the side borders, and Center tools ignore this margin.
    /// </summary>
    public static readonly DependencyProperty InnerAreaMarginProperty =
        DependencyProperty.Register(
                    "InnerAreaMargin",
                    typeof(Thickness),
                    typeof(BrowserItemThumbnailToolPanel),
                    new FrameworkPropertyMetadata(new Thickness(0), FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Selects the zone a child is laid out in; children that never set it count as Center tools.
    /// </summary>
    [Localizability(LocalizationCategory.NeverLocalize)]
    public static readonly DependencyProperty PlacementProperty = DependencyProperty.RegisterAttached(
                    "Placement",
                    typeof(BrowserItemToolPlacement),
                    typeof(BrowserItemThumbnailToolPanel),
                    new FrameworkPropertyMetadata(BrowserItemToolPlacement.Center, FrameworkPropertyMetadataOptions.AffectsMeasure));

    /// <summary>
    /// Zero-based slot index for Left and Right tools; this only shifts a tool vertically without
    /// changing its measured size, so it only triggers a new arrange.
    /// </summary>
    public static readonly DependencyProperty SlotPositionProperty =
        DependencyProperty.RegisterAttached(
                    "SlotPosition",
                    typeof(int),
                    typeof(BrowserItemThumbnailToolPanel),
                    new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.AffectsArrange));

    /// <summary>
    /// Read only for Center tools and turned into a measure constraint by GetModifiedLength; Auto
    /// passes on the whole inner area width.
    /// </summary>
    public static readonly DependencyProperty ToolWidthProperty =
        DependencyProperty.RegisterAttached(
                    "ToolWidth",
                    typeof(GridLength),
                    typeof(BrowserItemThumbnailToolPanel),
                    new FrameworkPropertyMetadata(GridLength.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure));

    public static readonly DependencyProperty ToolHeightProperty =
        DependencyProperty.RegisterAttached(
                    "ToolHeight",
                    typeof(GridLength),
                    typeof(BrowserItemThumbnailToolPanel),
                    new FrameworkPropertyMetadata(GridLength.Auto, FrameworkPropertyMetadataOptions.AffectsMeasure));

    #region CLR Accessors

    public Thickness BorderThickness
    {
      get { return (Thickness)GetValue(BorderThicknessProperty); }
      set { SetValue(BorderThicknessProperty, value); }
    }

    public int InnerAreaLeftSlotCount
    {
      get { return (int)GetValue(InnerAreaLeftSlotCountProperty); }
      set { SetValue(InnerAreaLeftSlotCountProperty, value); }
    }

    public int InnerAreaRightSlotCount
    {
      get { return (int)GetValue(InnerAreaRightSlotCountProperty); }
      set { SetValue(InnerAreaRightSlotCountProperty, value); }
    }

    public Thickness InnerAreaMargin
    {
      get { return (Thickness)GetValue(InnerAreaMarginProperty); }
      set { SetValue(InnerAreaMarginProperty, value); }
    }

    public static void SetPlacement(DependencyObject element, BrowserItemToolPlacement placement)
    {
      element.SetValue(PlacementProperty, placement);
    }

    public static BrowserItemToolPlacement GetPlacement(DependencyObject element)
    {
      return (BrowserItemToolPlacement)element.GetValue(PlacementProperty);
    }

    #endregion

    internal static void OnPlacementPropertyChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
    }

    public static void SetSlotPosition(DependencyObject element, int slotPos)
    {
      element.SetValue(SlotPositionProperty, slotPos);
    }

    public static int GetSlotPosition(DependencyObject element)
    {
      return (int)element.GetValue(SlotPositionProperty);
    }

    public static void SetToolWidth(DependencyObject element, GridLength width)
    {
      element.SetValue(ToolWidthProperty, width);
    }

    public static GridLength GetToolWidth(DependencyObject element)
    {
      return (GridLength)element.GetValue(ToolWidthProperty);
    }

    public static void SetToolHeight(DependencyObject element, GridLength height)
    {
      element.SetValue(ToolHeightProperty, height);
    }

    public static GridLength GetToolHeight(DependencyObject element)
    {
      return (GridLength)element.GetValue(ToolHeightProperty);
    }

    #endregion

    #region private methods/members

    /// <summary>
    /// Top and bottom band heights as resolved by MeasureOverride, where NaN has been replaced by 0
    /// or the tallest band tool; ArrangeOverride reads these values instead of BorderThickness.
    /// </summary>
    private double _measuredBorderThicknessTop;
    private double _measuredBorderThicknessBottom;
    /// <summary>
    /// Inner area size from the last measure, used only to build the desired size.
    /// </summary>
    private double _innerAreaWidth;
    private double _innerAreaHeight;

    #endregion

    #region public methods

    /// <summary>
    /// Initializes a new instance of the <see cref="BrowserItemThumbnailToolPanel"/> class.
    /// </summary>
    public BrowserItemThumbnailToolPanel()
    {
    }

    /// <summary>
    /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement"></see>-derived class.
    /// </summary>
    /// <param name="availableSize">The available size that parent elements can give to the child elements.</param>
    /// <returns>
    /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
    /// </returns>
    protected override Size MeasureOverride(Size availableSize)
    {
      _innerAreaWidth = 0;
      _innerAreaHeight = 0;

      // border inner area measurement
      bool topIsNaN = Double.IsNaN(BorderThickness.Top);
      bool bottomIsNaN = Double.IsNaN(BorderThickness.Bottom);

      // A NaN side starts at 0 here and is then raised to the tallest tool measured in that band.
      _measuredBorderThicknessTop = (!topIsNaN ? BorderThickness.Top : 0);
      _measuredBorderThicknessBottom = (!bottomIsNaN ? BorderThickness.Bottom : 0);

      foreach (UIElement child in Children)
      {
        switch ((BrowserItemToolPlacement)child.GetValue(PlacementProperty))
        {
        case BrowserItemToolPlacement.TopLeft:
        case BrowserItemToolPlacement.TopRight:
          // A fixed band limits the tool's height, while an auto band measures it with unbounded
          // height so that its natural height can set the band height.
          child.Measure(new Size(availableSize.Width, topIsNaN ? Double.PositiveInfinity : BorderThickness.Top));
          if (topIsNaN)
          {
            if (_measuredBorderThicknessTop < child.DesiredSize.Height)
            {
              _measuredBorderThicknessTop = child.DesiredSize.Height;
            }
          }
          break;

        case BrowserItemToolPlacement.BottomLeft:
        case BrowserItemToolPlacement.BottomRight:
          child.Measure(new Size(availableSize.Width, bottomIsNaN ? Double.PositiveInfinity : BorderThickness.Bottom));
          if (bottomIsNaN && _measuredBorderThicknessBottom < child.DesiredSize.Height)
          {
            _measuredBorderThicknessBottom = child.DesiredSize.Height;
          }
          break;
        }
      }

      // inner area measurement
      double borderThicknessHeight = _measuredBorderThicknessTop + _measuredBorderThicknessBottom;
      double borderThicknessWidth = BorderThickness.Left + BorderThickness.Right;

      double width1 = 0, width2 = 0, width3 = 0;
      double height1 = 0, height2 = 0, height3 = 0;
      // Measure centered inner area tools.
      foreach (UIElement child in Children)
      {
        if (((BrowserItemToolPlacement)child.GetValue(PlacementProperty)) == BrowserItemToolPlacement.Center)
        {
          GridLength toolWidth = (GridLength)child.GetValue(ToolWidthProperty);
          GridLength toolHeight = (GridLength)child.GetValue(ToolHeightProperty);

          // Example: 0.5* width with an available width of 200 and left and right borders of 5
          // each gives 0.5 × 190 = 95. The leftover space is clamped at 0, so a very small panel
          // never produces a negative constraint.
          Size childMeasurement = new Size(
            GetModifiedLength(child, Math.Max(availableSize.Width - borderThicknessWidth, 0), toolWidth),
            GetModifiedLength(child, Math.Max(availableSize.Height - borderThicknessHeight, 0), toolHeight));

          child.Measure(childMeasurement);

          // An absolute, finite width counts at its set length even if the child asks for less, so
          // a fixed-size Center tool reserves its full length.
          if (toolWidth.IsAbsolute && !Double.IsInfinity(childMeasurement.Width))
          {
            width3 = Math.Max(width3, childMeasurement.Width);
          }
          else
          {
            width3 = Math.Max(width3, child.DesiredSize.Width);
          }

          if (toolHeight.IsAbsolute && !Double.IsInfinity(childMeasurement.Height))
          {
            height3 = Math.Max(height3, childMeasurement.Height);
          }
          else
          {
            height3 = Math.Max(height3, child.DesiredSize.Height);
          }
        }
      }

      // Calculate slot size and measure the column tools.
      double slotHeightL = Math.Max((height3 - InnerAreaMargin.Top - InnerAreaMargin.Bottom) / Math.Max(InnerAreaLeftSlotCount, 1), 0);
      double slotHeightR = Math.Max((height3 - InnerAreaMargin.Top - InnerAreaMargin.Bottom) / Math.Max(InnerAreaRightSlotCount, 1), 0);

      foreach (UIElement child in Children)
      {
        double minWidth = 0, minHeight = 0;

        FrameworkElement fe = child as FrameworkElement;
        if (fe != null)
        {
          minWidth = fe.MinWidth;
          minHeight = fe.MinHeight;
        }


        switch ((BrowserItemToolPlacement)child.GetValue(PlacementProperty))
        {
        case BrowserItemToolPlacement.Left:
          // Both the available width and the slot height are raised to the child's MinWidth and
          // MinHeight, so a tool is never measured smaller than its minimum.
          child.Measure(new Size(Math.Max(availableSize.Width - borderThicknessWidth, minWidth), Math.Max(slotHeightL, minHeight)));
          width1 = Math.Max(width1, child.DesiredSize.Width);
          // Column tools stack vertically, so the column height is the sum of their heights and
          // the column width is that of the widest tool.
          height1 += child.DesiredSize.Height;
          break;

        case BrowserItemToolPlacement.Right:
          child.Measure(new Size(Math.Max(availableSize.Width - borderThicknessWidth, minWidth), Math.Max(slotHeightR, minHeight)));
          width2 = Math.Max(width2, child.DesiredSize.Width);
          height2 += child.DesiredSize.Height;
          break;
        }
      }

      // The inner area is as large as the largest of the left column, the right column and the
      // Center tools, because all three overlap in the same space.
      _innerAreaWidth = Math.Max(width1, Math.Max(width3, width2));
      _innerAreaHeight = Math.Max(Math.Max(height1, height2), height3);

      Size desiredSize = new Size(
        Math.Max((BorderThickness.Left + _innerAreaWidth) + BorderThickness.Right, 0),
        Math.Max(_measuredBorderThicknessTop + _innerAreaHeight + _measuredBorderThicknessBottom, 0));

      return desiredSize;
    }

    /// <summary>
    /// Turns a GridLength into a length: Auto gives the available length, Absolute gives its value,
    /// and Star gives value times available, so 2* on 40 gives 80. Any other case returns 0.
    /// </summary>
    private double GetModifiedLength(UIElement elem, double availableLength, GridLength length)
    {
      if (length.IsAuto)
      {
        return availableLength;
      }
      if (length.IsAbsolute)
      {
        return length.Value;
      }
      if (length.IsStar)
      {
        return length.Value * availableLength;
      }
      return 0.0;
    }

    /// <summary>
    /// When overridden in a derived class, positions child elements and determines a size for an <see cref="T:System.Windows.FrameworkElement"></see> derived class.
    /// </summary>
    /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
    /// <returns>
    /// The actual size that is used after the element is arranged in layout.
    /// </returns>
    protected override Size ArrangeOverride(Size finalSize)
    {
      // The panel never arranges smaller than it measured, so the band and slot offsets below stay
      // consistent with the measure pass.
      finalSize.Width = Math.Max(DesiredSize.Width, finalSize.Width);
      finalSize.Height = Math.Max(DesiredSize.Height, finalSize.Height);

      double slotHeightL = Math.Max((finalSize.Height - _measuredBorderThicknessTop - _measuredBorderThicknessBottom
                                         - InnerAreaMargin.Top - InnerAreaMargin.Bottom) / InnerAreaLeftSlotCount, 0);
      double slotHeightR = Math.Max((finalSize.Height - _measuredBorderThicknessTop - _measuredBorderThicknessBottom
                                         - InnerAreaMargin.Top - InnerAreaMargin.Bottom) / InnerAreaRightSlotCount, 0);

      // Size of the region between the border bands, which is the area Center tools are centered
      // in.
      double innerWidth = finalSize.Width - BorderThickness.Left - BorderThickness.Right;
      double innerHeight = finalSize.Height - _measuredBorderThicknessTop - _measuredBorderThicknessBottom;

      // Top edge of the first slot: below the top band and the top inner margin.
      double innerYTop = Math.Max(_measuredBorderThicknessTop + InnerAreaMargin.Top, 0);
      double innerYBottom = finalSize.Height - _measuredBorderThicknessBottom - InnerAreaMargin.Bottom;
      // Example: final height 120, bands of 10 and 10, margins of 5 and 5, and 2 left slots give
      // innerHeight 100 and a slot height of (100 − 10) / 2 = 45, with innerYTop 15.
      double innerHeightL = (innerHeight - InnerAreaMargin.Top - InnerAreaMargin.Bottom) / Math.Max(InnerAreaLeftSlotCount, 1);
      double innerHeightR = (innerHeight - InnerAreaMargin.Top - InnerAreaMargin.Bottom) / Math.Max(InnerAreaRightSlotCount, 1);

      bool topIsNaN = Double.IsNaN(BorderThickness.Top);
      bool bottomIsNaN = Double.IsNaN(BorderThickness.Bottom);

      foreach (UIElement child in Children)
      {
        // Band tools receive the panel's full width, so for TopRight and BottomRight the x offset
        // works out to 0. Within that full-width rectangle, a FrameworkElement's own
        // HorizontalAlignment decides which side it ends up on.
        double width = finalSize.Width;

        FrameworkElement fe = child as FrameworkElement;
        bool alignTop = false;
        if (fe != null)
        {
          // VerticalAlignment.Top pins a Left or Right tool to the top of its slot, and any other
          // alignment pins it to the slot's bottom.
          alignTop = fe.VerticalAlignment == VerticalAlignment.Top;
        }

        switch ((BrowserItemToolPlacement)child.GetValue(PlacementProperty))
        {
        case BrowserItemToolPlacement.TopLeft:
          // An auto top band gives the tool its desired height; a fixed band gives it exactly
          // BorderThickness.Top.
          if (topIsNaN)
          {
            child.Arrange(new Rect(
                 0,
                 0,
                 width,
                 child.DesiredSize.Height));
          }
          else
          {
            child.Arrange(new Rect(
                 0,
                 0,
                 width,
                 BorderThickness.Top));
          }
          break;

        case BrowserItemToolPlacement.TopRight:
          // Unlike TopLeft, this always uses the child's desired height, whether the top band is
          // fixed or auto.
          child.Arrange(new Rect(
            Math.Max(finalSize.Width - width, 0),
            0,
            width,
            (child.DesiredSize.Height)));
          break;

        case BrowserItemToolPlacement.BottomLeft:
          // Bottom tools fill the resolved bottom band, whose top edge is the final height minus
          // the band height, clamped at 0.
          child.Arrange(new Rect(
                 0,
                 Math.Max(finalSize.Height - _measuredBorderThicknessBottom, 0),
                 width,
                 _measuredBorderThicknessBottom));
          break;

        case BrowserItemToolPlacement.BottomRight:
          child.Arrange(new Rect(
                 Math.Max(finalSize.Width - width, 0),
                 Math.Max(finalSize.Height - _measuredBorderThicknessBottom, 0),
                 width,
                 _measuredBorderThicknessBottom));
          break;

        case BrowserItemToolPlacement.Center:
          // Centering is rounded to whole units and clamped at 0. Example: width 100, borders 4
          // and 4, giving innerWidth 92, and a 30-wide child give x = round(4 + 31) = 35.
          child.Arrange(
                new Rect(
                    Math.Max(Math.Round(BorderThickness.Left + ((innerWidth - child.DesiredSize.Width) / 2)), 0),
                    Math.Max(Math.Round(_measuredBorderThicknessTop + ((innerHeight - child.DesiredSize.Height) / 2)), 0),
                    child.DesiredSize.Width,
                    child.DesiredSize.Height));
          break;


        case BrowserItemToolPlacement.Left:
          int slotPosLeft = (int)child.GetValue(SlotPositionProperty);
          // Using the numbers above, slot 1 gives y = 15 + 45 = 60 when top-aligned; when
          // bottom-aligned with a 20-high child it gives y = 15 + 45 × 2 − 20 = 85.
          double positionLeft = alignTop
                             ? innerYTop + (innerHeightL * slotPosLeft)
                             : innerYTop + ((innerHeightL) * (slotPosLeft + 1)) - child.DesiredSize.Height;

          child.Arrange(
                new Rect(
                    BorderThickness.Left + InnerAreaMargin.Left,
                    positionLeft,
                    child.DesiredSize.Width,
                    child.DesiredSize.Height));
          break;

        case BrowserItemToolPlacement.Right:
          int slotPosRight = (int)child.GetValue(SlotPositionProperty);
          double positionRight = alignTop
                             ? innerYTop + (innerHeightR * slotPosRight)
                             : innerYTop + ((innerHeightR) * (slotPosRight + 1)) - child.DesiredSize.Height;

          // The tool's right edge is placed against the right border minus the right inner margin.
          Rect rectRight = new Rect(
                    finalSize.Width - BorderThickness.Right - InnerAreaMargin.Right - child.DesiredSize.Width,
                    positionRight,
                    child.DesiredSize.Width,
                    child.DesiredSize.Height);


          child.Arrange(rectRight);
          break;
        }
      }

      // Reports the possibly enlarged size, so the panel claims at least its desired size.
      return finalSize;
    }


    #endregion
  }
}
