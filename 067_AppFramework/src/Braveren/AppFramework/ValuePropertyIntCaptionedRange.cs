using System;

namespace Braveren.AppFramework
{
    /// <summary>
    /// A whole number on a slider whose ends carry captions instead of numbers; it starts at Min.
    /// </summary>
    [Serializable]
    public class ValuePropertyIntCaptionedRange : ValuePropertyInt
    {
        private readonly string _minCaption;
        private readonly string _maxCaption;
        private readonly int _uiMaxRange;

        public ValuePropertyIntCaptionedRange(string id, string name, string hint, string minCaption, string maxCaption, int min, int max, int uiMaxRange,
            bool visible, bool enabled, bool selected, string customizedControlType, ChangeEventHandler change)
            : base(id, name, hint, min, max, min, visible, enabled, selected, customizedControlType, change)
        {
            _minCaption = minCaption;
            _maxCaption = maxCaption;
            _uiMaxRange = uiMaxRange;
        }

        public string MinCaption
        {
            get { return _minCaption; }
        }

        public string MaxCaption
        {
            get { return _maxCaption; }
        }

        /// <summary>The number of steps the slider shows between its ends.</summary>
        public int UIMaxRange
        {
            get { return _uiMaxRange; }
        }
    }
}
