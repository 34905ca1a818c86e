/*
 * Stand-in for user32's RegisterHotKey and UnregisterHotKey under Mono, which has neither.
 * There is no global hotkey here: it registers nothing, prints each call with its arguments to
 * stderr and answers success. Calc.exe.config maps "user32.dll" to this library.
 */
#include <stdio.h>

int RegisterHotKey(void *hWnd, int id, unsigned int fsModifiers, unsigned int vk)
{
	fprintf(stderr, "RegisterHotKey(%p, %d, 0x%x, 0x%x)\n", hWnd, id, fsModifiers, vk);
	return 1;
}

int UnregisterHotKey(void *hWnd, int id)
{
	fprintf(stderr, "UnregisterHotKey(%p, %d)\n", hWnd, id);
	return 1;
}
