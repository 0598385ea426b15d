using System;
using System.Collections.Generic;
using System.Linq;

using Cyrofen.MyDVDApp.Utility.General.TransferPackage;

namespace Cyrofen.MyDVDApp.Utility.General.TransferPackage
{
    public static class ChapterMarkHelper
    {
        const uint MIN_TIME_PROXIMITY_FIRST = 00;

        const uint MIN_TIME_PROXIMITY_LAST = 15;
        const uint MIN_TIME_PROXIMITY = 5;

        /// <summary>
        /// Returns CloseToStart, CloseToEnd, CloseToPoint flags and OKPoints, the sorted marks kept
        /// after dropping those near the start, near the end or too close to a previous kept mark.
        /// </summary>
        public static IDictionary<string, object> CheckMarkers(IList<ChapterItem> marks, double titleDuration = 0)
        {
            bool closeToStart = false;
            bool closeToEnd = false;

            // Make a copy for reference, and keep the original for modification
            List<ChapterItem> cloneMark = new List<ChapterItem>(marks);

            // Marks flagged near start or end are removed from the copy only; the caller's list is
            // left unchanged.
            foreach (ChapterItem mark in CheckCloseToStart(marks))
            {
                cloneMark.Remove(mark);
                closeToStart = true;
            }

            // Title duration is required in order to check marks near the end.
            foreach (ChapterItem mark in CheckCloseToEnd(marks, titleDuration))
            {
                cloneMark.Remove(mark);
                closeToEnd = true;
            }

            // Sort out the remainning marks via time elapsed
            cloneMark.Sort(delegate(ChapterItem x, ChapterItem y)
            {
                if ( x.ToSeconds()== y.ToSeconds())
                {
                    return 0;
                }
                else if (x.ToSeconds() > y.ToSeconds())
                {
                    return 1;
                }
                else { return -1; }
            });

            // Now check the distance between the marks
            IList<ChapterItem> okPoints = CheckDistanceOfMarks(cloneMark);

            var retResult = new Dictionary<string, object>();
					retResult.Add("CloseToStart", closeToStart);
                    retResult.Add("CloseToEnd", closeToEnd);
                    // True when the distance check dropped at least one of the remaining marks.
                    retResult.Add("CloseToPoint", !(okPoints.Count == cloneMark.Count));
                    retResult.Add("OKPoints", okPoints);

            return retResult;
                            
        }

        private static IList<ChapterItem> CheckCloseToStart(IList<ChapterItem> marks)
        {
            List<ChapterItem> retPoints = new List<ChapterItem>();
            // Check if those marks are in minimum distance between the start of the media title
            foreach (ChapterItem mark in marks)
            {
				// With the threshold at 0, only marks with negative seconds are flagged.
				if (mark.ToSeconds() < (float)MIN_TIME_PROXIMITY_FIRST)
                {
                    retPoints.Add(mark);
				}                
			}
            return retPoints;
        }

        private static IList<ChapterItem> CheckCloseToEnd(IList<ChapterItem> marks, double titleDuration)
        {
            List<ChapterItem> retPoints = new List<ChapterItem>();

            // Check if those marks are in minimum distance between the end of the media title
            foreach (ChapterItem mark in marks)
            {
                // Example: duration 100 s, mark at 90 s gives 90 + 15 = 105 > 100, so the mark is
                // flagged.
                if (titleDuration > 0 && mark.ToSeconds() + MIN_TIME_PROXIMITY_LAST > titleDuration)
                {
                    retPoints.Add(mark);
                }
            }
            return retPoints;
        }
        
        /// <summary>
        /// Expects marks sorted ascending. The first mark is always kept; an empty list gives an
        /// empty result.
        /// </summary>
        private static IList<ChapterItem> CheckDistanceOfMarks(IList<ChapterItem> marks)
        {
            List<ChapterItem> retPoints = new List<ChapterItem>();

            // Check if those marks are in minimum distance
            if ( marks.Count > 0 )
            {
                IEnumerator<ChapterItem> ie = marks.GetEnumerator();
                ie.MoveNext(); retPoints.Add(ie.Current );

                while (ie.MoveNext())
                {
                   // Compares against the last kept mark, not the previous input. Marks 10, 14,
                   // 20: 14 is dropped as only 4 s away, 20 is kept as 10 s from 10. Exactly 5 s
                   // apart is also dropped.
                   if ( Math.Abs(ie.Current.ToSeconds() - retPoints.Last().ToSeconds())> MIN_TIME_PROXIMITY)
                   {
                        retPoints.Add(ie.Current);
                   }
                }
            }

            return retPoints;
        }      
    }
}
