using Braveren.RenroTia.EditorComponents.Import.DeviceManagement.CancelAutoplay;
using Xunit;

namespace Tests.Import
{
    /// <summary>
    /// The shell's autoplay query answered as the device manager sets its controllers up: left
    /// alone while disabled, cancelled by default once the import editor enables it, and a
    /// handler of the dialog event has the last word.
    /// </summary>
    public class AutoplayTests
    {
        private const int S_OK = 0;
        private const int S_FALSE = 1;

        [Fact]
        public void AutoplayIsCancelledOnlyWhileEnabledAndAsTheHandlerDecides()
        {
            VolumeAutoplayController volume = new VolumeAutoplayController();
            CompositeAutoplayController composite = new CompositeAutoplayController(new IAutoplayController[] { volume, new VideoCameraAutoplayHandler() });
            composite.CancelAutoplayByDefault = true;

            Assert.Equal(S_OK, volume.AllowAutoPlay(@"E:\", AutoplayContent.AutoPlayPictures, "CARD", 1));

            composite.IsEnabled = true;
            AutoplayEventArgs seen = null;
            composite.AutoplayDialogShowing += (s, e) => seen = e;
            Assert.Equal(S_FALSE, volume.AllowAutoPlay(@"E:\", AutoplayContent.AutoPlayPictures, "CARD", 1));
            Assert.Equal(@"E:\", seen.Path);
            Assert.Equal("CARD", seen.Label);

            composite.AutoplayDialogShowing += (s, e) => e.Cancel = false;
            Assert.Equal(S_OK, volume.AllowAutoPlay(@"E:\", AutoplayContent.DVDMovie, "DISC", 2));
        }
    }
}
