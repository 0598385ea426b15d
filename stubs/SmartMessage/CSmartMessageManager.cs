// Stand-in for the message server's client library: it reaches no server, so no check is due and no message loads.
using System.Collections.Generic;

namespace Braveren.SmartMessage
{
    public class CSmartMessageManager
    {
        private readonly List<CSmartMessage> _messages = new List<CSmartMessage>();

        public bool Init(int appId, int major, int minor, int build, int revision, int workTimeSeconds, int crashCount, string productId)
        {
            return true;
        }

        // Only the server tells when the next check is due.
        public bool MessageCheckRequired() { return false; }

        public bool InternetOnline() { return false; }

        public bool GoOnline() { return false; }

        public bool LoadMessages(bool forceCheck, bool allOffers, bool trainingMessages)
        {
            _messages.Clear();
            return true;
        }

        public int MessageCount
        {
            get { return _messages.Count; }
        }

        public CSmartMessage get_Message(int index)
        {
            return _messages[index];
        }

        public void SetMessageDisposition(int index, MessageDisposition disposition)
        {
            _messages[index].Disposition = disposition;
        }

        public void Release()
        {
            _messages.Clear();
        }
    }
}
