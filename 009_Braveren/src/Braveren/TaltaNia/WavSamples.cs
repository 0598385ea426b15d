/*
 * Holds one block of audio samples as a separate byte array per channel, each BytesPerSample times
 * Count bytes long, plus the index of its first sample and a last flag. Blocks order by First
 * through IComparable. WriteToFile and ReadFromFile stream the channels one after another in
 * channel order, so a reader needs the same count, bytes per sample and channel count set
 * beforehand. For example, 2 channels of 100 samples at 2 bytes give two 200-byte arrays and 400
 * bytes on the stream.
 */
using System;
using System.IO;
using Braveren.AppFramework;
namespace Braveren.TaltaNia;
public class WavSamples : IWavSamples, IComparable
{
	private int m_iFirstSample;

	private int m_iSampleCount;

	private int m_iBytesPerSample;

	private byte m_byChannels;

	private bool m_bLast;

	private int m_iFirstRequested;

	/// <summary>
	/// Indexed by channel first, then by byte.
	/// </summary>
	public byte[][] m_Samples;

	public virtual int First
	{
		get
		{
			return m_iFirstSample;
		}
		set
		{
			m_iFirstSample = value;
		}
	}

	public virtual int Count
	{
		get
		{
			return m_iSampleCount;
		}
		set
		{
			m_iSampleCount = value;
		}
	}

	public virtual byte Channels
	{
		get
		{
			return m_byChannels;
		}
		set
		{
			m_byChannels = value;
		}
	}

	public virtual bool Last
	{
		[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		get
		{
			return m_bLast;
		}
		[param: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
		set
		{
			m_bLast = value;
		}
	}

	public virtual int FirstRequested
	{
		get
		{
			return m_iFirstRequested;
		}
		set
		{
			m_iFirstRequested = value;
		}
	}

	public WavSamples(int SampleCount, int BytePerSample, byte Channels)
	{
		m_iFirstSample = 0;
		m_iSampleCount = SampleCount;
		m_byChannels = Channels;
		m_iBytesPerSample = BytePerSample;
		m_bLast = false;
		m_Samples = new byte[Channels][];
		for (byte b = 0; b < Channels; b = (byte)(b + 1))
		{
			m_Samples[b] = new byte[m_iBytesPerSample * SampleCount];
		}
	}

	/// <summary>
	/// Allocates only the outer array, so every channel array stays null until Reseize or
	/// ReadFromFile fills it; bytes per sample starts at 1.
	/// </summary>
	public WavSamples(byte Channels)
	{
		m_iFirstSample = 0;
		m_iSampleCount = 0;
		m_iBytesPerSample = 1;
		m_byChannels = Channels;
		m_bLast = false;
		m_Samples = new byte[Channels][];
	}

	/// <summary>
	/// Array.Resize creates an array when the slot is null, keeps existing bytes up to the new
	/// length and zero-fills any growth. For example, 100 samples at 2 bytes resized to 150 keep
	/// the first 200 bytes of 300. First is unchanged.
	/// </summary>
	public void Reseize(int NewSize, int BytePerSample)
	{
		for (byte b = 0; b < m_byChannels; b = (byte)(b + 1))
		{
			Array.Resize(ref m_Samples[b], NewSize * BytePerSample);
		}
		m_iSampleCount = NewSize;
		m_iBytesPerSample = BytePerSample;
	}

	/// <summary>
	/// An out-of-range channel gives null instead of throwing; a valid one returns the live buffer
	/// itself.
	/// </summary>
	public virtual byte[] GetSamples(byte Channel)
	{
		if (Channel >= m_byChannels)
		{
			return null;
		}
		return m_Samples[Channel];
	}

	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool WriteToFile(BinaryWriter BW)
	{
		for (byte b = 0; b < m_byChannels; b = (byte)(b + 1))
		{
			// Exactly BytesPerSample times Count bytes go out per channel, whatever the array
			// length.
			BW.Write(m_Samples[b], 0, m_iBytesPerSample * m_iSampleCount);
		}
		return true;
	}

	[return: global::System.Runtime.InteropServices.MarshalAs(global::System.Runtime.InteropServices.UnmanagedType.U1)]
	public bool ReadFromFile(BinaryReader BR)
	{
		for (byte b = 0; b < m_byChannels; b = (byte)(b + 1))
		{
			// ReadBytes returns fewer bytes at end of stream without throwing, so a channel can
			// come back short while the method still reports true.
			m_Samples[b] = BR.ReadBytes(m_iBytesPerSample * m_iSampleCount);
		}
		return true;
	}

	public void Dump()
	{
		byte[][] samples = m_Samples;
		// Zero channels leave the outer array empty.
		if (samples.Length == 0)
		{
			ResDebug.wPrintf(93u, 9u, $"WavSamples::Dump              ->*{GetHashCode()} | Sample {First} to {First + Count} = {Count} Samples  {Channels} Channels missing wave data\n");
			return;
		}
		// The array hash codes identify the buffer instances; 0 stands for a missing channel
		// array.
		int firstHash = (samples[0] != null) ? samples[0].GetHashCode() : 0;
		string arg = ((!Last) ? "" : "Last");
		if (samples.Length == 1)
		{
			ResDebug.wPrintf(93u, 9u, $"WavSamples::Dump              ->*{GetHashCode()} | Sample {First} to {First + Count} = {Count} Samples  {Channels} Channels {firstHash} {arg}\n");
		}
		else
		{
			int secondHash = (samples[1] != null) ? samples[1].GetHashCode() : 0;
			ResDebug.wPrintf(93u, 9u, $"WavSamples::Dump              ->*{GetHashCode()} | Sample {First} to {First + Count} = {Count} Samples  {Channels} Channels {firstHash} {secondHash} {arg}\n");
		}
	}

	public virtual int CompareTo(object obj)
	{
		// Any non-null argument that is not a WavSamples throws InvalidCastException here; null
		// compares as equal.
		WavSamples wavSamples = (WavSamples)obj;
		if (wavSamples != null)
		{
			return m_iFirstSample.CompareTo(wavSamples.First);
		}
		return 0;
	}
}
