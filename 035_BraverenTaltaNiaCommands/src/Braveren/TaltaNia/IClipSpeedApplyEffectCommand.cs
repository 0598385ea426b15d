namespace Braveren.TaltaNia
{
	/// <summary>
	/// Applies a whole speed effect to the clip at once: speed and anchor, mode and options.
	/// </summary>
	public interface IClipSpeedApplyEffectCommand : IClipSpeedCommand, Braveren.AppFramework.ICommand
	{
		MTime AnchorPosition { set; }
		double Speed { set; }
		SpeedMode Mode { set; }
		bool Reverse { set; }
		bool Smooth { set; }
		bool HoldPitch { set; }
	}
}
