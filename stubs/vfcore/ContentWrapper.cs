// Stand-in for the native content wrapper of the content analysis engine: it opens a media file
// and gives its duration, frame rate and the mean luminance of each frame. It reads uncompressed
// AVI files (8-bit samples); any other file is taken as a still image of one frame.
using System;
using System.IO;
using System.Runtime.InteropServices;

public unsafe struct ContentWrapper
{
	public double Duration;
	public uint FramesPerSecond;
	public int FrameCount;
	public double* FrameLuma;

	public static ContentWrapper* Create()
	{
		ContentWrapper* self = (ContentWrapper*)Marshal.AllocHGlobal(sizeof(ContentWrapper));
		*self = default(ContentWrapper);
		return self;
	}

	public static void Destroy(ContentWrapper* self)
	{
		Close(self);
		Marshal.FreeHGlobal((IntPtr)self);
	}

	public static void Close(ContentWrapper* self)
	{
		if (self->FrameLuma != null)
			Marshal.FreeHGlobal((IntPtr)self->FrameLuma);
		*self = default(ContentWrapper);
	}

	/// <summary>
	/// Opens a file; false when it cannot be read.
	/// </summary>
	public static bool Open(ContentWrapper* self, string path)
	{
		Close(self);
		byte[] data;
		try
		{
			data = File.ReadAllBytes(path);
		}
		catch (Exception)
		{
			return false;
		}

		System.Collections.Generic.List<double> luma = new System.Collections.Generic.List<double>();
		uint microSecPerFrame = 0;
		if (data.Length >= 12 && Tag(data, 0) == "RIFF" && Tag(data, 8) == "AVI ")
			ReadChunks(data, 12, data.Length, luma, ref microSecPerFrame);

		if (microSecPerFrame == 0 || luma.Count == 0)
		{
			luma.Clear();
			luma.Add(Mean(data, 0, data.Length));
			self->FramesPerSecond = 0;
			self->Duration = 0.0;
		}
		else
		{
			self->FramesPerSecond = (uint)Math.Round(1000000.0 / microSecPerFrame);
			self->Duration = luma.Count * (microSecPerFrame / 1000000.0);
		}

		self->FrameCount = luma.Count;
		self->FrameLuma = (double*)Marshal.AllocHGlobal(sizeof(double) * luma.Count);
		for (int i = 0; i < luma.Count; i++)
			self->FrameLuma[i] = luma[i];
		return true;
	}

	private static void ReadChunks(byte[] data, int pos, int end, System.Collections.Generic.List<double> luma, ref uint microSecPerFrame)
	{
		while (pos + 8 <= end)
		{
			string id = Tag(data, pos);
			int size = BitConverter.ToInt32(data, pos + 4);
			int body = pos + 8;
			if (size < 0 || body + size > end)
				return;
			if (id == "LIST" || id == "RIFF")
				ReadChunks(data, body + 4, body + size, luma, ref microSecPerFrame);
			else if (id == "avih" && size >= 4)
				microSecPerFrame = BitConverter.ToUInt32(data, body);
			else if (id.EndsWith("db") || id.EndsWith("dc"))
				luma.Add(Mean(data, body, size));
			pos = body + size + (size & 1);
		}
	}

	private static string Tag(byte[] data, int pos)
	{
		return System.Text.Encoding.ASCII.GetString(data, pos, 4);
	}

	private static double Mean(byte[] data, int start, int count)
	{
		if (count <= 0)
			return 0.0;
		long sum = 0;
		for (int i = start; i < start + count; i++)
			sum += data[i];
		return (double)sum / count;
	}
}
