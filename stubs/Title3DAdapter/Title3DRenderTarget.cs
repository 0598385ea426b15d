// Stand-in for the 3D titler adapter: an object of the 3D scene with its faces' colour, specular colour and luster, and its bevel.
namespace Title3DAdapter
{
    public class Title3DRenderTarget
    {
        readonly ObjectType _objectType;
        readonly AnimateDouble3Value[] _colors;
        readonly AnimateDouble3Value[] _specularColors;
        readonly AnimateDoubleValue[] _lusters;
        BevelMode _bevelMode = BevelMode.None;
        int _precision = 3;
        int _extrudeSize;
        int _bevelSize;
        int _bevelDepth;
        int _bevelExpand;

        protected Title3DRenderTarget(ObjectType objectType, int faceCount)
        {
            _objectType = objectType;
            _colors = new AnimateDouble3Value[faceCount];
            _specularColors = new AnimateDouble3Value[faceCount];
            _lusters = new AnimateDoubleValue[faceCount];
            for (int face = 0; face < faceCount; face++)
            {
                _colors[face] = new AnimateDouble3Value();
                _specularColors[face] = new AnimateDouble3Value();
                _lusters[face] = new AnimateDoubleValue();
            }
        }

        public ObjectType GetObjectType()
        {
            return _objectType;
        }

        public int GetFaceCount()
        {
            return _colors.Length;
        }

        public AnimateDouble3Value GetColor(int face)
        {
            return _colors[face];
        }

        public AnimateDouble3Value GetSpecularColor(int face)
        {
            return _specularColors[face];
        }

        public AnimateDoubleValue GetLuster(int face)
        {
            return _lusters[face];
        }

        public BevelMode GetBevelMode()
        {
            return _bevelMode;
        }

        public void SetBevelMode(BevelMode mode)
        {
            _bevelMode = mode;
        }

        public int GetPrecision()
        {
            return _precision;
        }

        public void SetPrecision(int precision)
        {
            _precision = precision;
        }

        public int GetExtrudeSize()
        {
            return _extrudeSize;
        }

        public void SetExtrudeSize(int size)
        {
            _extrudeSize = size;
        }

        public int GetBevelSize()
        {
            return _bevelSize;
        }

        public void SetBevelSize(int size)
        {
            _bevelSize = size;
        }

        public int GetBevelDepth()
        {
            return _bevelDepth;
        }

        public void SetBevelDepth(int depth)
        {
            _bevelDepth = depth;
        }

        public int GetBevelExpand()
        {
            return _bevelExpand;
        }

        public void SetBevelExpand(int expand)
        {
            _bevelExpand = expand;
        }
    }
}
