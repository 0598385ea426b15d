using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    public enum AssetMessageType
    {
        /// <summary>
        /// Only WatchedMedia is supported; the other values are placeholders.
        /// </summary>
        WatchedMedia,       // Asset message for file being watched/imported.
        ProjectBinSample,   // Not Supported
        ImportProjectBins,  // Not Supported
        ProjectBins,        // Not Supported
        Collections,        // Not Supported
        StatusMessage,      // A status text for the watched-media display.
        AssetsChanged,      // The assets' settings changed, e.g. "MontageScalingChanged".
        AssetDbMsg,         // A message for the asset database's side, e.g. "AddMedia".
        Action,             // An action for the tag editors, e.g. "RemoveSelectedTag".

        // Names the callers use for the values above.
        SystemNotitfication = AssetsChanged,
        Indication = Action,
    }

    /// <summary>
    /// Immutable, since all values are set by the constructor.
    /// </summary>
    public class AssetMessageActivityEventArgs : EventArgs
    {
        private AssetMessageType _messageType;
        private string _description;

        public AssetMessageActivityEventArgs(AssetMessageType messageType, string description)
        {
            _messageType = messageType;
            _description = description;
        }

        public AssetMessageType MessageType
        {
            get { return _messageType; }
        }

        public string Description
        {
            get { return _description; }
        }
    }

    /// <summary>
    /// Provides facilities to notify the UI layer of odd asset activity.
    /// </summary>
    public interface IAssetMessageTransceiver : IPublicInterface
    {
        event EventHandler<AssetMessageActivityEventArgs> MessageActivity;
        event EventHandler<EventArgs> MessageLibrarySelectChanged;

        void SendMessage(AssetMessageType messageType, string description);
        void TriggerSelectionChangeEnded();
    }
}
