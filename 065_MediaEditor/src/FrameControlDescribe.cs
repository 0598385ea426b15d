/*
 * Holds the handle points of a rectangular frame overlay (four corners, four edge-midpoint
 * handles, and a rotation handle above the top edge) and moves them as one group. The four-value
 * constructor places them around a local origin, Rotate passes every point through
 * SequenceHelper.RotationPoint, and OffSet adds a translation to every point. Both methods change
 * the fields in place.
 */
using System.Windows;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
namespace MediaEditor
{
    public class FrameControlDescribe
    {
        public Point RotatePt; //旋转点

        public Point TLPt;  //帧位左上角
        public Point TRPt;  //帧位右上角
        public Point BLPt;  //帧位左下角
        public Point BRPt;  //帧位右下角

        public Point TPt;  //上边中点偏移
        public Point LPt;  //左边中点偏移
        public Point RPt;  //右边中点偏移
        public Point BPt;  //下边中点偏移
        public FrameControlDescribe()
        {
            
        }
        /// <summary>
        /// Example: l=-50, r=50, t=-30, b=30 gives TLPt (-50,-30), BRPt (50,30), TPt (0,-30), LPt
        /// (-50,0) and RotatePt (0,-50), which is twenty units above the top-edge point. The edge
        /// points use 0 for one coordinate, so they are midpoints only when l=-r and t=-b.
        /// </summary>
        public FrameControlDescribe(double l, double r, double t, double b)
        {
            this.TLPt = new Point(l, t);
            this.TRPt = new Point(r, t);
            this.BLPt = new Point(l, b);
            this.BRPt = new Point(r, b);
            this.TPt = new Point(0,t);
            this.RPt = new Point(r,0);
            this.BPt = new Point(0,b);
            this.LPt = new Point(l, 0);
            this.RotatePt = new Point(0, t-20); 
        }       
        /// <summary>
        /// Adds pt to all nine points, including RotatePt, so every handle keeps its position
        /// relative to the others.
        /// </summary>
        public void OffSet(Point pt)
        {
            OffSet(pt, ref RotatePt);
            OffSet(pt, ref TLPt);
            OffSet(pt, ref TRPt);
            OffSet(pt, ref BLPt);
            OffSet(pt, ref BRPt);

            OffSet(pt, ref TPt);
            OffSet(pt, ref LPt);
            OffSet(pt, ref RPt);
            OffSet(pt, ref BPt);
        }
        public void Rotate(double rotate)
        {
            TLPt = SequenceHelper.RotationPoint(TLPt, rotate);
            TRPt = SequenceHelper.RotationPoint(TRPt, rotate);
            BLPt = SequenceHelper.RotationPoint(BLPt, rotate);
            BRPt = SequenceHelper.RotationPoint(BRPt, rotate);

            TPt = SequenceHelper.RotationPoint(TPt, rotate);
            RPt = SequenceHelper.RotationPoint(RPt, rotate);
            BPt = SequenceHelper.RotationPoint(BPt, rotate);
            LPt = SequenceHelper.RotationPoint(LPt, rotate);

            RotatePt = SequenceHelper.RotationPoint(RotatePt, rotate);
        }

        /// <summary>
        /// Point is a struct, so the field is passed by ref and replaced with a new value; changing
        /// a copy would leave the field as it was.
        /// </summary>
        private void OffSet(Point pt, ref Point target)
        {
            target = new Point(target.X + pt.X, target.Y + pt.Y);
        }
    }
}
