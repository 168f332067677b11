/*
 * STAND-IN for the Windows host: the user32.dll and kernel32.dll functions that PelneTra calls,
 * for running it under Mono on Linux/X11. src/PelneTra/App.config maps both DLLs here with
 * dllmap lines; the build compiles this file next to PelneTra.exe as libwin32stub.so.
 * Window handles are the X window ids that Mono's WinForms uses as Control.Handle.
 * SetWindowsHookEx(13, ...) is a low-level keyboard hook: a thread polls the X keyboard and
 * calls the callback for each key pressed, with the key's Windows virtual-key code.
 */
#include <X11/Xlib.h>
#include <X11/XKBlib.h>
#include <X11/keysym.h>
#include <pthread.h>
#include <stdint.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define WH_KEYBOARD_LL 13
#define WM_KEYDOWN 0x0100
#define SWP_SHOWWINDOW 0x0040

typedef struct { int x; int y; } POINT;
typedef struct { uint32_t vkCode; uint32_t scanCode; uint32_t flags; uint32_t time; uintptr_t extra; } KBDLLHOOKSTRUCT;
typedef intptr_t (*HOOKPROC)(int nCode, intptr_t wParam, intptr_t lParam);

static Display *g_dpy;
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;

static int ignore_error(Display *d, XErrorEvent *e) { (void)d; (void)e; return 0; }

/* Opens the shared connection and swaps in a handler that ignores X errors for one call. */
static Display *begin(int (**old)(Display *, XErrorEvent *))
{
    pthread_mutex_lock(&g_lock);
    if (!g_dpy)
        g_dpy = XOpenDisplay(NULL);
    if (g_dpy)
        *old = XSetErrorHandler(ignore_error);
    return g_dpy;
}

static void end(int (*old)(Display *, XErrorEvent *))
{
    if (g_dpy) {
        XSync(g_dpy, False);
        XSetErrorHandler(old);
    }
    pthread_mutex_unlock(&g_lock);
}

static Window parent_of(Display *d, Window w)
{
    Window root, parent = 0, *children = NULL;
    unsigned int n;
    if (!XQueryTree(d, w, &root, &parent, &children, &n))
        return 0;
    if (children)
        XFree(children);
    return parent == root ? 0 : parent;
}

/* The top-level frame of a window: its last ancestor below the root. */
static Window outermost(Display *d, Window w)
{
    Window p;
    while ((p = parent_of(d, w)) != 0)
        w = p;
    return w;
}

int GetSystemMetrics(int which)
{
    int (*old)(Display *, XErrorEvent *);
    int v = 0;
    Display *d = begin(&old);
    if (d)
        v = which == 0 ? DisplayWidth(d, DefaultScreen(d)) : which == 1 ? DisplayHeight(d, DefaultScreen(d)) : 0;
    end(old);
    return v;
}

void SetWindowPos(void *hwnd, void *after, int x, int y, int cx, int cy, unsigned int flags)
{
    int (*old)(Display *, XErrorEvent *);
    Display *d = begin(&old);
    (void)after;
    if (d) {
        Window top = outermost(d, (Window)hwnd);
        if (flags & SWP_SHOWWINDOW)
            XMapWindow(d, top);
        XMoveResizeWindow(d, top, x, y, cx, cy);
        XRaiseWindow(d, top);
    }
    end(old);
}

void *GetForegroundWindow(void)
{
    int (*old)(Display *, XErrorEvent *);
    Window focus = 0;
    int revert;
    Display *d = begin(&old);
    if (d)
        XGetInputFocus(d, &focus, &revert);
    end(old);
    return focus > PointerRoot ? (void *)focus : NULL;
}

int SetForegroundWindow(void *hwnd)
{
    int (*old)(Display *, XErrorEvent *);
    Display *d = begin(&old);
    if (d) {
        XRaiseWindow(d, outermost(d, (Window)hwnd));
        XSetInputFocus(d, (Window)hwnd, RevertToParent, CurrentTime);
    }
    end(old);
    return d != NULL;
}

int GetCursorPos(POINT *p)
{
    int (*old)(Display *, XErrorEvent *);
    Window root, child;
    int wx, wy;
    unsigned int mask;
    int ok = 0;
    Display *d = begin(&old);
    if (d)
        ok = XQueryPointer(d, DefaultRootWindow(d), &root, &child, &p->x, &p->y, &wx, &wy, &mask);
    end(old);
    return ok;
}

/* The deepest window under the point. */
void *WindowFromPoint(POINT pt)
{
    int (*old)(Display *, XErrorEvent *);
    Window w = 0;
    Display *d = begin(&old);
    if (d) {
        Window root = DefaultRootWindow(d), src = root, child = 0, none;
        int x = pt.x, y = pt.y, cx, cy;
        while (XTranslateCoordinates(d, src, src, x, y, &cx, &cy, &child) && child) {
            XTranslateCoordinates(d, src, child, x, y, &cx, &cy, &none);
            src = child;
            x = cx;
            y = cy;
        }
        w = src == root ? 0 : src;
    }
    end(old);
    return (void *)w;
}

