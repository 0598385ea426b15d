/*
 * Wraps document objects in proxies that forward calls to a native interface. Each proxy
 * constructor fetches that interface from its master object with As<T>, and disposes the
 * half-built proxy if the fetch throws. OnNGObjectChanged drops the interface and calls Invalidate
 * once the native side reports it invalid. OnNGObjectDeleted only drops it. The public members
 * pass the object's own ID to the native calls, and the collection proxies turn the IDs they get
 * back into snapshots through the owning document. Each FactoryMethod hands a constructor lambda
 * to CreateProxy keyed on the native interface type. CIChapterInfo is a plain value holder that is
 * not tied to any document.
 */
using System;
using System.Linq;
using System.Runtime;
using System.Diagnostics.CodeAnalysis;

using Braveren.AppFramework;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

namespace Braveren.TaltaNia
{
	/// <summary>
	/// Proxy for a collection object. Its parameter set falls back to the operator manager's
	/// properties for the collection's theme while the collection holds none of its own.
	/// </summary>
	public class CISmartCollection : CProxyObjectSnapshot, ISmartCollection
	{
		/// <summary>
		/// Set in the constructor and cleared to null on invalidation or deletion. The interface
		/// members below read it without a null check.
		/// </summary>
		private rtiSmartCollection _rtiSmartCollection;

		public CISmartCollection(CObjectSnapshot master)
			: base(master)
		{
			// The flag becomes true only after the fetch succeeds. The finally block therefore
			// disposes the proxy only when As throws, and the exception still propagates to the
			// factory.
			bool success = false;
			try
			{
				_rtiSmartCollection = MasterObject().As<rtiSmartCollection>();
				success = true;
			}
			finally
			{
				if (!success)
					this.Dispose(true);
			}
		}

		// This method is where this object must react to notifications about the
		// object it represents.
		protected override void OnNGObjectChanged()
		{
			// The trace line is written only when debug level 13 of channel 341 is active. Logging
			// never changes the outcome.
			if (_rtiSmartCollection.IsValid() == false)
			{
				if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
					DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", new object[] { this.GetType().FullName });
				// The reference is dropped before Invalidate, so nothing reached from invalidation
				// can use the dead native object.
				_rtiSmartCollection = null;
				Invalidate();
			}
			else
			{
				if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
					DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", new object[] { this.GetType().FullName });
			}

			// The base handler runs on both paths, valid or not.
			base.OnNGObjectChanged();
		}

		protected override void OnNGObjectDeleted()
		{
			// Deletion only clears the reference. It does not call Invalidate or the base handler
			// as the change path does.
			_rtiSmartCollection = null;
		}


		#region ISmartCollection

		public virtual uint Count
		{
			get { return _rtiSmartCollection.GetNItems(); }
		}

		public virtual ID GetObjectID(CollectionIDPath path)
		{
			// The collection's own ID goes with the path, so the native side resolves the path
			// starting from this collection.
			return _rtiSmartCollection.GetObjectID(_ObjectId, path);
		}

		public virtual ID GetObjectID(uint index)
		{
			return _rtiSmartCollection.GetObjectID(_ObjectId, index);
		}

		public virtual IObjectSnapshot GetObject(CollectionIDPath path)
		{
			// The native call only yields an ID. The owning document turns it into a snapshot, so
			// the result is whatever that document holds under the ID.
			TaltaNia.ID oid = GetObjectID(path);
			return this.GetDocument().GetObject(oid);
		}

		public virtual IObjectSnapshot GetObject(uint index)
		{
			TaltaNia.ID oid = GetObjectID(index);
			return this.GetDocument().GetObject(oid);
		}

		public virtual uint GetObjectCollectionID(uint index)
		{
			return _rtiSmartCollection.GetObjectCollectionID(index);
		}

		/// <summary>
		/// The parameters written into the collection; before any are, those of its theme.
		/// </summary>
		public virtual IOperatorProperty ParameterSet
		{
			get
			{
				IOperatorProperty iOP = _rtiSmartCollection.GetParameterSet();
				// An empty native parameter set (null) falls through to the theme's defaults,
				// which may themselves be null.
				return iOP != null ? iOP : GetDefaultParameterSet();
			}
		}

		public virtual OperatorId Theme
		{
			get { return _rtiSmartCollection.GetTheme(); }
		}

