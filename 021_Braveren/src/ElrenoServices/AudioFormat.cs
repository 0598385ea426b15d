/*
 * Describes an audio format whose three nullable parts compare by value. Two formats match only
 * when each part is equal or both sides leave it null.
 */
using System;

namespace Braveren.TaltaNia
{
	[Serializable]
	public struct
		AudioFormat
	{
		public AudioType? AudioType;
		public UInt32?	SamplesPerSecond;
		public Routings? Channels;

		public override bool Equals(object obj)
		{
			if (obj == null)
			{
				return false;
			}

			if (this.GetType() != obj.GetType())
			{
				return false;
			}

			AudioFormat right = (AudioFormat)obj;

			return this.AudioType	== right.AudioType				&&
								this.SamplesPerSecond == right.SamplesPerSecond &&
								this.Channels == right.Channels;
		}

        public override int GetHashCode()
        {
            // A null part hashes as zero, so formats that are equal under Equals always share a
            // hash; XOR still lets different formats collide.
            return this.AudioType.GetHashCode() ^ this.SamplesPerSecond.GetHashCode() ^ this.Channels.GetHashCode();
        }


        public static bool operator ==(AudioFormat audioFormat1, AudioFormat audioFormat2)
        {
            return audioFormat1.Equals(audioFormat2);
        }

        public static bool operator !=(AudioFormat audioFormat1, AudioFormat audioFormat2)
        {
            return !audioFormat1.Equals(audioFormat2);
        }
	}
}
