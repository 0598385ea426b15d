using System;

namespace Api
{
    /// <summary>
    /// A change of one attribute panel: the panels that send it pass their new data (or null), the
    /// host passes the current keyframe time to the panels that receive it.
    /// </summary>
    public class TitleAttributeChangedEventArgs : EventArgs
    {
        public TitleAttributeChangedEventArgs(TitleAttributeType titleAttribute, object changedValue)
        {
            TitleAttribute = titleAttribute;
            ChangedValue = changedValue;
        }

        public TitleAttributeType TitleAttribute { get; private set; }

        public object ChangedValue { get; private set; }
    }
}
