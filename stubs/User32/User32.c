/* Stand-in for GetActiveWindow of Windows' user32.dll: a program with no window of its own has no active window, so the answer is always 0 (NULL). */
#include <stddef.h>

void *GetActiveWindow(void)
{
	return NULL;
}
