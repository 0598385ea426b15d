/*
 * Holds a shift range as two public, mutable doubles, minimum and maximum.
 */
using Braveren.AppFramework;
using System.Runtime.ExceptionServices;

namespace Braveren.TaltaNia
{
	public class DragRange
	{
		public double MinShift;
		public double MaxShift;

		public DragRange(double min, double max)
		{
			MaxShift = max;
			MinShift = min;
		}
	}
}
