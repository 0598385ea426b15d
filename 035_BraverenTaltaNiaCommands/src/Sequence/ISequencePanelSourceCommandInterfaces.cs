namespace Braveren.TaltaNia.Commands.Sequence
{
	/// <summary>
	/// Says whether a keyframe is added, changed or removed.
	/// </summary>
	public enum KeyframeSetAction
	{
		Add,
		Modify,
		Remove
	}

	/// <summary>
	/// Marked serializable so that its values can be stored or sent along with other serialized
	/// data.
	/// </summary>
	[System.Serializable]
	public enum PropertyType
	{
		PipProperty,
		Transparency,
		// What changed in an effect's property (PropertyChangedCommand.ChangeType): a plain
		// change, the volume level, a keyframe, some parameters, or all of them.
		Normal,
		Level,
		Keyframe,
		Parameters,
		AllParameters,
	}

	/// <summary>
	/// Settings shared by every panel source command, so that they all find their target through
	/// the same track, clip and shape values.
	/// </summary>
	public interface ISequencePanelSourceCommandBase
	{
		/// <summary>
		/// Set to true when another command runs this one as part of its own work.
		/// </summary>
		bool IsSubcommand { set; }

		/// <summary>
		/// Sets what type of source is to be updated.
		/// </summary>
		int SourceType { set; }

		int SourceShapeIndex { set; }

		IOperatorProperty MaskShapeOp { set; }

		/// <summary>
		/// For Gallery filter 
		/// Sets the ID of the selected filter to use to update the Gallery source
		/// </summary>
		bool SetFilterSourceID(ID id);

		/// <summary>
		/// Works together with ClipIndex to find the clip whose source is updated.
		/// </summary>
		uint TrackIndex { set; }

		uint ClipIndex { set; }

		OperatorId PanelSourcePropertyID { set; }

		/// <summary>
		/// Returns a bool, so callers can see whether the insert info was accepted.
		/// </summary>
		bool AddInsertInfo(RecordInsertInfo info);
	}

	/// <summary>
	/// Changes a panel source property by applying interpolation actions across the effect
	/// duration.
	/// </summary>
	public interface ISequencePanelSourceCommand_ModifyProeprty : ISequencePanelSourceCommandBase, Braveren.AppFramework.ICommand
	{
		bool ToProperty { set; }
		MTime EffectDuration { set; }
		bool SetActions(OperatorInterpolationAction[] actions);
	}

	/// <summary>
	/// Modifies the source to colormatte, vectorscope, waveform so that the source corresponds to the
	/// respective Colormatte source function type.
	/// </summary>
	public interface ISequencePanelSourceCommand_SetFunctionType : ISequencePanelSourceCommandBase, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Sets which Graphic function Colormatte should perform
		/// </summary>
		int FunctionType { set; }

		/// <summary>
		/// To note if VectorScope type is Matte or Color
		/// </summary>
		bool IsToMat { set; }
	}

	/// <summary>
	/// Sets the ResourceManager for the source to be updated based on Mark In and Mark Out points.
	/// </summary>
	public interface ISequencePanelSourceCommand_SetMarkInOut : ISequencePanelSourceCommandBase, Braveren.AppFramework.ICommand
	{
		/// <summary>
		/// Together with MarkOut this gives the range in the source that is used.
		/// </summary>
		MTime MarkIn { set; }

		MTime MarkOut { set; }
	}

	public interface ISequencePanelSourceCommand_SetType : ISequencePanelSourceCommandBase, Braveren.AppFramework.ICommand
	{
		uint MaskType { set; }
	}
}
