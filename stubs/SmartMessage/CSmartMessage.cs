// Stand-in for the message server's client library: one message as the server sends it.
namespace Braveren.SmartMessage
{
    public class CSmartMessage
    {
        public MessageType Type { get; set; }
        public string MessageURL { get; set; }
        public string PageURL { get; set; }
        public MessageDisposition Disposition { get; set; }
    }
}
