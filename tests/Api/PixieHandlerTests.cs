/*
 * With Init returning false, the shared handler must report no registration, no edition code and
 * an empty edition name, and must keep every feature and codec it is asked about switched off.
 */
using Braveren.RenroTia.ElromexTools;
using Xunit;

namespace Tests.Api
{
    public class PixieHandlerTests
    {
        [Fact]
        public void ARefusedLicenceGivesNoEditionAndUnlocksNothing()
        {
            PixieHandler pixie = PixieHandler.Instance;

            Assert.False(((IPixieHandler)pixie).Init());
            Assert.False(pixie.IsRegistered);
            Assert.Equal(PixieSKUCode.None, pixie.SKU);
            Assert.Equal(string.Empty, pixie.SKUName);
            Assert.False(pixie.IsFeatureEnabled(PixieFeatureenum.Pixie_IsBluRayDiscActivated));
            Assert.False(pixie.IsFeatureEnabled(PixieFeatureenum.Pixie_H264Activated));
            Assert.False(pixie.IsCodecEnabled(PixieFeatureenum.Pixie_H264Activated, true));
        }
    }
}
