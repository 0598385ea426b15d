namespace Braveren.TaltaNia
{
	/// <summary>
	/// Describes how a background is fitted to the output.
	/// </summary>
	public enum BackgroundFitModeTypes
	{
		FitMode_None,
		FitMode_Stretch,
		FitMode_KeepAspect
	};

    public enum BackgroundType
    {
        None,
        SolidColor,			// use WPBackground.eVideoColor to adjust transparency for key layers
        LinearGradient,
        Image,
        Video,
        BgMedia_Particle,
    }

}
