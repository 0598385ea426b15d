namespace Braveren.TaltaNia
{
    /// <summary>
    /// The messages of the smart-movie transform about the media it was given (the MessageId of
    /// its media info): what is missing, which duration limit was reached, what is left over.
    /// </summary>
    public enum SMARTInfoMsgID : uint
    {
        NoMessages = 0,
        NeedAnyVideoOrAudi,
        NeedVideo,
        NeedAudio,
        FootageMinDurationACHIEVED,
        FootageMaxDurationHIT,
        AudioMinDurationACHIEVED,
        AudioMaxDurationHIT,
        SMBodyIntervalChanged,
        NonEmptyRemainder,
        NonEmptyRemainderIgnored
    }
}
