using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using Xunit;

namespace Tests.EditorBase
{
    // A keyframe paste marks every keyframed property of the pasted tree, nested bags included,
    // starting from the root bag that the property's parents lead to.
    public class ValuePropertyHelperTests
    {
        [Fact]
        public void APasteMarksTheTitlePropertiesOfNestedBagsFromTheRoot()
        {
            ValuePropertyBag root = new ValuePropertyBag("root");
            ValuePropertyBag group = new ValuePropertyBag("group");
            ExtendedTitleParameterValueProperty size = new ExtendedTitleParameterValueProperty(
                new ValuePropertyDouble("Size", "", 0, 10, 1), null, true);
            root.Add(new ValuePropertyDouble("Plain", "", 0, 1, 0));
            root.Add(group);
            group.Add(size);

            Assert.Same(root, ValuePropertyHelper.GetRootPropertyBag(size));

            ValuePropertyHelper.ModifyPropertyIsPasteStage(ValuePropertyHelper.GetRootPropertyBag(size), true);
            Assert.True(size.IsPasteStage);

            ValuePropertyHelper.ModifyPropertyIsPasteStage(root, false);
            Assert.False(size.IsPasteStage);
        }
    }
}
