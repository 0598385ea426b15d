using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// Measures the time from its creation to its Dispose ("using (new GBMess(...)) { work }"),
    /// traces it under its debug user and level, and hands it to its result receiver.
    /// </summary>
    public class GBMess : IDisposable
    {
        private readonly uint _user;
        private readonly uint _level;
        private readonly string _text;
        private readonly GBMessResult _result;
        private readonly string _name;
        private readonly double _start;
        private bool _disposed;

        public GBMess()
            : this(0u, 0u, string.Empty)
        {
        }

        public GBMess(uint user, uint level, string text)
            : this(user, level, text, null, null)
        {
        }

        public GBMess(DebugFlag flag, string text)
            : this(flag.user, flag.level, text, null, null)
        {
        }

        public GBMess(DebugFlag flag, string text, GBMessResult result, string name)
            : this(flag.user, flag.level, text, result, name)
        {
        }

        public GBMess(uint user, uint level, string text, GBMessResult result, string name)
        {
            _user = user;
            _level = level;
            _text = text;
            _result = result;
            _name = name;
            _start = GBTools.GetTime();
        }

        /// <summary>
        /// Disposes the object once the program is idle, e.g. to end a measurement when the work
        /// it started has been drawn.
        /// </summary>
        public static void DisposeOnIdle(IDisposable disposable)
        {
            System.Windows.Threading.Dispatcher.CurrentDispatcher.BeginInvoke(
                System.Windows.Threading.DispatcherPriority.ApplicationIdle, new Action(disposable.Dispose));
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            double elapsed = GBTools.GetTime() - _start;
            if (ResDebug.Is_wPrintf_User_Level_Active(_user, _level))
            {
                ResDebug.wPrintf(_user, _level, _text + ": " + elapsed.ToString("0.0") + " ms\n");
            }
            if (_result != null)
            {
                _result(_name, elapsed);
            }
        }
    }
}
