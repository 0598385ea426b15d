// Stand-in for the engine's native media time (mtime.h): seconds as a double, NaN when unassigned, infinities for open ends.
using System;

namespace vfcore
{
	public partial struct mtime
	{
		public mtime(double seconds)
		{
			_alignment = seconds;
		}

		public double ToDouble() { return _alignment; }

		public bool ToBool() { return IsAssigned() && _alignment != 0.0; }

		public bool IsAssigned() { return !double.IsNaN(_alignment); }

		public bool IsInfinity() { return double.IsInfinity(_alignment); }

		public bool IsMInfinity() { return double.IsNegativeInfinity(_alignment); }

		public bool IsPInfinity() { return double.IsPositiveInfinity(_alignment); }

		// An unassigned time equals only another unassigned time.
		public unsafe bool IsEqual(mtime* other) { return _alignment == other->_alignment || (!IsAssigned() && !other->IsAssigned()); }

		public unsafe bool IsGreater(mtime* other) { return _alignment > other->_alignment; }

		public unsafe bool IsGreaterEqual(mtime* other) { return _alignment >= other->_alignment || IsEqual(other); }

		public unsafe bool IsSmaller(mtime* other) { return _alignment < other->_alignment; }

		public unsafe bool IsSmallerEqual(mtime* other) { return _alignment <= other->_alignment || IsEqual(other); }

		public unsafe int Compare(mtime* other) { return IsSmaller(other) ? -1 : (IsGreater(other) ? 1 : 0); }

		public unsafe void AddAssign(mtime* other) { _alignment += other->_alignment; }

		public unsafe void SubtractAssign(mtime* other) { _alignment -= other->_alignment; }

		public void MultiplyAssign(double factor) { _alignment *= factor; }

		public void DivideAssign(double divisor) { _alignment /= divisor; }

		public uint Crc() { return (uint)_alignment.GetHashCode(); }

		// Open ends, an unassigned time and a frame length that is not positive stay as they are.
		public mtime Trunc(double frameLength)
		{
			return new mtime(IsFinite(frameLength) ? Math.Truncate(_alignment / frameLength) * frameLength : _alignment);
		}

		public mtime Align(double frameLength)
		{
			return new mtime(IsFinite(frameLength) ? Aligned(frameLength) * frameLength : _alignment);
		}

		// The whole number of frames nearest to this time.
		public long Aligned(double frameLength)
		{
			return (long)Math.Round(_alignment / frameLength, MidpointRounding.AwayFromZero);
		}

		private bool IsFinite(double frameLength)
		{
			return IsAssigned() && !IsInfinity() && frameLength > 0.0;
		}
	}
}
