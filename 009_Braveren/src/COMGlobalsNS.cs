/*
 * Keeps one process-wide list of object creators, built on first use, in which each creator
 * instance appears at most once.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Braveren.AppFramework;
using Braveren.TaltaNia;

public sealed class vfRTObjectFactory
{
	private static vfRTObjectFactory		_instance;

	private List<IvfRTObjectCreator>		_creators;

	private vfRTObjectFactory()
	{
		_creators = new List<IvfRTObjectCreator>();
	}

	public static vfRTObjectFactory		Instance()
	{
		if (_instance == null)
		{
			_instance = new vfRTObjectFactory();
		}
		return _instance;
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public bool		RegisterObjectCreator(IvfRTObjectCreator creator)
	{
		foreach (IvfRTObjectCreator current in this._creators)
		{
			// Duplicates are judged by reference identity: registering the same instance twice
			// returns false and leaves the list unchanged.
			if (object.ReferenceEquals(current, creator))
			{
				return false;
			}
		}
		this._creators.Add(creator);
		return true;
	}

	[return: MarshalAs (UnmanagedType.U1)]
	public bool UnregisterObjectCreator(IvfRTObjectCreator creator)
	{
		// Removes the first match, and returns false when the creator was never registered.
		return this._creators.Remove(creator);
	}
}

class DefvfRTObjectCreator : IvfRTObjectCreator
{
	public DefvfRTObjectCreator()
	{
	}
}
