// Stand-in for the native disc reader: it reads a disc's folder layout instead of a drive. A DVD is a
// VIDEO_TS folder whose VTS_nn_m.VOB files (m >= 1) make title nn; a Blu-ray is a BDMV/STREAM folder
// of .m2ts files and an AVCHD disc one of .mts files, one title a file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

public class DiscLayout
{
	public const int None = 0;
	public const int DVD = 1;
	public const int BD = 2;
	public const int AVCHD = 3;
	public const int Invalid = 5;

	public int Type;
	public readonly List<string[]> Titles = new List<string[]>();

	public static int Check(string path)
	{
		if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
			return Invalid;
		string videoTs = Path.Combine(path, "VIDEO_TS");
		if (Directory.Exists(videoTs) && Directory.GetFiles(videoTs, "VTS_*.VOB").Length > 0)
			return DVD;
		string stream = Path.Combine(Path.Combine(path, "BDMV"), "STREAM");
		if (Directory.Exists(stream))
		{
			if (Directory.GetFiles(stream, "*.m2ts").Length > 0)
				return BD;
			if (Directory.GetFiles(stream, "*.mts").Length > 0)
				return AVCHD;
		}
		return None;
	}

	public static DiscLayout Read(string path)
	{
		int type = Check(path);
		if (type == None || type == Invalid)
			return null;
		DiscLayout layout = new DiscLayout { Type = type };
		if (type == DVD)
		{
			var files = Directory.GetFiles(Path.Combine(path, "VIDEO_TS"), "VTS_*.VOB")
				.Select(f => new { File = f, Parts = Path.GetFileNameWithoutExtension(f).Split('_') })
				.Where(f => f.Parts.Length == 3 && f.Parts[2] != "0")
				.OrderBy(f => f.Parts[1], StringComparer.Ordinal).ThenBy(f => int.Parse(f.Parts[2]));
			foreach (var title in files.GroupBy(f => f.Parts[1]))
				layout.Titles.Add(title.Select(f => f.File).ToArray());
		}
		else
		{
			string stream = Path.Combine(Path.Combine(path, "BDMV"), "STREAM");
			foreach (string file in Directory.GetFiles(stream, type == BD ? "*.m2ts" : "*.mts").OrderBy(f => f, StringComparer.Ordinal))
				layout.Titles.Add(new[] { file });
		}
		return layout;
	}
}
