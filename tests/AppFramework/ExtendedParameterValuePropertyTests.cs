/*
 * Checks the wrapper that groups a parameter's value with its keyframe switch and its activate
 * switch: each child leads back to the wrapper, the index fields tell the wrapper which child has
 * which role, and a text-and-font property keeps its text after being saved to an XML tree and
 * merged back.
 */
using System.Drawing;
using Braveren.AppFramework;
using Xunit;

namespace Tests.AppFramework
{
    public class ExtendedParameterValuePropertyTests
    {
        /// <summary>
        /// Count - 1 read right after each Add is the index of the child just added: the value is
        /// 0, the keyframe switch is 1 when present, and the activate switch is 1 or 2, so the
        /// indices stay right either way.
        /// </summary>
        private class Keyframed : ExtendedParameterValuePropertyBase
        {
            public Keyframed(ValuePropertyBase value, bool keyframeable)
            {
                Add(value);
                iValuePropertyIdx = Count - 1;
                if (keyframeable)
                {
                    Add(new EnableKeyframesProperty("Enable Keyframes", "", false, true, true, false, null, null));
                    iKeyframePropIdx = Count - 1;
                }
                Add(new ActivateParameterProperty("Activate", "", true, true, true, false, null, null));
                iActivatePropIdx = Count - 1;
            }
        }

        [Fact]
        public void ChildrenLeadBackToTheirWrapper()
        {
            ValuePropertyDouble angle = new ValuePropertyDouble("Angle", "", -45, 45, 0);
            Keyframed plain = new Keyframed(angle, false);

            // Each child leads back to its wrapper, but the wrapper is not a child of anything and
            // gives null.
            Assert.Same(plain, ExtendedParameterValuePropertyBase.FromSubProperty(angle));
            Assert.Same(plain, ExtendedParameterValuePropertyBase.FromSubProperty(plain.ActivateParameterProperty));
            Assert.Null(ExtendedParameterValuePropertyBase.FromSubProperty(plain));
            Assert.Same(angle, plain.ValueProperty);
            Assert.Null(plain.EnableKeyframesProperty);
            // GetMinRange comes from the value child, here the -45 given to the angle.
            Assert.Equal(-45, plain.GetMinRange());
            Assert.NotNull(new Keyframed(new ValuePropertyDouble("Size", "", 0, 1, 1), true).EnableKeyframesProperty);
        }

        [Fact]
        public void TextAndFontSavesItsText()
        {
            ValuePropertyTextAndFontValue value = new ValuePropertyTextAndFontValue();
            value.Text = new ValuePropertyString("Text", "Text", "", "Hello", true, true);
            value.Color = Color.Red;
            ValuePropertyTextAndFont text = new ValuePropertyTextAndFont("Title", "Title", "", value, true, true, false, false, null, null,
                BraverenFontAttributeEditMask.BraverenFontAttributeFamilyName | BraverenFontAttributeEditMask.BraverenFontAttributeInkColor);
            ValuePropertyBag bag = new ValuePropertyBag("Look");
            bag.AddProperty(text);
            // The tree is read before the text is blanked, so the merge must bring "Hello" back.
            string tree = bag.XMLValueTree;

            value.Text.Value = "";
            bag.XMLMerge(tree);

            Assert.Equal("Hello", value.Text.Value);
            // The mask was given as family name and ink colour, so EditMask must show colour as
            // editable and bold as not.
            Assert.NotEqual(0, (int)(text.EditMask & ValuePropertyTextAndFont.EditMaskType.Color));
            Assert.Equal(0, (int)(text.EditMask & ValuePropertyTextAndFont.EditMaskType.Bold));
        }
    }
}
