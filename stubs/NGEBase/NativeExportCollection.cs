// Stand-in for the engine's export collection object (the root object of an export collection document): what it holds besides its transformer's parameter set (kept as a collection property in Module1): the source document it was made from, the range to export and the preset applied last, as the export commands set them.
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

internal static unsafe class NativeExportCollection
{
	private class Collection
	{
		public uint SourceDocumentId;
		public MTime MarkIn = MTime.Unassigned;
		public MTime MarkOut = MTime.Unassigned;
		public IOperatorPreset Preset;
	}

	private static readonly Dictionary<IntPtr, Collection> _collections = new Dictionary<IntPtr, Collection>();

	internal static void New(void* collection, uint sourceDocumentId)
	{
		lock (_collections)
		{
			_collections[(IntPtr)collection] = new Collection { SourceDocumentId = sourceDocumentId };
		}
	}

	internal static void Delete(void* collection)
	{
		lock (_collections)
		{
			_collections.Remove((IntPtr)collection);
		}
	}

	// Any other object is no export collection: no source, no range, no preset, and it keeps none.
	private static Collection Get(void* collection)
	{
		Collection found;
		return _collections.TryGetValue((IntPtr)collection, out found) ? found : new Collection();
	}

	internal static uint GetSourceDocumentId(void* collection)
	{
		lock (_collections)
		{
			return Get(collection).SourceDocumentId;
		}
	}

	internal static void SetMarkInOut(void* collection, MTime markIn, MTime markOut)
	{
		lock (_collections)
		{
			Collection kept = Get(collection);
			kept.MarkIn = markIn;
			kept.MarkOut = markOut;
		}
	}

	internal static MTime GetMarkIn(void* collection)
	{
		lock (_collections)
		{
			return Get(collection).MarkIn;
		}
	}

	internal static MTime GetMarkOut(void* collection)
	{
		lock (_collections)
		{
			return Get(collection).MarkOut;
		}
	}

	internal static void SetPreset(void* collection, IOperatorPreset preset)
	{
		lock (_collections)
		{
			Get(collection).Preset = preset;
		}
	}

	internal static IOperatorPreset GetPreset(void* collection)
	{
		lock (_collections)
		{
			return Get(collection).Preset;
		}
	}
}
