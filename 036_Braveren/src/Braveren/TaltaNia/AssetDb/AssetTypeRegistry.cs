#pragma warning disable 1591

using System;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using System.Text;

namespace Braveren.TaltaNia.AssetDb
{
	/// <summary>
	/// <c>AssetTypeRegistry</c> implements the ID registry for asset types.
	/// <c>AssetTypeRegistry</c> maintains a unique integer ID for each asset type label, e.g. AAF, JPG, PNG, etc.
	/// </summary>
	/// <image src="..\..\..\AssetTypeRegistry.jpg" />
	class AssetTypeRegistry : IAssetTypeRegistry
	{
		/// <summary>
		/// Only Id and Option are written to the file. The predicate and the label live only for
		/// the current process.
		/// </summary>
		private class AssetTypeDescription
		{
			public AssetTypeDescription( uint id, AssetTypeOption option, Predicate<string> matchPred )
			{
				Id = id;
				Option = option;
				MatchFileNamePredicate = matchPred;
			}

			public AssetTypeDescription( uint id, AssetTypeOption option )
			{
				Id = id;
				Option = option;
				MatchFileNamePredicate = null;
			}

			public AssetTypeDescription() { }

			public uint Id;                                         // ID of the asset type
			public AssetTypeOption Option;                          // options flags of the asset type
			public Predicate<string> MatchFileNamePredicate;        // matching method set by client when registering the type
			public string Label;                                    // optional, seldomly used user presentable label
		};

		Dictionary<string, AssetTypeDescription> _typeIdDict;
		uint _nextFreeId;
		string _storageDirectory;
		string _dataFile;

		#region Properties
        /// <summary>
        /// Gets the description of the asset type registry.
        /// </summary>
        /// <value>
        /// The description of the asset type registry.
        /// </value>
		public virtual string Description
		{
			get { return "AssetTypeRegistry"; }
		}

		#endregion

		/// <summary>
		/// Initializes a new instance of the <see cref="AssetTypeRegistry"/> class.
		/// </summary>
		/// <param name="idStorageDirectory">The ID storage directory.</param>
		/// <param name="dataFile">The data file.</param>
		public AssetTypeRegistry(string idStorageDirectory, string dataFile)
		{
			_typeIdDict = new Dictionary<string, AssetTypeDescription>();
			_storageDirectory = idStorageDirectory;
			_dataFile = dataFile;

			// initialize the dictionary with the built-in asset types
			_typeIdDict.Add("Picture", new AssetTypeDescription(1, AssetTypeOption.FileAsset | AssetTypeOption.Visual));
			_typeIdDict.Add("Audio",   new AssetTypeDescription(2, AssetTypeOption.FileAsset | AssetTypeOption.Audio));
			// Video is flagged Visual, so CreateTypeIdList(Visual) returns it.
			_typeIdDict.Add("Video",   new AssetTypeDescription(3, AssetTypeOption.FileAsset | AssetTypeOption.Visual));
			_typeIdDict.Add("IMGTemplate", new AssetTypeDescription(5, AssetTypeOption.Fx));
			_typeIdDict.Add("TitleMotion", new AssetTypeDescription(6, AssetTypeOption.Fx));
			_typeIdDict.Add("TitleLook", new AssetTypeDescription(7, AssetTypeOption.Fx));
            _typeIdDict.Add("Title",   new AssetTypeDescription(8, AssetTypeOption.DbObject | AssetTypeOption.Fx));
            _typeIdDict.Add("Filter",  new AssetTypeDescription(9, AssetTypeOption.Fx | AssetTypeOption.DbObject));
			_typeIdDict.Add("Transition", new AssetTypeDescription(10, AssetTypeOption.Fx | AssetTypeOption.DbObject));
			_typeIdDict.Add("DVDMenu", new AssetTypeDescription(11, AssetTypeOption.Fx | AssetTypeOption.DbObject));
			_typeIdDict.Add("Montage", new AssetTypeDescription(12, AssetTypeOption.Fx | AssetTypeOption.DbObject));
            _typeIdDict.Add("MenuButton", new AssetTypeDescription(13, AssetTypeOption.Fx));
            _typeIdDict.Add("SmartMovie",  new AssetTypeDescription(14, AssetTypeOption.Fx));

			// Built-in ids stop at 14 and id 4 is unused. New registrations start at 15, and the
			// file may raise this further.
			_nextFreeId = 15;		// next free ID to use to register an asset type

            // Types read from the file never override the built-in names, because names already in
            // the dictionary are skipped.
            ReadTypeIdsFromFile();
		}

