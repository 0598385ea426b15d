using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using Braveren.RenroTia.EditorComponents.Export.ExportControlPanel;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.Export.Tools
{
	/// <summary>
	/// Helpers shared by the export views and models: message boxes, target folders, files and
	/// parameter actions.
	/// </summary>
	public static class ExportUtils
	{
		/// <summary>
		/// Shows a message box for the transformer's Win32 MB_ flags and returns the Win32 answer
		/// (IDOK, IDCANCEL, IDYES, IDNO), whose values the WPF message box shares.
		/// </summary>
		public static uint DisplayError(Window owner, string caption, string text, uint mbFlags)
		{
			MessageBoxButton button = (MessageBoxButton)(mbFlags & 0x0F);
			MessageBoxImage image = (MessageBoxImage)(mbFlags & 0xF0);
			MessageBoxResult result = owner != null
				? MessageBox.Show(owner, text, caption, button, image)
				: MessageBox.Show(text, caption, button, image);
			return (uint)result;
		}

		/// <summary>
		/// The folder that exports of the given streams are written to.
		/// </summary>
		public static string GetTargetDirectory(ExportFileStreams streams, IExportControlPanelModel controlPanel)
		{
			switch (streams)
			{
				case ExportFileStreams.AudioOnly:
					return controlPanel.TargetAudioFolderPath;
				case ExportFileStreams.MyDVD:
					return controlPanel.TargetMyDVDFolderPath;
				default:
					return controlPanel.TargetVideoFolderPath;
			}
		}

		public static void SetTargetDirectory(ExportFileStreams streams, IExportControlPanelModel controlPanel, string directory)
		{
			switch (streams)
			{
				case ExportFileStreams.AudioOnly:
					controlPanel.TargetAudioFolderPath = directory;
					break;
				case ExportFileStreams.MyDVD:
					controlPanel.TargetMyDVDFolderPath = directory;
					break;
				default:
					controlPanel.TargetVideoFolderPath = directory;
					break;
			}
		}

		/// <summary>
		/// Opens the file's folder with the file selected, or the folder itself.
		/// </summary>
		public static void ShowInExplorer(string path)
		{
			if (File.Exists(path))
				Process.Start("explorer.exe", "/select,\"" + path + "\"");
			else if (Directory.Exists(path))
				Process.Start("explorer.exe", "\"" + path + "\"");
		}

		/// <summary>
		/// A play time in seconds as h:mm:ss.
		/// </summary>
		public static string GetTimeDescription(uint seconds)
		{
			TimeSpan time = TimeSpan.FromSeconds(seconds);
			return string.Format("{0}:{1:00}:{2:00}", (int)time.TotalHours, time.Minutes, time.Seconds);
		}

		/// <summary>
		/// A DVD folder: VIDEO_TS itself, or a folder holding it.
		/// </summary>
		public static bool IsVideoTSFolder(string path)
		{
			return IsDiscFolder(path, "VIDEO_TS", "VIDEO_TS.IFO");
		}

		/// <summary>
		/// A Blu-ray folder: BDMV itself, or a folder holding it.
		/// </summary>
		public static bool IsBDMVFolder(string path)
		{
			return IsDiscFolder(path, "BDMV", "index.bdmv");
		}

		private static bool IsDiscFolder(string path, string folderName, string indexFile)
		{
			if (string.IsNullOrEmpty(path) || !Directory.Exists(path))
				return false;
			if (!string.Equals(Path.GetFileName(path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)), folderName, StringComparison.OrdinalIgnoreCase))
				path = Path.Combine(path, folderName);
			return File.Exists(Path.Combine(path, indexFile));
		}

		/// <summary>
		/// True when the file exists and another process holds it open.
		/// </summary>
		public static bool IsFileLocked(string path)
		{
			if (!File.Exists(path))
				return false;
			try
			{
				using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
				{
				}
				return false;
			}
			catch (IOException)
			{
				return true;
			}
			catch (UnauthorizedAccessException)
			{
				return true;
			}
		}

		/// <summary>
		/// An action that sets the parameter to one constant value.
		/// </summary>
		public static OperatorInterpolationAction GetInterpolationAction<T>(int parameterId, T value)
		{
			OperatorInterpolationAction action = new OperatorInterpolationAction();
			action.type = OperatorInterpolationActionType.SetKey;
			action.ParameterID = parameterId;
			action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<T>(GetParameterType(typeof(T)), value), MTime.Zero),
				null, InterpolationTypes.Step, TimeInterpolation.Linear);
			return action;
		}

		private static ParameterType GetParameterType(Type type)
		{
			if (type == typeof(bool))
				return ParameterType.Boolean;
			if (type == typeof(byte))
				return ParameterType.Byte;
			if (type == typeof(int))
				return ParameterType.Int32;
			if (type == typeof(double))
				return ParameterType.Double;
			if (type == typeof(string))
				return ParameterType.String;
			if (type.IsEnum)
				return ParameterType.Enumeration;
			return ParameterType.Unknown;
		}
	}
}
