/*
 * Key frame: a time position and a property string.
 */
namespace Braveren.TaltaNia
{
    public interface IKeyFrame
    {
        MTime Position { get; }
        string Property { get;  }
    }
}
