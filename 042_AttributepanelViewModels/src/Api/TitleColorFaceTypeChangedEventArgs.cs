using System;
using System.Collections.Generic;

namespace Api
{
    /// <summary>
    /// The faces chosen for colour editing changed: the faces edits go to, and the one whose
    /// colour the panel shows.
    /// </summary>
    public class TitleColorFaceTypeChangedEventArgs : EventArgs
    {
        public TitleColorFaceTypeChangedEventArgs(TitleAttributeType titleAttribute, ColorFaceType changedValue, List<ColorFaceType> selectedColorFaces)
        {
            TitleAttribute = titleAttribute;
            ChangedValue = changedValue;
            SelectedColorFaces = selectedColorFaces;
        }

        public TitleAttributeType TitleAttribute { get; private set; }

        public ColorFaceType ChangedValue { get; private set; }

        public List<ColorFaceType> SelectedColorFaces { get; private set; }
    }
}
