// Stands in for the DSBurner COM library (the disc burner device): the ProgressEventHandler event.
namespace DSBurner
{
	public delegate void _IDSBurnerEvents_ProgressEventHandler(DSBurnerStates state, int lPercent, int lTotalPercent);
}
