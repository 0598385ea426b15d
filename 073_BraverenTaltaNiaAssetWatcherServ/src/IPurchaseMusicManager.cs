/*
 * Manages music purchases by record id: a purchase takes a WPF parent Window, downloads go by
 * record id, and user actions are tracked by name, type and optional extra text.
 */
using System.Collections.Generic;
using System.Windows;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public interface IPurchaseMusicManager : IPublicInterface
    {
        void Start();
        void InitManager();

        bool PurchaseMuisc(Window parentWindow, uint recordID, string source, bool isRefresh = false);
        bool DownLoadMusic(uint recordID);

        void UpdateRestore();
        void TrackUserAction(string trackName, List<string> trackItems, uint type, string extraInfo = null);
        void TrackUserAction(string trackName, uint type, string extraInfo = null);

        bool TSMEnable { get; set; }
        bool MuserkEnable { get; set; }
    }
}
