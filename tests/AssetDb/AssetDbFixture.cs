using System;
using System.IO;
using Braveren.AppFramework;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;

namespace Tests.AssetDb
{
	/// <summary>
	/// Joins the asset database part to the program through the ExtenderManager, with the user's
	/// application data in a folder of its own; one database serves every test of the collection.
	/// </summary>
	public class AssetDbFixture : IDisposable
	{
		public readonly string DataFolder;
		public readonly ExtenderManager Extenders;
		private readonly string configHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

		public AssetDbFixture()
		{
			DataFolder = Path.Combine(Path.GetTempPath(), "assetdb-tests-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(DataFolder);
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", DataFolder);

			PublicInterface.Publish<ICommandRegistry>(new CCommandRegistry());
			Extenders = new ExtenderManager { Pattern = "S_FileCenterAssetDb.dll" };
			Extenders.Initialize(true);
			Query.WaitStartUp();
		}

		public IAssetDb Db
		{
			get { return PublicInterface.Get<IAssetDb>(); }
		}

		public IAssetDbQuery Query
		{
			get { return PublicInterface.Get<IAssetDbQuery>(); }
		}

		/// <summary>
		/// A record of a media file made in the folder, not yet in the database.
		/// </summary>
		public static DbFileRecord NewFileRecord(string typeName, string folder, string name)
		{
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, name);
			File.WriteAllText(path, "media");
			return new DbFileRecord(PublicInterface.Get<IAssetTypeRegistry>().GetTypeIdByName(typeName), path);
		}

		/// <summary>
		/// Runs a command the way the command executer does.
		/// </summary>
		public static bool Run(ICommandControl command)
		{
			command.Prologue();
			command.Do();
			command.Epilogue();
			return command.QuerySuccess();
		}

		public void Dispose()
		{
			Extenders.Shutdown();
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", configHome);
			Directory.Delete(DataFolder, true);
		}
	}
}
