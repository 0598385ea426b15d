// Stand-in for the 3D titler adapter: a light of the 3D scene, on or off, with its colour.
namespace Title3DAdapter
{
    public class Title3DLight
    {
        readonly Double3Value _color = new Double3Value(0, 1, 1, 1);
        bool _state;

        public bool GetState()
        {
            return _state;
        }

        public void SetState(bool state)
        {
            _state = state;
        }

        public Double3Value GetColor()
        {
            return _color;
        }
    }
}
