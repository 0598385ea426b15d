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
		// Clip kinds that callers tell apart from the plain audio-video clip, the still and the
		// audio clip: a colour matte and other generated clips, container, encapsulated, spanned,
		// live, audio-only source, multi-source, indirect and rendered clips, adapted clips, clip
		// groups, effect clips and tracked clips, a multi-camera (extern) clip and a 360 photo.
		OT_COLORMATTE_CLIP,
		Generator,
		ContainerClip,
		Encapsulation,
		Span,
		LiveMedia,
		SourceAudio,
		MultiSourceClip,
		IndirectClip,
		RenderedClip,
		AdaptedClip,
		ClipGroup,
		EffectClip,
		TrackedEffectClip,
		TrackedKeyframesClip,
		OT_EXTERN_CLIP,
		OT_PHOTO360,

		// Spellings used by several parts.
		Unknown = NGObject,
		Clip = AV_Clip,
		VideoClip = Video_Clip,
		ColorMatteGenerator = OT_COLORMATTE_CLIP,
		// The score fitter's clips are the Soundstage ones (they share its brush).
		Scorefitter = Soundstage
	}
}
