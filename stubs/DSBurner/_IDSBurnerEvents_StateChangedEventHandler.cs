// Stands in for the DSBurner COM library (the disc burner device): the StateChangedEventHandler event.
namespace DSBurner
{
	public delegate void _IDSBurnerEvents_StateChangedEventHandler(DSBurnerStates state, int lCount, int lTotal);
}
