// Stands in for the DSBurner COM library (the disc burner device): the ErrorEventHandler event.
namespace DSBurner
{
	public delegate void _IDSBurnerEvents_ErrorEventHandler(DSBurnerStates lastState, uint dwErrorCode);
}