		/// <summary>
		/// Registers an asset type label with a ID and associates asset type flags with it.
		/// </summary>
		/// <param name="assetTypeName">user presentable label of the asset type</param>
		/// <param name="option">defines the operation options for the asset type</param>
		/// <param name="matchFileNamePredicate">predicate to use to determine whether a file name matches the naming requirements of an asset type or not</param>
		/// <returns>unique ID of the registered asset type</returns>
		/// <remarks>The same ID is returned when an already registered asset type label is registered again.</remarks>
		/// <remarks>
		/// The option parameter specifies what kind of asset this asset type is. If the
		/// Braveren::TaltaNia::AssetDbQueryMediaClass_File option is set, then the MatchAssetFileName method
		/// can automatically match a file name to a asset type and decides the file's asset type and hence how it gets added to Asset Database.
		/// If the Braveren::TaltaNia::AssetDbQueryMediaClass_Effect option is set, then the Asset Database cannot
		/// decide how to register this asset type.  Instead you need to specifiy a match proc.  The match proc function is
		/// used by MatchAssetFileName method to decide what asset type to associate with a file name.  You can write your
		/// own matchAssetType function and pass it to MatchAssetFileName.
		/// </remarks>
        /// <remarks>The match proc is <b>not</b> saved across startups.  You must specify the match proc with each <c>RegisterAssetType</c> call</remarks>
		public virtual uint RegisterAssetType(string assetTypeName, AssetTypeOption option, Predicate<string> matchFileNamePredicate)
		{
			AssetTypeDescription description = null;
			bool isRegistered;

			try
			{
				// All members lock on the dictionary instance, so every access to it has to go
				// through this same monitor.
				System.Threading.Monitor.Enter(_typeIdDict);

			    isRegistered = _typeIdDict.TryGetValue(assetTypeName, out description);
                if (!isRegistered)
                    description = new AssetTypeDescription();

			    description.Option = option;
				description.MatchFileNamePredicate = matchFileNamePredicate;

				// Re-registering keeps the existing Id but replaces the option and the predicate.
				// It returns before the store, so that change is not written to the file.
				if (isRegistered)
				{
					_typeIdDict[assetTypeName] = description;
					return description.Id;
				}

				// assign a new unique ID
				description.Id = _nextFreeId++;

				// register it in the dictionary
				_typeIdDict.Add(assetTypeName, description);

			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}

			// The file is written outside the lock, and StoreTypeIdsToFile takes the lock again
			// itself while it enumerates.
			StoreTypeIdsToFile();
			return description.Id;
		}

		/// <summary>
		/// Registers an asset type label with a ID and associates asset type flags with it.
		/// </summary>
		/// <param name="assetTypeName">user presentable label of the asset type</param>
		/// <param name="option">defines the operation options for the asset type</param>
		/// <returns>unique ID of the registered asset type</returns>
		/// <remarks>The same ID is returned when an already registered asset type label is registered again.</remarks>
		/// <remarks>
		/// The option parameter specifies what kind of asset this asset type is. If the
		/// Braveren::TaltaNia::AssetDbQueryMediaClass_File option is set, then the MatchAssetFileName method
		/// can automatically match a file name to a asset type and decides the file's asset type and hence how it gets added to Asset Database.
		/// If the Braveren::TaltaNia::AssetDbQueryMediaClass_Effect option is set, then the Asset Database cannot
		/// decide how to register this asset type.  Instead you need to specifiy a match proc.  The match proc function is
		/// used by MatchAssetFileName method to decide what asset type to associate with a file name.  You can write your
		/// own matchAssetType function and pass it to MatchAssetFileName.
		/// </remarks>
        /// <remarks>The match proc is <b>not</b> saved across startups.  You must specify the match proc with each <c>RegisterAssetType</c> call</remarks>
		public virtual uint RegisterAssetType(string assetTypeName, AssetTypeOption option)
		{
			return RegisterAssetType(assetTypeName, option, null);
		}

