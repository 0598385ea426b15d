// Stand-in for one parameter of a capture device as the driver keeps it: value, range and allowed values.
namespace CyriRel
{
	public class KernelParameter
	{
		public int Value;
		public int Min;
		public int Max = int.MaxValue;
		public int Step = 1;
		public int Default;
		public int[] Choices;

		public bool Accepts(int value)
		{
			if (Choices != null)
				return System.Array.IndexOf(Choices, value) >= 0;
			return value >= Min && value <= Max;
		}
	}
}
