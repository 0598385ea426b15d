/*
 * Mutable value type holding a message ID, its parameter strings and two durations kept as text
 * rather than as numbers.
 */
using System.Collections.Generic;

namespace Braveren.TaltaNia
{
    public struct PluginMediaInfo
    {
        public PluginMediaInfo(int messageId, IList<string> messageParams, string mediaTrackDuration, string audioTrackDuration)
        {
            this.MessageId = messageId;
            // The list reference is stored, not copied, so every copy of this struct shares one
            // list.
            this.MessageParams = messageParams;
            this.MediaTrackDuration = mediaTrackDuration;
            this.AudioTrackDuration = audioTrackDuration;
        }

        public int MessageId;
        public IList<string> MessageParams;
        public string MediaTrackDuration;
        public string AudioTrackDuration;
    }
}
