/*
 * Stores a source player's Start/End marks per playee in a process-wide registry whenever the
 * marks move away from the playee's default view. The registry is a lazily created singleton that
 * keeps a dictionary of entries keyed by playee id. It builds settings paths under a fixed MRU
 * list path and keeps a current entry index that wraps to zero at a cap of 100.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Windows;

using Braveren.TaltaNia;
using Braveren.AppFramework;

namespace LorveTro
{
	// CNGRTSourcePlayer
	partial class CNGRTSourcePlayer : CNGRTPlayer
	{
        	public	 CNGRTSourcePlayer(IntPtr hWindow, Braveren.TaltaNia.IPlayerNotificationDispatcher    dispatcher)
			: base(hWindow,dispatcher){}

        	public CNGRTSourcePlayer(IntPtr hWindow)
            	: base(hWindow){}

        	/// <summary>
        	/// Only a Start that differs from the playee's default start is recorded, and then both
        	/// the current Start and End are stored together.
        	/// </summary>
        	protected override void OnStartChanged()
        	{
            	if (GetPlayee().DefaultViewStart != Start)
            	{
                	Braveren.TaltaNia.MTime markIn = Start;
                	Braveren.TaltaNia.MTime marOut = End;

                	PlayeeRegistry.Instance().SetEntry(GetPlayee().PlayeeId, markIn, marOut);
            	}

            	base.OnStartChanged();
        	}

        	/// <summary>
        	/// Mirror of OnStartChanged: a non-default End records both marks for the playee.
        	/// </summary>
        	protected override void OnEndChanged()
        	{
            	if (GetPlayee().DefaultViewEnd != End)
            	{
                	Braveren.TaltaNia.MTime markIn = Start;
                	Braveren.TaltaNia.MTime markOut = End;

                 	PlayeeRegistry.Instance().SetEntry(GetPlayee().PlayeeId, markIn, markOut);
            	}

            	base.OnEndChanged();
        	}

		private class PlayeeRegistryEntry
        	{
            		public Braveren.TaltaNia.MTime MarkIn;
            		public Braveren.TaltaNia.MTime MarkOut;
            		public Int32 Index;
         	       	public PlayeeRegistryEntry(Braveren.TaltaNia.MTime markIn, Braveren.TaltaNia.MTime markOut, Int32 index)
        	       	{
                		MarkIn = markIn;
                		MarkOut = markOut;
                		Index = index;
        	       	}

        	       	public PlayeeRegistryEntry()
        	       	{
        	       	}
		}


		private partial class PlayeeRegistry
        	{
		static private PlayeeRegistry       _instance;
        	private ISettings                   _iSettings;
        	private Int32                       _currentEntry = 0;

            	/// <summary>
            	/// Creation is guarded by a lock on the type, so concurrent first calls build only
            	/// one instance.
            	/// </summary>
            	static public PlayeeRegistry Instance()
            	{
            	lock (typeof(PlayeeRegistry ))
            	{
                	if (_instance == null)
                    	{
                    		_instance = new PlayeeRegistry();
                    	}
            	}

           		 return _instance;

        	}

        	/// <summary>
        	/// The lookup runs under the instance lock and the copy into the refs runs after it. On
        	/// a miss, the refs keep their incoming values and false is returned.
        	/// </summary>
        	[return: MarshalAs(UnmanagedType.U1)]
        	public bool GetEntry(CPlayeeId playeeId, ref Braveren.TaltaNia.MTime markIn, ref Braveren.TaltaNia.MTime markOut)
        	{
            		PlayeeRegistryEntry entry = null;
            		lock (this)
            		{
	                	if (!_dictionary.TryGetValue(playeeId, out entry))
                    		{
                        		return false;
                    		}
            		}

            		markIn = entry.MarkIn;
            		markOut = entry.MarkOut;
            		return true;
        	}

        	private static Int32 _entryCountMax = 100;
        	readonly private Dictionary<CPlayeeId, PlayeeRegistryEntry> _dictionary = new Dictionary<CPlayeeId, PlayeeRegistryEntry>();


            	/// <summary>
            	/// Fetches the settings service before calling Load, so loading can read the stored
            	/// list.
            	/// </summary>
            	private PlayeeRegistry()
            	{
                	_iSettings = PublicInterface.Get<ISettings>();
                	Load();
            	}

            	/// <summary>
            	/// Index 5 gives "SourceViewer/MRUList/Entry_5".
            	/// </summary>
            	private string GetEntryPath(UInt32 index)
            	{
                	return "SourceViewer/MRUList/Entry" + "_" + index;
            	}

            	private string GetCurrentEntryPath()
            	{
                	return "SourceViewer/MRUList/Entry" + "_" + _currentEntry;
            	}

            	private string GetCurrentEntryValueTag()
            	{
                	return "CurrentEntry";
            	}

            	private string GetListPath()
            	{
                	return "SourceViewer/MRUList";
            	}

            	private string GetPlayeeTag()
            	{
                	return "PlayeeId";
            	}

            	private string GetMarkInTag()
            	{
                	return "MarkIn";
            	}

            	private string GetMarkOutTag()
            	{
                	return "MarkOut";
            	}

            	/// <summary>
            	/// The index advances up to cap = 99 and then wraps. With _entryCountMax 100, 98
            	/// becomes 99 and 99 becomes 0, so indices stay within 0..99.
            	/// </summary>
            	private void IncrementEntryCount()
            	{
                	Int32 cap = _entryCountMax - 1;
                	Int32 ci = _currentEntry;

                	if (ci < cap)
                	{
                    		_currentEntry = ci + 1;
               		}
                	else
                	{
                		_currentEntry = 0;
                	}
            	}
		}
	}
};
