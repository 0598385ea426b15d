/*
 * Relays messages as events: SendMessage raises MessageActivity with the type and description
 * wrapped in event args, and TriggerSelectionChangeEnded raises MessageLibrarySelectChanged.
 * Either call does nothing when no handler is subscribed.
 */
using System;
using Braveren.AppFramework;

namespace Braveren.TaltaNia.AssetWatcherService
{
    class AssetMessageTransceiver: IAssetMessageTransceiver
    {
        #region constructor
        public AssetMessageTransceiver()   
        {
        }
        #endregion
        #region IPublicInterface Members

        public string Description
        {
            get
            {
                return "AssetMessageTransceiver";
            }
        }

        #endregion
        #region IAssetMessageTransceiver Members

        public event EventHandler<AssetMessageActivityEventArgs> MessageActivity;

        public event EventHandler<EventArgs> MessageLibrarySelectChanged;

        public void SendMessage(AssetMessageType messageType, string description)
        {
            NotifyActivity(messageType, description);
        }
        private void NotifyActivity(AssetMessageType type, string description)
        {
            if (MessageActivity != null)
            {
                MessageActivity(this, new AssetMessageActivityEventArgs(type, description));
            }
        }

        public void TriggerSelectionChangeEnded()
        {
            if (MessageLibrarySelectChanged != null)
            {
                // Unlike MessageActivity, this event is raised with a null sender, so handlers
                // cannot use the sender to find the transceiver.
                MessageLibrarySelectChanged(null, new EventArgs());
            }
        }

        #endregion
    }

}
