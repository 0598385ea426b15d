// Stands in for the DSBurner COM library (the disc burner device): the burner's states.
namespace DSBurner
{
	public enum DSBurnerStates
	{
		DSBST_IDLE = 0,
		DSBST_WRITING = 1,
		DSBST_ERASING = 2,
		DSBST_MyDVD_DONE = 3,
		DSBST_MyDVD_ABORT = 4,
		DSBST_USER_CANCEL = 5,
	}
}
