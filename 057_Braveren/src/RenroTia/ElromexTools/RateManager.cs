/*
 * Keeps an app start counter and an export flag in the application settings under "App", reached
 * through the ISettings service from PublicInterface. Every accessor does nothing, or returns 0 or
 * false, when no ISettings service is registered. Start and Stop bracket a run with a registry
 * "State" value: Start sets it to 1, and Stop adds one to the counter and sets it back to 0. If
 * Start finds State still at 1, the previous run never reached Stop, so the counter and the export
 * flag are reset. Start is meant to be called before Stop in each run.
 */
using Braveren.AppFramework;
using Microsoft.Win32;

namespace Braveren.RenroTia.ElromexTools
{
    public class RateManager
    {
        private static string _path = @"App";
        private static string _name = "StartCount";
        private static string _isExport = "IsExport";
        public static bool forceRate = false;
        public static int GetAppStartCount()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                return settings.ReadSettingInt(_path, _name, 0);
            }
            else
            {
                return 0;
            }
        }
        public static void AddAppStartCount()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                // This is a read-then-write increment. A missing value reads as 0, so the first
                // call stores 1.
                settings.WriteSettingInt(_path, _name, settings.ReadSettingInt(_path, _name, 0) + 1);
            }
        }
        public static void ClearAppStartCount()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                settings.WriteSettingInt(_path, _name, 0);
            }
        }
        public static void SetAppStartCount(int nCount)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                settings.WriteSettingInt(_path, _name, nCount);
            }
        }
        public static void SetIsExport(bool value)
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            if (settings != null)
            {
                settings.WriteSettingBool(_path, _isExport, value);
            }
        }
        public static bool GetIsExport()
        {
            ISettings settings = PublicInterface.Get<ISettings>();
            return settings != null ? settings.ReadSettingBool(_path, _isExport, false) : false;
        }
        #region 如果 ratemanager 异常退出，会导致出错
        private static string _RATEMANAGERKEY = @"HKEY_CURRENT_USER\Software\" + JalreVia.JalreViaRegPath + @"\RATEMANAGER";
        public static void Start()
        {
            // GetValue returns the default 0 when the value is missing, and null when the key is
            // absent. Neither case clears anything, so only a leftover 1 from an unfinished run
            // does.
            object reg = Registry.GetValue(_RATEMANAGERKEY, "State", 0);
            if (reg != null && reg is int && (int)reg == 1)
            {
                ClearAppStartCount();
                SetIsExport(false);
            }
            // State is set to 1 after the check, so this run is marked as in progress until Stop
            // resets it.
            Registry.SetValue(_RATEMANAGERKEY, "State", 1);
        }
        public static void Stop()
        {
            // The count only grows on an orderly Stop. A run that ends without Stop is counted by
            // nothing, and it wipes the count on the next Start.
            AddAppStartCount();
            Registry.SetValue(_RATEMANAGERKEY, "State", 0);
        }
        #endregion
    }
}
