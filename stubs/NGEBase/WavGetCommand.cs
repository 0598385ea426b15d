// Stand-in for the native WavGetCommand, the engine's answer to a waveform grab: the samples it fetched from a compiled clip, one buffer per channel.
public unsafe struct WavGetCommand
{
	public byte Channels;
	public uint BitsPerSample;
	public int FirstSample;
	public int SampleCount;
	public bool IsLast;
	public byte** Samples;
}
