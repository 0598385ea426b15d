/*
 * GetNewFileName returns the given name when no file with that name and extension exists.
 * Otherwise it returns a numbered name after the ones taken: with "New" and "New (2)" present, it
 * gives "New (3)".
 */
using System.IO;
using Braveren.RenroTia.ElromexTools;
using Xunit;

namespace Tests.Elreno
{
    public class JalreViaTests
    {
        [Fact]
        public void ANewFileNameSkipsTheNamesTaken()
        {
            // The helper joins folder and name with a backslash, as the program writes its paths.
            string folder = Path.Combine(Path.GetTempPath(), "newname" + System.Guid.NewGuid().ToString("N"));
            string taken = folder + @"\";
            Directory.CreateDirectory(folder);
            File.WriteAllText(taken + "New.Title.AXP", "");
            File.WriteAllText(taken + "New (2).Title.AXP", "");
            try
            {
                Assert.Equal("New (3)", JalreVia.GetNewFileName(folder, "New", ".Title.AXP"));
                Assert.Equal("Other", JalreVia.GetNewFileName(folder, "Other", ".Title.AXP"));
            }
            finally
            {
                File.Delete(taken + "New.Title.AXP");
                File.Delete(taken + "New (2).Title.AXP");
                // The test's files are deleted by the same backslash paths they were created with,
                // and the folder is then removed.
                Directory.Delete(folder, true);
            }
        }
    }
}
