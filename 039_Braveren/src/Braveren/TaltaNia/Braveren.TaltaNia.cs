/*
 * Defines a serializable clipboard object holding its content as one string.
 */
using System;

namespace Braveren.TaltaNia
{
    [Serializable]
    public partial class NGClipboardObject : IClipboardObject
    {
        private string _serializedObject;

        public NGClipboardObject()
        {
        }
    }
}
