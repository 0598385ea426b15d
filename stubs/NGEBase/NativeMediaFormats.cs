// Stand-in for the native engine's media format registry: the file extensions it opens, as which kind of media, and the codec feature each needs.
using System;
using System.Collections.Generic;
using System.IO;
using Braveren.TaltaNia;
using SourceCategories = Braveren.TaltaNia.SourceCategories;

internal static class NativeMediaFormats
{
	private class Format
	{
		public string Extension;
		public SourceCategories Kind;
		public FileSupportTypes Support;
		// The codec feature id of CMediaManager (0 MPEG-2 ... 8 H.264 MVC); -1 for a format that needs none.
		public int Feature;
		// A container of video formats that holds only sound.
		public bool AudioOnly;

		public Format(string extension, SourceCategories kind, FileSupportTypes support, int feature, bool audioOnly)
		{
			Extension = extension;
			Kind = kind;
			Support = support;
			Feature = feature;
			AudioOnly = audioOnly;
		}
	}

	private static readonly Format[] _formats = new Format[]
	{
		new Format(".mpg", SourceCategories.Video, FileSupportTypes.Stream, 0, false),
		new Format(".mpeg", SourceCategories.Video, FileSupportTypes.Stream, 0, false),
		new Format(".m2v", SourceCategories.Video, FileSupportTypes.Stream, 0, false),
		new Format(".vob", SourceCategories.Video, FileSupportTypes.Stream, 0, false),
		new Format(".m2ts", SourceCategories.Video, FileSupportTypes.Stream, 0, false),
		new Format(".mts", SourceCategories.Video, FileSupportTypes.Stream, 0, false),
		new Format(".mp4", SourceCategories.Video, FileSupportTypes.Stream, 2, false),
		new Format(".m4v", SourceCategories.Video, FileSupportTypes.Stream, 2, false),
		new Format(".mov", SourceCategories.Video, FileSupportTypes.Stream, 2, false),
		new Format(".3gp", SourceCategories.Video, FileSupportTypes.Stream, 1, false),
		new Format(".avi", SourceCategories.Video, FileSupportTypes.Stream, -1, false),
		new Format(".wmv", SourceCategories.Video, FileSupportTypes.Stream, -1, false),
		new Format(".mkv", SourceCategories.Video, FileSupportTypes.Stream, -1, false),
		new Format(".wav", SourceCategories.Audio, FileSupportTypes.Stream, -1, false),
		new Format(".mp3", SourceCategories.Audio, FileSupportTypes.Stream, 3, false),
		new Format(".aac", SourceCategories.Audio, FileSupportTypes.Stream, 4, false),
		new Format(".ac3", SourceCategories.Audio, FileSupportTypes.Stream, 5, false),
		new Format(".ogg", SourceCategories.Audio, FileSupportTypes.Stream, -1, false),
		new Format(".m4a", SourceCategories.Audio, FileSupportTypes.Stream, 4, true),
		new Format(".wma", SourceCategories.Audio, FileSupportTypes.Stream, -1, true),
		new Format(".jpg", SourceCategories.Still, FileSupportTypes.Still, -1, false),
		new Format(".jpeg", SourceCategories.Still, FileSupportTypes.Still, -1, false),
		new Format(".png", SourceCategories.Still, FileSupportTypes.Still, -1, false),
		new Format(".bmp", SourceCategories.Still, FileSupportTypes.Still, -1, false),
		new Format(".tif", SourceCategories.Still, FileSupportTypes.Still, -1, false),
		new Format(".tiff", SourceCategories.Still, FileSupportTypes.Still, -1, false),
		new Format(".gif", SourceCategories.Still, FileSupportTypes.Stream, -1, false),
	};

	private static Format Find(string filename)
	{
		if (string.IsNullOrEmpty(filename))
			return null;
		string extension = Path.GetExtension(filename);
		foreach (Format format in _formats)
		{
			if (string.Equals(format.Extension, extension, StringComparison.OrdinalIgnoreCase))
				return format;
		}
		return null;
	}

	// The kind of media a file holds by its extension (Video, Audio or Still); None for a format the engine does not open.
	internal static SourceCategories GetKind(string filename)
	{
		Format format = Find(filename);
		return format == null ? SourceCategories.None : format.Kind;
	}

	// The categories a file's media can be opened as: a video file carries its sound as well.
	internal static SourceCategories GetCategories(string filename)
	{
		SourceCategories kind = GetKind(filename);
		return kind == SourceCategories.Video ? SourceCategories.AV : kind;
	}

	// The codec feature a file's format needs, or -1.
	internal static int GetFeature(string filename)
	{
		Format format = Find(filename);
		return format == null ? -1 : format.Feature;
	}

	// The extensions (with their dot) of the formats of a category and support type; with AudioOnly, the sound-only containers.
	// A format is of the asked categories when they hold all of its kind: a still (Video | Image) is not among Video's
	// formats, a movie is among Still's (the media import's stream video: movies and animations).
	internal static IList<string> GetExtensions(SourceCategories category, FileSupportTypes fileSupportTypes)
	{
		List<string> extensions = new List<string>();
		foreach (Format format in _formats)
		{
			bool match;
			if ((fileSupportTypes & FileSupportTypes.AudioOnly) != 0)
				match = format.AudioOnly && (category & SourceCategories.AV) != 0;
			else
				match = (format.Kind & category) == format.Kind && (format.Support & fileSupportTypes) != 0;
			if (match)
				extensions.Add(format.Extension);
		}
		return extensions;
	}
}
