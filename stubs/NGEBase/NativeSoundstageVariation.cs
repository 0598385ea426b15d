// Stand-in for the engine's soundstage variation object (a song): the provider that makes it, its organization, selection
// cookie, default duration and name, and whether it is new, as its song document and the variation commands set them. Each
// state is kept once and the object holds its number, so the document's versions (undo and redo) carry the song.
using System;
using System.Collections.Generic;
using Braveren.TaltaNia;

internal static unsafe class NativeSoundstageVariation
{
	private class Song
	{
		public Guid ProviderId;
		public string Organization = string.Empty;
		public string Cookie = string.Empty;
		public MTime Duration = MTime.Unassigned;
		public string Name = string.Empty;
		public bool IsNew;
	}

	private static readonly List<Song> _songs = new List<Song>();

	// Any other object holds no song.
	private static Song Get(void* obj)
	{
		lock (_songs)
		{
			int number = obj == null ? 0 : *(int*)obj;
			return number > 0 && number <= _songs.Count ? _songs[number - 1] : null;
		}
	}

	private static void Keep(void* obj, Song song)
	{
		lock (_songs)
		{
			_songs.Add(song);
			*(int*)obj = _songs.Count;
		}
	}

	/// <summary>A new song of the provider, not yet chosen (no organization or selection).</summary>
	internal static void New(void* obj, Guid providerId, string name, MTime duration)
	{
		Keep(obj, new Song { ProviderId = providerId, Name = name ?? string.Empty, Duration = duration, IsNew = true });
	}

	/// <summary>
	/// The variation commands' edit: the object becomes the song with the selection and duration given, of the provider it
	/// had; an empty name keeps the name it had.
	/// </summary>
	internal static bool Set(void* obj, string organization, string cookie, MTime duration, string name)
	{
		if (obj == null)
			return false;
		Song song = Get(obj) ?? new Song();
		Keep(obj, new Song { ProviderId = song.ProviderId, Organization = organization, Cookie = cookie, Duration = duration, Name = string.IsNullOrEmpty(name) ? song.Name : name });
		return true;
	}

	internal static bool IsSong(void* obj)
	{
		return Get(obj) != null;
	}

	internal static Guid GetProviderId(void* obj)
	{
		Song song = Get(obj);
		return song == null ? Guid.Empty : song.ProviderId;
	}

	internal static string GetOrganization(void* obj)
	{
		Song song = Get(obj);
		return song == null ? string.Empty : song.Organization;
	}

	internal static string GetCookie(void* obj)
	{
		Song song = Get(obj);
		return song == null ? string.Empty : song.Cookie;
	}

	internal static MTime GetDuration(void* obj)
	{
		Song song = Get(obj);
		return song == null ? new MTime(0) : song.Duration;
	}

	internal static string GetName(void* obj)
	{
		Song song = Get(obj);
		return song == null ? string.Empty : song.Name;
	}

	internal static bool IsNew(void* obj)
	{
		Song song = Get(obj);
		return song != null && song.IsNew;
	}
}
