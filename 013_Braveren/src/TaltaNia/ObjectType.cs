namespace Braveren.TaltaNia
{
	/// <summary>
	/// Values are implicit, so NGObject is 0 and each later member counts up; inserting one
	/// renumbers the rest.
	/// </summary>
	public enum ObjectType
	{
		NGObject,
		AV_Clip,
		Video_Clip,
		Audio_Clip,
		Still,
		Filter,
		Transition,
		Sequence,
		DVD,
		Title,
		Montage,
		Soundstage,
		VideoBlendFx,
		VideoCPUFx,
		AudioBlendFx,
		AudioCPUFx,
		AudioRouterFx,
		// The list of inputs a player plays from, and the gap object between clips.
		InputList,
		Filler,
		// An imported title clip's definition.
		TitleClipDefinition,

		// Spellings used by several parts (see DECISIONS.md of the engine core).
		Unknown = NGObject,
		Clip = AV_Clip,
		VideoClip = Video_Clip
	}
}
