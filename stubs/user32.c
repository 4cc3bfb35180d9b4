/* Stand-in for the Windows taskbar calls of user32.dll (FindWindow, ShowWindow, IsWindowVisible).
   It knows one window, the taskbar "Shell_TrayWnd" (handle 1), and keeps whether it is visible.
   Built into libuser32.so beside ZalviVia.exe; App.config maps user32.dll to it under Mono. */
#include <string.h>

static int taskbar_visible = 1;

int FindWindow(const char *class_name, const char *window_name)
{
    return class_name != 0 && strcmp(class_name, "Shell_TrayWnd") == 0 ? 1 : 0;
}

int ShowWindow(int hwnd, int command)
{
    int was_visible = hwnd == 1 && taskbar_visible;
    if (hwnd == 1)
        taskbar_visible = command != 0; /* SW_HIDE is 0 */
    return was_visible;
}

int IsWindowVisible(int hwnd)
{
    return hwnd == 1 && taskbar_visible;
}
