/*
 * Keeps the times selected on one keyframe control and matches times against them after aligning
 * both sides with MTime.Align to the frame length, so only the aligned values have to be equal.
 */
using System.Collections.Generic;

using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class SelectKeyframeItem
    {
        public TimelineKeyframeControl KeyframeControl = null;
        public List<double> SelectTimes = new List<double>();



        public bool IsSelectTime(double time, double frameLen)
        {
            return GetSelectTimeIndex(time, frameLen) != -1;
        }

        /// <summary>
        /// Returns the index of the first selected time whose aligned value equals the aligned
        /// time, or -1 when none does, which includes an empty list.
        /// </summary>
        public int GetSelectTimeIndex(double time, double frameLen)
        {
            var processTime = new MTime(time).Align(frameLen);
            for (int i = 0; i < SelectTimes.Count; i++)
            {
                if (new MTime(SelectTimes[i]).Align(frameLen) == processTime)
                {
                    return i;
                }
            }
            return -1;
        }

        public void ReplaceTime(double time, double frameLen)
        {
            var processTime = new MTime(time).Align(frameLen);
            // Only the first match is overwritten with the unaligned time; with no match the list
            // stays as it is.
            foreach(double t in SelectTimes)
            {
                if (new MTime(t).Align(frameLen) == processTime)
                {
                    int index = SelectTimes.IndexOf(t);
                    SelectTimes[index] = time;
                    // The break must come right after the write, because changing an element while
                    // the foreach runs makes its next step throw.
                    break;
                }
            }
        }
    }
}
