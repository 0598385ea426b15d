/*
 * Draws a two-wedge ring chart of free versus used space on a canvas. Whenever FreeSpace,
 * UsedSpace or the DataContext changes, PieChart clears the canvas and builds two PieChartPiece
 * shapes. The free wedge starts at InitialAngle, and the used wedge starts where the free one
 * ends, so together they close the circle. Each PieChartPiece is a Shape that turns its centre,
 * radii and angles into a ring-segment geometry, using ComputeCartesianCoordinate to map an angle
 * measured clockwise from 12 o'clock to a point. PieChartItem is a separate plain holder of a
 * brush and a number.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Braveren.AppFramework.WPF;
using System;
using System.Windows.Shapes;

namespace Braveren.RenroTia.EditorComponents.Export.Controls
{
   /// <summary>
   /// Interaction logic for PieChart.xaml
   /// </summary>
   public partial class PieChart : UserControl
   {
       /// <summary>
       /// InitialAngle and HoleSize have no change callback, so altering them redraws nothing until
       /// FreeSpace, UsedSpace or the DataContext next changes.
       /// </summary>
       public static readonly DependencyProperty InitialAngleProperty = DependencyProperty.Register("InitialAngle", typeof(double), typeof(PieChart), new UIPropertyMetadata(0.0));
       /// <summary>
       /// Both space properties share DepPropertyChanged, so a change to either one rebuilds the
       /// whole chart.
       /// </summary>
       public static readonly DependencyProperty FreeSpaceProperty = DependencyProperty.Register("FreeSpace", typeof(ulong), typeof(PieChart), new UIPropertyMetadata((ulong)0, DepPropertyChanged));
       public static readonly DependencyProperty UsedSpaceProperty = DependencyProperty.Register("UsedSpace", typeof(ulong), typeof(PieChart), new UIPropertyMetadata((ulong)0, DepPropertyChanged));
       /// <summary>
       /// HoleSize is the inner radius as a fraction of the outer one. With Width 200 and HoleSize
       /// 0.5 the ring runs from radius 50 to 100; 0 gives a solid pie.
       /// </summary>
       public static readonly DependencyProperty HoleSizeProperty = DependencyProperty.Register("HoleSize", typeof(double), typeof(PieChart), new UIPropertyMetadata(0.0));

       public PieChart()
       {
           InitializeComponent();
           // A new DataContext also rebuilds the chart, even when the bound values it brings equal
           // the previous ones and so fire no property callback.
           this.DataContextChanged += OnPieChartDataContextChanged;
       }

       public double InitialAngle
       {
           get { return (double)GetValue(InitialAngleProperty); }
           set { SetValue(InitialAngleProperty, value); }
       }

       public ulong FreeSpace
       {
           get { return (ulong)GetValue(FreeSpaceProperty); }
           set { SetValue(FreeSpaceProperty, value); }
       }

       public ulong UsedSpace
       {
           get { return (ulong)GetValue(UsedSpaceProperty); }
           set { SetValue(UsedSpaceProperty, value); }
       }

       private static void DepPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
       {
           PieChart pcObj = obj as PieChart;
           if (pcObj != null)
               pcObj.ConstructPiePieces();
       }

       public double HoleSize
       {
           get { return (double)GetValue(HoleSizeProperty); }
           set { SetValue(HoleSizeProperty, value); }
       }

       private void OnPieChartDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
       {
           ConstructPiePieces();
       }

       /// <summary>
       /// Keeps each wedge between 1 and 359 degrees. An arc whose start and end points coincide
       /// draws nothing, so a 360-degree wedge would vanish, and a zero wedge is widened to 1 so
       /// the slice stays visible. Example: used 0 and free 100 give free 360 → 359 and used 0 → 1,
       /// still 360 in total. Values strictly between 0 and 1 pass through unchanged.
       /// </summary>
       private double CorrectWedgeAngle(double wedgeAngle)
       {
           double tmp = wedgeAngle;
           tmp = tmp > 359.0 ? 359.0 : tmp;
           tmp = tmp == 0.0 ? tmp + 1.0 : tmp;
           return tmp;
       }

       /// <summary>
       /// Requires Width to be set explicitly: an unset Width is NaN in WPF and would make every
       /// coordinate NaN. The chart is square, centred at (Width/2, Width/2), with an outer radius
       /// of Width/2.
       /// </summary>
       private void ConstructPiePieces()
       {
           double usedSpace = (double)UsedSpace;
           double freeSpace = (double)FreeSpace;
           freeSpace = freeSpace < 0.0 ? 0.0 : freeSpace;
           // With both values at 0 the total would be 0 and every angle NaN. Substituting 10 free
           // units draws a full free ring: 359° plus a 1° used sliver.
           if (usedSpace == 0.0 && freeSpace == 0.0)
           {
               freeSpace = 10.0;
               usedSpace = 0.0;
           }
           double midX = this.Width / 2.0;
           double innerRadius = midX * HoleSize;
           double totalValue = usedSpace + freeSpace;
           // Clearing first means repeated rebuilds never stack old wedges.
           canvas.Children.Clear();
           double rotationAngle = InitialAngle;
           // FindResource throws when the key is not found along the control's resource lookup
           // path, so both brush keys must be defined there or in application resources.
           Brush freeStroke = (Brush)this.FindResource("Skin02_ExportChartBG_Brush");
           Brush freeFill = (Brush)FindResource("Skin02_ExportChartBG_Brush");
           // Example: used 75 and free 25 with InitialAngle 0 give a free wedge of 90° from 0° to
           // 90°, then a used wedge of 270° from 90° to 360°.
           double wpAngle = CorrectWedgeAngle(freeSpace * 360.0 / totalValue);
           PieChartPiece freePiece = new PieChartPiece
           {
               Radius = midX,
               InnerRadius = innerRadius,
               CentreX = midX,
               CentreY = midX,
               Stroke = freeStroke,
               WedgeAngle = wpAngle,
               RotationAngle = rotationAngle,
               Fill = freeFill
           };
           rotationAngle += wpAngle;
           // Inserting at index 0 puts each new piece first in the child list, so the used piece
           // ends up behind the free piece in drawing order.
           canvas.Children.Insert(0, freePiece);

           Brush usedStroke = (Brush)this.FindResource("Skin02_ExportActiveChartBG_Brush");
           Brush usedFill = (Brush)FindResource("Skin02_ExportActiveChartBG_Brush");
           wpAngle = CorrectWedgeAngle(usedSpace * 360.0 / totalValue);
           PieChartPiece usedPiece = new PieChartPiece
           {
               Radius = midX,
               InnerRadius = innerRadius,
               CentreX = midX,
               CentreY = midX,
               Stroke = usedStroke,
               WedgeAngle = wpAngle,
               RotationAngle = rotationAngle,
               Fill = usedFill
           };
           rotationAngle += wpAngle;
           canvas.Children.Insert(0, usedPiece);
       }
   }

   /// <summary>
   /// Plain data holder without change notification; Background starts as Bisque and Value as 0.
   /// </summary>
   public class PieChartItem
   {
       private Brush _background = Brushes.Bisque;
       private double _value = 0;

       public Brush Background
       {
           get { return _background; }
           set { _background = value; }
       }

       public double Value
       {
           get { return _value; }
           set { _value = value; }
       }
   }

   /// <summary>
   /// Shape whose geometry is a ring segment: the area between InnerRadius and Radius, from
   /// RotationAngle to RotationAngle + WedgeAngle, optionally shifted outward by PushOut. The
   /// geometric properties carry AffectsRender and AffectsMeasure, so changing them regenerates the
   /// shape. Reverse, Percentage and PieceValue carry no such flags.
   /// </summary>
   class PieChartPiece : Shape
   {
       public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register("RadiusProperty", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
       public static readonly DependencyProperty PushOutProperty = DependencyProperty.Register("PushOutProperty", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
       public static readonly DependencyProperty InnerRadiusProperty = DependencyProperty.Register("InnerRadiusProperty", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
       public static readonly DependencyProperty WedgeAngleProperty = DependencyProperty.Register("WedgeAngle", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
       public static readonly DependencyProperty RotationAngleProperty = DependencyProperty.Register("RotationAngle", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
       public static readonly DependencyProperty CentreXProperty = DependencyProperty.Register("CentreXProperty", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
       public static readonly DependencyProperty CentreYProperty = DependencyProperty.Register("CentreYProperty", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.AffectsRender | FrameworkPropertyMetadataOptions.AffectsMeasure));
       public static readonly DependencyProperty PercentageProperty = DependencyProperty.Register("PercentageProperty", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0));
       public static readonly DependencyProperty PieceValueProperty = DependencyProperty.Register("PieceValueProperty", typeof(double), typeof(PieChartPiece), new FrameworkPropertyMetadata(0.0));
       public static readonly DependencyProperty ReverseProperty = DependencyProperty.Register("Reverse", typeof(bool), typeof(PieChartPiece), new PropertyMetadata(false));

       #region Properties

       public double Radius
       {
           get { return (double)GetValue(RadiusProperty); }
           set { SetValue(RadiusProperty, value); }
       }

       public double PushOut
       {
           get { return (double)GetValue(PushOutProperty); }
           set { SetValue(PushOutProperty, value); }
       }

       public double InnerRadius
       {
           get { return (double)GetValue(InnerRadiusProperty); }
           set { SetValue(InnerRadiusProperty, value); }
       }

       /// <summary>
       /// Percentage follows only when WedgeAngle is assigned through this setter, e.g. 90 → 0.25.
       /// A binding or a direct SetValue on WedgeAngleProperty leaves Percentage unchanged.
       /// </summary>
       public double WedgeAngle
       {
           get { return (double)GetValue(WedgeAngleProperty); }
           set
           {
               SetValue(WedgeAngleProperty, value);
               Percentage = value / 360.0;
           }
       }

       public double RotationAngle
       {
           get { return (double)GetValue(RotationAngleProperty); }
           set { SetValue(RotationAngleProperty, value); }
       }

       public double CentreX
       {
           get { return (double)GetValue(CentreXProperty); }
           set { SetValue(CentreXProperty, value); }
       }

       public double CentreY
       {
           get { return (double)GetValue(CentreYProperty); }
           set { SetValue(CentreYProperty, value); }
       }

       public double Percentage
       {
           get { return (double)GetValue(PercentageProperty); }
           private set { SetValue(PercentageProperty, value); }
       }

       public double PieceValue
       {
           get { return (double)GetValue(PieceValueProperty); }
           set { SetValue(PieceValueProperty, value); }
       }

       public bool Reverse
       {
           get { return (bool)GetValue(ReverseProperty); }
           set { SetValue(ReverseProperty, value); }
       }

       #endregion

       /// <summary>
       /// A new StreamGeometry is built on every read of this property and filled with the EvenOdd
       /// rule.
       /// </summary>
       protected override System.Windows.Media.Geometry DefiningGeometry
       {
           get
           {
               var geometry = new StreamGeometry();
               geometry.FillRule = System.Windows.Media.FillRule.EvenOdd;
               using (StreamGeometryContext context = geometry.Open())
               {
                   DrawGeometry(context);
               }
               // Freeze the geometry for performance benefits
               geometry.Freeze();

               return geometry;
           }
       }

       /// <summary>
       /// Angles are in degrees measured from 12 o'clock. Subtracting 90 moves 0° from the +x axis
       /// to the top, and because WPF's y axis points down, growing angles run clockwise. Example:
       /// angle 0 with radius 10 gives (0, -10), and angle 90 gives (10, 0). Reverse mirrors the
       /// angle, so 90 becomes 270 and gives (-10, 0). The point is relative to the centre, and
       /// callers add the centre offset.
       /// </summary>
       public static Point ComputeCartesianCoordinate(double angle, double radius, bool Reverse)
       {
           if (Reverse)
           {
               angle = 360.0 - angle;
           }
           // convert to radians
           double angleRad = (Math.PI / 180.0) * (angle - 90);

           double x = radius * Math.Cos(angleRad);
           double y = radius * Math.Sin(angleRad);

           return new Point(x, y);
       }

       private void DrawGeometry(StreamGeometryContext context)
       {
           Point startPoint = new Point(CentreX, CentreY);

           Point innerArcStartPoint = ComputeCartesianCoordinate(RotationAngle, InnerRadius, Reverse);
           innerArcStartPoint.Offset(CentreX, CentreY);

           Point innerArcEndPoint = ComputeCartesianCoordinate(RotationAngle + WedgeAngle, InnerRadius, Reverse);
           innerArcEndPoint.Offset(CentreX, CentreY);

           Point outerArcStartPoint = ComputeCartesianCoordinate(RotationAngle, Radius, Reverse);
           outerArcStartPoint.Offset(CentreX, CentreY);

           Point outerArcEndPoint = ComputeCartesianCoordinate(RotationAngle + WedgeAngle, Radius, Reverse);
           outerArcEndPoint.Offset(CentreX, CentreY);

           // In reverse mode the mirrored end lies counterclockwise of the mirrored start.
           // Swapping the points lets the outer arc below still sweep clockwise from start to end.
           if (Reverse)
           {
               Point tmp = innerArcStartPoint;
               innerArcStartPoint = innerArcEndPoint;
               innerArcEndPoint = tmp;
               tmp = outerArcStartPoint;
               outerArcStartPoint = outerArcEndPoint;
               outerArcEndPoint = tmp;
           }

           // ArcTo needs this flag to choose between the two arcs joining the same endpoints;
           // wedges over 180° take the longer one.
           bool isLargeArc = WedgeAngle > 180.0;

           // Shifts all four corners by PushOut along the wedge's bisector. Example: RotationAngle
           // 0, WedgeAngle 90 and PushOut 10 give a bisector at 45° and an offset of about (7.07,
           // -7.07), up and to the right.
           if (PushOut > 0.0)
           {
               var push = ComputeCartesianCoordinate(RotationAngle + (WedgeAngle / 2.0), PushOut, Reverse);
               innerArcStartPoint.Offset(push.X, push.Y);
               innerArcEndPoint.Offset(push.X, push.Y);
               outerArcStartPoint.Offset(push.X, push.Y);
               outerArcEndPoint.Offset(push.X, push.Y);
           }

           Size outerArcSize = new Size(Radius, Radius);
           Size innerArcSize = new Size(InnerRadius, InnerRadius);

           // The outline starts at the inner start point and runs a line out to the outer start.
           // It then sweeps clockwise along the outer circle, runs a line in to the inner end, and
           // sweeps counterclockwise back along the inner circle; the figure is closed and filled.
           // With InnerRadius 0 both inner points sit at the centre, so the shape becomes a plain
           // pie slice.
           context.BeginFigure(innerArcStartPoint, true /* is filled */, true /* is closed */);
           context.LineTo(outerArcStartPoint, true /* is stroked */, true /* is smooth join */);
           context.ArcTo(outerArcEndPoint, outerArcSize, 0, isLargeArc, SweepDirection.Clockwise, true /* is stroked */, true /* is smooth join */);
           context.LineTo(innerArcEndPoint, true /* is stroked */, true /* is smooth join */);
           context.ArcTo(innerArcStartPoint, innerArcSize, 0, isLargeArc, SweepDirection.Counterclockwise, true /* is stroked */, true /* is smooth join */);
       }
   }
}