		public virtual VideoFormat VideoSettings
		{
			get { return _rtiSmartCollection.GetVideoSettings(); }
		}

		public virtual uint GetPrimaryDbRecordId(uint index)
		{
			return _rtiSmartCollection.GetPrimaryDbRecordId(index);
		}

		public virtual uint[] GetSubIdPath(uint index)
		{
			return _rtiSmartCollection.GetSubIdPath(index);
		}
		#endregion

		/// <summary>
		/// Returns null when no IOperatorManager is registered or the theme is OperatorId.Empty.
		/// Otherwise it returns the manager's properties for the theme. The lookup is done under a
		/// lock on this proxy.
		/// </summary>
		private IOperatorProperty GetDefaultParameterSet()
		{
			lock (this)
			{
				// Retrieve template info.
				IOperatorManager opManager = PublicInterface.Get<IOperatorManager>();
				if (opManager == null) return null;
				// Read through the Theme property, so this goes to the native collection again
				// rather than to any cached value.
				OperatorId templateID = Theme;
				if (templateID == OperatorId.Empty) return null;
				return opManager.GetOperatorProperties(templateID);
			}
		}

		/// <summary>
		/// The factory registered for this proxy's interface: built when the object offers rtiSmartCollection.
		/// </summary>
		internal static void FactoryMethod(CFactoryArgs args)
		{
			// The lambda runs only when CreateProxy decides to build this proxy for the master
			// object in the args.
			CreateProxy<rtiSmartCollection>(args, master => new CISmartCollection(master));
		}
	}
}

namespace Braveren.TaltaNia
{
	/// <summary>
	/// Proxy for an export collection. It adds the preset, source document and mark range on top of
	/// the collection members, and takes its default parameters from the export module manager.
	/// </summary>
	public class CIExportCollection : CProxyObjectSnapshot, IExportCollection
	{
		/// <summary>
		/// Holds only the result of the latest ParameterSet read. Each read overwrites it, so it is
		/// never served as a cache.
		/// </summary>
		private IOperatorProperty _iOP;
		private rtiExportCollection _rtiExportCollection;

		public CIExportCollection(CObjectSnapshot master)
			: base(master)
		{
			bool success = false;
			try
			{
				_rtiExportCollection = MasterObject().As<rtiExportCollection>();
				success = true;
			}
			finally
			{
				if (!success)
					this.Dispose(true);
			}
		}

		// This method is where this object must react to notifications about the
		// object it represents.
		protected override void OnNGObjectChanged()
		{
			if (_rtiExportCollection.IsValid() == false)
			{
				if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
					DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", new object[] { this.GetType().FullName });
				_rtiExportCollection = null;
				Invalidate();
			}
			else
			{
				if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
					DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", new object[] { this.GetType().FullName });
			}

			base.OnNGObjectChanged();
		}

		protected override void OnNGObjectDeleted()
		{
			_rtiExportCollection = null;
		}


		#region IExportCollection

		public virtual uint Count
		{
			get { return _rtiExportCollection.GetNItems(); }
		}

		public virtual ID GetObjectID(CollectionIDPath path)
		{
			return _rtiExportCollection.GetObjectID(_ObjectId, path);
		}

		public virtual ID GetObjectID(uint index)
		{
			return _rtiExportCollection.GetObjectID(_ObjectId, index);
		}

		public virtual IObjectSnapshot GetObject(CollectionIDPath path)
		{
			TaltaNia.ID oid = GetObjectID(path);
			return this.GetDocument().GetObject(oid);
		}

		public virtual IObjectSnapshot GetObject(uint index)
		{
			TaltaNia.ID oid = GetObjectID(index);
			return this.GetDocument().GetObject(oid);
		}

		public virtual uint GetObjectCollectionID(uint index)
		{
			return _rtiExportCollection.GetObjectCollectionID(index);
		}

		/// <summary>
		/// The parameters written into the collection; before any are, the default set of its
		/// transformer.
		/// </summary>
		public virtual IOperatorProperty ParameterSet
		{
			get
			{
				// The native set is queried on every read. Only when it is null is the default set
				// for the current transformer used instead.
				_iOP = _rtiExportCollection.GetParameterSet();
				if (_iOP == null)
				{
					_iOP = GetDefaultParameterSet(Transformer);
				}
				return _iOP;
			}
		}

