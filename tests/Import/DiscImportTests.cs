/*
 * Builds a VIDEO_TS folder in a temporary directory and checks DiscImporterWrapper against it. It
 * covers disc type detection, opening the disc, the title count, sizes, names and extensions, and
 * importing a title to a file with progress events. A second test checks paths that hold no disc.
 * The constructor creates the folder for each test and Dispose deletes it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DiscImporter;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// Titles read from a disc layout the test makes: a DVD's VIDEO_TS folder.
    /// </summary>
    public class DiscImportTests : IDisposable
    {
        private readonly string _disc = Path.Combine(Path.GetTempPath(), "disc-" + Guid.NewGuid().ToString("N"));

        public DiscImportTests()
        {
            string videoTs = Path.Combine(_disc, "VIDEO_TS");
            Directory.CreateDirectory(videoTs);
            // Title set 1 has a 100-byte _0 file plus parts _1 (40000 bytes of 1) and _2 (1000
            // bytes of 2). Title set 2 has a single 10-byte part.
            File.WriteAllBytes(Path.Combine(videoTs, "VTS_01_0.VOB"), new byte[100]);
            File.WriteAllBytes(Path.Combine(videoTs, "VTS_01_1.VOB"), Fill(40000, 1));
            File.WriteAllBytes(Path.Combine(videoTs, "VTS_01_2.VOB"), Fill(1000, 2));
            File.WriteAllBytes(Path.Combine(videoTs, "VTS_02_1.VOB"), Fill(10, 3));
        }

        public void Dispose()
        {
            Directory.Delete(_disc, true);
        }

        private static byte[] Fill(int size, byte value)
        {
            byte[] bytes = new byte[size];
            for (int i = 0; i < size; i++) bytes[i] = value;
            return bytes;
        }

        [Fact]
        public void OpensTheDiscAndImportsATitleWithProgress()
        {
            using (DiscImporterWrapper importer = new DiscImporterWrapper())
            {
                Assert.True(importer.IsValid);
                Assert.Equal(DiskType.DVD, importer.CheckPath(_disc));
                Assert.True(importer.OpenDisc(_disc));
                Assert.Equal(2, importer.TitlesCount);
                // 41000 = 40000 + 1000: the title's size counts parts _1 and _2 but not the _0
                // file.
                Assert.Equal(41000, importer.GetTitleSize(0));
                // The title's virtual name ends with the name of its first part.
                Assert.EndsWith("VTS_01_1.VOB", importer.GetTitleVirtualFilename(0));
                Assert.Equal(".mpg", importer.GetTitleExtension(0));
                // Index 2 is past the two titles, so it is invalid and its size is 0.
                Assert.False(importer.IsTitleValid(2));
                Assert.Equal(0, importer.GetTitleSize(2));

                List<TitleImportEventArgs> progress = new List<TitleImportEventArgs>();
                importer.ImportProgressChanged += (s, e) => progress.Add((TitleImportEventArgs)e);
                string output = Path.Combine(_disc, "title1.mpg");
                Assert.True(importer.ImportTitle(0, output));

                byte[] copied = File.ReadAllBytes(output);
                Assert.Equal(41000, copied.Length);
                Assert.Equal(1, copied[39999]);
                // Byte 39999 comes from part _1 and byte 40000 from part _2, so the parts are
                // joined in order.
                Assert.Equal(2, copied[40000]);
                Assert.Equal(new[] { 32768, 41000 }, progress.ConvertAll(p => p.TotalBytesRead));
                // Progress comes in blocks: the first event after 32768 bytes, the second at the
                // total of 41000, whose last block is 41000 − 32768 = 8232 bytes.
                Assert.Equal(41000 - 32768, progress[1].BytesRead);
                // Importing an index past the titles fails.
                Assert.False(importer.ImportTitle(5, output));
            }
        }

        [Fact]
        public void PathsThatAreNoDiscAreToldApart()
        {
            using (DiscImporterWrapper importer = new DiscImporterWrapper())
            {
                Assert.Equal(DiskType.DiskTypeInvalid, importer.CheckPath(Path.Combine(_disc, "missing")));
                // A path that does not exist is DiskTypeInvalid; the VIDEO_TS folder itself exists
                // but is not a disc, so it is None.
                Assert.Equal(DiskType.None, importer.CheckPath(Path.Combine(_disc, "VIDEO_TS")));
                Assert.False(importer.OpenDisc(Path.Combine(_disc, "VIDEO_TS")));
                Assert.Equal(0, importer.TitlesCount);
                Assert.False(importer.IsDiscOpened);
                // After the failed open, no disc is open, the title count is 0 and title names are
                // empty.
                Assert.Equal(string.Empty, importer.GetTitleVirtualFilename(0));
            }
        }
    }
}
