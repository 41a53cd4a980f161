/* Stand-in of Windows' user32.dll (the OS window manager), built by host/Host.csproj with gcc: the calls of the test
   menu's touch panel check and of the sub display's touch system (SubTouchSystem). The start runs headless and opens
   no window, so no window is found by its title, a window's rectangle can't be read and none is enumerated. */
#include <stddef.h>

typedef struct { int left, top, right, bottom; } RECT;

void *FindWindow(const char *className, const char *windowName) { return NULL; }

int GetWindowRect(void *window, RECT *rect) { return 0; }

int EnumWindows(int (*enumFunc)(void *window, void *param), void *param) { return 1; }