		/// <summary>
		/// The transformer is the operator whose parameters were written into the collection.
		/// </summary>
		public virtual OperatorId Transformer
		{
			// Reads the native theme. The transformer and the theme are the same value on this
			// type.
			get { return _rtiExportCollection.GetTheme(); }
		}

		public virtual IOperatorPreset Preset
		{
			get { return _rtiExportCollection.GetPreset(); }
		}

		public virtual uint SourceDocumentId
		{
			get { return _rtiExportCollection.GetSourceDocumentId(); }
		}

		public virtual MTime MarkIn
		{
			get { return _rtiExportCollection.GetMarkIn(); }
		}

		public virtual MTime MarkOut
		{
			get { return _rtiExportCollection.GetMarkOut(); }
		}

		/// <summary>
		/// Returns null for an Empty ID, or when either manager is missing. An IOperatorManager
		/// must be registered even though the properties come from IExportModuleManager. Runs under
		/// a lock on this proxy.
		/// </summary>
		public virtual IOperatorProperty GetDefaultParameterSet(OperatorId transformerId)
		{
			lock (this)
			{
				// it's possible that the client will request the default parms of MediaFiles
				// which is an invalid id. We don't want to throw an exception in that case but
				// return null.
				if (transformerId == OperatorId.Empty)
					return null;

				// Retrieve template info.
				IOperatorManager opManager = PublicInterface.Get<IOperatorManager>();
				if (opManager == null) return null;

				IExportModuleManager expManager = PublicInterface.Get<IExportModuleManager>();
				if (expManager == null) return null;

				OperatorId opId = transformerId;
				// Only the export module manager supplies the result. The operator manager fetched
				// above is used for nothing but the null check.
				return expManager.GetOperatorProperties(opId);
			}
		}


		#endregion

		/// <summary>
		/// The factory registered for this proxy's interface: built when the object offers rtiExportCollection.
		/// </summary>
		internal static void FactoryMethod(CFactoryArgs args)
		{
			CreateProxy<rtiExportCollection>(args, master => new CIExportCollection(master));
		}
	}
}

/// <summary>
/// Proxy for a list of inputs. Each input index gives a clip ID, a filter list ID and a range, and
/// the index can be looked up again from either ID.
/// </summary>
class CIInputList : CProxyObjectSnapshot, IInputList
{
	private rtiInputList _rtiInputList;

	public CIInputList(CObjectSnapshot master)
		: base(master)
	{
		bool success = false;
		try
		{
			_rtiInputList = MasterObject().As<rtiInputList>();
			success = true;
		}
		finally
		{
			if (!success)
				this.Dispose(true);
		}
	}

