// Stand-in for the engine's native media time: seconds, or no value.
namespace vfcore
{
	public struct mtime
	{
		private double _seconds;
		private bool _valid;

		public mtime(double seconds)
		{
			_seconds = seconds;
			_valid = !double.IsNaN(seconds);
		}

		public bool IsValid()
		{
			return _valid;
		}

		public double GetValue()
		{
			return _seconds;
		}
	}
}
