using Braveren.AppFramework;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// Maps a volume value to its place 0..1 on the volume scale (Convert) and back (ConvertBack).
	/// </summary>
	public interface IVolumeConverter : IPublicInterface
	{
		double Convert(double v);

		double ConvertBack(double v);
	}
}
