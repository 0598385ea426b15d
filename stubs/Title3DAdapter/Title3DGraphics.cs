// Stand-in for the 3D titler adapter: a shape object of the 3D scene.
namespace Title3DAdapter
{
    public class Title3DGraphics : Title3DRenderTarget
    {
        public Title3DGraphics(int faceCount)
            : base(ObjectType.Graphics, faceCount)
        {
        }
    }
}
