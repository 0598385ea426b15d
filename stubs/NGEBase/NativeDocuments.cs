// Stand-in for the engine's document manager behind S_iaf_NGEBase's DocumentManager: a new document is an empty one of the engine's document store, of the class it was made as (a sequence, a disc project, an export collection of a source document, ...), and a SoundStage record opens as a song document; project files are the engine's format, so none is read, written, copied or converted.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Braveren.TaltaNia.AssetDb;
using vfcore;

internal static unsafe class NativeDocuments
{
	// Ids of the documents this engine makes; the store's other documents (e.g. a test's) use lower ones.
	private static uint _nextDocId = 100000;
	private static readonly Dictionary<uint, string> _classes = new Dictionary<uint, string>();
	private static readonly Dictionary<uint, uint> _collectionSourceIds = new Dictionary<uint, uint>();
	// The documents' root objects, by which the engine's objects tell what they are.
	private static readonly Dictionary<IntPtr, uint> _roots = new Dictionary<IntPtr, uint>();
	// The object each document of an object shows, by the document's root object.
	private static readonly Dictionary<IntPtr, IntPtr> _shownObjects = new Dictionary<IntPtr, IntPtr>();

	/// <summary>
	/// A new, empty document of the class given (its root object in the store); the engine would lay
	/// out its tracks and formats, which the store does not keep.
	/// </summary>
	internal static SessionHandle* New(string documentClass, string tempName)
	{
		lock (_classes)
		{
			uint docId = _nextDocId++;
			_roots[(IntPtr)NativeDocumentStore.Create(docId, new uint[0])] = docId;
			_classes[docId] = documentClass;
			SessionHandle* document = (SessionHandle*)Marshal.AllocHGlobal(sizeof(SessionHandle));
			document->DocId = docId;
			return document;
		}
	}

	/// <summary>A new export collection of the source document: its root object is the collection.</summary>
	internal static SessionHandle* NewExportCollection(uint sourceDocumentId, string tempName)
	{
		SessionHandle* document = New("ExportCollection", tempName);
		NativeExportCollection.New(NativeDocumentStore.Find(document->DocId, new uint[0]), sourceDocumentId);
		return document;
	}

	/// <summary>A new document of an object of an open document: its root object shows that object.</summary>
	internal static SessionHandle* NewObjectID(NGID objectId)
	{
		SessionHandle* document = New("ObjectID", null);
		lock (_classes)
		{
			_shownObjects[(IntPtr)NativeDocumentStore.Find(document->DocId, new uint[0])] = (IntPtr)Module1.GetDocumentObject(objectId.DocId, objectId.ObjPath);
		}
		return document;
	}

	/// <summary>
	/// The class of the document whose root object this is, that of the object a document of an object shows for its
	/// root; null for any other object.
	/// </summary>
	internal static string ClassOf(void* obj)
	{
		lock (_classes)
		{
			uint docId;
			string documentClass;
			IntPtr shown;
			if (_shownObjects.TryGetValue((IntPtr)obj, out shown))
				return ClassOf((void*)shown);
			return _roots.TryGetValue((IntPtr)obj, out docId) && _classes.TryGetValue(docId, out documentClass) ? documentClass : null;
		}
	}

	internal static SessionHandle* Open(string filePath, bool readOnly, bool recover)
	{
		return null;
	}

	/// <summary>
	/// A record without a file: a SoundStage record opens as a song document, whose root is a new song of the provider
	/// the record's effect id names, with the record's name and length; any other record opens nothing.
	/// </summary>
	internal static SessionHandle* OpenRecord(DbRecord record)
	{
		DbFxRecord song = record as DbFxRecord;
		IAssetTypeRegistry types = Braveren.AppFramework.PublicInterface.Get<IAssetTypeRegistry>();
		if (song == null || types == null || song.AssetType != types.GetTypeIdByName("SoundStage"))
			return null;
		SessionHandle* document = New("Soundstage", null);
		NativeSoundstageVariation.New(NativeDocumentStore.Find(document->DocId, new uint[0]), song.EffectGuid, song.DisplayName, song.Duration);
		return document;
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
			CPNGObject* root = NativeDocumentStore.Find(document->DocId, new uint[0]);
			_roots.Remove((IntPtr)root);
			_shownObjects.Remove((IntPtr)root);
			NativeExportCollection.Delete(root);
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
