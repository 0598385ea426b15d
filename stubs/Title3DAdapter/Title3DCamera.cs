// Stand-in for the 3D titler adapter: the scene's camera, its field of view, distance and viewing direction, with their limits.
namespace Title3DAdapter
{
    public class Title3DCamera
    {
        readonly float _minFovy;
        readonly float _maxFovy;
        readonly float _minDistance;
        readonly float _maxDistance;
        float _fovy;
        float _distance;
        float _x;
        float _y;
        float _z;

        /// <summary>
        /// The camera as the scene holds it: field of view and distance within their limits, and the viewing direction.
        /// </summary>
        public Title3DCamera(float fovy, float minFovy, float maxFovy, float distance, float minDistance, float maxDistance, float x, float y, float z)
        {
            _minFovy = minFovy;
            _maxFovy = maxFovy;
            _minDistance = minDistance;
            _maxDistance = maxDistance;
            _fovy = fovy;
            _distance = distance;
            _x = x;
            _y = y;
            _z = z;
        }

        public float GetMinFovy()
        {
            return _minFovy;
        }

        public float GetMaxFovy()
        {
            return _maxFovy;
        }

        public float GetFovy()
        {
            return _fovy;
        }

        public float GetMinDistance()
        {
            return _minDistance;
        }

        public float GetMaxDistance()
        {
            return _maxDistance;
        }

        public float GetDistance()
        {
            return _distance;
        }

        public void GetDirection(ref float x, ref float y, ref float z)
        {
            x = _x;
            y = _y;
            z = _z;
        }
    }
}
