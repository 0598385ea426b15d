/*
 * Scene inputs: a count, a reference ID per input, clips by reference ID, and reference ID
 * validation.
 */
namespace Braveren.TaltaNia
{
    public interface IIMGScene
    {
        uint InputCount { get; }

        uint GetInputRefID(uint uSeqCount);
        
        IClip GetInputClip(uint refID);

        bool IsValidInputRefID(uint refID);
    }
}
