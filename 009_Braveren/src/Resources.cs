using System.Resources;

/// <summary>
/// The string resources of this assembly that its commands take their names from, looked up by key
/// in the assembly's "Resources" table; a key the table does not hold gives null.
/// </summary>
internal static class Resources
{
	private static ResourceManager _resourceManager;

	internal static ResourceManager ResourceManager
	{
		get
		{
			if (_resourceManager == null)
			{
				_resourceManager = new ResourceManager("Resources", typeof(Resources).Assembly);
			}
			return _resourceManager;
		}
	}

	internal static string GetString(string name)
	{
		try
		{
			return ResourceManager.GetString(name);
		}
		catch (MissingManifestResourceException)
		{
			return null;
		}
	}

	/// <summary>
	/// The name and description a command shows in the edit menu beside undo and redo.
	/// </summary>
	internal static class COMMANDS
	{
		internal static string Name
		{
			get { return GetString("COMMANDS.Name"); }
		}

		internal static string Description
		{
			get { return GetString("COMMANDS.Description"); }
		}
	}
}
