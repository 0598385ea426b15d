/*
 * EqualValues is checked on string values that are null, and on string arrays that hold a null
 * entry, without throwing.
 */
using Braveren.TaltaNia;
using Xunit;

namespace Tests.EngineCore
{
    /// <summary>
    /// Parameter values compared as the property editors compare a keyframe with its default.
    /// </summary>
    public class ParameterValueTests
    {
        [Fact]
        public void AnUnsetTextComparesWithoutThrowing()
        {
            TypedParameterValue<string> unset = new TypedParameterValue<string>(ParameterType.String, null);
            Assert.False(unset.EqualValues(new TypedParameterValue<string>(ParameterType.String, "Title")));
            Assert.True(unset.EqualValues(new TypedParameterValue<string>(ParameterType.String, null)));

            TypedParameterValue<string[]> lines = new TypedParameterValue<string[]>(ParameterType.String, new string[] { "Title", null });
            // Two separate arrays compare equal, so arrays are compared by their contents, and a
            // null entry equals a null entry.
            Assert.True(lines.EqualValues(new TypedParameterValue<string[]>(ParameterType.String, new string[] { "Title", null })));
        }
    }
}
