using System.Collections.Generic;

namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Serializable, so a replace list can be stored with the command.
	/// </summary>
	[System.Serializable]
	public struct ReplaceParam
	{
		/// <summary>
		/// The index of the stop-motion clip to replace.
		/// </summary>
		public int nClipIndex;
		public string newFileName;
		/// <summary>
		/// Given in seconds as a double, unlike the MTime values used elsewhere.
		/// </summary>
		public double tRecIn;
	}

	/// <summary>
	/// Replaces clips.
	/// </summary>
	public interface ISequenceStopMotionReplaceClip : ISequenceEditCommand, Braveren.AppFramework.ICommand
	{
    /// <summary>
    /// List of parameters of files and clip indices to replace
    /// </summary>
    List<ReplaceParam> ReplaceList { set; }

    /// <summary>
    /// Image duration
    /// </summary>
	int ImageDuration { set; }

    /// <summary>
    /// Sets frame length.
    /// </summary>
    double FrameLenth { set; }
	}
}
