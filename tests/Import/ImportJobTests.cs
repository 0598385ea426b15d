using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.RenroTia.Api.Import.DeviceManagement;
using Braveren.RenroTia.Api.Import.ImportManagement;
using Braveren.RenroTia.EditorComponents.Import;
using Braveren.RenroTia.EditorComponents.Import.CaptureManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Detectors;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.Devices;
using Braveren.RenroTia.EditorComponents.Import.ImportManagement;
using Braveren.TaltaNia;
using CyriRel;
using PortableDeviceApiLib;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// The import screen's jobs as far as they run without WPF. ImportModel.Initialize cannot run
    /// under Mono: the device manager it makes takes a Win32Hook, whose window source is WPF's. So
    /// the devices are made as their detectors make them, the model gives the settings, the import
    /// task and the capture settings, and each task is run as the import manager's worker runs it
    /// (its worker itself records the finish window's folder, a WPF window's, and does not compile
    /// here). The low-disk-space observer is published over the model's settings, as Initialize
    /// does. The import sources beside a folder (a disc, a portable device, a scan for media) are
    /// listed by the model, which makes their task.
    /// </summary>
    public class ImportJobTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "import-" + Guid.NewGuid().ToString("N"));
        private readonly string _library;
        private readonly ImportAccess _access = new ImportAccess();
        private readonly ImportModel _model = new ImportModel();
        private readonly LowDiskSpaceObserver _observer;

        public ImportJobTests()
        {
            _library = Path.Combine(_folder, "Library", "Video");
            Directory.CreateDirectory(Path.Combine(_folder, "Card"));
            _model.Settings.VideoFolder = _library;
            _model.Settings.AudioFolder = Path.Combine(_folder, "Library", "Audio");
            _model.Settings.PictureFolder = Path.Combine(_folder, "Library", "Pictures");
            // The duplication manager follows the device manager's devices, which are not here.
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

        private string CardFile(string name, int size)
        {
            string path = Path.Combine(_folder, "Card", name);
            File.WriteAllBytes(path, Enumerable.Repeat((byte)7, size).ToArray());
            return path;
        }

        private static FileSystemDevice FolderDevice()
        {
            return new FileSystemDevice("Local Disk", "1b17b8cc-9439-473c-addf-7934ab066a79", new VolumeDeviceDetector(null));
        }

        private static string[] Unix(IEnumerable<string> paths)
        {
            return paths.Select(p => p.Replace('\\', '/')).ToArray();
        }

        [Fact]
        public void TwoFilesOfAFolderAreCopiedWhereTheSettingsSayAndAVanishedOneIsNot()
        {
            string[] chosen = { CardFile("beach.mp4", 3000), CardFile("dinner.mp4", 10), CardFile("gone.mp4", 10) };
            ImportTask task = _model.CreateImportTask(FolderDevice(), chosen);
            File.Delete(chosen[2]);

            List<string> notImported = task.PerformImport();

            string beach = Path.Combine(_library, "beach.mp4");
            string dinner = Path.Combine(_library, "dinner.mp4");
            Assert.Equal(3000, new FileInfo(beach).Length);
            Assert.True(File.Exists(dinner));
            Assert.False(File.Exists(Path.Combine(_library, "gone.mp4")));
            Assert.True(File.Exists(chosen[0]));
            Assert.Equal(new[] { beach, dinner }, Unix(_access.Registered));
            Assert.Equal(1, _access.BegunJobs);
            Assert.Equal(1, _access.EndedJobs);
            Assert.Equal(_library, task.ImportPath.Replace('\\', '/'));
            // A copy that finds no source leaves no file and is dropped: only a file whose
            // registration fails is reported.
            Assert.Empty(notImported);
        }

        [Fact]
        public void AnOriginalToBeDeletedAfterItsCopyStaysWhenTheCopyFails()
        {
            _model.Settings.DeleteOriginal = DeleteOriginalType.YES;
            string[] chosen = { CardFile("beach.mp4", 10), CardFile("dinner.mp4", 10) };
            // A folder of the first file's name in the library: its copy cannot be written.
            Directory.CreateDirectory(Path.Combine(_library, "beach.mp4"));
            ImportTask task = _model.CreateImportTask(FolderDevice(), chosen);

            Assert.Empty(task.PerformImport());

            Assert.True(File.Exists(chosen[0]));
            Assert.False(File.Exists(chosen[1]));
            Assert.Equal(new[] { Path.Combine(_library, "dinner.mp4") }, Unix(_access.Registered));
        }

        [Fact]
        public void AFileGoneBeforeAnImportInPlaceIsReportedAsNotImported()
        {
            _model.Settings.ItemAction = ItemActions.Import;
            // Listed, then gone before the import starts.
            string[] chosen = { CardFile("beach.mp4", 10), CardFile("gone.mp4", 10) };
            File.Delete(chosen[1]);
            ImportTask task = _model.CreateImportTask(FolderDevice(), chosen);

            List<string> notImported = task.PerformImport();

            Assert.Equal(new[] { chosen[0] }, Unix(_access.Registered));
            Assert.Equal(new[] { chosen[1] }, Unix(notImported));
            Assert.False(Directory.Exists(_library));
        }

        [Fact]
        public void APictureImportedInPlaceTakesTheDateTheSettingsAssign()
        {
            // The picture metadata service, as the program's start joins it.
            new FileMetaDataRegistration().Init();
            string picture = Path.Combine(_folder, "Card", "IMG_0001.jpg");
            File.WriteAllBytes(picture, new byte[] { 0xFF, 0xD8, 0xFF, 0xE0, 0x00, 0x04, 0x4A, 0x46, 0xFF, 0xD9 });
            _model.Settings.ItemAction = ItemActions.Import;
            _model.Settings.DateCorrectionSettings = new DateCorrectionSettings();
            _model.Settings.DateCorrectionSettings.SpecificDateTime = new DateTime(2010, 5, 1, 14, 5, 0);
            bool success;

            // With no correction chosen, the picture keeps the date it has: none.
            _model.Settings.DateCorrectionSettings.DateCorrectionType = DateCorrectionType.None;
            Assert.Empty(_model.CreateImportTask(FolderDevice(), new[] { picture }).PerformImport());
            using (IDisposable read = (IDisposable)PublicInterface.Get<IFileMetaDataAccess>().GetReadOnlyMetaData(picture))
            {
                ((IReadOnlyFileMetaData)read).GetDateTaken(out success);
            }
            Assert.False(success);

            _model.Settings.DateCorrectionSettings.DateCorrectionType = DateCorrectionType.SpecificDateTime;
            Assert.Empty(_model.CreateImportTask(FolderDevice(), new[] { picture }).PerformImport());

            // The picture registered in place is the one whose date is set (within the hour that
            // daylight saving may shift it).
            Assert.Equal(new[] { picture, picture }, Unix(_access.Registered));
            using (IDisposable read = (IDisposable)PublicInterface.Get<IFileMetaDataAccess>().GetReadOnlyMetaData(picture))
            {
                Assert.Equal(new DateTime(2010, 5, 1), ((IReadOnlyFileMetaData)read).GetDateTaken(out success).Date);
            }
            Assert.True(success);
        }

        [Fact]
        public void LowDiskSpaceStopsARunningCopyAndRemovesWhatWasCopied()
        {
            string clip = CardFile("long.mp4", 4 * 1024 * 1024);
            ImportTask task = _model.CreateImportTask(FolderDevice(), new[] { clip });
            ManualResetEvent changed = new ManualResetEvent(false);
            ManualResetEvent audioChanged = new ManualResetEvent(false);
            _observer.VideoLowDiskSpaceChanged += (s, e) => changed.Set();
            _observer.AudioLowDiskSpaceChanged += (s, e) => audioChanged.Set();
            List<long> progress = new List<long>();
            // After the first megabyte the disks of the video and audio folders count as full; the
            // copy waits for the observer to see both.
            _access.Progress = bytes =>
            {
                progress.Add(bytes);
                _observer.Limit = long.MaxValue;
                Assert.True(changed.WaitOne(10000));
                Assert.True(audioChanged.WaitOne(10000));
            };

            List<string> notImported = task.PerformImport();

            Assert.True(_observer.VideoLowDiskSpace);
            Assert.Equal(new long[] { 1024 * 1024 }, progress);
            Assert.False(File.Exists(Path.Combine(_library, "long.mp4")));
            Assert.Empty(_access.Registered);
            Assert.Empty(notImported);

            // Space again: the flag drops with another change notice.
            changed.Reset();
            audioChanged.Reset();
            _observer.Limit = 0;
            Assert.True(changed.WaitOne(10000));
            Assert.True(audioChanged.WaitOne(10000));
            Assert.False(_observer.VideoLowDiskSpace);
            Assert.False(_observer.AudioLowDiskSpace);
        }

        [Fact]
        public void ACaptureStartsAndStopsOnADeviceOfTheCaptureDriver()
        {
            // The capture manager and the device post their preview restarts to the thread that
            // makes them, the program's window thread.
            Dispatcher windowThread = Dispatcher.CurrentDispatcher;
            KernelDevice kernel = new KernelDevice("Video capture", Guid.NewGuid(), Guid.NewGuid());
            kernel.Parameter(NativeMethods.PRMID_SignalDetected.Value).Value = 1;
            kernel.VideoSources.Add("Composite");
            kernel.VideoSourceTypes.Add(1);
            KernelDevice.Attach(kernel);
            try
            {
                // As the capture devices' detector makes it and the model activates it.
                PinnacleDevice device = PinnacleDevice.Create(CaptureManager2.EnumerateDeviced().Single(d => d.Id == kernel.Id));
                device.Activate();
                device.StartPreview();
                CaptureManager capture = new CaptureManager();
                capture.Device = device;
                capture.Settings = _model.CreateCaptureSettings();

                capture.Start();
                Assert.True(capture.IsRunning);
                Assert.True(device.IsCapturing);
                Assert.True(kernel.Running);
                string file = Path.Combine(_library, "Capture.avi");
                Assert.Equal(file, kernel.CaptureFileName.Replace('\\', '/'));
                Assert.Equal(new[] { file }, Unix(_access.Prepared));
                Assert.True(Directory.Exists(_library));

                // The stop ends by posting the preview's restart to the window thread, with a dispatcher
                // call that Mono's WindowsBase lacks; all before it has run.
                Assert.Throws<NotImplementedException>(() => capture.Stop());
                Assert.False(capture.IsRunning);
                Assert.False(kernel.Running);
                Assert.Equal(1, _access.EndedJobs);
                // The driver's stand-in writes no file, so there is nothing to register.
                Assert.Empty(_access.Registered);
                device.Deactivate();
            }
            finally
            {
                KernelDevice.Detach(kernel);
            }
        }

        [Fact]
        public void TwoFramesGrabbedFromACaptureDeviceBecomeTwoNumberedPicturesThatAreImported()
        {
            // A capture device with a frame grabber, as the capture devices' detector lists it for
            // the snapshot device to choose; a red and then a blue picture arrive on its input.
            KernelDevice kernel = new KernelDevice("Video capture", Guid.NewGuid(), Guid.NewGuid());
            kernel.Parameter(NativeMethods.PRMID_FrameGrabber.Value);
            KernelDevice.Attach(kernel);
            try
            {
                PinnacleDevice device = PinnacleDevice.Create(CaptureManager2.EnumerateDeviced().Single(d => d.Id == kernel.Id));
                kernel.Frame = new KernelScene { Width = 8, Height = 8, Pixels = Enumerable.Repeat(new byte[] { 0, 0, 255 }, 64).SelectMany(p => p).ToArray() };
                ImportTask first = _model.CreateSnapshotTask(device);
                kernel.Frame = new KernelScene { Width = 16, Height = 8, Pixels = Enumerable.Repeat(new byte[] { 255, 0, 0 }, 128).SelectMany(p => p).ToArray() };
                ImportTask second = _model.CreateSnapshotTask(device);
                Assert.Empty(first.PerformImport());
                Assert.Empty(second.PerformImport());

                string pictures = Path.Combine(_folder, "Library", "Pictures");
                string red = Path.Combine(pictures, "Snapshot.jpg");
                string blue = Path.Combine(pictures, "Snapshot_001.jpg");
                using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(red))
                {
                    Assert.Equal(new System.Drawing.Size(8, 8), picture.Size);
                    Assert.True(picture.GetPixel(4, 4).R > 200 && picture.GetPixel(4, 4).B < 60);
                }
                using (System.Drawing.Bitmap picture = new System.Drawing.Bitmap(blue))
                {
                    Assert.Equal(new System.Drawing.Size(16, 8), picture.Size);
                    Assert.True(picture.GetPixel(8, 4).B > 200 && picture.GetPixel(8, 4).R < 60);
                }
                // Each frame is one import job that records the picture where it was written.
                Assert.Equal(new[] { red, blue }, Unix(_access.Registered));
                Assert.Equal(2, _access.BegunJobs);
                Assert.Equal(2, _access.EndedJobs);
                Assert.Equal(pictures, second.ImportPath.Replace('\\', '/'));

                // No picture on the input: nothing is written or imported.
                kernel.Frame = null;
                Assert.True(_model.CreateSnapshotTask(device).IsEmpty);
                Assert.Equal(2, Directory.GetFiles(pictures).Length);
            }
            finally
            {
                KernelDevice.Detach(kernel);
            }
        }

        private string Write(string relativePath, int size)
        {
            string path = Path.Combine(_folder, relativePath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Enumerable.Repeat((byte)5, size).ToArray());
            return path;
        }

        private static string[] SortedUnix(IEnumerable paths)
        {
            return paths.Cast<string>().Select(p => p.Replace('\\', '/')).OrderBy(p => p, StringComparer.Ordinal).ToArray();
        }

        [Fact]
        public void ADiscFoldersTwoTitlesAreCopiedIntoTheLibraryEvenWhenTheScreenImportsInPlace()
        {
            Write("Disc/VIDEO_TS/VTS_01_1.VOB", 3000);
            Write("Disc/VIDEO_TS/VTS_02_1.VOB", 500);
            _model.Settings.ItemAction = ItemActions.Import;
            // As the device manager's detector makes the disc device over the drives it lists (its
            // scan asks Windows for each drive's type), and the model's CurrentFolder opens a disc's
            // folder on it: the folder lies on a listed drive that is not selected yet.
            DVDBDDeviceDetector detector = new DVDBDDeviceDetector(null);
            detector.GetSubdevices().Add(new DVDBDSubdevice("Disc drive", 1, _folder));
            DVDBDDevice disc = new DVDBDDevice("DVD / Blu-Ray", "236eb723-9998-4d49-aa07-bae636f3dd91", detector);
            string discFolder = Path.Combine(_folder, "Disc");
            Assert.True(disc.CheckForValidDevice(discFolder));
            // The drive shows as selected; the titles are read from the folder.
            Assert.Equal("Disc drive", disc.SelectedItem.ToString());

            IList titles = _model.GetItems(disc, discFolder);
            ImportTask task = _model.CreateImportTask(disc, titles);
            Assert.Empty(task.PerformImport());

            string first = Path.Combine(_library, "VTS_01_1.mpg");
            string second = Path.Combine(_library, "VTS_02_1.mpg");
            Assert.Equal(new object[] { 0, 1 }, titles.Cast<object>().ToArray());
            Assert.Equal(3000, new FileInfo(first).Length);
            Assert.Equal(500, new FileInfo(second).Length);
            Assert.Equal(SortedUnix(new[] { first, second }), SortedUnix(_access.Registered));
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

            Assert.Equal(SortedUnix(new[] { clip, song }), SortedUnix(found));
            Assert.Equal(SortedUnix(new[] { clip, song }), SortedUnix(_access.Registered));
            Assert.False(Directory.Exists(Path.Combine(_folder, "Library")));
            // The scan's items ignore duplicates on settings of their own, not the screen's.
            Assert.Equal(ItemActions.COPY, _model.Settings.ItemAction);
        }

        [Fact]
        public void AFileWithBracketsInItsNameImportedThreeTimesKeepsThreeCopies()
        {
            string[] chosen = { CardFile("beach (2).mp4", 10) };

            for (int i = 0; i < 3; i++)
            {
                Assert.Empty(_model.CreateImportTask(FolderDevice(), chosen).PerformImport());
            }

            // The third copy is numbered after the second instead of overwriting it.
            Assert.Equal(new[] { "beach (2).mp4", "beach (2)_001.mp4", "beach (2)_002.mp4" },
                Directory.GetFiles(_library).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray());
        }

        [Fact]
        public void TwelvePicturesOfAStopMotionProjectBecomeOneSecondOfVideo()
        {
            // The screen is opened on "Clay.StopMotion.axp"; its pictures lie in "Clay" beside it.
            string frames = Path.Combine(_folder, "Clay");
            Directory.CreateDirectory(frames);
            for (int i = 0; i < 12; i++)
            {
                using (System.Drawing.Bitmap frame = new System.Drawing.Bitmap(8, 8))
                {
                    frame.Save(Path.Combine(frames, "Clay(" + i + ").jpg"), System.Drawing.Imaging.ImageFormat.Jpeg);
                }
            }
            _model.StopMotionProjectFilePath = Path.Combine(_folder, "Clay" + Braveren.RenroTia.Api.ProjectFileTypes.ProjectStopMotionExt);
            _model.ActiveMode = Braveren.RenroTia.Api.Import.ImportMode.StopMotion;

            Assert.Empty(_model.CreateStopMotionTask(FolderDevice()).PerformImport());

            // Shot at 12 pictures a second, they make 25 frames of the 25-a-second video: the
            // total frames of the AVI's main header.
            using (BinaryReader video = new BinaryReader(File.OpenRead(_access.Registered.Single())))
            {
                video.BaseStream.Seek(48, SeekOrigin.Begin);
                Assert.Equal(25u, video.ReadUInt32());
            }
        }
    }
}
