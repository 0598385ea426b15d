using System;
using System.IO;
using Braveren.TaltaNia;
using Xunit;

namespace Tests.Commands
{
	/// <summary>
	/// S_iaf_NGEBase's waveform cache item, read from a cache file, hands out the part of a stored
	/// range that a request asks for.
	/// </summary>
	public class WaveformCacheTests
	{
		[Fact]
		public void PartOfAStoredRangeComesBackWithEveryChannelAtTheRequestedStart()
		{
			string file = Path.Combine(Path.GetTempPath(), "waveform" + Guid.NewGuid().ToString("N") + ".wfc");
			// One stereo range of 8-bit samples 1000..1499; each sample's value is its index, + 100 on
			// the right channel.
			using (BinaryWriter writer = new BinaryWriter(File.Create(file)))
			{
				writer.Write(1);
				writer.Write(1);
				writer.Write(5.0);
				for (int i = 0; i < 4; i++)
					writer.Write(0L);
				writer.Write((byte)2);
				writer.Write(1000);
				writer.Write(500);
				writer.Write(true);
				for (int i = 0; i < 4; i++)
					writer.Write(0L);
				for (int channel = 0; channel < 2; channel++)
					for (int i = 0; i < 500; i++)
						writer.Write((byte)(i + channel * 100));
				writer.Write(0L);
				writer.Write(0L);
			}
			try
			{
				WaveformCacheItem item = new WaveformCacheItem();
				Assert.True(item.Read(file, null));

				Wavform request = Wavform.MakeWavform();
				request.FirstSample = 1200;
				request.SampleCount = 400;
				request.Channels = 2;
				request.BitsPerSample = 8;
				WavSamples samples = item.GetData(request);

				Assert.Equal(1200, samples.First);
				Assert.Equal(2, samples.Channels);
				Assert.Equal((byte)200, samples.GetSamples(0)[0]);
				Assert.Equal((byte)44, samples.GetSamples(1)[0]);
			}
			finally
			{
				File.Delete(file);
			}
		}
	}
}
