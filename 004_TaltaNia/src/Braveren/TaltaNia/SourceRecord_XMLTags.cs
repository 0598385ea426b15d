/*
 * Names the parts of a source record file: a MetadataFiles root listing MetadataFile elements,
 * each with a FilePath attribute.
 */
namespace Braveren.TaltaNia
{
	public class SourceRecord_XMLTags
	{
		public static string Root_NodeName
		{
			get { return "MetadataFiles"; }
		}

		public static string MetadataFile_NodeName
		{
			get { return "MetadataFile"; }
		}

		public static string MetadataFile_FilePath_ParamName
		{
			get { return "FilePath"; }
		}
	}
}
