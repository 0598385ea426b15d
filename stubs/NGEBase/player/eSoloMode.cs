// Stand-in for the native engine's solo mode of a player job, in the values of SoloContextMode that it is filled from.
public enum eSoloMode
{
	None = -1,
	Solo = 0,
	SourceAndBackground = 1,
	Track = 2,
	TrackAndBackground = 3,
	All = 4,
	CorrectionCollectionSolo = 5
}
