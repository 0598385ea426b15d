/*
 * Checks that video device settings, including a stored custom capture profile, come back
 * unchanged after a save and reload through a device settings dictionary, and that the profile
 * read back is copied onto a device's profile. It also reads one serialized entry straight into a
 * settings object that already holds a profile and values, and checks that the saved ones win. The
 * second test fills a temporary folder step by step and checks the names the file name utilities
 * pick once a file or folder name is taken.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using Braveren.RenroTia.Api.CyriRel;
using Braveren.RenroTia.EditorComponents.Import;
using Braveren.RenroTia.EditorComponents.Import.CaptureManagement;
using Braveren.RenroTia.EditorComponents.Import.DeviceManagement;
using Braveren.RenroTia.ElromexTools;
using CyriRel;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// Device settings saved and read back as the import keeps them, and the names imported and
    /// captured files get when the name is taken.
    /// </summary>
    public class ImportSettingsTests
    {
        [Fact]
        public void VideoSettingsWithACustomProfileAreSavedAndReadBack()
        {
            // The profile kept as custom; its format, mode and audio encoding are checked again
            // only after the round trip and the apply.
            CaptureProfile custom = new CaptureProfile();
            custom.CaptureFormat = CyriRel.CaptureFormat.MPEG2;
            custom.CaptureMode = CaptureMode.AudioOnly;
            custom.AudioEncodingFormat = AudioEncodingFormat.MP2;

            // Each device parameter gets an instance so that the values set below have an object
            // to land in; only Brightness and CropLeft are given values and checked afterwards.
            VideoSettings settings = new VideoSettings
            {
                DeviceName = "DV camcorder",
                VideoSourceIndex = 1,
                VideoStandard = VideoStandard.PAL,
                AspectRatio = AspectRatio.Wide,
                Brightness = DeviceParameter.NewDeviceParameter(),
                Contrast = DeviceParameter.NewDeviceParameter(),
                Hue = DeviceParameter.NewDeviceParameter(),
                ColorSaturation = DeviceParameter.NewDeviceParameter(),
                Sharpness = DeviceParameter.NewDeviceParameter(),
                CropTop = DeviceParameter.NewDeviceParameter(),
                CropBottom = DeviceParameter.NewDeviceParameter(),
                CropLeft = DeviceParameter.NewDeviceParameter(),
                CropRight = DeviceParameter.NewDeviceParameter()
            };
            settings.Brightness.Value = 70;
            settings.CropLeft.Value = 8;
            // Storing the profile in the settings is what carries it through serialization.
            settings.SetCustomProfiles(custom);

            // The dictionary is keyed by device name, and Serialize yields one string per entry
            // that the direct read below parses as XML; a fresh dictionary rebuilds its entries
            // from those strings.
            DeviceSettingsDictionary<VideoSettings> saved = new DeviceSettingsDictionary<VideoSettings>();
            saved.Add(settings.DeviceName, settings);
            DeviceSettingsDictionary<VideoSettings> read = new DeviceSettingsDictionary<VideoSettings>();
            read.Deserialize(saved.Serialize());

            VideoSettings back = read["DV camcorder"];
            Assert.Equal(1, back.VideoSourceIndex);
            Assert.Equal(VideoStandard.PAL, back.VideoStandard);
            Assert.Equal(AspectRatio.Wide, back.AspectRatio);
            Assert.Equal(70, back.Brightness.Value);
            Assert.Equal(8, back.CropLeft.Value);

            // The stored custom profile is copied onto the device's profile of that format.
            CaptureProfile deviceProfile = new CaptureProfile { BaseProfile = new Profile(Guid.NewGuid(), 1, "MPEG", "MPEG2 PAL") };
            // A profile made from a base profile starts out not custom, so the flip to custom
            // shows that the apply took effect.
            Assert.False(deviceProfile.IsCustom);
            back.ApplyCustomProfiles(deviceProfile);
            Assert.True(deviceProfile.IsCustom);
            Assert.Equal(CyriRel.CaptureFormat.MPEG2, deviceProfile.CaptureFormat);
            Assert.Equal(CaptureMode.AudioOnly, deviceProfile.CaptureMode);
            Assert.Equal(AudioEncodingFormat.MP2, deviceProfile.AudioEncodingFormat);

            // Read into settings of the same device that already hold a profile and values.
            VideoSettings held = new VideoSettings();
            held.SetCustomProfiles(new CaptureProfile());
            held.CropLeft = DeviceParameter.NewDeviceParameter();
            // The first serialized entry is parsed as UTF-8 XML with whitespace skipped, and
            // MoveToContent moves past the declaration to the first element before ReadXml starts.
            using (XmlReader reader = XmlReader.Create(new MemoryStream(Encoding.UTF8.GetBytes(saved.Serialize()[0])), new XmlReaderSettings { IgnoreWhitespace = true }))
            {
                reader.MoveToContent();
                held.ReadXml(reader);
            }
            // The held parameter's value is replaced by the saved 8, and the held empty profile by
            // the saved MPEG2 one.
            Assert.Equal(8, held.CropLeft.Value);
            deviceProfile = new CaptureProfile();
            held.ApplyCustomProfiles(deviceProfile);
            Assert.Equal(CyriRel.CaptureFormat.MPEG2, deviceProfile.CaptureFormat);
        }

        [Fact]
        public void TakenNamesGetTheNextNumber()
        {
            // A GUID in "N" format makes the folder unique per run; the finally block deletes it
            // even when an assertion fails.
            string folder = Path.Combine(Path.GetTempPath(), "names-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // A free name comes back as it is, and a taken one gets an underscore and three
                // digits. With snap.jpg and snap_002.jpg on disk the answer is snap_003, one past
                // the highest number, even though snap_001 is still free.
                Assert.Equal("snap.jpg", FileNameUtils.GenerateNextFileName(folder, "snap", ".jpg"));
                File.WriteAllText(Path.Combine(folder, "snap.jpg"), "");
                Assert.Equal("snap_001.jpg", FileNameUtils.GenerateNextFileName(folder, "snap", ".jpg"));
                File.WriteAllText(Path.Combine(folder, "snap_002.jpg"), "");
                Assert.Equal("snap_003.jpg", FileNameUtils.GenerateNextFileName(folder, "snap", ".jpg"));

                // The one-argument form puts "(n)" before the extension and returns whatever path
                // shape it was given. clip.avi is not on disk, yet it still becomes clip(1).avi,
                // and clip(3).avi goes to clip(4).avi.
                Assert.Equal(Path.Combine(folder, "clip(1).avi"), FileNameUtils.GenerateNextFileName(Path.Combine(folder, "clip.avi")));
                Assert.Equal("clip(4).avi", FileNameUtils.GenerateNextFileName("clip(3).avi"));

                // Folders are numbered with a space before the parentheses: with "Video (7)"
                // present the next is "Video (8)", and a name not yet taken, such as "Audio",
                // comes back unchanged.
                Directory.CreateDirectory(Path.Combine(folder, "Video"));
                Directory.CreateDirectory(Path.Combine(folder, "Video (7)"));
                Assert.Equal("Video (8)", FileNameUtils.GenerateNextFolderName(folder, "Video"));
                Assert.Equal("Audio", FileNameUtils.GenerateNextFolderName(folder, "Audio"));
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }
    }
}
