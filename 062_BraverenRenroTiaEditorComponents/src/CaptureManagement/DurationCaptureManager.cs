/*
 * Runs a duration capture on a playback device from a dedicated worker thread: it may first seek
 * into a window just before the requested start time, then plays and captures until the end time
 * is passed. Every device call and read is marshalled to the dispatcher thread with Invoke, so the
 * worker blocks on each one. Stop only sets a flag, which the worker polls about every 300 ms. The
 * shared fields _appTime and _direction carry the current target and the direction of motion
 * between the seek loop, the two wait loops and CheckTimeCode. The thread is created in the
 * constructor and a Thread cannot be started twice, so Start is usable once per instance.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.RenroTia.Api.CyriRel;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.TaskManagement;
using CyriRel;
using DebugLog = Braveren.RenroTia.EditorComponents.Import.DebugLog;

namespace Braveren.RenroTia.EditorComponents.Import.CaptureManagement
{
    public class DurationCaptureManager : ITaskManager, IPublicInterface
    {
        private bool _isRunning;
        private CaptureStage _stage;
        private Thread _thread;
        private Dispatcher _dispatcher;
        private readonly ControllableDevice _device;
        /// <summary>
        /// Target time code for the wait loops: moving forward it must be passed, moving backward
        /// it must be undercut.
        /// </summary>
        private TimeCode _appTime;
        /// <summary>
        /// Each Device* helper sets this so CheckTimeCode knows which way to compare; with None,
        /// every check succeeds at once.
        /// </summary>
        private Direction _direction;
        private bool _isTerminate;
        /// <summary>
        /// Only the Started flag is tested, and it alone decides whether the seek phase runs.
        /// </summary>
        private DurationCaptureType _durationType = DurationCaptureType.Unknown;

        public event EventHandler StateChanged;
        public DurationCaptureManager(Dispatcher dispatcher,  ControllableDevice device)
        {
            _thread = new Thread(PerformCapture);
            _device = device;
            _dispatcher = dispatcher;
            _durationType = device.DurationType;
        }

        public bool IsRunning { get { return _isRunning; } }
        public CaptureStage Stage { get { return _stage; } }

        private TimeCode DeviceTimeCode 
        { 
            // Send priority puts the read ahead of other queued dispatcher work; the worker waits
            // for the value.
            get { return _dispatcher.Invoke(new Func<TimeCode>(GetDeviceCurrentTime), DispatcherPriority.Send); }
        }

        private DeviceMode DeviceMode
        {
            get { return _dispatcher.Invoke(new Func<DeviceMode>(GetDeviceMode), DispatcherPriority.Send); }
        }

        private void DeviceRewind()
        {
            _dispatcher.Invoke(new ThreadStart(_device.DeviceFastRewind));
            _direction = Direction.Backward;
        }

        private void DeviceForward()
        {
            _dispatcher.Invoke(new ThreadStart(_device.DeviceFastForward));
            _direction = Direction.Forward;
        }

        private void DevicePlay()
        {
            _dispatcher.Invoke(new ThreadStart(_device.DevicePlay));
            _direction = Direction.Forward;
        }

        private void DeviceStop()
        {
            _dispatcher.Invoke(new ThreadStart(_device.DeviceStop));
            _direction = Direction.None;
        }

        private TimeCode GetDeviceCurrentTime()
        {
            return _device.DeviceTime;
        }

        private DeviceMode GetDeviceMode()
        {
            return _device.Mode;
        }

        private bool StartDurationCapture()
        {
            return (bool) _dispatcher.Invoke(new StartCaptureDelegate(_device.StartCaptureDuration));
        }

        private void PerformCapture()
        {
            _stage = CaptureStage.MovingToStart;

            if ((_durationType & DurationCaptureType.Started) == DurationCaptureType.Started)
            {
                var deviceTimeCode = DeviceTimeCode;
                var time = _device.StartCaptureTime;
                // The window width is Framerate × 20 in the device's time-code system; with a rate
                // of 25 and a start of 1000, the window is 500 to 1000.
                var range = new TimeCode(deviceTimeCode.Framerate * 20, deviceTimeCode.System);
                do
                {
                    if (time > range)
                        _appTime = time - range;
                    else
                        _appTime = new TimeCode(0, deviceTimeCode.System);

                    // Continuing the example: a device at 200 fast-forwards until past 500. A
                    // device at 1200 retargets to 1000 and rewinds until below it. A device
                    // already between 500 and 1000 gets no command, so _direction stays None and
                    // WaitMoving returns at once.
                    if (deviceTimeCode < _appTime)
                        DeviceForward();
                    else
                    {
                        if (deviceTimeCode >= time)
                        {
                            _appTime = time;
                            DeviceRewind();
                        }
                    }

                    // A terminate request, or the device stopping short, ends the seek, but
                    // execution still falls through to the capture stage.
                    if (!WaitMoving()) break;

                    DeviceStop();

                    deviceTimeCode = DeviceTimeCode;
                    if (_appTime > range)
                        _appTime = time - range;
                    else
                        _appTime = new TimeCode(0, deviceTimeCode.System);

                    // Only a position inside the window ends the loop; otherwise it retries from
                    // the new position.
                    if (deviceTimeCode <= time && deviceTimeCode >= _appTime)
                        break;

                } while (!_isTerminate);
            }

            _stage = CaptureStage.Capturing;

            // DevicePlay sets _direction to Forward, so the capture wait below looks for a
            // position past _appTime.
            if (!_isTerminate)
                DevicePlay();

            if (!_isTerminate && StartDurationCapture())
            {
                if (!_device.EndCaptureTime.IsEmpty)
                {
                    var deviceTimeCode = DeviceTimeCode;
                    // Capture runs two frame-rate units past the end time; an end of 3000 at rate
                    // 25 gives a target of 3050.
                    _appTime = _device.EndCaptureTime + new TimeCode(deviceTimeCode.Framerate * 2, deviceTimeCode.System);
                }

                WaitCapture();
            }

            _stage = CaptureStage.Finishing;
            _isRunning = false;
            // Raised asynchronously on the dispatcher thread after _isRunning is already false.
            _dispatcher.BeginInvoke(new ThreadStart(() => { if (StateChanged != null) StateChanged(this, EventArgs.Empty); }));
        }

        enum Direction
        {
            None,
            Forward,
            Backward
        }

        private delegate bool StartCaptureDelegate();

        /// <summary>
        /// A strict comparison, so landing exactly on _appTime counts as not yet reached.
        /// </summary>
        private bool CheckTimeCode(TimeCode current)
        {
            switch (_direction)
            {
                case Direction.Forward:
                    return current > _appTime;
                case Direction.Backward:
                    return current < _appTime;
            }

            return true;
        }

        private bool WaitMoving()
        {
            while (!CheckTimeCode(DeviceTimeCode))
            {
                if (_isTerminate)
                    return false;

                Thread.Sleep(300);
                if (DeviceMode == DeviceMode.Stop)
                {
                    DebugLog.Trace(DebugLog.GalrozaDeviceUser, CyriRel.DebugLog.EventLevel, "Can't reach expected time.");
                    return false;
                }
            }

            return true;
        }

        private void WaitCapture()
        {
            // Exits only once an end time exists and play has passed _appTime, or on terminate, or
            // when the device reports Stop.
            while (_device.EndCaptureTime.IsEmpty || !CheckTimeCode(DeviceTimeCode))
            {
                if (_isTerminate)
                    return;

                Thread.Sleep(300);
                if (DeviceMode == DeviceMode.Stop)
                    return;
            }
        }

        public void Start()
        {
            _isRunning = true;
            _thread.Name = "Duration manager thread";
            _thread.Start();
            // This first notification runs synchronously on the caller's thread, unlike the final
            // one.
            if (StateChanged != null)
                StateChanged(this, EventArgs.Empty);
        }

        public void Stop()
        {
            _isTerminate = true;
        }

        public string Description { get { return "Duration capture manager."; } }

        public enum CaptureStage
        {
            None,
            MovingToStart,
            Capturing,
            Finishing
        }
    }
}
