// Stand-in for the native engine's document store: the objects of each document by object path, and the document versions that edits create and undo returns to.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace vfcore
{
	public static class NativeDocumentStore
	{
		// Room for any of the native structs that stand in for an object.
		private const int ObjectSize = 256;

		private class Document
		{
			public readonly Dictionary<string, IntPtr> Objects = new Dictionary<string, IntPtr>();
			public readonly List<Dictionary<string, byte[]>> Versions = new List<Dictionary<string, byte[]>>();
			public int Version;
			public Dictionary<string, byte[]> Pending;
			public readonly HashSet<int> Protected = new HashSet<int>();
		}

		private static readonly Dictionary<uint, Document> _documents = new Dictionary<uint, Document>();
		private static readonly Dictionary<IntPtr, uint> _roots = new Dictionary<IntPtr, uint>();

		private static string Key(uint[] path)
		{
			return string.Join("/", path);
		}

		private static Document Get(uint docId)
		{
			Document doc;
			if (!_documents.TryGetValue(docId, out doc))
			{
				doc = new Document();
				_documents[docId] = doc;
			}
			return doc;
		}

		private static Dictionary<string, byte[]> Snapshot(Document doc)
		{
			Dictionary<string, byte[]> state = new Dictionary<string, byte[]>();
			foreach (KeyValuePair<string, IntPtr> entry in doc.Objects)
			{
				byte[] bytes = new byte[ObjectSize];
				Marshal.Copy(entry.Value, bytes, 0, ObjectSize);
				state[entry.Key] = bytes;
			}
			return state;
		}

		private static void Restore(Document doc, Dictionary<string, byte[]> state)
		{
			foreach (KeyValuePair<string, byte[]> entry in state)
			{
				IntPtr block;
				if (doc.Objects.TryGetValue(entry.Key, out block))
					Marshal.Copy(entry.Value, 0, block, ObjectSize);
			}
		}

		/// <summary>Creates the object at path (zeroed) and returns it; an existing one is returned as it is.</summary>
		public static unsafe CPNGObject* Create(uint docId, uint[] path)
		{
			lock (_documents)
			{
				Document doc = Get(docId);
				IntPtr block;
				if (!doc.Objects.TryGetValue(Key(path), out block))
				{
					block = Marshal.AllocHGlobal(ObjectSize);
					for (int i = 0; i < ObjectSize; i++)
						Marshal.WriteByte(block, i, 0);
					doc.Objects[Key(path)] = block;
				}
				return (CPNGObject*)block;
			}
		}

		public static unsafe CPNGObject* Find(uint docId, uint[] path)
		{
			lock (_documents)
			{
				IntPtr block;
				return Get(docId).Objects.TryGetValue(Key(path), out block) ? (CPNGObject*)block : null;
			}
		}

		public static int GetVersion(uint docId)
		{
			lock (_documents)
			{
				return Get(docId).Version;
			}
		}

		/// <summary>Keeps the state before an edit, for a simulation to return to.</summary>
		public static void BeginEdit(uint docId)
		{
			lock (_documents)
			{
				Document doc = Get(docId);
				doc.Pending = Snapshot(doc);
			}
		}

		/// <summary>A committed edit becomes a new version; a simulation leaves the document as it was.</summary>
		public static int EndEdit(uint docId, bool commit)
		{
			lock (_documents)
			{
				Document doc = Get(docId);
				if (!commit)
				{
					Restore(doc, doc.Pending);
				}
				else
				{
					while (doc.Versions.Count <= doc.Version)
						doc.Versions.Add(doc.Pending);
					doc.Version++;
					doc.Versions.RemoveRange(doc.Version, doc.Versions.Count - doc.Version);
					doc.Versions.Add(Snapshot(doc));
				}
				doc.Pending = null;
				return doc.Version;
			}
		}

		/// <summary>Returns the document to a version it had; false for one it never had.</summary>
		public static bool SetVersion(uint docId, int version)
		{
			lock (_documents)
			{
				Document doc = Get(docId);
				if (version < 0 || version >= doc.Versions.Count)
					return false;
				Restore(doc, doc.Versions[version]);
				doc.Version = version;
				return true;
			}
		}

		/// <summary>The root object of a document (the object at the empty path).</summary>
		public static unsafe CPNGObject* GetRoot(uint docId)
		{
			lock (_documents)
			{
				CPNGObject* root = Create(docId, new uint[0]);
				_roots[(IntPtr)root] = docId;
				return root;
			}
		}

		/// <summary>The document whose root object this is.</summary>
		public static unsafe uint DocumentOf(CPNGObject* root)
		{
			lock (_documents)
			{
				return _roots[(IntPtr)root];
			}
		}

		/// <summary>
		/// Whether the document changed since a version; uint.MaxValue asks about the version it was
		/// opened with (0).
		/// </summary>
		public static bool IsModified(uint docId, uint version)
		{
			lock (_documents)
			{
				int since = (version == uint.MaxValue) ? 0 : (int)version;
				return Get(docId).Version != since;
			}
		}

		public static uint GetPreviousVersion(uint docId)
		{
			lock (_documents)
			{
				return (uint)Math.Max(Get(docId).Version - 1, 0);
			}
		}

		/// <summary>A protected version is kept by PurgeBetween; false for a version the document never had.</summary>
		public static bool SetVersionProtection(uint docId, uint version, bool bProtected)
		{
			lock (_documents)
			{
				Document doc = Get(docId);
				if (version > (uint)Math.Max(doc.Version, doc.Versions.Count - 1))
					return false;
				if (bProtected)
					doc.Protected.Add((int)version);
				else
					doc.Protected.Remove((int)version);
				return true;
			}
		}

		/// <summary>
		/// Drops the unprotected versions between the two: a return to one of them lands on the state
		/// of purgeAfterVersion, so the edits between are undone as one.
		/// </summary>
		public static bool PurgeBetween(uint docId, uint purgeAfterVersion, uint purgeBeforeVersion)
		{
			lock (_documents)
			{
				Document doc = Get(docId);
				if (purgeAfterVersion >= purgeBeforeVersion || purgeAfterVersion >= (uint)doc.Versions.Count)
					return false;
				int last = Math.Min((int)purgeBeforeVersion, doc.Versions.Count);
				for (int v = (int)purgeAfterVersion + 1; v < last; v++)
				{
					if (!doc.Protected.Contains(v))
						doc.Versions[v] = doc.Versions[(int)purgeAfterVersion];
				}
				return true;
			}
		}

		/// <summary>
		/// Sets the document to a version; without bMatch a version past the last one it had goes to
		/// the last one.
		/// </summary>
		public static bool SetVersionAbsolute(uint docId, uint versionId, bool bMatch)
		{
			int count;
			lock (_documents)
			{
				count = Get(docId).Versions.Count;
			}
			if (versionId < (uint)count)
				return SetVersion(docId, (int)versionId);
			return !bMatch && count > 0 && SetVersion(docId, count - 1);
		}
	}
}
