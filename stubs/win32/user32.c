/* Stand-in for the Windows desktop's user32.dll, built as libuser32.so for Mono; not Windows.
 * It holds the shell's tray windows and the launcher's main window, found by class and parent as on
 * Windows: Shell_TrayWnd > TrayNotifyWnd > SysPager > ToolbarWindow32, the clock TrayClockWClass under
 * TrayNotifyWnd, and TMainForm. The tray's icons and the launcher window's rectangle come from the
 * text file named by WIN32_TRAY, read anew at each FindWindow; a line is either
 *   TMainForm LEFT TOP RIGHT BOTTOM
 *   OWNER-HWND ICON-ID CALLBACK-MESSAGE BUTTON-STATE RRGGBB [TOOLTIP TEXT]
 * and '#' starts a comment. Each icon is a 16x16 square of its colour made with libgdiplus, which is
 * what Mono reads as an HICON. TB_GETBUTTONTEXTW writes the text in narrow (UTF-8) characters, as
 * Marshal.PtrToStringAuto reads them under Mono on Linux. PostMessage and SetForegroundWindow print a
 * line a call, in hex, on standard output or appended to the file named by WIN32_LOG. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

typedef struct { int left, top, right, bottom; } RECT;
typedef struct { int iBitmap, idCommand; unsigned char fsState, fsStyle; int64_t dwData, iString; } TBBUTTON;
typedef struct { intptr_t hwnd; unsigned uID, uCallbackMessage, Reserved, Reserved2; void *hIcon; } TRAYDATA;

/* libgdiplus */
typedef struct { unsigned version; void *debugCallback; int suppressThread, suppressCodecs; } GdiplusStartupInput;
int GdiplusStartup(uintptr_t *token, const GdiplusStartupInput *input, void *output);
int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
int GdipBitmapSetPixel(void *bitmap, int x, int y, unsigned argb);
int GdipCreateHICONFromBitmap(void *bitmap, void **icon);
int GdipDisposeImage(void *image);

/* A window's handle is its place in this table, counted from 1; parent 0 is the desktop. */
static struct { const char *cls; intptr_t parent; RECT rect; } windows[] = {
    {"Shell_TrayWnd", 0}, {"TrayNotifyWnd", 1}, {"SysPager", 2}, {"ToolbarWindow32", 3},
    {"TrayClockWClass", 2}, {"TMainForm", 0},
};
enum { WINDOWS = sizeof windows / sizeof windows[0], TOOLBAR = 4, LAUNCHER = 6, MAX_ICONS = 64 };
enum { TB_GETBUTTON = 0x417, TB_BUTTONCOUNT = 0x418, TB_GETBUTTONTEXTW = 0x44B };

/* A button's command id is its place on the toolbar; dwData points at its TRAYDATA. */
static struct { TBBUTTON button; TRAYDATA data; char text[256]; } icons[MAX_ICONS];
static int icon_count;

static void *make_icon(unsigned rgb)
{
    static uintptr_t token;
    void *bitmap, *icon = NULL;
    if (!token) {
        GdiplusStartupInput input = {1};
        char output[16];
        GdiplusStartup(&token, &input, output);
    }
    GdipCreateBitmapFromScan0(16, 16, 0, 0x26200A, NULL, &bitmap);
    for (int y = 0; y < 16; y++)
        for (int x = 0; x < 16; x++)
            GdipBitmapSetPixel(bitmap, x, y, 0xFF000000u | rgb);
    GdipCreateHICONFromBitmap(bitmap, &icon);
    GdipDisposeImage(bitmap);
    return icon;
}

/* Icons read before stay until DestroyIcon, as they belong to their programs. */
static void load_tray(void)
{
    const char *name = getenv("WIN32_TRAY");
    FILE *f = name ? fopen(name, "r") : NULL;
    RECT *rect = &windows[LAUNCHER - 1].rect;
    char line[512];
    icon_count = 0;
    memset(rect, 0, sizeof *rect);
    while (f && icon_count < MAX_ICONS && fgets(line, sizeof line, f)) {
        long long hwnd;
        unsigned id, rgb;
        int msg, state, n = 0;
        line[strcspn(line, "\r\n")] = 0;
        if (line[0] == '#' || sscanf(line, "TMainForm %d %d %d %d", &rect->left, &rect->top, &rect->right, &rect->bottom) == 4
            || sscanf(line, "%lli %u %i %i %x %n", &hwnd, &id, &msg, &state, &rgb, &n) < 5)
            continue;
        icons[icon_count].button = (TBBUTTON){icon_count, icon_count, state, 0, (intptr_t)&icons[icon_count].data, 0};
        icons[icon_count].data = (TRAYDATA){hwnd, id, msg, 0, 0, make_icon(rgb)};
        snprintf(icons[icon_count].text, sizeof icons[0].text, "%s", line + n);
        icon_count++;
    }
    if (f)
        fclose(f);
}

intptr_t FindWindowEx(intptr_t parent, intptr_t after, const char *cls, const char *title)
{
    for (intptr_t h = after + 1; h <= WINDOWS; h++)
        if (windows[h - 1].parent == parent && (!cls || !strcmp(cls, windows[h - 1].cls)))
            return h;
    return 0;
}

intptr_t FindWindow(const char *cls, const char *title)
{
    load_tray();
    return FindWindowEx(0, 0, cls, title);
}

int GetWindowRect(intptr_t h, RECT *rect)
{
    if (h < 1 || h > WINDOWS)
        return 0;
    *rect = windows[h - 1].rect;
    return 1;
}

unsigned GetWindowThreadProcessId(intptr_t h, unsigned *pid)
{
    *pid = h >= 1 && h <= WINDOWS ? getpid() : 0;
    return *pid;
}

intptr_t SendMessage(intptr_t h, unsigned msg, intptr_t wParam, intptr_t lParam)
{
    int button = h == TOOLBAR && wParam >= 0 && wParam < icon_count;
    if (h == TOOLBAR && msg == TB_BUTTONCOUNT)
        return icon_count;
    if (button && msg == TB_GETBUTTON) {
        memcpy((void *)lParam, &icons[wParam].button, sizeof(TBBUTTON));
        return 1;
    }
    if (msg != TB_GETBUTTONTEXTW)
        return 0;
    if (!button || !icons[wParam].text[0])
        return -1;
    strcpy((char *)lParam, icons[wParam].text);
    return strlen(icons[wParam].text);
}

static int say(const char *line)
{
    const char *name = getenv("WIN32_LOG");
    FILE *f = name ? fopen(name, "a") : stdout;
    if (!f)
        return 0;
    fprintf(f, "%s\n", line);
    if (f == stdout)
        fflush(f);
    else
        fclose(f);
    return 1;
}

int PostMessage(intptr_t h, unsigned msg, int wParam, int lParam)
{
    char line[80];
    snprintf(line, sizeof line, "PostMessage 0x%lx 0x%x 0x%x 0x%x", (long)h, msg, (unsigned)wParam, (unsigned)lParam);
    return say(line);
}

int SetForegroundWindow(intptr_t h)
{
    char line[48];
    snprintf(line, sizeof line, "SetForegroundWindow 0x%lx", (long)h);
    return say(line);
}

int DestroyIcon(void *icon)
{
    return GdipDisposeImage(icon) == 0;
}
