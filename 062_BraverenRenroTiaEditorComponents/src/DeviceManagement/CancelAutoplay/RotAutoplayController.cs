using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay
{
    /// <summary>
    /// An autoplay controller the shell finds in the Running Object Table under a class moniker:
    /// while registered, the shell asks it before showing its autoplay dialog.
    /// </summary>
    public abstract class RotAutoplayController : IAutoplayController
    {
        protected const int S_OK = 0;
        protected const int S_FALSE = 1;
        private const int ROTFLAGS_REGISTRATIONKEEPSALIVE = 1;

        private int _rotCookie;
        private bool _isRegisteredInROT;

        public event EventHandler<AutoplayEventArgs> AutoplayDialogShowing;
        public event EventHandler IsRegisteredInROTChanged;

        public bool CancelAutoplayByDefault { get; set; }
        public bool IsEnabled { get; set; }

        public bool IsRegisteredInROT
        {
            get { return _isRegisteredInROT; }
            private set
            {
                if (_isRegisteredInROT != value)
                {
                    _isRegisteredInROT = value;
                    EventHandler handler = IsRegisteredInROTChanged;
                    if (handler != null) handler(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// The class id the shell looks the controller up by.
        /// </summary>
        protected abstract Guid MonikerClassId { get; }

        public void RegisterAutoplayMonitor()
        {
            if (IsRegisteredInROT) return;
            try
            {
                IRunningObjectTable rot;
                IMoniker moniker;
                Guid classId = MonikerClassId;
                if (GetRunningObjectTable(0, out rot) != S_OK || CreateClassMoniker(ref classId, out moniker) != S_OK)
                    return;
                _rotCookie = rot.Register(ROTFLAGS_REGISTRATIONKEEPSALIVE, this, moniker);
                IsRegisteredInROT = true;
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException || e is COMException)
            {
                // No COM here: the shell cannot ask, so autoplay is left alone.
            }
        }

        public void UnregisterAutoplayMonitor()
        {
            if (!IsRegisteredInROT) return;
            try
            {
                IRunningObjectTable rot;
                if (GetRunningObjectTable(0, out rot) == S_OK)
                    rot.Revoke(_rotCookie);
            }
            catch (COMException)
            {
            }
            IsRegisteredInROT = false;
        }

        /// <summary>
        /// Decides whether the shell's autoplay dialog for this content is cancelled: never while
        /// the controller is disabled; otherwise the default, which a handler of
        /// AutoplayDialogShowing may change.
        /// </summary>
        protected bool ShouldCancel(string path, AutoplayContent contentType, string label)
        {
            if (!IsEnabled) return false;
            AutoplayEventArgs args = new AutoplayEventArgs(path, contentType, label) { Cancel = CancelAutoplayByDefault };
            EventHandler<AutoplayEventArgs> handler = AutoplayDialogShowing;
            if (handler != null) handler(this, args);
            return args.Cancel;
        }

        public void Dispose()
        {
            UnregisterAutoplayMonitor();
        }

        [DllImport("ole32.dll")]
        private static extern int GetRunningObjectTable(int reserved, out IRunningObjectTable rot);

        [DllImport("ole32.dll")]
        private static extern int CreateClassMoniker([In] ref Guid classId, out IMoniker moniker);
    }
}
