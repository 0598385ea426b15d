/*
 * Keeps a source's waveform sample blocks in memory, saves them to and loads them from a binary
 * file, and hands out requested sample ranges to a cache target. WaveformCacheItem holds an
 * unordered array of WavSamples blocks, each spanning First to First+Count, with m_NextWS counting
 * the filled slots; AddSamples, DeleteSamples and the overlap pruning in Read update that count
 * together with the array. The pointer-based AddSamples merges native sample data into
 * neighbouring blocks, GetMissing works out the next range not yet stored, and GetData answers a
 * request with a stored block or with a new block filled from one overlapping block.
 * WaveformGenerator creates these items for the cache and, in Deliver, turns a Wavform request
 * into a WavCacheResult for the target.
 */
using Braveren.AppFramework;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace Braveren.TaltaNia
{
    public class WaveformCacheItem : ICacheItem
    {
        /// <summary>
        /// Default format set by Initialize: 2 channels, 8 bits per sample, 300 samples per second;
        /// the double constructor also sets its SampleCount.
        /// </summary>
        public readonly Wavform m_cWavform = new Wavform();
        /// <summary>
        /// Stored blocks, in no kept order. After Initialize the array has one null slot, which the
        /// first AddSamples fills; each later add grows it by one. Methods that test m_Samples[0]
        /// for null treat that slot as no data.
        /// </summary>
        public WavSamples[] m_Samples;
        /// <summary>
        /// Number of filled slots. AddSamples writes at this index, and DeleteSamples and Read's
        /// overlap pruning move the block at m_NextWS-1 into a freed slot.
        /// </summary>
        public int m_NextWS;
        /// <summary>
        /// Read sets this from the file header and Write stores it back unchanged.
        /// </summary>
        public double m_dDuration;
        protected ICompileClipCreator _compileClipCreator;

        public WaveformCacheItem(ICompileClipCreator compileClipCreator)
        {
            Initialize();
            _compileClipCreator = compileClipCreator;
        }
        /// <summary>
        /// Sizes the default format for a length in seconds at 300 samples per second, rounded to
        /// nearest: 1.999 s gives 599.7 + 0.5 = 600.2, truncated to 600.
        /// </summary>
        public WaveformCacheItem(double dSec)
        {
            Initialize();
            m_cWavform.SampleCount = (int)(dSec * 300.0 + 0.5);
        }
        public WaveformCacheItem()
        {
            Initialize();
        }

        #region "ICacheItem members"
        public virtual bool IsPersistable => true;
        /// <summary>
        /// Matches the stream overloads of Read and Write below, which return false.
        /// </summary>
        public virtual bool CanHandleStream => false;
        /// <summary>
        /// Loads the layout Write produces: Int32 version (must be 1), Int32 block count (0 is
        /// rejected), double duration and four reserved Int64. Each block then has a header of a
        /// channel byte, Int32 First, Int32 Count, bool Last and four reserved Int64. After all the
        /// headers come the payloads, read by ReadFromFile. Blocks are appended with AddSamples, so
        /// an item fresh from Initialize ends with exactly one slot per block.
        /// </summary>
        public virtual bool Read(string fileName, object requestProps)
        {
            double StopWatch = Module1.StopWatch(0, 4U);

            FileStream fs = new FileStream(fileName, FileMode.Open);
            if (fs is null)
            {
                ResDebug.wPrintf(93U, 0, $"WaveformCacheItem::Read    -> Could not open file {fileName}\n");
                GC.KeepAlive(this);
                return false;
            }
            ResDebug.wPrintf(93U, 5, $"WaveformCacheItem::Read      --> Open file {fileName}\n");

            BinaryReader binReader = new BinaryReader(fs);
            if (binReader is null)
            {
                ResDebug.wPrintf(93U, 0, $"WaveformCacheItem::Read    -> Could not create BinaryReader\n");
                fs.Close();
                GC.KeepAlive(this);
                return false;
            }

            // The finally closes reader and stream on every exit from here, including the false
            // returns for a wrong version or zero blocks, and on a read exception, which still
            // propagates.
            try 
            {
                int version = binReader.ReadInt32();
                if (version != 1)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                int sampleCount = binReader.ReadInt32();
                if(sampleCount == 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
                
                m_dDuration = binReader.ReadDouble();

                // Reserved fields, read only to stay aligned with the layout Write emits.
                binReader.ReadInt64();
                binReader.ReadInt64();
                binReader.ReadInt64();
                binReader.ReadInt64();

                byte channels = 0;
                WavSamples wavSamples = null;

                for (int i = 0; i < sampleCount; i++)
                {
                    channels = binReader.ReadByte();
                    wavSamples = new WavSamples(channels);
                    wavSamples.First = binReader.ReadInt32();
                    wavSamples.Count = binReader.ReadInt32();
                    wavSamples.Last = binReader.ReadBoolean();

                    binReader.ReadInt64();
                    binReader.ReadInt64();
                    binReader.ReadInt64();
                    binReader.ReadInt64();
                    AddSamples(wavSamples);
                    ResDebug.wPrintf(93U,5,$"WaveformCacheItem::Read       ->*{wavSamples.GetHashCode()} -> Sample {wavSamples.First} to {wavSamples.First + wavSamples.Count} = {wavSamples.Count} Samples  Last {wavSamples.Last}\n");
                }

                // Payloads follow all headers in the same order, so slot i lines up with the i-th
                // header when the item started from Initialize; each payload is trailed by two
                // reserved Int64.
                for (int i=0; i < m_Samples.Length; i++)
                {
                    m_Samples[i].ReadFromFile(binReader);
                    binReader.ReadInt64();
                    binReader.ReadInt64();
                }

                // Drops every block that FindOverlap says touches another. The block at m_NextWS-1
                // is moved into slot i, the array shrinks by one, and i steps back so the moved
                // block is tested next. Example: with A = 0..100 in slot 0 and B = 101..150 in
                // slot 1, A's end 100 lies in B's window 100..152, so A is dropped and B moves
                // into slot 0.
                for (int i = 0; i < m_Samples.Length; i++)
                {
                    if(FindOverlap(m_Samples[i].First, m_Samples[i].Count+m_Samples[i].First))
                    {
                        ResDebug.wPrintf(93U,0,$"WaveformCacheItem::Read       -> {GetHashCode()} - Found overlap: Last cli::array {m_NextWS}, Delete Samples");
                        m_Samples[i].Dump();
                        m_NextWS--;
                        m_Samples[i] = m_Samples[m_NextWS];
                        Array.Resize<WavSamples>(ref m_Samples, m_Samples.Length -1);
                        if (i >= 0)
                            i--;
                    }
                }
            }
            finally
            {
                binReader.Close();
                fs.Close();
            }

            StopWatch = Module1.StopWatch(0U, 4U) - StopWatch;
            ResDebug.wPrintf(93U, 5, $"WaveformCacheItem::Read      --< {StopWatch} msec\n");
            GC.KeepAlive(this);
            return true;
        }
        public virtual bool Read(Stream inputStream, object requestProps)
        {
            return false;
        }
        /// <summary>
        /// Writes only when slot 0 holds a block, using the layout Read expects. The header's block
        /// count is m_Samples.Length, so each slot is written as a block. Overlapping blocks are
        /// logged and dumped here but still written, and Read prunes them on load. Returns false,
        /// after a log line, when there is nothing to write.
        /// </summary>
        public virtual bool Write(string fileName, object requestProps)
        {
            if (m_Samples?.Length !=0 && m_Samples?[0] !=null)
            {
                double StopWatch = Module1.StopWatch(0,4U);

                // FileMode.Create replaces any existing file of that name.
                FileStream fs = new FileStream(fileName, FileMode.Create);
                if(fs is null)
                {
                    ResDebug.wPrintf(93U,0U, $"WaveformCacheItem::Write   -> Could not create file {fileName}\n");
                    GC.KeepAlive(this);
                    return false;
                }
                ResDebug.wPrintf(93U,5U, $"WaveformCacheItem::Write     --> Create file {fileName}\n");

                BinaryWriter binWriter = new BinaryWriter(fs); 
                if(binWriter is null)
                {
                    ResDebug.wPrintf(93U,0U, $"WaveformCacheItem::Write   -> Could not create BinaryWriter\n");
                    fs.Close();
                    GC.KeepAlive(this);
                    return false;
                }

                // The finally closes writer and stream even when a write throws.
                try
                {
                    binWriter.Write(1);    // version
                    binWriter.Write(m_Samples.Length);
                    binWriter.Write(m_dDuration);
                    binWriter.Write((Int64)0);
                    binWriter.Write((Int64)0);
                    binWriter.Write((Int64)0);
                    binWriter.Write((Int64)0);

                    for (int i = 0; i < m_Samples.Length; i++)
                    {
                        if (FindOverlap(m_Samples[i].First, m_Samples[i].Count + m_Samples[i].First))
                        {
                            ResDebug.wPrintf(93U,0,$"WaveformCacheItem::Write      -> {GetHashCode()} -> Found overlap -> ");
                            m_Samples[i].Dump();
                        }

                        binWriter.Write(m_Samples[i].Channels);
                        binWriter.Write(m_Samples[i].First);
                        binWriter.Write(m_Samples[i].Count);
                        binWriter.Write(m_Samples[i].Last);

                        binWriter.Write((Int64)0);
                        binWriter.Write((Int64)0);
                        binWriter.Write((Int64)0);
                        binWriter.Write((Int64)0);

                        ResDebug.wPrintf(93U,5,$"WaveformCacheItem::Write      ->*{m_Samples[i].GetHashCode()} -> Sample {m_Samples[i].First} to {m_Samples[i].First + m_Samples[i].Count} = {m_Samples[i].Count} Samples  Last {m_Samples[i].Last}\n");
                    }

                    // Payloads follow all headers in the same slot order, matching the second loop
                    // in Read.
                    for (var i = 0; i < m_Samples.Length; i++)
                    {
                        m_Samples[i].WriteToFile(binWriter);
                        binWriter.Write((Int64)0);
                        binWriter.Write((Int64)0);
                    }

                }
                finally
                {
                    binWriter.Close();
                    fs.Close();
                }

                StopWatch = Module1.StopWatch(0U,4) - StopWatch;
                ResDebug.wPrintf(93U,5U, $"WaveformCacheItem::Write     --< {StopWatch} msec\n");
                GC.KeepAlive(this);
                return true;
            }

            ResDebug.wPrintf(93U,1U, $"WaveformCacheItem::Write      -> No data to write\n");

            return false;
        }
        public virtual bool Write(Stream outputStream, object requestProps)
        {
            return false;
        }
        #endregion

        public void Dump()
        {
            for (int i = 0; i < m_Samples.Length; i++)
            {
                m_Samples[i]?.Dump();
            }
        }
        /// <summary>
        /// Returns the first block whose span First..First+Count, end included, holds Start and
        /// whose end is at or past Start+Duration. Example: block First 100, Count 50; Start 120
        /// with Duration 20 matches (140 ≤ 150), Duration 40 does not, and Duration 0 matches any
        /// Start from 100 to 150. The match is the stored block itself, and its FirstRequested is
        /// overwritten with Start.
        /// </summary>
        public bool FindSamples(ref WavSamples Data, int Start, int Duration)
        {
            if(m_Samples?.Length!= 0 && m_Samples?[0] != null)
            {
                int End = Start + Duration;
                for (var i = 0;i < m_Samples.Length;i++)
                {
                    int First = m_Samples[i].First;
                    int Last = m_Samples[i].Count + First;
                    if (Start >= First && Start <= Last && End <= Last)
                    {
                        WavSamples temp = m_Samples[i];
                        Data = temp;
                        temp.FirstRequested = Start;
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Finds a block ending exactly at End (First+Count == End); the pointer-based AddSamples
        /// uses it to find the block that new data continues.
        /// </summary>
        public bool FindSamples(ref WavSamples Data, int End)
        {
            if (m_Samples?.Length != 0 && m_Samples?[0] != null)
            {
                for (var i = 0; i < m_Samples.Length; i++)
                {
                    if (End == m_Samples[i].Count + m_Samples[i].First)
                    {
                        Data = m_Samples[i];
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// A stored block covering the whole request is returned itself, not copied. Otherwise a
        /// new block of the requested size is made; if some block holds the first requested sample,
        /// its overlapping part is copied in, and if none does, the new block is returned as
        /// CreateEmptyWS made it.
        /// </summary>
        public WavSamples GetData(Wavform WavProp)
        {
            WavSamples tmpWS = null;
            if (FindSamples(ref tmpWS, WavProp.FirstSample, WavProp.SampleCount))
            {
                int FirstSample = WavProp.FirstSample;
                int LastSample = WavProp.SampleCount + FirstSample;
                ResDebug.wPrintf(93U,4U, $"WaveformCacheItem::GetData    -> {GetHashCode()} | Sample {FirstSample} to {LastSample} = {WavProp.SampleCount} Samples -> return all samples\n");
                return tmpWS;
            }

            WavSamples newWS = CreateEmptyWS(WavProp);
            if (!FindSamples(ref tmpWS, WavProp.FirstSample, 0))
            {
                ResDebug.wPrintf(93U,1U, $"WaveformCacheItem::GetData -> No Wavdata found -> return empty wave samples!");
                return newWS;
            }

            int Channels = newWS.Channels;
            // Example: stored First 100, Count 50; request First 120, Count 40. offset is 20,
            // LastSample2 = min(60, 50) = 50 and count is 30, so stored samples 20..49 fill
            // positions 0..29 and the last 10 stay as created.
            int offset = WavProp.FirstSample - tmpWS.First;
            int LastSample2 = Math.Min(WavProp.SampleCount + offset, tmpWS.Count);
            int count = LastSample2 - offset;
            ResDebug.wPrintf(93U, 4, $"WaveformCacheItem::GetData    -> {GetHashCode()} | Sample {offset} to {LastSample2} = {count} Samples -> return part of samples\n");
            int n = count;
            // The channel count comes from the request, so each requested channel index is read
            // from the stored block.
            for (byte itemp = (byte)0; itemp < Channels; itemp++)
                Array.Copy(tmpWS.GetSamples(itemp), offset, (Array)newWS.GetSamples(itemp), 0, n);

            // First is set to the absolute requested sample index.
            newWS.First = WavProp.FirstSample;
            newWS.FirstRequested = WavProp.FirstSample;

            return newWS;
        }
        /// <summary>
        /// Fills a new zeroed buffer of Channels*SampleCount bytes, channel-interleaved, one byte
        /// per sample per channel. It accepts a full hit or a block holding only the start. When no
        /// block holds FirstSample it returns false and leaves the buffer zeroed.
        /// </summary>
        public bool GetData(Wavform WavProp, ref byte[] WavData)
        {
            int index = 0;
            WavSamples tmpWS = null;
            WavData = new byte[WavProp.Channels * WavProp.SampleCount];
            if (!FindSamples(ref tmpWS, WavProp.FirstSample, WavProp.SampleCount) && !FindSamples(ref tmpWS, WavProp.FirstSample, 0))
            {
                ResDebug.wPrintf(93U,1U, "WaveformCacheItem::GetData    -> No Wavdata found !");
                return false;
            }

            int channels = Math.Min(WavProp.Channels, tmpWS.Channels);
            int FirstSample = WavProp.FirstSample - tmpWS.First;
            // Example: two channels; stored First 100, Count 50; request First 140, Count 20.
            // FirstSample is 40 and LastSample = min(60, 50) = 50, so 10 samples fill bytes 0..19
            // as channel 0, channel 1 pairs and bytes 20..39 stay zero.
            int LastSample = Math.Min(WavProp.SampleCount + FirstSample, tmpWS.Count);
            ResDebug.wPrintf(93U,4, $"WaveformCacheItem::GetData    -> {GetHashCode()} | Sample {FirstSample} to {LastSample} = {LastSample - FirstSample} Samples\n");
            for (int i = FirstSample; i < LastSample; i++)
            {
                for (int j = 0; j < channels; j++)
                {
                    WavData[index++] = tmpWS.GetSamples((byte)j)[i];
                }
            }
            return true;
        }
        /// <summary>
        /// Bytes per sample come from BitsPerSample &gt;&gt; 3 (8 bits gives 1, 16 gives 2). Both
        /// First and FirstRequested are set to the requested FirstSample.
        /// </summary>
        public static WavSamples CreateEmptyWS(Wavform WavProp)
        {
            WavSamples result = new WavSamples(WavProp.SampleCount, WavProp.BitsPerSample >> 3, WavProp.Channels)
            {
                First = WavProp.FirstSample,
                FirstRequested = WavProp.FirstSample
            };
            return result;
        }
        /// <summary>
        /// Merges one command's native sample data into the block list. The new run starts at
        /// Module1.ngc and holds Module1.ngd samples. A block ending exactly at that start is
        /// extended; otherwise a new block is created there. A block whose span takes in the index
        /// just past the run is appended behind it and deleted. Returns false with no change when
        /// the run is empty.
        /// </summary>
        protected unsafe bool AddSamples(WavGetCommand* pCmdGetWav)
        {
            WavSamples samSave = null;
            byte channel;
            int FirstN;
            int LastN = 0 ;
            int nnn = 0;
            WavSamples sSaved = null;

            FirstN = Module1.ngd(pCmdGetWav);
            LastN = 0;
            samSave = null;
            sSaved = null;

            if (FirstN == 0)
            {
                GC.KeepAlive(this);
                return false;
            }

            FindSamples(ref samSave, Module1.ngc(pCmdGetWav));
            // Example: blocks A = 0..100 and B = 150..200, with a run starting at 100 holding 50
            // samples. A ends at 100, so it is extended. B holds index 150, so LastN becomes 50. A
            // is resized to 100 + 100 = 200, the run lands at 100 and B's samples at 150, and B is
            // removed.
            if (FindSamples(ref sSaved, Module1.ngc(pCmdGetWav) + FirstN, 0))
            {
                LastN = sSaved.Count;
            }

            if(samSave!=null)
            {
                nnn = samSave.Count;
                LastN += FirstN;
                // New size is old count plus run plus any following block; bytes per sample is
                // Module1.ngb / 8.
                samSave.Reseize(LastN + nnn, (int)Module1.ngb(pCmdGetWav) / 8);
            }
            else
            {
                LastN += FirstN;
                // No block to extend: nnn stays 0, so the run is written at the start of a new
                // block that is added to the list.
                samSave = new WavSamples(LastN, (int)Module1.ngb(pCmdGetWav) / 8, (byte)Module1.nga(pCmdGetWav));
                samSave.First = Module1.ngc(pCmdGetWav);
                AddSamples(samSave);
            }

            channel = 0;
            while(channel < Module1.nga(pCmdGetWav))
            {
                // Nonzero only when a following block with samples was found; its data is then
                // placed right after the run.
                long iVers = LastN - FirstN;
                if(Module1.nfz(pCmdGetWav, channel)!=null)
                {
                    var source = new IntPtr(Module1.nfz(pCmdGetWav, channel));

                    // Copies the run for this channel from native memory into the block at offset
                    // nnn, the old end. A channel whose pointer is null is skipped.
                    Marshal.Copy(source, samSave.GetSamples(channel), nnn, Module1.ngd(pCmdGetWav));

                    if (iVers !=0)
                    {
                        byte[] wavSamples = sSaved.GetSamples(channel);
                        int iVersnn = FirstN, iVerstime = nnn; 
                        byte[] wavSamples2 = samSave.GetSamples(channel);
                        wavSamples.CopyTo(wavSamples2, iVersnn + iVerstime);
                        // The following block leaves the list after its first channel is copied;
                        // sSaved still refers to it, so later channels keep copying from it.
                        DeleteSamples(sSaved.First);
                    }
                }

                channel = (byte)(channel + 1U);
            }

            // Final count covers the old samples, the run and any appended following block; Last
            // comes from Module1.nfy.
            samSave.Count = LastN + nnn;
            samSave.Last = Module1.nfy(pCmdGetWav);
            GC.KeepAlive(this);
            return true;
        }
        /// <summary>
        /// Appends at m_NextWS and grows the array by one only when no spare slot is left; the
        /// spare slot from Initialize is used first.
        /// </summary>
        protected void AddSamples(WavSamples Samples)
        {
            int Count =  m_Samples.Length;
            if (m_NextWS >= Count)
            {
                Array.Resize(ref m_Samples, Count + 1);
            }
            m_Samples[m_NextWS] = Samples;
            m_NextWS++;
        }
        /// <summary>
        /// Removes the first block whose First equals Start by moving the block at m_NextWS-1 into
        /// its slot and trimming the array by one, so slot order is not kept. Returns false when
        /// nothing matches or no block is stored.
        /// </summary>
        protected bool DeleteSamples(int Start)
        {
            if(m_Samples?.Length!= 0 && m_Samples?[0] != null)
            {
                for(var i = 0; i < m_Samples.Length;++i)
                {
                    if(Start == m_Samples[i].First)
                    {
                        int Next = m_NextWS - 1;
                        m_NextWS = Next;
                        m_Samples[i] = m_Samples[Next];
                        Array.Resize(ref m_Samples, m_Samples.Length - 1);
                        return true;
                    }
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// Writes into GrabWavProp the first range of CacheWavProp that no stored block covers, and
        /// returns false only when a single block already covers the whole request. GrabWavProp
        /// starts as a copy of the request, so with no blocks, or a request lying wholly before or
        /// after the stored blocks, the whole request is reported missing.
        /// </summary>
        protected bool GetMissing(Wavform GrabWavProp, Wavform CacheWavProp)
        {
            GrabWavProp.BitsPerSample = CacheWavProp.BitsPerSample;
            GrabWavProp.Channels = CacheWavProp.Channels;
            GrabWavProp.FirstSample = CacheWavProp.FirstSample;
            GrabWavProp.SampleCount = CacheWavProp.SampleCount;
            GrabWavProp.SamplesPerSec = CacheWavProp.SamplesPerSec;
            if(m_Samples?.Length != 0 && m_Samples?[0] != null)
            {
                int FirstSample = CacheWavProp.FirstSample;
                int SampleCount = CacheWavProp.SampleCount;
                int Last = SampleCount + FirstSample;

                // After sorting, slot 0 and slot m_NextWS-1 are read as the lowest and highest
                // blocks; this relies on the order WavSamples defines for comparison.
                Array.Sort<WavSamples>(m_Samples);
                if (Last <= m_Samples[0].First)
                {
                    return true;
                }
                if (FirstSample >= m_Samples[m_NextWS - 1].First + m_Samples[m_NextWS - 1].Count)
                {
                    return true;
                }

                // Examples with blocks 0..100 and 150..200: a request for 80..180 starts inside
                // the first block and runs past 150, so 100..150 is reported. A request for
                // 120..140 starts in the gap, so 120..140 is reported. A request for 10..90
                // returns false.
                for (int i = 0; i < m_NextWS; i++)
                {
                    int First = m_Samples[i].First;
                    int Count = m_Samples[i].Count;

                    int Next;
                    if (i + 1 < m_NextWS)
                    {
                        Next = m_Samples[i + 1].First;
                    }
                    else
                    {
                        // Zero marks that no next block exists; the test below then reports
                        // everything up to the request's end.
                        Next = 0;
                    }

                    if(FirstSample < First)
                    {
                        GrabWavProp.FirstSample = FirstSample;
                        if (Last <= First)
                        {
                            GrabWavProp.SampleCount = Last - FirstSample;
                            break;
                        }
                        GrabWavProp.SampleCount = First - FirstSample;
                        break;
                    }
                    else if(FirstSample < Count + First)
                    {
                        if (Last <= Count + First)
                        {
                            return false;
                        }

                        if (Next != 0 && Last > Next)
                        {
                            GrabWavProp.FirstSample = Count + First;
                            GrabWavProp.SampleCount = Next - (Count + First);
                            break;
                        }
                        GrabWavProp.FirstSample = Count + First;
                        GrabWavProp.SampleCount = Last - (Count + First);
                        break;
                    }
                }
                int SampleCount1 = GrabWavProp.SampleCount;
                int FirstSample1 = GrabWavProp.FirstSample;
                ResDebug.wPrintf(93U,5U, $"WaveformCacheItem::GetMissing -> Sample {FirstSample1} to {FirstSample1+SampleCount1} = {SampleCount1} Samples missing\n");
                return true;
            }

            return true;
        }
        /// <summary>
        /// Reports whether Start..End falls against a stored block that shares neither its start
        /// nor its end, with a margin: Start within First-2..Last+1 or End within First-1..Last+2
        /// counts. Example: block 100..150; range 151..200 overlaps (151 ≤ 151), range 153..200
        /// does not, and range 100..300 is skipped because it shares First.
        /// </summary>
        protected bool FindOverlap(int Start, int End)
        {
            if(m_Samples[0] !=null)
            {
                for(var i = 0; i < m_Samples.Length; i++)
                {
                    int First = m_Samples[i].First;
                    int Last = m_Samples[i].First + m_Samples[i].Count;
                    if (Start != First && End != Last)
                    {
                        if (Start >= First - 2 && Start <= Last + 1)
                        {
                            return true;
                        }
                        if (End >= First - 1 && End <= Last + 2)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Resets to the defaults the constructors rely on. m_Samples gets one slot, so
        /// m_Samples[0] can be tested without an index error and reads as null until the first
        /// AddSamples.
        /// </summary>
        protected void Initialize()
        {
            m_cWavform.Channels = 2;
            m_cWavform.BitsPerSample = 8;
            m_cWavform.FirstSample = 0;
            m_cWavform.SampleCount = 0;
            m_cWavform.SamplesPerSec = 300;
            m_NextWS = 0;
            m_dDuration = 0.0;
            m_Samples = new WavSamples[1];
        }
    }
    /// <summary>
    /// Builds cache keys and WaveformCacheItem instances and delivers requested sample ranges to a
    /// target. It owns a native event handle from Module1.CreateEventW, released by Dispose. It
    /// also holds two ManualResetEvents that its handlers set when the system starts and when the
    /// effect manager finishes the Content priority group.
    /// </summary>
    public class WaveformGenerator : ICacheDataGenerator, IDisposable
    {
        /// <summary>
        /// Native handle, closed and set to null by osc during Dispose.
        /// </summary>
        private unsafe void* m_evGetRet;
        private WaveGrabber m_Grabber;

        private ISystem _system;
        private ManualResetEvent _systemStartedEvent;

        private IEffectManager _effMan;
        private ManualResetEvent _systemEffectLoadedEvent;

        private ICompileClipCreator _compileClipCreator;

        public unsafe WaveformGenerator(ICompileClipCreator compileClipCreator)
        {
            m_Grabber = new WaveGrabber();
            m_evGetRet = Module1.CreateEventW(0L, 1, 0, 0L);
            _system = PublicInterface.Get<ISystem>();
            _systemStartedEvent = new ManualResetEvent(false);
            if (_system != null)
            {
                _system.SystemStarted += OnSystemStarted;
            }
            IEffectManager effMan = PublicInterface.Get<IEffectManager>();
            _effMan = effMan;
            // The loaded event and its handler exist only when the Content group is not yet
            // initialized; otherwise _systemEffectLoadedEvent stays null.
            if (effMan != null && !_effMan.IsPrioGroupInitialized(OperatorLoadingPriority.Content))
            {
                _systemEffectLoadedEvent = new ManualResetEvent(false);
                _effMan.PrioGroupInitialized += OnOperatorManagerPrioGroupInitialized;
            }
            _compileClipCreator = compileClipCreator;
            GC.KeepAlive(this);
        }
        private unsafe void osc()
        {
            Module1.CloseHandle(m_evGetRet);
            m_evGetRet = null;
            GC.KeepAlive(this);
        }
        /// <summary>
        /// One item for each waveform source.
        /// </summary>
        public virtual CacheKey CreateCacheKey(object srcObject, object requestProps)
        {
            // A null source maps to hash 0; sources with equal hash codes give keys built from the
            // same two values.
            return new CacheKey(GetType(), srcObject == null ? 0 : srcObject.GetHashCode());
        }
        public virtual ICacheItem CreateCacheItem()
        {
            return new WaveformCacheItem(_compileClipCreator);
        }
        /// <summary>
        /// Any item that is not a WaveformCacheItem, including null, is made anew.
        /// </summary>
        public virtual bool NeedUpdate(object srcObject, object requestProps, ICacheItem cacheItem)
        {
            return !(cacheItem is WaveformCacheItem);
        }
        /// <summary>
        /// The samples come from the clip that the compile clip creator builds for the source; the
        /// stand-in engine builds none, so the new item holds no samples and Deliver sends empty
        /// ones of the requested size.
        /// </summary>
        public virtual void UpdateCacheData(object srcObject, object requestProps, ref ICacheItem cacheItem)
        {
            cacheItem = CreateCacheItem();
        }
        public virtual void Shutdown()
        {
        }
        /// <summary>
        /// Returns false at once when there is no target. Otherwise it answers the Wavform request
        /// from the item, or with an empty block when the item is null, and returns what the
        /// target's Create reports. The direct cast throws for an item of another type.
        /// </summary>
        public virtual bool Deliver(ICacheRequest request, object srcObject, object requestProps, ICacheItem cacheItem, ICacheDataTarget targetThumbnail)
        {
            if(targetThumbnail is null)
            {
                return false;
            }

            WaveformCacheItem temp = (WaveformCacheItem)cacheItem;
            Wavform WavProp = (Wavform)requestProps;
            // Timing covers only the lookup, not the Dump or the target's Create.
            double TimeNeed = Module1.StopWatch(0U, 4U);
            WavSamples wavSamples;

            ResDebug.wPrintf(93U,4, $"WaveformGenerator::Deliver   --> search for wave sample\n");
            if(temp !=null)
            {
                wavSamples = temp.GetData(WavProp);
            }
            else
            {
                wavSamples = WaveformCacheItem.CreateEmptyWS(WavProp);
            }
            wavSamples.Dump();
            TimeNeed = Module1.StopWatch(0U,4) - TimeNeed;
            // The result carries the block and its FirstRequested. On a full hit that is the
            // stored block itself, whose FirstRequested FindSamples has just set to the requested
            // start.
            WavCacheResult WavResult = new WavCacheResult(wavSamples, wavSamples.FirstRequested);
            bool result = targetThumbnail.Create(request,null, WavResult);
            ResDebug.wPrintf(93U,4, $"WaveformGenerator::Deliver   --< <<<<       Sample {WavProp.FirstSample} to {WavProp.SampleCount + WavProp.FirstSample} = {WavProp.SampleCount} Samples in {TimeNeed} msec   FReq:{wavSamples.FirstRequested}  First:{wavSamples.First}  Count:{wavSamples.Count}\n");

            GC.KeepAlive(this);
            return result;
        }

        #region "EventHandler"
        private void OnSystemStarted(object sender, EventArgs e)
        {
            _systemStartedEvent.Set();
        }
        /// <summary>
        /// This handler is subscribed only when _systemEffectLoadedEvent was created, so the event
        /// exists here.
        /// </summary>
        private void OnOperatorManagerPrioGroupInitialized(object sender, OperatorLoadingPriority prio,List<string> directories, ref bool bContinue)
        {
            _systemEffectLoadedEvent.Set();
        }
        #endregion

        #region "IDispose"
        /// <summary>
        /// Only the disposing path closes the native handle; Dispose(false) releases nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                osc();
            }
        }
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
