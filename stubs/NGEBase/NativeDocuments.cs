// Stand-in for the engine's document manager behind S_iaf_NGEBase's DocumentManager: a new document is an empty one of the engine's document store; project files are the engine's format, so none is read, written, copied or converted.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using vfcore;

internal static unsafe class NativeDocuments
{
	// Ids of the documents this engine makes; the store's other documents (e.g. a test's) use lower ones.
	private static uint _nextDocId = 100000;
	private static readonly Dictionary<uint, string> _classes = new Dictionary<uint, string>();
	private static readonly Dictionary<uint, uint> _collectionSourceIds = new Dictionary<uint, uint>();

	/// <summary>
	/// A new, empty document of the class given (its root object in the store); the engine would lay
	/// out its tracks and formats, which the store does not keep.
	/// </summary>
	internal static SessionHandle* New(string documentClass, string tempName)
	{
		lock (_classes)
		{
			uint docId = _nextDocId++;
			NativeDocumentStore.Create(docId, new uint[0]);
			_classes[docId] = documentClass;
			SessionHandle* document = (SessionHandle*)Marshal.AllocHGlobal(sizeof(SessionHandle));
			document->DocId = docId;
			return document;
		}
	}

	internal static SessionHandle* Open(string filePath, bool readOnly, bool recover)
	{
		return null;
	}

	internal static SessionHandle* Copy(SessionHandle* document, string documentClass)
	{
		return null;
	}

	internal static SessionHandle* NewFromSelectedClips(SessionHandle* document, NGID sequenceId)
	{
		return null;
	}

	internal static bool Save(SessionHandle* document, string filePath, bool isTemporary)
	{
		return false;
	}

	internal static void Close(SessionHandle* document)
	{
		lock (_classes)
		{
			_classes.Remove(document->DocId);
			_collectionSourceIds.Remove(document->DocId);
		}
	}

	internal static bool QueryDocumentClass(string filePath, out string type)
	{
		type = null;
		return false;
	}

	internal static bool ConvertRotateDirection(string fileName, out string newFileName)
	{
		newFileName = fileName;
		return false;
	}

	/// <summary>The next id of a source in a collection document: 1, 2, ... per document.</summary>
	internal static uint NewCollectionSourceId(uint docId)
	{
		lock (_classes)
		{
			uint last;
			_collectionSourceIds.TryGetValue(docId, out last);
			_collectionSourceIds[docId] = ++last;
			return last;
		}
	}

	// Variations and replacements are written into the asset database's records by the engine; the stand-in writes none.
	internal static bool SaveVariation(SessionHandle* document, Guid dbRecord, bool newVariation, string displayName, bool objectFromSequence, out Guid dbSubRecord)
	{
		dbSubRecord = Guid.Empty;
		return false;
	}

	internal static bool SaveVariationOfEmbeddedObject(SessionHandle* document, NGID objectId, out Guid dbSubRecord)
	{
		dbSubRecord = Guid.Empty;
		return false;
	}

	internal static bool RemoveReplacement(Guid dbRecord)
	{
		return false;
	}

	internal static bool HasColor(Guid dbRecord)
	{
		return false;
	}

	internal static int GetSubClipCounts(Guid dbRecord)
	{
		return 0;
	}
}
