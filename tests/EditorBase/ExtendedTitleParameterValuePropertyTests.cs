using Braveren.AppFramework;
using Braveren.RenroTia.EditorComponents.Util;
using Xunit;

namespace Tests.EditorBase
{
    // A titler row made without a parameter has no keyframe list; the playhead still moves over it.
    public class ExtendedTitleParameterValuePropertyTests
    {
        [Fact]
        public void ARowWithoutAParameterFollowsThePlayhead()
        {
            ExtendedTitleParameterValueProperty size = new ExtendedTitleParameterValueProperty(
                new ValuePropertyDouble("Size", "", 0, 10, 1), null, true);

            size.Position = 2.5;

            Assert.Equal(2.5, size.Position);
            Assert.Null(size.SelectedKeyframe);
        }
    }
}