/* Walks up to the form: the child of the first ancestor that carries WM_PROTOCOLS (the window
 * Mono gives the window manager), which is the client window Mono hands out as Form.Handle. */
void *GetAncestor(void *hwnd, unsigned int flags)
{
    int (*old)(Display *, XErrorEvent *);
    Window w = (Window)hwnd, below = 0, result = (Window)hwnd;
    Display *d = begin(&old);
    (void)flags;
    if (d && w) {
        Atom protocols = XInternAtom(d, "WM_PROTOCOLS", False);
        result = 0;
        while (w) {
            Atom type;
            int format;
            unsigned long n, left;
            unsigned char *data = NULL;
            if (XGetWindowProperty(d, w, protocols, 0, 0, False, AnyPropertyType, &type, &format, &n, &left, &data) == Success && data)
                XFree(data);
            if (type != None) {
                result = below ? below : w;
                break;
            }
            below = w;
            w = parent_of(d, w);
        }
        if (!result)
            result = below;
    }
    end(old);
    return (void *)result;
}

static unsigned int vk_from_keysym(KeySym k)
{
    if (k >= XK_a && k <= XK_z) return 'A' + (unsigned int)(k - XK_a);
    if (k >= XK_A && k <= XK_Z) return 'A' + (unsigned int)(k - XK_A);
    if (k >= XK_0 && k <= XK_9) return '0' + (unsigned int)(k - XK_0);
    if (k >= XK_F1 && k <= XK_F24) return 0x70 + (unsigned int)(k - XK_F1);
    switch (k) {
    case XK_BackSpace: return 0x08;
    case XK_Tab: return 0x09;
    case XK_Return: case XK_KP_Enter: return 0x0D;
    case XK_Pause: return 0x13;
    case XK_Caps_Lock: return 0x14;
    case XK_Escape: return 0x1B;
    case XK_space: return 0x20;
    case XK_Page_Up: return 0x21;
    case XK_Page_Down: return 0x22;
    case XK_End: return 0x23;
    case XK_Home: return 0x24;
    case XK_Left: return 0x25;
    case XK_Up: return 0x26;
    case XK_Right: return 0x27;
    case XK_Down: return 0x28;
    case XK_Print: return 0x2C;
    case XK_Insert: return 0x2D;
    case XK_Delete: return 0x2E;
    case XK_Num_Lock: return 0x90;
    case XK_Scroll_Lock: return 0x91;
    case XK_Shift_L: return 0xA0;
    case XK_Shift_R: return 0xA1;
    case XK_Control_L: return 0xA2;
    case XK_Control_R: return 0xA3;
    case XK_Alt_L: return 0xA4;
    case XK_Alt_R: return 0xA5;
    }
    return 0;
}

static HOOKPROC g_hook;
static volatile int g_hookRunning;
static pthread_t g_hookThread;

static void *keyboard_thread(void *arg)
{
    Display *d = XOpenDisplay(NULL);
    char prev[32], now[32];
    struct timespec pause = { 0, 2000000 };
    (void)arg;
    if (!d)
        return NULL;
    XQueryKeymap(d, prev);
    while (g_hookRunning) {
        XQueryKeymap(d, now);
        for (int code = 8; code < 256; code++) {
            int bit = 1 << (code & 7);
            if ((now[code >> 3] & bit) && !(prev[code >> 3] & bit)) {
                KBDLLHOOKSTRUCT info;
                memset(&info, 0, sizeof info);
                info.vkCode = vk_from_keysym(XkbKeycodeToKeysym(d, (KeyCode)code, 0, 0));
                info.scanCode = (uint32_t)code;
                info.time = (uint32_t)(clock() / (CLOCKS_PER_SEC / 1000));
                if (info.vkCode && g_hook)
                    g_hook(0, WM_KEYDOWN, (intptr_t)&info);
            }
        }
        memcpy(prev, now, sizeof prev);
        nanosleep(&pause, NULL);
    }
    XCloseDisplay(d);
    return NULL;
}

void *SetWindowsHookEx(int id, HOOKPROC callback, void *hMod, unsigned int threadId)
{
    (void)hMod;
    (void)threadId;
    if (id != WH_KEYBOARD_LL || g_hookRunning)
        return NULL;
    g_hook = callback;
    g_hookRunning = 1;
    if (pthread_create(&g_hookThread, NULL, keyboard_thread, NULL) != 0) {
        g_hookRunning = 0;
        return NULL;
    }
    return (void *)&g_hook;
}

intptr_t CallNextHookEx(void *hook, int nCode, intptr_t wParam, intptr_t lParam)
{
    (void)hook; (void)nCode; (void)wParam; (void)lParam;
    return 0;
}

int UnhookWindowsHookEx(void *hook)
{
    if (hook != (void *)&g_hook || !g_hookRunning)
        return 0;
    g_hookRunning = 0;
    pthread_join(g_hookThread, NULL);
    return 1;
}

void *GetModuleHandle(const char *name)
{
    (void)name;
    return (void *)&g_dpy;
}
