using System;
using System.Collections;
using System.IO;
using System.Linq;
using Braveren.AppFramework;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.ImportManagement;
using Braveren.RenroTia.EditorComponents.Import;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.ImportManagement;
using PortableDeviceApiLib;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// The import sources beside a folder, as far as they run without WPF: each device is made as
    /// the device manager's detector makes it, the model lists what it offers and makes the task,
    /// which is run as the import manager's worker runs it (see ImportJobTests).
    /// </summary>
    public class ImportSourceTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "sources-" + Guid.NewGuid().ToString("N"));
        private readonly string _library;
        private readonly ImportAccess _access = new ImportAccess();
        private readonly ImportModel _model = new ImportModel();
        private readonly LowDiskSpaceObserver _observer;

        public ImportSourceTests()
        {
            _library = Path.Combine(_folder, "Library", "Video");
            _model.Settings.VideoFolder = _library;
            _model.Settings.AudioFolder = Path.Combine(_folder, "Library", "Audio");
            _model.Settings.PictureFolder = Path.Combine(_folder, "Library", "Pictures");
            _model.Settings.IgnoreDuplication = IgnoreDuplicationMode.NO;
            _observer = new LowDiskSpaceObserver(_model.Settings);
            PublicInterface.Publish<ILowDiskSpaceObserver>(_observer);
        }

        public void Dispose()
        {
            PublicInterface.Revoke<ILowDiskSpaceObserver>(_observer);
            _observer.Dispose();
            _access.Dispose();
            Directory.Delete(_folder, true);
        }

        private string Write(string relativePath, int size)
        {
            string path = Path.Combine(_folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Enumerable.Repeat((byte)5, size).ToArray());
            return path;
        }

        private static string[] Unix(IEnumerable paths)
        {
            return paths.Cast<string>().Select(p => p.Replace('\\', '/')).OrderBy(p => p, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void ADiscFoldersTwoTitlesAreCopiedIntoTheLibraryEvenWhenTheScreenImportsInPlace()
        {
            Write("Disc/VIDEO_TS/VTS_01_1.VOB", 3000);
            Write("Disc/VIDEO_TS/VTS_02_1.VOB", 500);
            _model.Settings.ItemAction = ItemActions.Import;
            // As the device manager's detector makes the disc device, and the model's CurrentFolder
            // opens a disc's folder on it.
            DVDBDDevice disc = (DVDBDDevice)new DVDBDDeviceDetector(null).GetDevices().Single();
            string discFolder = Path.Combine(_folder, "Disc");
            Assert.True(disc.CheckForValidDevice(discFolder));

            IList titles = _model.GetItems(disc, discFolder);
            ImportTask task = _model.CreateImportTask(disc, titles);
            Assert.Empty(task.PerformImport());

            string first = Path.Combine(_library, "VTS_01_1.mpg");
            string second = Path.Combine(_library, "VTS_02_1.mpg");
            Assert.Equal(new object[] { 0, 1 }, titles.Cast<object>().ToArray());
            Assert.Equal(3000, new FileInfo(first).Length);
            Assert.Equal(500, new FileInfo(second).Length);
            Assert.Equal(Unix(new[] { first, second }), Unix(_access.Registered));
        }

        [Fact]
        public void APortableDevicesPictureAndVideoAreCopiedIntoTheirLibraryFolders()
        {
            string picture = Write("Devices/Phone/IMG_0001.jpg", 1000);
            string video = Write("Devices/Phone/clip.mp4", 3000);
            // As the portable devices' detector finds the device; the model opens it when shown.
            PortableDeviceManagerClass.DevicesFolder = Path.Combine(_folder, "Devices");
            WpdDeviceDetector detector = new WpdDeviceDetector(null);
            detector.Refresh();
            WpdDevice phone = (WpdDevice)detector.GetDevices().Single();
            phone.Connect();

            IList files = _model.GetItems(phone, null);
            ImportTask task = _model.CreateImportTask(phone, files);
            Assert.Empty(task.PerformImport());

            Assert.Equal(2, files.Count);
            Assert.Equal(1000, new FileInfo(Path.Combine(_folder, "Library", "Pictures", "IMG_0001.jpg")).Length);
            Assert.Equal(3000, new FileInfo(Path.Combine(_library, "clip.mp4")).Length);
            Assert.Equal(2, _access.Registered.Count);
            Assert.True(File.Exists(picture) && File.Exists(video));
        }

        [Fact]
        public void AScanForMediaImportsTheMediaFilesOfAFolderAndItsFoldersInPlace()
        {
            string clip = Write("Found/beach.mp4", 300);
            string song = Write("Found/Music/song.wav", 200);
            Write("Found/notes.txt", 10);
            // As the scan's detector makes its device (the detector itself names it through WPF's
            // localization).
            ScanForMediaDevice scan = new ScanForMediaDevice("Scan For Media", "ScanForMedia", new VolumeDeviceDetector(null));

            IList found = _model.GetItems(scan, Path.Combine(_folder, "Found"));
            ImportTask task = _model.CreateImportTask(scan, found);
            Assert.Empty(task.PerformImport());

            Assert.Equal(Unix(new[] { clip, song }), Unix(found));
            Assert.Equal(Unix(new[] { clip, song }), Unix(_access.Registered));
            Assert.False(Directory.Exists(Path.Combine(_folder, "Library")));
            // The scan's items ignore duplicates on settings of their own, not the screen's.
            Assert.Equal(ItemActions.COPY, _model.Settings.ItemAction);
        }
    }
}
