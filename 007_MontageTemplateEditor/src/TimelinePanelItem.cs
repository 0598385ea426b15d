/*
 * Holds a timeline item's start time and its duration in seconds. Both values are doubles set by
 * the constructor and changeable through the properties. Nothing checks them, so zero, negative or
 * overlapping values are stored as given.
 */
namespace MontageTemplateEditor
{
    public class TimelinePanelItem
    {
        public TimelinePanelItem(double startTime, double duration)
        {
            this._startTime = startTime;
            this._duration = duration;
        }

        private double _startTime;
        public double StartTime
        {
            get { return _startTime; }
            set { _startTime = value; }
        }

        private double _duration;
        /// <summary>
        /// 轨道持续时间 单位秒
        /// </summary>
        public double Duration
        {
            get { return _duration; }
            set { _duration = value; }
        }
    }
}
