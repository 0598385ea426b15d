using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// The clip and the kind of correction with which image cropping is opened.
    /// </summary>
    public class OpenImgCropParameter
    {
        public IBaseClip Clip { get; set; }

        public ImgCorrectionEditType Type { get; set; }
    }
}
