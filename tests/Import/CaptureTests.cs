/*
 * Follows the capture path in code over a KernelDevice that the constructor attaches and Dispose
 * detaches. CaptureManager2 lists the device and creates its CaptureControl. The control's profile
 * enumerator sets the capture format and video standard, its start and stop calls drive the
 * device, and its scene detector hands out the device's queued scenes as bitmaps. xUnit makes a
 * new instance for each test, so each test gets a fresh device with a new id. The last test checks
 * TimeCode frame splitting, comparison, arithmetic and the TimeCodeVisual conversion.
 */
using System;
using System.Linq;
using CyriRel;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// Capture followed in code over a stand-in device of the capture driver: the device list, the
    /// capture control with its profiles, and the scene detector.
    /// </summary>
    public class CaptureTests : IDisposable
    {
        private readonly KernelDevice _device;

        public CaptureTests()
        {
            _device = new KernelDevice("DV camcorder", Guid.NewGuid(), DeviceGuids.DV);
            // Choices are the allowed values: standards 0 and 1, formats 0 and 4; the control
            // reports these formats as CaptureFormats.
            _device.Parameter(NativeMethods.PRMID_VideoStandard.Value).Choices = new[] { 0, 1 };
            _device.Parameter(NativeMethods.PRMID_CaptureFormat.Value).Choices = new[] { 0, 4 };
            // Controlled capture starts at 0, so range capture is refused until a test sets the
            // parameter to 1.
            _device.Parameter(NativeMethods.PRMID_ControlledCapture.Value).Value = 0;
            // These parameters are only created here; StartCaptureDuration later puts the stop
            // frame into one of them.
            _device.Parameter(NativeMethods.PRMID_CaptureStartFrame.Value);
            _device.Parameter(NativeMethods.PRMID_CaptureStopFrame.Value);
            _device.Parameter(NativeMethods.PRMID_CaptureStopDuration.Value);
            _device.Parameter(NativeMethods.PRMID_CanCreateSceneDetectThumbnails.Value).Value = 1;
            _device.VideoSources.Add("DV");
            _device.VideoSourceTypes.Add(3);
            // The DV PAL profile has standard 1 and format 0; the MPEG2 NTSC profile has standard
            // 0 and format 4, and it is the one selected below.
            _device.Profiles.Add(new KernelProfile { Id = Guid.NewGuid(), VideoStandard = 1, ClassName = "AVI", Name = "DV PAL", CaptureFormat = 0 });
            _device.Profiles.Add(new KernelProfile { Id = Guid.NewGuid(), VideoStandard = 0, ClassName = "MPEG", Name = "MPEG2 NTSC", CaptureFormat = 4 });
            // Attaching makes the device visible to CaptureManager2 until Dispose detaches it.
            KernelDevice.Attach(_device);
        }

        public void Dispose()
        {
            KernelDevice.Detach(_device);
        }

        [Fact]
        public void DeviceIsListedAndItsProfilesSelectFormatAndStandard()
        {
            // The device is picked by this test's fresh id, so any other attached devices do not
            // interfere.
            GalrozaDeviceInfo info = CaptureManager2.EnumerateDeviced().Single(d => d.Id == _device.Id);
            Assert.Equal("DV camcorder", info.Name);
            Assert.Equal(DeviceGuids.DV, info.DeviceId);
            Assert.Equal("DV", info.VideoSources.Single().Name);

            using (CaptureControl control = CaptureManager2.CreateCapturer(info.Id))
            {
                // Creating a capturer also makes it the current control until ReleaseCapturer.
                Assert.Same(control, CaptureManager2.CurrentCaptureControl);
                Assert.Equal(DeviceGuids.DV, control.DeviceId);
                int standardChanges = 0;
                control.VideoStandardChanged += (s, e) => standardChanges++;

                using (ProfileEnumerator profiles = control.GetProfileEnumerator())
                {
                    Profile mpeg = profiles.GetProfiles().Single(p => p.Name == "MPEG2 NTSC");
                    Assert.Equal(4, mpeg.CaptureFormat);
                    Assert.True(profiles.SetProfile(mpeg.Id));
                    // SetProfile takes a profile id and refuses one that is not in the list.
                    Assert.False(profiles.SetProfile(Guid.NewGuid()));
                }
                // Selecting the MPEG profile carried its format 4 and standard 0 into the control.
                Assert.Equal(4, control.CaptureFormat);
                Assert.Equal(0, control.VideoStandard);

                // The standard event fires only on a change, and never for the silent setter.
                control.VideoStandard = 0;
                control.SetVideoStandardWithoutEvent(1);
                Assert.Equal(1, control.VideoStandard);
                control.VideoStandard = 0;
                // The trace: setting 0 while already at 0 raises nothing, and the silent setter
                // moves to 1 without an event. Setting 0 again is a real change, which raises the
                // one counted event.
                Assert.Equal(1, standardChanges);
                Assert.Equal(new[] { 0, 4 }, control.CaptureFormats);
                Assert.True(control.CanUseCaptureMode);

                CaptureManager2.ReleaseCapturer(control);
                Assert.Null(CaptureManager2.CurrentCaptureControl);
            }
            // An id that no attached device has gives no control.
            Assert.Null(CaptureManager2.CreateCapturer(Guid.NewGuid()));
        }

        [Fact]
        public void CaptureStartsAndStopsAndRangeCaptureNeedsControlledDevice()
        {
            using (CaptureControl control = CaptureManager2.CreateCapturer(_device.Id))
            {
                control.CaptureFileName = "/tmp/capture.avi";
                Assert.Equal("/tmp/capture.avi", control.CaptureFileName);

                Assert.True(control.StartCapture());
                Assert.True(control.IsCapturing);
                // Starting capture sets the device running.
                Assert.True(_device.Running);
                Assert.True(control.Stop());
                Assert.False(control.IsCapturing);

                // A device without controlled capture refuses a start/stop frame range.
                Assert.False(control.StartCaptureDuration(10, 20));
                _device.Parameter(NativeMethods.PRMID_ControlledCapture.Value).Value = 1;
                // With the flag at 1, the range from 10 to 20 is accepted and the stop frame 20
                // reaches the device parameter.
                Assert.True(control.StartCaptureDuration(10, 20));
                Assert.Equal(20, _device.Parameter(NativeMethods.PRMID_CaptureStopFrame.Value).Value);

                // A detached device can no longer be prepared.
                control.Stop();
                KernelDevice.Detach(_device);
                Assert.False(control.StartPreview());
            }
        }

        [Fact]
        public void SceneDetectorGivesQueuedScenesOnlyWhileEnabled()
        {
            // A 2×1 scene with three bytes per pixel: 255,0,0 then 0,0,255. The asserts read the
            // first pixel as blue and the second as red, so each pixel's bytes run blue, green,
            // red.
            _device.Scenes.Enqueue(new KernelScene { Width = 2, Height = 1, TimeStamp = 40, Pixels = new byte[] { 255, 0, 0, 0, 0, 255 } });
            // The second scene is 4×2 with 24 zero bytes (8 pixels × 3), larger than the first.
            _device.Scenes.Enqueue(new KernelScene { Width = 4, Height = 2, TimeStamp = 90, Pixels = new byte[24] });
            using (CaptureControl control = CaptureManager2.CreateCapturer(_device.Id))
            using (SceneDetector detector = control.GetSceneDetector())
            {
                // While the detector is disabled it returns null, and the queued scenes stay
                // queued for after it is enabled.
                Assert.Null(detector.GetNextScene());
                detector.IsEnabled = true;

                DetectedScene first = detector.GetNextScene();
                Assert.Equal(40, first.TimeStamp);
                Assert.Equal(System.Drawing.Color.FromArgb(0, 0, 255).ToArgb(), first.Bitmap.GetPixel(0, 0).ToArgb());
                Assert.Equal(System.Drawing.Color.FromArgb(255, 0, 0).ToArgb(), first.Bitmap.GetPixel(1, 0).ToArgb());

                // A larger scene grows the buffer.
                DetectedScene second = detector.GetNextScene();
                Assert.Equal(new System.Drawing.Size(4, 2), second.Bitmap.Size);
                // Both queued scenes have been taken, so the next call gives null.
                Assert.Null(detector.GetNextScene());

                detector.ForceNextScene();
                // ForceNextScene is passed to the device, which counts one forced scene.
                Assert.Equal(1, _device.ForcedScenes);
            }
        }

        [Fact]
        public void TimeCodeSplitsCountsAndKeepsTheCountWhenTheRateChanges()
        {
            TimeCode pal = new TimeCode(1553, TimeCode.SystemPAL);
            // 1553 frames at PAL's 25 fps: 1553 / 25 = 62 s with 3 frames left over, shown as 1
            // minute, 2 seconds, frame 03.
            Assert.Equal("00:01:02.03", pal.ToString());
            pal.Framerate = 30;
            Assert.Equal(1553, pal.Timecode);
            // Changing the rate keeps the count of 1553; at 30 fps that is 51 s with 23 frames
            // left over.
            Assert.Equal("00:00:51.23", pal.ToString());

            TimeCode empty = new TimeCode();
            Assert.True(empty.IsEmpty);
            empty.Framerate = 25;
            // An empty timecode stays empty when a rate is set on it.
            Assert.True(empty.IsEmpty);
            // Comparison goes by time, not by count: 50 PAL frames are 2 s, while 59 NTSC frames
            // are just under 2 s.
            Assert.True(new TimeCode(50, TimeCode.SystemPAL) > new TimeCode(59, TimeCode.SystemNTSC));
            // The sum takes the left operand's rate: 72 NTSC frames are 2.4 s, which is 60 PAL
            // frames, and 50 + 60 = 110.
            Assert.Equal(110, (new TimeCode(50, TimeCode.SystemPAL) + new TimeCode(72, TimeCode.SystemNTSC)).Timecode);
            // 50 − 500 frames would be negative, so the result stops at 0.
            Assert.Equal(0, (new TimeCode(50, TimeCode.SystemPAL) - new TimeCode(500, TimeCode.SystemPAL)).Timecode);
            // The 29.97 fps rate converts to the integer 30.
            Assert.Equal(30, Util.ConvertFrameRateToInt((int)MediaFrameRateType.FPS_2997));

            // The timecode shown for editing converts both ways at the timecode's rate.
            TimeCodeVisual shown = (TimeCodeVisual)new TimeCode(1553, TimeCode.SystemPAL);
            Assert.Equal("00:01:02.03", shown.ToString());
            // The visual form shows the same text and converts back to the same frame count of
            // 1553.
            Assert.Equal(1553, shown.GetTimeCode().Timecode);
            TimeCode filled = new TimeCode();
            shown.FillTimeCode(filled);
            // FillTimeCode writes the shown time into an empty timecode, which then prints the
            // same text.
            Assert.False(filled.IsEmpty);
            Assert.Equal("00:01:02.03", filled.ToString());
        }
    }
}
