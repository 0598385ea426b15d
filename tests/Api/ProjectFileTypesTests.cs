/*
 * Checks project names whose type is a two-part extension such as .Movie.axp: the extension keeps
 * the case it was written in, any dots before it stay with the name, and other names are not taken
 * as projects.
 */
using System.IO;
using Braveren.RenroTia.Api;
using Xunit;

namespace Tests.Api
{
    public class ProjectFileTypesTests
    {
        [Theory]
        [InlineData("Trip.Movie.axp", ".Movie.axp", "Trip")]
        [InlineData("Trip.Disc.AXP", ".Disc.AXP", "Trip")]
        [InlineData("Trip.axx", ".axx", "Trip")]
        [InlineData("Trip.v2.Movie.AXP", ".Movie.AXP", "Trip.v2")]
        public void ProjectFilesKeepTheirWholeExtension(string path, string extension, string name)
        {
            // Each name is placed under the temp folder, so the helpers must handle full paths and
            // ignore the directory part.
            path = Path.Combine(Path.GetTempPath(), path);
            Assert.True(ProjectFileTypes.IsProjectFileType(path));
            Assert.Equal(extension, ProjectFileTypes.GetProjectExtension(path));
            Assert.Equal(name, ProjectFileTypes.GetFileNameWithoutProjectExtension(path));
        }

        [Fact]
        public void OtherFilesAreNoProjects()
        {
            Assert.False(ProjectFileTypes.IsProjectFileType("Trip.mpg"));
            // A name that is only the extension does not count as a project.
            Assert.False(ProjectFileTypes.IsProjectFileType(".axp"));
            // A name that is not a project still loses its ordinary extension.
            Assert.Equal("Trip", ProjectFileTypes.GetFileNameWithoutProjectExtension("Trip.mpg"));
        }
    }
}
