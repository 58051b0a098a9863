/*
 * Stand-in for the three user32.dll functions the game calls (ScreensizeManager: FindWindow, SetWindowPos,
 * SetWindowText), built on Linux as a shared object literally named user32.dll so that .NET's
 * DllImport("user32.dll") loads it from the program's folder. It keeps one window: a title, a position and a size.
 *
 * The window's first title is "RescueTeam". ScreensizeManager.Awake stores Application.productName as the
 * window name and every later call looks the window up with FindWindow(null, that name); on Windows the
 * Unity player's window carries the product name as its title, so that lookup finds it. The stand-in's
 * Application.productName is "RescueTeam", so the window starts with that title. After SetWindowText the
 * game stores the new title as the name, and FindWindow matches the new title, as on Windows.
 *
 * Strings: FindWindow takes the default ANSI marshalling, which .NET on Linux passes as UTF-8;
 * SetWindowText and GetWindowTextW use CharSet.Unicode, which .NET passes as UTF-16 (16-bit units, not wchar_t).
 * Titles are compared exactly. The window starts at (0, 0) with size 0 x 0; only SetWindowPos changes them.
 * BOOL results are int (non-zero for success), matching .NET's default bool marshalling.
 */
#include <stdint.h>
#include <string.h>

#define TITLE_MAX 512
#define SWP_NOSIZE 1
#define SWP_NOMOVE 2

typedef uint16_t char16;

static char16 title[TITLE_MAX] = { 'R', 'e', 's', 'c', 'u', 'e', 'T', 'e', 'a', 'm', 0 };
static int left, top, width, height;

/* The one window's handle: any fixed non-zero value. */
static void *const WINDOW = (void *)(intptr_t)0x10010;

/* Writes the title as UTF-8 into out (at least 3 * TITLE_MAX + 1 bytes). */
static void title_utf8(char *out)
{
    for (int i = 0; title[i] != 0; i++)
    {
        uint32_t c = title[i];
        if (c >= 0xD800 && c < 0xDC00 && title[i + 1] >= 0xDC00 && title[i + 1] < 0xE000)
        {
            c = 0x10000 + ((c - 0xD800) << 10) + (title[i + 1] - 0xDC00);
            i++;
        }
        if (c < 0x80)
        {
            *out++ = (char)c;
        }
        else if (c < 0x800)
        {
            *out++ = (char)(0xC0 | (c >> 6));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *out++ = (char)(0xE0 | (c >> 12));
            *out++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *out++ = (char)(0xF0 | (c >> 18));
            *out++ = (char)(0x80 | ((c >> 12) & 0x3F));
            *out++ = (char)(0x80 | ((c >> 6) & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
    }
    *out = 0;
}

/* The window's handle when windowName is NULL or equals its title, else 0; the class name is not checked. */
void *FindWindow(const char *className, const char *windowName)
{
    (void)className;
    if (windowName == NULL)
        return WINDOW;
    char current[3 * TITLE_MAX + 1];
    title_utf8(current);
    return strcmp(current, windowName) == 0 ? WINDOW : NULL;
}

/* Moves the window to (x, y) and, unless SWP_NOSIZE is set, sizes it to cx by cy; hWndInsertAfter (an int, as the
   game declares it) is ignored. */
int SetWindowPos(void *hwnd, int hWndInsertAfter, int x, int y, int cx, int cy, unsigned int flags)
{
    (void)hWndInsertAfter;
    if (hwnd != WINDOW)
        return 0;
    if (!(flags & SWP_NOMOVE))
    {
        left = x;
        top = y;
    }
    if (!(flags & SWP_NOSIZE))
    {
        width = cx;
        height = cy;
    }
    return 1;
}

/* Sets the title from a UTF-16 string (NULL clears it); longer titles are cut to TITLE_MAX - 1 units. */
int SetWindowText(void *hwnd, const char16 *text)
{
    if (hwnd != WINDOW)
        return 0;
    int n = 0;
    if (text != NULL)
        for (; n < TITLE_MAX - 1 && text[n] != 0; n++)
            title[n] = text[n];
    title[n] = 0;
    return 1;
}

/* Windows' reader: copies at most maxCount - 1 UTF-16 units of the title and a terminator; returns the units copied. */
int GetWindowTextW(void *hwnd, char16 *buffer, int maxCount)
{
    if (hwnd != WINDOW || buffer == NULL || maxCount <= 0)
        return 0;
    int n = 0;
    for (; n < maxCount - 1 && title[n] != 0; n++)
        buffer[n] = title[n];
    buffer[n] = 0;
    return n;
}

/* Windows' RECT shape: left, top, right, bottom. */
int GetWindowRect(void *hwnd, int rect[4])
{
    if (hwnd != WINDOW || rect == NULL)
        return 0;
    rect[0] = left;
    rect[1] = top;
    rect[2] = left + width;
    rect[3] = top + height;
    return 1;
}
