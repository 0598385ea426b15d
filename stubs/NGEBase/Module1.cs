// Stand-in for the native functions of the S_iaf_NGEBase mixed assembly (its Module1 entry points), compiled into 009's project.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class Module1
{
	// An object path is a list of element ids; the native CObjPath holds the key of its list.
	private static readonly Dictionary<long, List<uint>> _paths = new Dictionary<long, List<uint>>();
	private static long _nextPath;

	private static unsafe List<uint> Path(CObjPath* path)
	{
		lock (_paths)
		{
			return _paths[*(long*)path];
		}
	}

	internal static unsafe CObjPath* kdc()
	{
		CObjPath* path = (CObjPath*)Marshal.AllocHGlobal(sizeof(CObjPath));
		lock (_paths)
		{
			*(long*)path = ++_nextPath;
			_paths[_nextPath] = new List<uint>();
		}
		return path;
	}

	internal static unsafe void mgp(CObjPath* path)
	{
		lock (_paths)
		{
			_paths.Remove(*(long*)path);
		}
		Marshal.FreeHGlobal((IntPtr)path);
	}

	// Appends a zero-terminated path.
	internal static unsafe void mrp(CObjPath* path, uint* plzObjPath)
	{
		List<uint> elements = Path(path);
		for (uint* p = plzObjPath; *p != 0; p++)
		{
			elements.Add(*p);
		}
	}

	internal static unsafe void mrp(CObjPath* path, CObjPath* childPath)
	{
		Path(path).AddRange(Path(childPath));
	}

	internal static unsafe void mrp(CObjPath* path, CObjID* childUID)
	{
		Path(path).Add(childUID->Value);
	}

	internal static unsafe void mwu(CObjPath* dst, CObjPath* src)
	{
		List<uint> elements = Path(dst);
		elements.Clear();
		elements.AddRange(Path(src));
	}

	internal static unsafe int mrn(CObjPath* path)
	{
		return Path(path).Count;
	}

	internal static unsafe void AppendObjPath(CObjPath* path, uint* elements, int count)
	{
		List<uint> list = Path(path);
		for (int i = 0; i < count; i++)
		{
			list.Add(elements[i]);
		}
	}

	internal static unsafe uint[] GetObjPath(CObjPath* path)
	{
		return Path(path).ToArray();
	}

	// The object of a document at an object path, from the engine's document store.
	internal static unsafe CPNGObject* GetDocumentObject(uint docId, CObjPath* path)
	{
		return vfcore.NativeDocumentStore.Find(docId, GetObjPath(path));
	}

	// Folds a value into a command's checksum.
	internal static uint CalculateCrc(uint value, uint crc)
	{
		return DebugUtilFx.Core.CRC32.CalcCRC32((int)value, crc);
	}

	// Continues a command's checksum over one of its values.
	internal static uint mfj(uint value, uint crc)
	{
		return DebugUtilFx.Core.CRC32.CalcCRC32((int)value, crc);
	}

	// The multicam plug-in is a separate program that this build does not ship: its library is reported missing.
	internal static Braveren.TaltaNia.Commands.MultiCamSDK.MULTICAM_DB_PARAM OpenMultiCamSDK(Braveren.TaltaNia.Commands.MultiCamSDK.MULTICAM_DB_PARAM param)
	{
		param.szOutputXMLFiles = new List<string>();
		param.result = Braveren.TaltaNia.Commands.MultiCamSDK.MultiCamResult.LibraryIsNull;
		return param;
	}

	// The engine's static sources (mask shapes and the like); the stand-in engine keeps none.
	internal static byte[] GetStaticSource(Guid id)
	{
		return null;
	}

	// The split-screen shapes and picture-in-picture values the engine keeps per sequence track; the stand-in keeps one state, not one per time.
	private static readonly Dictionary<string, Braveren.TaltaNia.SplitGraph> _splitGraphs = new Dictionary<string, Braveren.TaltaNia.SplitGraph>();
	private static readonly Dictionary<string, Dictionary<int, double>> _pipValues = new Dictionary<string, Dictionary<int, double>>();

	internal static unsafe bool SetSplitGraph(vfcore.SequenceHandle* sequence, uint track, Braveren.TaltaNia.SplitGraph graph, Braveren.TaltaNia.MTime time)
	{
		if (sequence == null || graph == null)
			return false;
		lock (_splitGraphs)
		{
			_splitGraphs[(long)sequence + "/" + track + "/" + graph.GraphID] = graph.Copy();
		}
		return true;
	}

	internal static unsafe Braveren.TaltaNia.SplitGraph GetSplitGraph(vfcore.SequenceHandle* sequence, uint track, int graphID, Braveren.TaltaNia.MTime time)
	{
		Braveren.TaltaNia.SplitGraph graph;
		lock (_splitGraphs)
		{
			return _splitGraphs.TryGetValue((long)sequence + "/" + track + "/" + graphID, out graph) ? graph.Copy() : null;
		}
	}

	internal static unsafe bool SetPipValues(vfcore.SequenceHandle* sequence, uint track, uint clip, Dictionary<int, double> values, Braveren.TaltaNia.MTime time)
	{
		if (sequence == null || values == null)
			return false;
		lock (_pipValues)
		{
			_pipValues[(long)sequence + "/" + track + "/" + clip] = new Dictionary<int, double>(values);
		}
		return true;
	}

	internal static unsafe Dictionary<int, double> GetPipValues(vfcore.SequenceHandle* sequence, uint track, uint clip, Braveren.TaltaNia.MTime time)
	{
		Dictionary<int, double> values;
		lock (_pipValues)
		{
			return _pipValues.TryGetValue((long)sequence + "/" + track + "/" + clip, out values) ? new Dictionary<int, double>(values) : null;
		}
	}

	// Fitting a picture-in-picture to a shape is the renderer's work, which the stand-in engine does not do.
	internal static unsafe Dictionary<int, double> GetPipValuesForShape(vfcore.SequenceHandle* sequence, uint track, Braveren.TaltaNia.MTime time, Braveren.TaltaNia.SplitGraph graph)
	{
		return null;
	}

	// The split shapes a sequence holds, with the track each is on.
	internal static unsafe List<KeyValuePair<uint, Braveren.TaltaNia.SplitGraph>> GetSplitGraphs(vfcore.SequenceHandle* sequence, Braveren.TaltaNia.MTime time)
	{
		List<KeyValuePair<uint, Braveren.TaltaNia.SplitGraph>> graphs = new List<KeyValuePair<uint, Braveren.TaltaNia.SplitGraph>>();
		string prefix = (long)sequence + "/";
		lock (_splitGraphs)
		{
			foreach (KeyValuePair<string, Braveren.TaltaNia.SplitGraph> entry in _splitGraphs)
			{
				if (entry.Key.StartsWith(prefix, StringComparison.Ordinal))
					graphs.Add(new KeyValuePair<uint, Braveren.TaltaNia.SplitGraph>(uint.Parse(entry.Key.Split('/')[1]), entry.Value.Copy()));
			}
		}
		return graphs;
	}

	// The editing state of a sequence's split shapes (the split-graph operators' editing flag).
	private static readonly Dictionary<long, bool> _splitGraphEditing = new Dictionary<long, bool>();

	internal static unsafe bool SetSplitGraphEditing(vfcore.SequenceHandle* sequence, bool editing)
	{
		if (sequence == null)
			return false;
		lock (_splitGraphEditing)
		{
			_splitGraphEditing[(long)sequence] = editing;
		}
		return true;
	}

	// The motion-track path (the mask operator's path data) the engine keeps per sequence track.
	private static readonly Dictionary<string, byte[]> _motionTrackPaths = new Dictionary<string, byte[]>();

	internal static unsafe bool SetMotionTrackPath(vfcore.SequenceHandle* sequence, uint track, byte[] data)
	{
		if (sequence == null)
			return false;
		lock (_motionTrackPaths)
		{
			_motionTrackPaths[(long)sequence + "/" + track] = data == null ? null : (byte[])data.Clone();
		}
		return true;
	}

	internal static unsafe byte[] GetMotionTrackPath(vfcore.SequenceHandle* sequence, uint track)
	{
		byte[] data;
		lock (_motionTrackPaths)
		{
			return _motionTrackPaths.TryGetValue((long)sequence + "/" + track, out data) && data != null ? (byte[])data.Clone() : null;
		}
	}

	// Carries every track's motion-track path of one sequence into another.
	internal static unsafe bool CopyMotionTrackPaths(vfcore.SequenceHandle* source, vfcore.SequenceHandle* target)
	{
		if (source == null || target == null)
			return false;
		string prefix = (long)source + "/";
		lock (_motionTrackPaths)
		{
			foreach (KeyValuePair<string, byte[]> entry in new List<KeyValuePair<string, byte[]>>(_motionTrackPaths))
			{
				if (entry.Key.StartsWith(prefix, StringComparison.Ordinal))
					_motionTrackPaths[(long)target + entry.Key.Substring(prefix.Length - 1)] = entry.Value;
			}
		}
		return true;
	}

	// A plug-in's own effect editor (its window and the values it edits) belongs to the plug-in; the
	// stand-in engine loads none, so no editor opens, has a window or takes a value.
	internal static unsafe bool EffectEditorOpen(void* editor, IntPtr hwndParent)
	{
		return false;
	}

	internal static unsafe bool EffectEditorClose(void* editor)
	{
		return false;
	}

	internal static unsafe System.Windows.Rect EffectEditorGetRect(void* editor)
	{
		return System.Windows.Rect.Empty;
	}

	internal static unsafe bool EffectEditorUpdateBegin(void* editor, Braveren.TaltaNia.EffectEditorUpdateReason reason)
	{
		return false;
	}

	internal static unsafe bool EffectEditorSetValue(void* editor, int paramId, double value)
	{
		return false;
	}

	internal static unsafe bool EffectEditorUpdateEnd(void* editor)
	{
		return false;
	}

	// A smart collection's theme (an operator) and the properties written into it; the stand-in engine starts a collection with no theme.
	private static readonly Dictionary<long, Braveren.TaltaNia.IOperatorProperty> _collectionProperties = new Dictionary<long, Braveren.TaltaNia.IOperatorProperty>();

	internal static unsafe Braveren.TaltaNia.OperatorId GetCurrentTheme(vfcore.MetricPair* collection)
	{
		Braveren.TaltaNia.IOperatorProperty property;
		lock (_collectionProperties)
		{
			return _collectionProperties.TryGetValue((long)collection, out property) ? property.ID : Braveren.TaltaNia.OperatorId.Empty;
		}
	}

	// A snapshot gets the engine's copy of the properties: changing it leaves the collection as it is.
	internal static unsafe Braveren.TaltaNia.IOperatorProperty GetCollectionProperty(vfcore.MetricPair* collection)
	{
		Braveren.TaltaNia.IOperatorProperty property;
		lock (_collectionProperties)
		{
			if (!_collectionProperties.TryGetValue((long)collection, out property))
				return null;
		}
		Braveren.TaltaNia.RTFx2Wrapper rtfx = new Braveren.TaltaNia.RTFx2Wrapper();
		Braveren.TaltaNia.IOperatorProperty copy = rtfx.Properties_Create(property.XML.DocumentElement, property.ID);
		rtfx.Properties_SetWritable(copy, property.Writable);
		return copy;
	}

	internal static unsafe bool RewriteProperty(vfcore.MetricPair* collection, Braveren.TaltaNia.IOperatorProperty property)
	{
		if (collection == null || property == null)
			return false;
		lock (_collectionProperties)
		{
			_collectionProperties[(long)collection] = property;
		}
		return true;
	}
	// Compares two file paths as the file system does (full path, case-insensitive); 0 when they name one file.
	internal static int mxs(NativeFilePathString a, NativeFilePathString b)
	{
		return string.Compare(System.IO.Path.GetFullPath(a.op_Implicit()), System.IO.Path.GetFullPath(b.op_Implicit()), StringComparison.OrdinalIgnoreCase);
	}
	// An engine object's address, for the traces.
	internal static unsafe ulong moo(CPNGObject* obj)
	{
		return (ulong)obj;
	}

	// The native smart pointers (CPObjectMemory, CPRTObject): release, free, assign and validity. Without the
	// engine there is nothing to count: a release or assignment changes nothing, a non-null pointer is valid.
	internal static unsafe void mgv(vfcore.CPObjectMemory* obj)
	{
	}

	// A used-media list handle's cell takes the list it is given; without the engine there is no
	// reference count to move.
	internal static unsafe void AssignUsedMediaList(vfcore.CPUsedMediaList* current, vfcore.CPUsedMediaList* value)
	{
		if (current != null && value != null)
			*current = *value;
	}

	// The engine's unique name of an operator: the name the effect manager's description of it
	// gives; empty without a manager or a description.
	internal static string GetUniqueNameFromOperatorID(Braveren.TaltaNia.OperatorId id)
	{
		Braveren.TaltaNia.IEffectManager manager = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.IEffectManager>();
		Braveren.TaltaNia.IOperatorTypeDescription description = manager == null ? null : manager.GetOperatorTypeDescription(id);
		return description == null || description.name == null ? string.Empty : description.name;
	}

	// Whether the engine's XML object holds a document.
	internal static unsafe bool mpg(vfcore.CXMLObject* xml)
	{
		return xml != null && CXMLOperatorRecordParser.GetXmlDocument(xml) != null;
	}

	// The engine's montage group of an operator: the group its effect manager's description names;
	// empty without a manager or a description.
	internal static string GetMontageGroupFromOperatorID(Braveren.TaltaNia.OperatorId id)
	{
		Braveren.TaltaNia.IEffectManager manager = Braveren.AppFramework.PublicInterface.Get<Braveren.TaltaNia.IEffectManager>();
		Braveren.TaltaNia.IOperatorTypeDescription description = manager == null ? null : manager.GetOperatorTypeDescription(id);
		return description == null || description.group == null ? string.Empty : description.group;
	}

	// Whether the engine's plugin manager keeps an effect locked (not unlocked for editing); the
	// stand-in engine holds no unlock of any effect, so every one stays locked.
	internal static bool IsOperatorLocked(Braveren.TaltaNia.OperatorId id)
	{
		return true;
	}

	// The real-time player's output is let go before it is deleted; the stand-in output holds nothing.
	internal static unsafe void miq(CNGRTOutput* output)
	{
	}

	internal static unsafe void delete(void* obj, ulong size)
	{
		delete(obj, (int)size);
	}

	internal static unsafe void delete(void* obj, int size)
	{
	}

	internal static unsafe void mfx(vfcore.CPObjectMemory* target, vfcore.CPObjectMemory* source)
	{
	}

	internal static unsafe bool mhs(vfcore.CPObjectMemory* obj)
	{
		return obj != null;
	}

	internal static unsafe void mes(vfcore.CPRTObject* target, vfcore.CPRTObject* source)
	{
	}

	internal static unsafe bool mey(vfcore.CPRTObject* obj)
	{
		return obj != null;
	}

	// The Win32 Sleep of the native side.
	internal static void Sleep(int milliseconds)
	{
		System.Threading.Thread.Sleep(milliseconds);
	}

	// The run-time object pointer cells (WCPRTObject) and the bitmap handles (DibHandle): without the engine
	// there is nothing to pool, assign or count; a non-null pointer is valid.
	internal static unsafe void ReleaseRtObjectToPool(vfcore.CPRTObject* obj)
	{
	}

	internal static unsafe void AssignRtObject(vfcore.CPRTObject* target, vfcore.CPRTObject* source)
	{
	}

	internal static unsafe bool IsRtObjectValid(vfcore.CPRTObject* obj)
	{
		return obj != null;
	}

	internal static unsafe void mwd(vfcore.CPTCDib* target, vfcore.CPTCDib* source)
	{
	}

	internal static unsafe bool mia(vfcore.CPMemory* obj)
	{
		return obj != null;
	}

	// A native value's release: without the engine it holds no native object.
	internal static unsafe void mfb(vfcore.CPRTObject* obj)
	{
	}

	// Without the engine an object's speed interface is the object itself.
	internal static unsafe INGSpeed* GetSpeedInterface(vfcore.PaletteRef* obj)
	{
		return (INGSpeed*)obj;
	}

	// A native buffer's copy and release: without the engine a buffer holds no native memory.
	internal static unsafe void pdu(std.NativeBuffer* target, std.NativeBuffer* source)
	{
	}

	internal static unsafe void jev(std.NativeBuffer* buffer)
	{
	}

	// A native bitmap buffer's release: without the engine it holds no native memory.
	internal static unsafe void mib(vfcore.DibBuffer* dib)
	{
	}

	// A waveform grab's fields: channels, bits per sample, first sample, sample count, whether it is the last block, a channel's samples.
	internal static unsafe byte nga(WavGetCommand* cmd)
	{
		return cmd->Channels;
	}

	internal static unsafe uint ngb(WavGetCommand* cmd)
	{
		return cmd->BitsPerSample;
	}

	internal static unsafe int ngc(WavGetCommand* cmd)
	{
		return cmd->FirstSample;
	}

	internal static unsafe int ngd(WavGetCommand* cmd)
	{
		return cmd->SampleCount;
	}

	internal static unsafe bool nfy(WavGetCommand* cmd)
	{
		return cmd->IsLast;
	}

	internal static unsafe byte* nfz(WavGetCommand* cmd, byte channel)
	{
		return cmd->Samples == null || channel >= cmd->Channels ? null : cmd->Samples[channel];
	}

	// The Win32 event of the native side, held as a handle to a managed event; CloseHandle lets it go.
	internal static unsafe void* CreateEventW(long security, int manualReset, int initialState, long name)
	{
		System.Threading.EventWaitHandle ev = new System.Threading.EventWaitHandle(initialState != 0, manualReset != 0 ? System.Threading.EventResetMode.ManualReset : System.Threading.EventResetMode.AutoReset);
		return GCHandle.ToIntPtr(GCHandle.Alloc(ev)).ToPointer();
	}

	internal static unsafe bool CloseHandle(void* handle)
	{
		if (handle == null)
			return false;
		GCHandle gcHandle = GCHandle.FromIntPtr(new IntPtr(handle));
		((System.Threading.EventWaitHandle)gcHandle.Target).Dispose();
		gcHandle.Free();
		return true;
	}

	// The native trace stopwatch: milliseconds since the process started (the module and level only choose the trace).
	private static readonly System.Diagnostics.Stopwatch _stopWatch = System.Diagnostics.Stopwatch.StartNew();

	internal static double StopWatch(uint module, uint level)
	{
		return _stopWatch.Elapsed.TotalMilliseconds;
	}

	// The engine's codec features (CMediaManager's ids 0 to 8): none is active until the program activates it.
	private static readonly bool[] _activeFeatures = new bool[9];

	internal static bool SetFeatureActive(uint featureId, bool active)
	{
		if (featureId >= _activeFeatures.Length)
			return false;
		_activeFeatures[featureId] = active;
		return true;
	}

	// With showUI an inactive feature is first put to the program (the engine's authority callback), which may activate it.
	internal static bool IsFeatureActive(uint featureId, bool showUI)
	{
		if (featureId >= _activeFeatures.Length)
			return false;
		if (!_activeFeatures[featureId] && showUI)
		{
			CMediaManager mediaManager = CMediaManager.Instance(false);
			if (mediaManager != null)
				mediaManager.Feature_SetAuthorityCallback(featureId);
		}
		return _activeFeatures[featureId];
	}
}
