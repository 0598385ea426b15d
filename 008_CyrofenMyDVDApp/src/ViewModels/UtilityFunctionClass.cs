/*
 * Helpers for file attributes, copying, zip archives, registry lookup and the geometry of rotated
 * rectangles, plus a small dialog view model. The file methods clear read-only flags so copies and
 * archives can later be overwritten or deleted, and they report failure by returning early or
 * returning false instead of throwing. The geometry methods share RotatePoint: GetBoundary,
 * GetSizeWithRotation and RotateElementInGroup convert between a rectangle's size and rotation in
 * degrees and the axis-aligned box it covers. GetBrush turns a numeric resource key into a colour
 * brush.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Cyrofen.MyDVDApp.Commands;

namespace Cyrofen.MyDVDApp.ViewModels
{
    public class UtilityFunctionClass
    {
        /// <summary>
        /// Remove readonly for all files and folders in the target directory
        /// </summary>
        public static void RemoveDirectoryReadonly(string targetThemeFolder)
        {
            DirectoryInfo targetDir = new DirectoryInfo(targetThemeFolder);
            // Files in every subfolder are cleared, but only the root folder's own attribute is
            // reset below; subfolders keep theirs.
            foreach (FileInfo child_file in targetDir.GetFiles("*", SearchOption.AllDirectories))
            {
                if ((child_file.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    child_file.Attributes &= ~FileAttributes.ReadOnly;
            }
            if ((targetDir.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                targetDir.Attributes &= ~FileAttributes.ReadOnly;
        }

        public static void FileCopy(string sourceFile, string destFile)
        {
            // Only exact text is compared, ignoring case, so two spellings of one path still go on
            // to copy onto themselves.
            if (sourceFile.ToLower() == destFile.ToLower())
                return;
            //if the destination file exsit, as File.Copy don't override existed files, so we need delete it first
            if (File.Exists(destFile))
            {
                try
                {
                    File.Delete(destFile);
                }
                catch (Exception)
                {
                    // A failed delete or copy ends the call silently; callers get no signal and
                    // the destination may be missing.
                    return;
                }
            }

            try
            {
                File.Copy(sourceFile, destFile);
            }
            catch (Exception)
            {
                return;
            }

            // Make sure it's not ReadOnly
            FileInfo myFileInfo = new FileInfo(destFile);
            myFileInfo.IsReadOnly = false;
        }

        public static string GetAppDataContentPath(bool pathOnly = true)
        {
            // When the registry key is absent, both modes fall back to the folder holding the
            // running assembly.
            var RegKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Valletra\MYDVD\MyDVD\Paths");
            if (RegKey != null)
            {
                string AppDataContentFolder = (string)RegKey.GetValue("AppDataContent");
                RegKey.Close();
                // Replace strips every occurrence of "\Content", not only a trailing one, so a
                // path ending in "\Content" loses that final segment.
                if (pathOnly)
                    return AppDataContentFolder.Replace("\\Content", "");

                return AppDataContentFolder;
            }
            else
                return Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Remove readonly for one file
        /// </summary>
        public static void RemoveFileReadonly(string file)
        {
            if (File.Exists(file))
            {
                FileInfo targetFile = new FileInfo(file);
                //and remove read-only for all copied files
                if ((targetFile.Attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    targetFile.Attributes &= ~FileAttributes.ReadOnly;
            }
        }
       
        public static bool CreateFromDirectory(string sourceDirectoryName, string destinationArchiveFileName)
        {
            // Deleting here sits outside the try, so a locked existing archive throws instead of
            // returning false.
            if (File.Exists(destinationArchiveFileName))
            {
                RemoveFileReadonly(destinationArchiveFileName);
                File.Delete(destinationArchiveFileName);
            }

            try
            {
                ZipFile.CreateFromDirectory(sourceDirectoryName, destinationArchiveFileName);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static bool ExtractToDirectory(string sourceArchiveFileName, string destinationDirectoryName)
        {
            try
            {
                // Any exception, such as an entry whose file already exists in the destination,
                // yields false.
                ZipFile.ExtractToDirectory(sourceArchiveFileName, destinationDirectoryName);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// The angle dro is in radians and ctpt is the pivot. With WPF's downward y axis a positive
        /// angle turns clockwise on screen: (10,0) about (0,0) by π/2 becomes about (0,10).
        /// </summary>
        public static Point RotatePoint(Point point, double dro, Point ctpt)
        {
            //Degree => Arc  (Arc = Degree / 180 * System.Math.PI)    
            Point movePt = new Point(point.X - ctpt.X, point.Y - ctpt.Y);

            Point rotatedPt = new Point(movePt.X * Math.Cos(dro) - movePt.Y * Math.Sin(dro), movePt.X * Math.Sin(dro) + movePt.Y * Math.Cos(dro));

            Point displayPt = new Point(rotatedPt.X + ctpt.X, rotatedPt.Y + ctpt.Y);

            return displayPt;
        }

        /// <summary>
        /// Gives the axis-aligned box covered by a size-by-size rectangle centred on center and
        /// turned by rotate degrees. For 100×50 at (0,0) turned 90, x spans -25..25 and y spans
        /// -50..50.
        /// </summary>
        public static void GetBoundary(Point center, Size size, double rotate, out double minX, out double maxX, out double minY, out double maxY)
        {
            Rect rect = new Rect(new Point(center.X - size.Width / 2, center.Y - size.Height / 2), size);
            double dro = rotate / 180 * Math.PI;
            Point ltPoint = RotatePoint(rect.TopLeft, dro, center);
            Point rtPoint = RotatePoint(rect.TopRight, dro, center);
            Point rbPoint = RotatePoint(rect.BottomRight, dro, center);
            Point lbPoint = RotatePoint(rect.BottomLeft, dro, center);

            minX = Math.Min(ltPoint.X, Math.Min(rtPoint.X, Math.Min(rbPoint.X, lbPoint.X)));
            maxX = Math.Max(ltPoint.X, Math.Max(rtPoint.X, Math.Max(rbPoint.X, lbPoint.X)));
            minY = Math.Min(ltPoint.Y, Math.Min(rtPoint.Y, Math.Min(rbPoint.Y, lbPoint.Y)));
            maxY = Math.Max(ltPoint.Y, Math.Max(rtPoint.Y, Math.Max(rbPoint.Y, lbPoint.Y)));
        }
        /// <summary>
        /// Return rectangle width and height when has rotation
        /// </summary>
        /// <param name="degree45W">If rotation is in 45 direction and the point is the besize point of the rectangle, degree45W will be used</param>
        public static Point GetBoundSizeWithRotate(double rotate, Point curPoint, Point standPoint, double? degree45W = null)
        {
            Point secenPoint = new Point();
            // Matching is exact on the double, so only those four exact diagonal angles take the
            // square branch.
            switch (rotate)
            {
                case 45:
                case 135:
                case 225:
                case 315:
                    // On a diagonal the offset is forced square: each component takes the smaller
                    // of |dx| and |dy|, or degree45W, and keeps its sign. From stand (0,20) to cur
                    // (30,10) this gives (10,-10).
                    double sideLen = Math.Min(Math.Abs(curPoint.X - standPoint.X), Math.Abs(curPoint.Y - standPoint.Y));
                    sideLen = degree45W == null ? sideLen : (double)degree45W;
                    secenPoint.X = curPoint.X > standPoint.X ? sideLen : -sideLen;
                    secenPoint.Y = curPoint.Y > standPoint.Y ? sideLen : -sideLen;
                    break;

                default:
                    secenPoint.X = curPoint.X - standPoint.X;
                    secenPoint.Y = curPoint.Y - standPoint.Y;
                    break;
            }

            return secenPoint;
        }
        /// <summary>
        /// Returns the midpoint between standPoint and standPoint plus the offset from
        /// GetBoundSizeWithRotate; the (10,-10) case gives (5,15).
        /// </summary>
        public static Point GetCenterPoint(double rotate, Point curPoint, Point standPoint, double? degree45W = null)
        {
            Point centerPoint = new Point();

            Point p = GetBoundSizeWithRotate(rotate, curPoint, standPoint, degree45W);
            centerPoint.X = standPoint.X + p.X / 2;
            centerPoint.Y = standPoint.Y + p.Y / 2;

            return centerPoint;
        }
        /// <summary>
        /// Recovers the unrotated width and height of an item from the box spanned by the two drag
        /// points.
        /// </summary>
        public static Size GetSizeWithRotation(double rotate, Size itemSize, Point curPoint, Point standPoint, double? degree45W = null)
        {
            Size rectSize = new Size(0, 0);

            Size boundSize = new Size(Math.Abs(curPoint.X - standPoint.X), Math.Abs(curPoint.Y - standPoint.Y));
            rectSize.Width = boundSize.Width;
            rectSize.Height = boundSize.Height;

            switch (rotate)
            {
                case 0:
                case 180:
                    rectSize.Width = boundSize.Width;
                    rectSize.Height = boundSize.Height;
                    break;
                case 90:
                case 270:
                    rectSize.Width = boundSize.Height;
                    rectSize.Height = boundSize.Width;
                    break;
                case 45:
                case 135:
                case 225:
                case 315:
                    double sideLen = Math.Min(Math.Abs(standPoint.X - curPoint.X), Math.Abs(standPoint.Y - curPoint.Y));
                    sideLen = degree45W == null ? sideLen : (double)degree45W;

                    // A w×h rectangle at 45 degrees covers (w+h)/√2 on each axis, so h =
                    // √2·side/(1+ratio); Sqrt(Pow(ratio,2)) is just |ratio|. Side 100 with ratio 1
                    // gives 70.71 by 70.71.
                    double ratio = itemSize.Width / itemSize.Height;
                    rectSize.Height = Math.Sqrt(2) * sideLen / (1 + Math.Sqrt(Math.Pow(ratio, 2)));
                    rectSize.Width = rectSize.Height * ratio;
                    break;

                default:
                    // Solves for the triangle legs w2 and h2 cut off a corner of the bounding box.
                    // Example: 100×50 turned 30 covers 111.6×93.3; tan60 and tan30 give w2≈43.3
                    // and h2=25, so one side is √(25²+43.3²)=50 and the other √(86.6²+50²)=100. At
                    // exactly 45 both tangents are equal and this would divide by zero, which the
                    // case above avoids.
                    double rotateMod90 = rotate % 90;
                    double dr = rotateMod90 / 180 * Math.PI;
                    double dc = (90 - rotateMod90) / 180 * Math.PI;

                    double w2 = (Math.Tan(dc) * boundSize.Height - boundSize.Width) / (Math.Tan(dc) - Math.Tan(dr));
                    double h2 = w2 * Math.Tan(dr);

                    // In these quadrants the leg-based side is the height; in the others the two
                    // results trade places.
                    if ((rotate > 0 && rotate < 90) || (rotate > 180 && rotate < 270))
                    {
                        rectSize.Height = Math.Sqrt(h2 * h2 + w2 * w2);
                        rectSize.Width = Math.Sqrt((boundSize.Width - h2) * (boundSize.Width - h2) + (boundSize.Height - w2) * (boundSize.Height - w2));
                    }
                    else
                    {
                        rectSize.Width = Math.Sqrt(h2 * h2 + w2 * w2);
                        rectSize.Height = Math.Sqrt((boundSize.Width - h2) * (boundSize.Width - h2) + (boundSize.Height - w2) * (boundSize.Height - w2));

                    }
                    break;
            }
            return rectSize;
        }

        /// <summary>
        /// Turns an element by deltaGroupR degrees about groupCenter, updating its centre and
        /// rotation in place through ref.
        /// </summary>
        public static void RotateElementInGroup(ref Point eleCenter,  Size eleSize, ref double eleRotate, double deltaGroupR, Point groupCenter)
        {
            Rect rect = new Rect(new Point(eleCenter.X - eleSize.Width / 2, eleCenter.Y - eleSize.Height / 2), eleSize);
            double dro = eleRotate / 180 * Math.PI;
            // The corner must be computed around the old centre before eleCenter is overwritten
            // below.
            Point ltPoint = RotatePoint(rect.TopLeft, dro, eleCenter);

            dro = deltaGroupR / 180 * Math.PI;
            ltPoint = RotatePoint(ltPoint, dro, groupCenter);
            eleCenter = RotatePoint(eleCenter, dro, groupCenter);

            Point basePoint = new Point(eleCenter.X - eleSize.Width / 2, eleCenter.Y - eleSize.Height / 2);
            Point oppositePoint = new Point(eleCenter.X + eleSize.Width / 2, eleCenter.Y + eleSize.Height / 2);
            if (ltPoint.X - basePoint.X == 0 || ltPoint.Y - basePoint.Y == 0)
                eleRotate = 0;
            else
            {
                // pd compares the corner's x and y travel as fractions of width and height; a
                // corner at the opposite point gives 1−1=0, meaning 180 degrees.
                double pd = (ltPoint.X - basePoint.X) / (oppositePoint.X - basePoint.X) - (ltPoint.Y - basePoint.Y) / (oppositePoint.Y - basePoint.Y);

                if (pd == 0)
                    eleRotate = 180;
                else
                {
                    // l1 is half the chord between the unrotated and rotated corner and l2 the
                    // radius, so the angle is 2·asin(l1/l2). Example: 100×50 at (0,0), delta 90:
                    // corner (-50,-25)→(25,-50), l1≈39.53, l2≈55.90, asin(0.7071)=45, giving 90.
                    double l1 = System.Math.Sqrt((ltPoint.X - basePoint.X) * (ltPoint.X - basePoint.X) + (ltPoint.Y - basePoint.Y) * (ltPoint.Y - basePoint.Y)) / 2;
                    double l2 = System.Math.Sqrt((ltPoint.X - eleCenter.X) * (ltPoint.X - eleCenter.X) + (ltPoint.Y - eleCenter.Y) * (ltPoint.Y - eleCenter.Y));
                    double ratio = l1 / l2;
                    // Clamping keeps Asin inside its domain when rounding pushes the ratio past
                    // ±1.
                    if (ratio < -1)
                        ratio = -1;
                    else if (ratio > 1)
                        ratio = 1;
                    // The sign of pd chooses between the angle and its complement to 360.
                    if (pd > 0)
                        eleRotate = System.Math.Asin(ratio) * 180 / System.Math.PI * 2;
                    else
                        eleRotate = 360 - System.Math.Asin(ratio) * 180 / System.Math.PI * 2;
                }


            }
        }

        public static void LostFocus(object sender)
        {
            var control = sender as FrameworkElement;
            // Clears logical focus in the sender's focus scope, then keyboard focus, so no control
            // stays focused.
            FocusManager.SetFocusedElement(FocusManager.GetFocusScope(control), null);
            // Support WPF < 3.5
            // http://msdn.microsoft.com/en-us/library/system.windows.input.focusmanager.aspx
            Keyboard.Focus(null);
        }

        public static Brush GetBrush(string source)
        {
            if (string.IsNullOrEmpty(source))
                return Brushes.Black;

            // Everything after the first nine characters must parse as an int, or int.Parse
            // throws.
            int res = int.Parse(source.Substring(9));//remove prefix strings of LED.Text.ColorPickerResourceKey2 -> DynamicResource  MyDVD_Utility_ColorPickerResourceKey2
            // The top byte goes to blue and the low byte to red: 16711680 gives R=255, G=0, B=0,
            // so FromArgb(255,0,0,255) is blue.
            int R = res >> 16;
            res = res - (R << 16);
            int G = res >> 8;
            res = res - (G << 8);
            int B = res;
            return new SolidColorBrush(Color.FromArgb(255, (byte)B, (byte)G, (byte)R));
        }
    }

    public class AboutWindowViewModel : ViewModelBase
    {
        #region Constructor
        public AboutWindowViewModel(Interfaces.IApplicationController appController) : base(appController)
        {
        }
        #endregion

        #region Public Properties
        public string BuildVersion
        {
            get
            {
                // Placeholder {0} gets an empty string and {1} the assembly version.
                return string.Format(_AppController.GetStringResource("About_Build_Label"), "", System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            }
        }
        #endregion

        #region Commands
        DelegateCommand _CloseCommand;
        public ICommand CloseCommand
        {
            get
            {
                // Built on first access and reused; it closes the dialog registered as "About".
                if (_CloseCommand == null) _CloseCommand = new DelegateCommand(() => { this._AppController.WindowService.CloseDialog("About"); });
                return _CloseCommand;
            }
        }
        #endregion

    }
}
