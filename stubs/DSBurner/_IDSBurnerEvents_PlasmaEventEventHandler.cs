// Stands in for the DSBurner COM library (the disc burner device): the PlasmaEventEventHandler event.
namespace DSBurner
{
	public delegate void _IDSBurnerEvents_PlasmaEventEventHandler(int lStage, int lParam1, int lParam2);
}
