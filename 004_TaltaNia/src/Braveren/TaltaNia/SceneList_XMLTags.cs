/*
 * Names the elements and attributes of a scene list file: a SceneList root with count and method
 * attributes, and one Scene element per scene whose pos attribute holds a frame number.
 */
namespace Braveren.TaltaNia
{
	public class SceneList_XMLTags
	{
		public static string Root_NodeName
		{
			get { return "SceneList"; }
		}

		public static string Count_ParamName
		{
			get { return "count"; }
		}

		public static string Type_ParamName
		{
			// The method values map to detection types: Manual to None, Video to Content,
			// Timestamp to DateAndTime and Interval to Interval.
			get { return "method"; }
		}

		public static string Type_Manual_ValueName
		{
			get { return "Manual"; }
		}

		public static string Type_Video_ValueName
		{
			get { return "Video"; }
		}

		public static string Type_Timestamp_ValueName
		{
			get { return "Timestamp"; }
		}

		public static string Type_Interval_ValueName
		{
			get { return "Interval"; }
		}

		public static string Process_ParamName
		{
			get { return "process"; }
		}

		public static string Process_Redo_ValueName
		{
			get { return "Redo"; }
		}

		public static string Scene_NodeName
		{
			get { return "Scene"; }
		}

		public static string Scene_FrameNum_ParamName
		{
			get { return "pos"; }
		}
	}
}