	// This method is where this object must react to notifications about the
	// object it represents.
	protected override void OnNGObjectChanged()
	{
		if (_rtiInputList.IsValid() == false)
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
				DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", new object[] { this.GetType().FullName });
			_rtiInputList = null;
			Invalidate();
		}
		else
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
				DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", new object[] { this.GetType().FullName });
		}

		base.OnNGObjectChanged();
	}

	protected override void OnNGObjectDeleted()
	{
		_rtiInputList = null;
	}


	#region IInputList

	public virtual uint InputCount
	{
		get
		{
			// Logs entry at level 4 if that level is active, otherwise at level 3 if that one is.
			// At most one line is written.
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
				Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIInputList::InputCount::get", new object[] { });
			else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
				Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIInputList::InputCount::get", new object[] { });
			// Checks the proxy's state before the native call, as every logged member of this
			// class does.
			CheckState();

			return _rtiInputList.GetNInputs();
		}
	}

	public virtual ID GetInput(uint index)
	{
		if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
			Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIInputList::GetInput", new object[] { });
		else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
			Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIInputList::GetInput", new object[] { });
		CheckState();

		// The proxy's ObjectId is passed so the native list can build the returned ID in the
		// context of this object.
		return _rtiInputList.GetInputId(index, ObjectId);
	}

	public virtual ID GetFilterList(uint index)
	{
		if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
			Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIInputList::GetFilterList", new object[] { });
		else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
			Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIInputList::GetFilterList", new object[] { });
		CheckState();

		return _rtiInputList.GetInputFilterListId(index, ObjectId);
	}

	/// <summary>
	/// The out parameters come straight from the native call. The returned bool tells whether they
	/// were filled in for that index.
	/// </summary>
	public virtual bool GetInputRange(uint index, out MTime MarkIn, out MTime Duration)
	{
		if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
			Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIInputList::GetInputRange", new object[] { });
		else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
			Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIInputList::GetInputRange", new object[] { });
		CheckState();

		return _rtiInputList.GetInputRange(index, out MarkIn, out Duration);
	}

	public virtual int GetIndexFromMainClip(ID ClipId)
	{
		if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
			Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIInputList::GetIndexFromMainClip", new object[] { });
		else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
			Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIInputList::GetIndexFromMainClip", new object[] { });
		CheckState();

		return _rtiInputList.GetIndexFromMainClip(ClipId, this.ObjectId);
	}

	public virtual int GetIndexFromFilterList(ID FilterListId)
	{
		if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 4))
			Braveren.AppFramework.DebugLog.LogFunc(341, 4, "CIInputList::GetIndexFromFilterList", new object[] { });
		else if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 3))
			Braveren.AppFramework.DebugLog.LogFunc(341, 3, "CIInputList::GetIndexFromFilterList", new object[] { });
		CheckState();

		return _rtiInputList.GetIndexFromFilterList(FilterListId, this.ObjectId);
	}

	/// <summary>
	/// Unlike the members above, this one and IsPlaceholderInput call the native interface without
	/// CheckState or entry logging.
	/// </summary>
	public virtual IClipboardObject GetClipboard(uint index, bool bFilterListOnly)
	{
		return _rtiInputList.GetClipboard(index, bFilterListOnly);
	}

	public virtual bool IsPlaceholderInput(uint index)
	{
		return _rtiInputList.IsPlaceholderInput(index);
	}

	#endregion


	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiInputList.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiInputList>(args, master => new CIInputList(master));
	}
}

/// <summary>
/// Proxy for a transition effect. Its unique name is read once from the Original property, and its
/// thumbnail is drawn from the effect's operator ID.
/// </summary>
class CITransition : CProxyObjectSnapshot, ITransition
{
	private rtiTransition _rtiTransition;
	/// <summary>
	/// Filled once in the constructor and returned by UniqueName as is. A later change to the
	/// object does not recompute it.
	/// </summary>
	string _uniqueName;

	public CITransition(CObjectSnapshot master)
		: base(master)
	{
		bool success = false;
		try
		{
			_rtiTransition = MasterObject().As<rtiTransition>();
			// GetUniqueName reaches GetProperty and As on this not-yet-finished proxy. Because it
			// sits inside the try, a throw there also disposes the proxy.
			_uniqueName = GetUniqueName();
			success = true;
		}
		finally
		{
			if (!success)
				this.Dispose(true);
		}
	}

