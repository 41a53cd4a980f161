/* Stand-in of Windows' user32.dll (the OS window manager), built by host/Host.csproj with gcc: the two calls of the
   test menu's touch panel check. The start runs headless and opens no window, so no window is found by its title and
   a window's rectangle can't be read. */
#include <stddef.h>

typedef struct { int left, top, right, bottom; } RECT;

void *FindWindow(const char *className, const char *windowName) { return NULL; }

int GetWindowRect(void *window, RECT *rect) { return 0; }
