// Stand-in for the 3D titler adapter: the kinds of object a render target is.
namespace Title3DAdapter
{
    public enum ObjectType
    {
        Title,
        Graphics,
    }
}
