using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace Braveren.AppFramework
{
    /// <summary>
    /// The program's usage statistics: how long it has run, when each kind of activity was last
    /// reported, and how fast the mouse moves. It publishes the FlushCache and
    /// ControlBackgroundActivity events and raises them on request. The program publishes one
    /// instance as its IStatistics.
    /// </summary>
    public class Statistics : IStatistics, IPublicEvent
    {
        private const long MouseWindowMs = 1000;

        private readonly Stopwatch _uptime = Stopwatch.StartNew();
        private readonly Dictionary<ActivityType, long> _lastActivity = new Dictionary<ActivityType, long>();
        private readonly Queue<KeyValuePair<long, double>> _mouseMoves = new Queue<KeyValuePair<long, double>>();
        private POINT _lastCursor;
        private bool _hasCursor;
        private FlushCache _flushCache;
        private ControlBackgroundActivity _controlBackgroundActivity;

        public Statistics()
        {
            PublicEvent.Publish<FlushCache>(this);
            PublicEvent.Publish<ControlBackgroundActivity>(this);
        }

        public string Description
        {
            get { return "Statistics"; }
        }

        /// <summary>
        /// Notes an activity of the kind now; every kind counts as All too. A mouse report also
        /// samples how far the cursor moved since the last one.
        /// </summary>
        public void ReportUptimeActivity(ActivityType type)
        {
            long now = _uptime.ElapsedMilliseconds;
            lock (_lastActivity)
            {
                _lastActivity[type] = now;
                _lastActivity[ActivityType.All] = now;
                if (type == ActivityType.Mouse)
                {
                    SampleCursor(now);
                }
            }
        }

        /// <summary>Milliseconds since the last activity of the kind, or since the start when there was none.</summary>
        public double GetLastActivity(ActivityType type)
        {
            long now = _uptime.ElapsedMilliseconds;
            lock (_lastActivity)
            {
                long last;
                return _lastActivity.TryGetValue(type, out last) ? now - last : now;
            }
        }

        /// <summary>
        /// Over the last second: the average distance of a mouse move, in pixels, and the number of
        /// moves.
        /// </summary>
        public void GetMouseStatistics(out double distance, out int count)
        {
            long now = _uptime.ElapsedMilliseconds;
            lock (_lastActivity)
            {
                DropOldMoves(now);
                double sum = 0;
                foreach (KeyValuePair<long, double> move in _mouseMoves)
                {
                    sum += move.Value;
                }
                count = _mouseMoves.Count;
                distance = count > 0 ? sum / count : 0;
            }
        }

        public double QueryUptime()
        {
            return _uptime.ElapsedMilliseconds;
        }

        public void FlushCacheRequest(object hint)
        {
            FlushCache handler = _flushCache;
            if (handler != null)
            {
                handler(hint);
            }
        }

        public void ControlBackgroundActivity(bool suspend, object reason)
        {
            ControlBackgroundActivity handler = _controlBackgroundActivity;
            if (handler != null)
            {
                handler(suspend, reason);
            }
        }

        public void Attach(MulticastDelegate Handler)
        {
            if (Handler is FlushCache)
            {
                _flushCache += (FlushCache)Handler;
            }
            else if (Handler is ControlBackgroundActivity)
            {
                _controlBackgroundActivity += (ControlBackgroundActivity)Handler;
            }
        }

        public void Detach(MulticastDelegate Handler)
        {
            if (Handler is FlushCache)
            {
                _flushCache -= (FlushCache)Handler;
            }
            else if (Handler is ControlBackgroundActivity)
            {
                _controlBackgroundActivity -= (ControlBackgroundActivity)Handler;
            }
        }

        private void SampleCursor(long now)
        {
            POINT cursor;
            if (!GetCursorPos(out cursor))
            {
                return;
            }
            if (_hasCursor)
            {
                double dx = cursor.X - _lastCursor.X;
                double dy = cursor.Y - _lastCursor.Y;
                _mouseMoves.Enqueue(new KeyValuePair<long, double>(now, Math.Sqrt(dx * dx + dy * dy)));
                DropOldMoves(now);
            }
            _lastCursor = cursor;
            _hasCursor = true;
        }

        private void DropOldMoves(long now)
        {
            while (_mouseMoves.Count > 0 && now - _mouseMoves.Peek().Key > MouseWindowMs)
            {
                _mouseMoves.Dequeue();
            }
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetCursorPos(out POINT point);
    }
}
