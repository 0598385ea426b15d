using System;

namespace Braveren.TaltaNia
{
	[Serializable]
	public struct
		VideoFormat
	{
		public UInt32? PixelX;
		public UInt32? PixelY;
		public Double? PixelAspect;
		public MTime FrameLength;
		public InterlacedType? InterlacedType;
        public StereoscopicType? StereoscopicType;
		public Int32? Bitrate;
        
		/// <summary>
		/// Two formats are equal when every field matches, with the pixel aspect compared within
		/// 0.00001. For example, 1.0 and 1.000001 are equal.
		/// </summary>
		public override bool Equals(object obj)
		{
			const double Epsilon = 0.00001;

			if (obj == null)
			{
				return false;
			}

			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			VideoFormat right = (VideoFormat)obj;
			// Despite its name, this variable holds the pixel aspect difference. It stays 0 when
			// either side has no aspect, so the aspect is then not compared.
			double bitrateDifference = 0.0;

			// pixel aspect ratio might be different due to which side is being rounded during calculation. Use epsilon to check exact equality
			if (this.PixelAspect.HasValue && right.PixelAspect.HasValue && this.PixelAspect.Value != right.PixelAspect.Value)
			{
				bitrateDifference = (double)Math.Abs((double)this.PixelAspect.Value - right.PixelAspect.Value);
			}

			return this.FrameLength		== right.FrameLength	&&
				this.InterlacedType		== right.InterlacedType &&
				bitrateDifference < Epsilon &&
				this.PixelX				== right.PixelX			&&
				this.PixelY				== right.PixelY			&&
				this.StereoscopicType	== right.StereoscopicType &&
				this.Bitrate			== right.Bitrate;
		}

        /// <summary>
        /// The pixel aspect is left out, as Equals compares it only within a tolerance and not at
        /// all when one side has none; equal formats thus always hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return this.FrameLength.GetHashCode() ^ 
                this.InterlacedType.GetHashCode() ^ 
                this.PixelX.GetHashCode() ^ 
                this.PixelY.GetHashCode() ^ 
                this.StereoscopicType.GetHashCode() ^
                this.Bitrate.GetHashCode();
        }


        public static bool operator ==(VideoFormat videoFormat1, VideoFormat videoFormat2)
        {
            return videoFormat1.Equals(videoFormat2);
        }

        public static bool operator !=(VideoFormat videoFormat1, VideoFormat videoFormat2)
        {
            return !videoFormat1.Equals(videoFormat2);
        }

        /// <summary>
        /// Same as Equals, except that Bitrate is not compared.
        /// </summary>
        public bool EqualsIgnoreBitrate(object obj)
        {
			const double Epsilon = 0.00001;

			if (obj == null)
			{
				return false;
			}

			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			VideoFormat right = (VideoFormat)obj;
			double bitrateDifference = 0.0;

			// pixel aspect ratio might be different due to which side is being rounded during calculation. Use epsilon to check exact equality
			if (this.PixelAspect.HasValue && right.PixelAspect.HasValue && this.PixelAspect.Value != right.PixelAspect.Value)
			{
				bitrateDifference = (double)Math.Abs(this.PixelAspect.Value - right.PixelAspect.Value);
			}

			return this.FrameLength		== right.FrameLength	&&
				this.InterlacedType		== right.InterlacedType &&
				bitrateDifference < Epsilon &&
				this.PixelX				== right.PixelX			&&
				this.PixelY				== right.PixelY			&&
				this.StereoscopicType	== right.StereoscopicType;
        }
	}
}