	// This method is where this object must react to notifications about the
	// object it represents.
	protected override void OnNGObjectChanged()
	{
		if (_rtiTransition.IsValid() == false)
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
				DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", new object[] { this.GetType().FullName });
			_rtiTransition = null;
			Invalidate();
		}
		else
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
				DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", new object[] { this.GetType().FullName });
		}

		base.OnNGObjectChanged();
	}

	protected override void OnNGObjectDeleted()
	{
		_rtiTransition = null;
	}

	#region ITransition

	public override string UniqueName { get { return _uniqueName; } }

	public virtual bool IsSelect
	{
		get { return _rtiTransition.IsSelect(); }
	}

	/// <summary>
	/// One shared empty array for all instances, so every transition reports no supported parameter
	/// usages.
	/// </summary>
	static ImageParameterUsageFlags[] _parameterUsages = new ImageParameterUsageFlags[0];

	public virtual ImageParameterUsageFlags[] SupportedParameterUsages
	{
		get
		{
			return _parameterUsages;
		}
	}

	/// <summary>
	/// Prefers the Original property and falls back to Source. It returns null when the object
	/// offers no IAccessProperty, when neither category has a property, or when no picon source is
	/// built for the effect ID.
	/// </summary>
	public virtual ICacheRequest GetImage(ICacheDataTarget target, ImageParameters parameters, ThumbnailRequestOptions options, object state)
	{
		IAccessProperty accessor = As<IAccessProperty>();
		if (accessor == null)
			return null;

		IOperatorProperty tProp = accessor.GetProperty(SourceCategories.Original);

		if (tProp == null)
		{
			tProp = accessor.GetProperty(SourceCategories.Source);
			if (tProp == null)
				return null;
		}

		OperatorId effectId = tProp.ID;
		IImageSource imagesource = new EffectPiconCreator().CreatePicon(effectId, 0);

		if (imagesource == null)
			return null;

		// The request and its state object are forwarded unchanged to the image source built for
		// the effect.
		return imagesource.GetImage(target, parameters, options, state);
	}

	#endregion

	/// <summary>
	/// The transition's property, inputs and descriptions per category come from its object's
	/// IAccessProperty, as GetImage reads them; null when it offers that not.
	/// </summary>
	public virtual IOperatorProperty GetProperty(SourceCategories type)
	{
		// Every accessor below asks for IAccessProperty again on each call, and returns null
		// through ?. when the object does not offer it.
		return As<IAccessProperty>()?.GetProperty(type);
	}

	public virtual IOperatorInputs GetInputs(SourceCategories type)
	{
		return As<IAccessProperty>()?.GetInputs(type);
	}

	public virtual IOperatorInitializationData GetInitializationData(SourceCategories type)
	{
		return As<IAccessProperty>()?.GetInitializationData(type);
	}

	public virtual IOperatorEditorDescription GetEditorDescription(SourceCategories type)
	{
		return As<IAccessProperty>()?.GetEditorDescription(type);
	}

	public virtual System.Xml.XmlDocument GetFullPropertyXML(SourceCategories type)
	{
		return As<IAccessProperty>()?.GetFullPropertyXML(type);
	}

	/// <summary>
	/// Derives the name from the Original property. GetNameFromProperty receives null when there is
	/// no accessor or no such property.
	/// </summary>
	private string GetUniqueName()
	{
		// Retrieve template's name.
		string strName = Module1.GetNameFromProperty(GetProperty(SourceCategories.Original));

		// This object (i.e. the effect reference, i.e. the receiver of this method invocation) must remain
		// alive even after the return, otherwise a temporary IperatorProperty returned by GetProperty would be
		// removed from the document. Under certain rare threading scenarios, we saw that happen and an exception
		// thrown by the IperatorProperty finalizer when the document is unloaded.
		System.GC.KeepAlive(this);
		// The name is returned only after KeepAlive, so this proxy stays reachable for the whole
		// lookup.
		return strName;
	}

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiTransition.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiTransition>(args, master => new CITransition(master));
	}
}

[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
class CIDescription : CProxyObjectSnapshot, IDescription
{
	/// <summary>
	/// Cleared to null on invalidation or deletion. GetInfo reads it without a null check.
	/// </summary>
	private rtiGetDescription _rtiGetDescription = null;

	public CIDescription(CObjectSnapshot master)
		: base(master)
	{
		bool success = false;
		try
		{
			_rtiGetDescription = MasterObject().As<rtiGetDescription>();
			success = true;
		}
		finally
		{
			if (!success)
				this.Dispose(true);
		}
	}

	// This method is where this object must react to notifications about the
	// object it represents.
	protected override void OnNGObjectChanged()
	{
		if (_rtiGetDescription.IsValid() == false)
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
				DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", new object[] { this.GetType().FullName });
			_rtiGetDescription = null;
			Invalidate();
		}
		else
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
				DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", new object[] { this.GetType().FullName });
		}

		base.OnNGObjectChanged();
	}

	protected override void OnNGObjectDeleted()
	{
		_rtiGetDescription = null;
	}

	#region IDescription

	/// <summary>
	/// Concatenates Resolution then StreamInfo. It then adds EXIF for Original, ID3 for Source, and
	/// nothing more for any other category. With level 0 and EXIF text "x", Original yields
	/// resolution + stream + "x" with no header. Any nonzero level puts the header before "x".
	/// </summary>
	public virtual string GetInfo(uint displayInfoDetailLevel, Braveren.TaltaNia.SourceCategories category, bool isOriginal)
	{
		string info = _rtiGetDescription.GetInfo(Braveren.TaltaNia.MediaMetaDataCategory.Resolution, displayInfoDetailLevel, category, isOriginal);
		// A null piece from either call adds nothing here, since C# string concatenation treats
		// null as empty.
		info += _rtiGetDescription.GetInfo(Braveren.TaltaNia.MediaMetaDataCategory.StreamInfo, displayInfoDetailLevel, category, isOriginal);

		if (category == SourceCategories.Original)
		{
			//For images get the EXIF stuff
			string exifString = _rtiGetDescription.GetInfo(Braveren.TaltaNia.MediaMetaDataCategory.EXIF, displayInfoDetailLevel, category, isOriginal);

			// An empty or null section is skipped together with its header, so a header never
			// appears without content.
			if (!string.IsNullOrEmpty(exifString))
			{
				if (displayInfoDetailLevel != 0)
					info += "<Header>EXIF</Header>";

				info += exifString;
			}
		}
		else if (category == SourceCategories.Source)
		{
			//For audios get the ID3 tag stuff
			string id3TagString = _rtiGetDescription.GetInfo(Braveren.TaltaNia.MediaMetaDataCategory.ID3, displayInfoDetailLevel, category, isOriginal);

			if (!string.IsNullOrEmpty(id3TagString))
			{
				if (displayInfoDetailLevel != 0)
					info += "<Header>ID3</Header>";

				info += id3TagString;
			}
		}

		return info;
	}
	#endregion

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiGetDescription.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiGetDescription>(args, master => new CIDescription(master));
	}
}

