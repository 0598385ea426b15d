using System;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// Scaling modes for the texture format
	/// </summary>
	[Flags]
	public enum FormatterScalerModes
	{
		/// <summary>
		/// No scaler
		/// </summary>
		Empty = 0,
        /// <summary>
        /// bit mask to extract the actual scaling mode from &scalerMode
        /// </summary>
        ScaleMask = 0xff,
		/// <summary>
		/// Fit the entire image to the texture using NN for up-sampling, area sampling for down-sampling.
		/// The image is fit within the texture area maintaining the aspect ratio. If the source image aspect
		/// ratio doesn't match that of the target, black bars are drawn around the image.
		/// </summary>
        FitAspect = 0x00,
		/// <summary>
		/// Fit the image to the texture using NN for up-sampling, area sampling for down-sampling. 
		/// The image is cropped to fit the texture entirely.
		/// </summary>
		FitAspectCrop = 0x01,
		/// <summary>
		/// Fit the image to the texture ignoring the aspect ratio
		/// </summary>
		Fit = 0x05,
		DynamicPanZoom = 0x06,
        /// <summary>
        /// If mixing modes (see \Scale), add this flag to the custom mode. (NEVER use Custom value for scaling mode)
        /// </summary>
        Custom = 0x100,
	};
}
