/*
 * Holds the keyframe times selected on one TitlerKeyframeControl and matches them at frame
 * precision. Both the queried time and each stored time are aligned with MTime.Align to the frame
 * length before comparing, so values within the same frame count as equal.
 */
using System;
using System.Collections.Generic;

using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.TitleEditorComponents
{
    public class LookSelectKeyframeItem
    {
        public void Clear()
        {
            KeyframeControl = null;
            SelectTimes.Clear();
        }

        public bool IsSelectTime(double time, double frameLen)
        {
            return GetSelectTimeIndex(time, frameLen) != -1;
        }

        public int GetSelectTimeIndex(double time, double frameLen)
        {
            MTime alignedTime = new MTime(time).Align(frameLen);
            for (int i = 0; i < SelectTimes.Count; i++)
            {
                if ((new MTime(SelectTimes[i]).Align(frameLen)) == alignedTime)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Overwrites the first stored time in the same frame with the exact time given; does
        /// nothing when no stored time matches.
        /// </summary>
        public void ReplaceTime(double time, double frameLen)
        {
            MTime alignedTime = new MTime(time).Align(frameLen);
            foreach (var item in SelectTimes)
            {
                if ((new MTime(item).Align(frameLen)) == alignedTime)
                {
                    int index = SelectTimes.IndexOf(item);
                    SelectTimes[index] = time;
                    return;
                }
            }
        }

        public List<double> SelectTimes = new List<double>();
        public Util.TitlerKeyframeControl KeyframeControl;
    }

}
