// Stand-in for the 3D titler adapter: a text object of the 3D scene.
namespace Title3DAdapter
{
    public class Title3DTitle : Title3DRenderTarget
    {
        readonly string _text;

        public Title3DTitle(string text, int faceCount)
            : base(ObjectType.Title, faceCount)
        {
            _text = text;
        }

        public string GetText()
        {
            return _text;
        }
    }
}
