// Stand-in for the 3D titler adapter: the 3D scene of a title, its objects, its four lights and its ambient light.
using System.Collections.Generic;

namespace Title3DAdapter
{
    public class Title3DWorkspace
    {
        readonly List<Title3DRenderTarget> _objects;
        readonly Title3DLight[] _lights = new Title3DLight[] { new Title3DLight(), new Title3DLight(), new Title3DLight(), new Title3DLight() };
        readonly Title3DLight _ambientLight = new Title3DLight();

        public Title3DWorkspace(params Title3DRenderTarget[] objects)
        {
            _objects = new List<Title3DRenderTarget>(objects);
        }

        public uint GetObjectCount()
        {
            return (uint)_objects.Count;
        }

        /// <summary>
        /// Throws InvalidCastException when the object at that index is not a T.
        /// </summary>
        public T GetObject<T>(uint index) where T : Title3DRenderTarget
        {
            return (T)_objects[(int)index];
        }

        public Title3DLight GetLight(uint index)
        {
            return _lights[index];
        }

        public Title3DLight GetAmbientLight()
        {
            return _ambientLight;
        }
    }
}
