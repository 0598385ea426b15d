/*
 * Turns pointer drags into a straighten angle kept within plus or minus MaxAngle, and raises
 * PropertyChanged when the angle changes. Call SetStartPosition when a drag begins, because
 * CalculateAngle adds the offset from that point to the angle saved then. The static methods size
 * the rotated image and fit a crop rectangle to the rotation.
 */
using System;
using System.Windows;
using System.ComponentModel;


namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents.Helper
{
  /// <summary>
  /// This class contains functionality that helps implement straighten like functionalities in the app.
  /// </summary>
  public class StraightenHelper : INotifyPropertyChanged
  {
    #region data members

    Point _startPoint;
    double _angle;
    /// <summary>
    /// Angle saved at drag start, so a new drag continues from the current angle instead of
    /// restarting at zero.
    /// </summary>
    double _startAngle;
    /// <summary>
    /// Limit on both sides of Angle; a drag across the full width or height adds 2 * MaxAngle.
    /// </summary>
    internal const double MaxAngle = 20;

    #endregion data members

    #region function members

    public void SetStartPosition(Point position)
    {
      _startPoint = position;
      _startAngle = _angle;
    }

    public double Angle
    {
      get
      {
        return _angle;

      }
      private set
      {
        // Notifies only on a real change, so values held at a limit raise no event.
        if (_angle != value)
        {
          _angle = value;
          OnPropertyChanged("Angle");
        }
      }
    }

    public void CalculateAngle(Point position, Size size)
    {
      // E.g. start angle 5, drag 50 right and 0 down on a 200-wide area: 5 + 50 * 40 / 200 = 15.
      double angle = _startAngle + ((position.X - _startPoint.X) * 2.0 * MaxAngle / size.Width) + ((position.Y - _startPoint.Y) * 2.0 * MaxAngle / size.Height);

      ApplyAngle(angle);
    }

    public void ResetAngle()
    {
      ApplyAngle(0);
    }

    public void ApplyAngle(double angle)
    {
      // Clamps the value, so 27 becomes 20 and -31 becomes -20.
      Angle = angle > MaxAngle ? MaxAngle : angle < -MaxAngle ? -MaxAngle : angle;
    }

    public event PropertyChangedEventHandler PropertyChanged;

    private void OnPropertyChanged(String propName)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propName));
      }
    }

    #endregion function members

    #region Static Members

    public static Size ResultDimensions(Size SourceDimensions, double angle)
    {
      Point tr, tl, br, bl;

      GeometricProcessingHelper.TransformRectCorners(new Rect(SourceDimensions), angle, out tr, out tl, out br, out bl);

      GeometricProcessingHelper.GetBoundingRectCorners(ref tr, ref tl, ref br, ref bl);

      // Width is bl minus br and height is bl minus tr, after the helper reorders the corners.
      return new Size(bl.X - br.X, bl.Y - tr.Y);

    }

    public static Rect ResultCropping(Size SourceDimensions, Rect InCropping, double angle)
    {
      Point topLeft = InCropping.TopLeft;
      Point topRight = InCropping.TopRight;
      Point bottomLeft = InCropping.BottomLeft;
      Point bottomRight = InCropping.BottomRight;

      Point center = GeometricProcessingHelper.GetCenter(topLeft, bottomRight);

      Point tr, tl, br, bl;

      GeometricProcessingHelper.TransformRectCorners(InCropping, angle, out tr, out tl, out br, out bl);

      GeometricProcessingHelper.SortCorners(ref tr, ref tl, ref br, ref bl);

      // Each rotated corner is replaced by an intersection with edges of the unrotated crop, and
      // three are then shortened to the nearest corner's distance from the centre.
      tr = GeometricProcessingHelper.FindCloserIntersection(center, tr, bottomLeft, topLeft, topRight);
      tl = GeometricProcessingHelper.FindCloserIntersection(center, tl, topLeft, topRight, bottomRight);
      br = GeometricProcessingHelper.FindCloserIntersection(center, br, topLeft, bottomLeft, bottomRight);
      bl = GeometricProcessingHelper.FindCloserIntersection(center, bl, bottomLeft, bottomRight, topRight);

      Vector v1 = new Vector(center.X - tr.X, center.Y - tr.Y);
      Vector v2 = new Vector(center.X - tl.X, center.Y - tl.Y);
      Vector v3 = new Vector(center.X - br.X, center.Y - br.Y);
      Vector v4 = new Vector(center.X - bl.X, center.Y - bl.Y);

      double minDiag = Math.Min(v1.Length, v2.Length);
      minDiag = Math.Min(minDiag, v3.Length);
      minDiag = Math.Min(minDiag, v4.Length);

      // bl is left unscaled because only tr, tl and br set the result size.
      v1 *= minDiag / v1.Length;
      v2 *= minDiag / v2.Length;
      v3 *= minDiag / v3.Length;

      tr = center - v1;
      tl = center - v2;
      br = center - v3;

      // Now we should find a center that is the same for the result and the source cropping
      Rect ResultCropping = new Rect(new Size((tr - tl).Length, (tr - br).Length));

      Rect SourceRect = new Rect(SourceDimensions);
      Size ResultSize = ResultDimensions(SourceDimensions, angle);
      // Maps the crop centre into the rotated result's coordinates and centres the new rectangle
      // there.
      Point RC = GeometricProcessingHelper.TransformPoint(SourceDimensions, ResultSize, SourceRect, center, angle);
      ResultCropping.Offset(RC.X - (ResultCropping.Width / 2.0), RC.Y - (ResultCropping.Height / 2.0));

      return ResultCropping;
    }

    #endregion Static Members
  }
}