/// <summary>
/// Proxy exposing only the motion track's GUID from the native interface.
/// </summary>
class CIMotionTrack : CProxyObjectSnapshot, IMotionTrack
{
	private rtiMotionTrack _rtiMotionTrack;

	public CIMotionTrack(CObjectSnapshot master)
		: base(master)
	{
		bool success = false;
		try
		{
			_rtiMotionTrack = MasterObject().As<rtiMotionTrack>();
			success = true;
		}
		finally
		{
			if (!success)
				this.Dispose(true);
		}
	}

	/// <summary>
	/// Same lifecycle as the other proxies: an invalid native object is dropped and the proxy
	/// invalidated, then the base handler runs.
	/// </summary>
	protected override void OnNGObjectChanged()
	{
		if (_rtiMotionTrack.IsValid() == false)
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
				DebugLog.Traceln(341, 13, "...Proxy '{0}' - INVALID!", new object[] { this.GetType().FullName });
			_rtiMotionTrack = null;
			Invalidate();
		}
		else
		{
			if (Braveren.AppFramework.ResDebug.Is_wPrintf_User_Level_Active(341, 13))
				DebugLog.Traceln(341, 13, "...Proxy '{0}' - Updated.", new object[] { this.GetType().FullName });
		}

		base.OnNGObjectChanged();
	}

	protected override void OnNGObjectDeleted()
	{
		_rtiMotionTrack = null;
	}

	public virtual Guid GUID
	{
		// Reads the native interface on each access. There is no CheckState, and the field may
		// already be null after invalidation.
		get { return _rtiMotionTrack.GetGUID(); }
	}

	/// <summary>
	/// The factory registered for this proxy's interface: built when the object offers rtiMotionTrack.
	/// </summary>
	internal static void FactoryMethod(CFactoryArgs args)
	{
		CreateProxy<rtiMotionTrack>(args, master => new CIMotionTrack(master));
	}
}

/// <summary>
/// Holds the chapter values given at construction. Only ChapterName can be changed afterwards,
/// through its setter.
/// </summary>
public class CIChapterInfo : IChapterInfo
{
   public CIChapterInfo(uint chapterUID, MTime position, bool isSelected, string chapterName, string chapterDescription)
   {
      _chapterUID = chapterUID;
      _position = position; 
      _isSelected = isSelected; 
      _chapterName = chapterName; 
      _chapterDescription = chapterDescription;
   }

   #region IChapterInfo

   public virtual uint ChapterUID
   {
      get { return _chapterUID; }
   }

   public virtual MTime Position
   {
      get { return _position; }
   }

   public virtual bool IsSelected
   {
      get { return _isSelected; }
   }

   public virtual string ChapterName
   {
      get { return _chapterName; }
      set { _chapterName = value; }
   }

   public virtual string ChapterDescription
   {
      get { return _chapterDescription; }
   }

   #endregion

   private uint           _chapterUID;
   private MTime          _position;
   private bool           _isSelected;
   private string         _chapterName;
   private string         _chapterDescription;
}
