/*
 * Fader key frame list giving a double value and a key type at a time.
 */
namespace Braveren.TaltaNia
{
    public interface IFaderKeyFrameList : IKeyFrameList
    {
        double GetValue(MTime time);
        FaderKeyType GetType(ref MTime time, MTime snap);
    }
}
