namespace Braveren.RenroTia.ElromexTools
{
    /// <summary>
    /// A line given in slope-intercept form (y = k·x + b), together with its direction.
    /// </summary>
    public class LineInfo
    {
        public double k;//slope
        public double b;//intercept
        public LineDirection linedirection;//direction of the line
        public LineInfo()
        {
        }
    }
}