		/// <summary>
		/// Returns the asset type ID of a registered asset type.
		/// </summary>
		/// <param name="assetTypeName">user presentable label of the asset type</param>
		/// <returns>The <c>uint</c> ID is returned. 0 is invalid.</returns>
		public virtual uint GetTypeIdByName(string assetTypeName)
		{
			AssetTypeDescription assetTypeDescription = null;
			try
			{
				System.Threading.Monitor.Enter(_typeIdDict);

				if (_typeIdDict.TryGetValue(assetTypeName, out assetTypeDescription))
					return assetTypeDescription.Id;
			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}

			// 0 means "not registered". No built-in type uses 0.
			return 0;
		}

		/// <summary>
		/// Returns the asset type label of an asset type.
		/// </summary>
		/// <param name="typeId">ID of the asset type</param>
		/// <returns>The asset type label.</returns>
		public virtual string GetTypeNameById(uint typeId)
		{
			try
			{
				System.Threading.Monitor.Enter(_typeIdDict);
				// This is a linear search by value. If two names share an Id, whichever one the
				// dictionary enumerates first wins.
				foreach (var typeIdDescriptionPair in _typeIdDict)
				{
					if (typeIdDescriptionPair.Value.Id == typeId)
					{
						return typeIdDescriptionPair.Key;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}

			return null;
		}

		/// <summary>
		/// Sets a user presentable label for a specified asset type, replacing the old label assigned. The label has to be unique.
		/// </summary>
		/// <param name="typeId">ID of the asset type to check.</param>
		/// <param name="label">Label to attach for the specified asset type.</param>
		public virtual void SetTypeLabel(uint typeId, string label)
		{
			try
			{
				System.Threading.Monitor.Enter(_typeIdDict);
				foreach (var typeIdDescriptionPair in _typeIdDict)
				{
					if (typeIdDescriptionPair.Value.Id == typeId)
					{
						typeIdDescriptionPair.Value.Label = label;
						// An unknown typeId is ignored silently. Labels are kept in memory only
						// and are not checked for uniqueness here.
						return;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}

		}

		/// <summary>
		/// Obtains a user presentable label for a specified asset type.
		/// </summary>
		/// <param name="typeId">type ID</param>
		/// <returns>the label previously set or null.</returns>
		public virtual string GetTypeLabelById(uint typeId)
		{
			try
			{
				System.Threading.Monitor.Enter(_typeIdDict);
				foreach (var typeIdDescriptionPair in _typeIdDict)
				{
					if (typeIdDescriptionPair.Value.Id == typeId)
					{
						return typeIdDescriptionPair.Value.Label;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}

			return null;
		}

		/// <summary>
		/// Returns whether a asset type represents a file asset.
		/// </summary>
		/// <param name="typeId">ID of the asset type</param>
		/// <returns>true, if the asset is a file asset, false otherwise</returns>
		public virtual bool IsFileAsset(uint typeId)
		{
			return CheckOption(typeId, AssetTypeOption.FileAsset);

		}

		/// <summary>
		/// Returns whether a asset type represents an fx asset.
		/// </summary>
		/// <param name="typeId">ID of the asset type</param>
		/// <returns>true, if the asset is an fx asset, false otherwise</returns>
		public virtual bool IsFxAsset(uint typeId)
		{
			return CheckOption(typeId, AssetTypeOption.Fx);

		}

		/// <summary>
		/// Returns whether a asset type represents a project asset
		/// </summary>
		/// <param name="typeId">ID of the asset type</param>
		/// <returns>true, if the asset is a project asset, false otherwise</returns>
		public virtual bool IsProjectAsset(uint typeId)
		{
			return CheckOption(typeId, AssetTypeOption.Project);

		}

		/// <summary>
		/// Returns whether an asset type represents a document.
		/// </summary>
		/// <param name="typeId">ID of the asset type</param>
		/// <returns>true, if the asset is a document, false otherwise</returns>
		public virtual bool IsDocumentAsset(uint typeId)
		{
			return CheckOption(typeId, AssetTypeOption.Document);
	
		}

		/// <summary>
		/// Returns the asset type options of the asset type
		/// </summary>
		/// <param name="typeId">ID of the asset type</param>
		/// <returns>option flags of the asset type</returns>
		public virtual AssetTypeOption GetAssetTypeOptions(uint typeId)
		{
			try
			{
				System.Threading.Monitor.Enter(_typeIdDict);
				foreach (var typeIdDescriptionPair in _typeIdDict)
				{
					if (typeIdDescriptionPair.Value.Id == typeId)
					{
						return typeIdDescriptionPair.Value.Option;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}

			// An unknown typeId yields an empty flag set, which cannot be told apart from a type
			// registered with no options.
			return 0;
		}

		/// <summary>
		/// Returns the full set of asset type ID currently registered.
		/// </summary>
		public virtual IEnumerable<uint> AllAssetTypeIds
		{
			get
			{
				List<uint> typeIds = new List<uint>();

				try
				{
					System.Threading.Monitor.Enter(_typeIdDict);
					foreach (var typeIdDescriptionPair in _typeIdDict)
					{
						typeIds.Add(typeIdDescriptionPair.Value.Id);
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(_typeIdDict);
				}

				// A copy is returned, so callers can enumerate it without holding the lock.
				return typeIds;
			}
		}

		public virtual IEnumerable<uint> FileAssetTypeIds
		{
			get
			{
				return CreateTypeIdList(AssetTypeOption.FileAsset);
			}
		}

		/// <summary>
		/// Returns the asset type Ids of all FX asset types, any type that has the AssetTypeOption::Fx flag set.
		/// </summary>
		/// <value>The AFX-Asset-Type-IDs</value>
		public virtual IEnumerable<uint> FxAssetTypeIds
		{
			get
			{
				return CreateTypeIdList(AssetTypeOption.Fx);
			}
		}

		/// <summary>
		/// Returns the asset type Ids of all project asset types, any type that has the AssetTypeOption::Project flag set.
		/// </summary>
		/// <value>The Project-Asset-Type-IDs</value>
		public virtual IEnumerable<uint> ProjectAssetTypeIds
		{
			get
			{
				return CreateTypeIdList(AssetTypeOption.Project);
			}
		}

		/// <summary>
		/// Returns the asset type Ids of all file asset types, any type that has the AssetTypeOption::Document flag set.
		/// </summary>
		/// <value>The Document-Asset-Type-IDs</value>
		public virtual IEnumerable<uint> DocumentAssetTypeIds
		{
			get
			{
				return CreateTypeIdList(AssetTypeOption.Document);
			}
		}

		/// <summary>
		/// Tries to match a file name with different asset types. Returns the asset type ID of the first one that matches.
		/// </summary>
		/// <param name="fileName">file name to match</param>
		/// <returns>ID of the file asset type that has been detected, (uint)Braveren::TaltaNia::AssetTypeOption::Unknown if no type has been detected.</returns>
		public virtual uint MatchFileName(string fileName)
		{
			try
			{
				System.Threading.Monitor.Enter(_typeIdDict);

				// Only types registered with a predicate in this process can match. Types loaded
				// from the file have none. The first match in dictionary order wins.
				foreach (var typeIdDescriptionPair in _typeIdDict)
				{
					if (typeIdDescriptionPair.Value.MatchFileNamePredicate != null &&
						typeIdDescriptionPair.Value.MatchFileNamePredicate(fileName))
					{
						return typeIdDescriptionPair.Value.Id;
					}
				}
				return 0;
			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}
		}

        private bool CheckOption(uint typeId, AssetTypeOption option)
		{
			try
			{
				System.Threading.Monitor.Enter(_typeIdDict);
				foreach (var typeIdDescriptionPair in _typeIdDict)
				{
					if (typeIdDescriptionPair.Value.Id == typeId)
					{
						// Every requested flag must be set. Passing an empty option returns true
						// for any known type.
						return (typeIdDescriptionPair.Value.Option & option) == option;
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}

			return false;
		}

		private List<uint> CreateTypeIdList(AssetTypeOption option)
		{
			List<uint> typeIds = new List<uint>();

			try
			{
				System.Threading.Monitor.Enter(_typeIdDict);
				foreach (var typeIdDescriptionPair in _typeIdDict)
				{
					// An empty option would match every type.
					if ((typeIdDescriptionPair.Value.Option & option) == option)
					{
						typeIds.Add(typeIdDescriptionPair.Value.Id);
					}
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(_typeIdDict);
			}

			return typeIds;
		}

        private void ReadTypeIdsFromFile()
        {
			// if the data shouldn't be persisted, don't read from file
			if (string.IsNullOrEmpty(_storageDirectory) 
                || !File.Exists(_storageDirectory + "/" + _dataFile))
				return;

            XmlReader reader;
			// read from file
            try
            {
                reader = XmlReader.Create(_storageDirectory + "/" + _dataFile);

				// The file is expected to have a single "AssetTypes" root with "Type" children.
				// After ReadStartElement the reader sits on the first child.
				reader.ReadStartElement("AssetTypes");

				uint typeId;
				string typeName;
				AssetTypeOption option;
				do
				{
					typeName = reader.GetAttribute("Name");

					// skip if the assettype is already registered
					if(_typeIdDict.ContainsKey(typeName) == true)
						continue;

					// A missing Id attribute or a malformed number throws a FormatException or
					// ArgumentNullException, not an XmlException, so it is not caught here.
					typeId = UInt32.Parse(reader.GetAttribute("Id"));
					// Option is stored as the enum name text, for example "Fx, DbObject", which
					// Enum.Parse reads back.
					option = (AssetTypeOption)Enum.Parse(typeof(AssetTypeOption), reader.GetAttribute("Option"));

					// store the data
					_typeIdDict[typeName] = new AssetTypeDescription(typeId, option);
					// Example: a stored Id of 20 moves the next free Id to 21, so new types cannot
					// collide with persisted ones.
					_nextFreeId = Math.Max(_nextFreeId, typeId + 1);
				}
				while (reader.ReadToNextSibling("Type"));

				reader.ReadEndElement();

				// Only XmlException is caught, and if one is thrown the reader is not closed.
				reader.Close();
            }
            catch (XmlException)
            { }
        }

		private void StoreTypeIdsToFile()
		{
			XmlTextWriter writer = null;

			// if the data shouldn't be persisted, don't write to file
			if (string.IsNullOrEmpty(_storageDirectory))
				return;

			// The whole file is overwritten each time. The ASCII encoding turns non-ASCII
			// characters in type names into '?'.
			StreamWriter s = new StreamWriter(_storageDirectory + "/" + _dataFile, false, System.Text.Encoding.ASCII);
			using (writer = new XmlTextWriter(s))
			{
                writer.WriteStartElement("AssetTypes");

				try
				{
					System.Threading.Monitor.Enter(_typeIdDict);

					foreach (var typeIdDescriptionPair in _typeIdDict)
					{
						writer.WriteStartElement("Type");

						writer.WriteAttributeString("Name", typeIdDescriptionPair.Key);
						uint id = typeIdDescriptionPair.Value.Id;
						writer.WriteAttributeString("Id", id.ToString());
						AssetTypeOption option = typeIdDescriptionPair.Value.Option;
						writer.WriteAttributeString("Option", option.ToString());

						writer.WriteEndElement();
					}
				}
				finally
				{
					System.Threading.Monitor.Exit(_typeIdDict);
				}

                writer.WriteEndElement();

				writer.Close();
			}
		}
	};
}
