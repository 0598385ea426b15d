using System.Collections.Generic;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// What a clip's speed overlay shows: whether the clip has a speed change at all, whether its
    /// keyframes apply, the speed value, the speed keyframes, the clip's in point and the speed
    /// anchor.
    /// </summary>
    public class SpeedDataCollection
    {
        private readonly bool _isSpeedChanged;
        private readonly bool _isKeyframeValid;
        private readonly double _speed;
        private readonly List<SpeedKeyframe> _keyframes;
        private readonly double _clipIn;
        private readonly double _anchor;

        public SpeedDataCollection(bool isSpeedChanged, bool isKeyframeValid, double speed, List<SpeedKeyframe> keyframes, double clipIn, double anchor)
        {
            _isSpeedChanged = isSpeedChanged;
            _isKeyframeValid = isKeyframeValid;
            _speed = speed;
            _keyframes = keyframes ?? new List<SpeedKeyframe>();
            _clipIn = clipIn;
            _anchor = anchor;
        }

        public bool IsSpeedChanged
        {
            get { return _isSpeedChanged; }
        }

        public bool IsKeyframeValid
        {
            get { return _isKeyframeValid; }
        }

        public double Speed
        {
            get { return _speed; }
        }

        public IList<SpeedKeyframe> Keyframes
        {
            get { return _keyframes; }
        }

        public double ClipIn
        {
            get { return _clipIn; }
        }

        public double Anchor
        {
            get { return _anchor; }
        }
    }
}
