/* Stand-in for user32.dll, the Windows window manager: a plain stub built into libuser32.so beside
   TaldeNix.exe. It exports the three functions the program imports, reports success or 0, and does
   nothing else, so the borderless frame's drag and edge resize have no effect here. */
#include <stdint.h>

int SetProcessDPIAware(void) { return 1; }

int ReleaseCapture(void) { return 1; }

intptr_t SendMessage(void *window, int message, intptr_t wparam, intptr_t lparam) { return 0; }
