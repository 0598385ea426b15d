/*
 * Adapts a Win32Hook to the IWin32MessageHook interface by forwarding handler registration and the
 * window handle unchanged. The constructor rejects a null hook, so the forwarding calls never
 * reach a null hook.
 */
using System;
using Braveren.TaltaNia.AudioMixerServices;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Hook;

namespace Braveren.RenroTia.EditorComponents.Import.VolumeManagement
{
    public class Win32MessageHookAdapter : IWin32MessageHook
    {
        private Win32Hook _hook;

        public Win32MessageHookAdapter(Win32Hook hook)
        {
            if (hook == null)
            {
                throw new ArgumentNullException("hook");
            }
            _hook = hook;
        }

        #region IWin32MessageHook implementation

        public void AddHandler(int message, Func<int, IntPtr, IntPtr, bool> func)
        {
            _hook.AddHandler(message, func);
        }

        public void RemoveHandler(int message, Func<int, IntPtr, IntPtr, bool> func)
        {
            _hook.RemoveHandler(message, func);
        }

        public IntPtr Handle
        {
            get
            {
                return _hook.Handle;
            }
        }
        #endregion
    }
}
