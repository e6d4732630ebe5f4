/* Stand-in for the device's window calls in coredll that HyperTouch makes, over this machine's X
 * display (a window handle of Mono's is an X window inside its top-level frame). The foreground
 * window is the topmost mapped top-level window; SetForegroundWindow and showing raise one,
 * minimizing lowers it below the others and hiding unmaps it. The device's shell keeps a taskbar,
 * "HHTaskBar": this screen has no room for it, so it is a window of no height at the top. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <stdint.h>
#include <string.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

#define TASKBAR ((Window)-2)
#define SW_HIDE 0
#define SW_MINIMIZE 6

static Display *display(void)
{
    static Display *d;
    if (!d) d = XOpenDisplay(NULL);
    return d;
}

/* The top-level window (a child of the root) that holds w, or 0. */
static Window top_level(Display *d, Window w)
{
    Window root, parent, *children;
    unsigned int n;
    while (w) {
        if (!XQueryTree(d, w, &root, &parent, &children, &n)) return 0;
        if (children) XFree(children);
        if (parent == root) return w;
        w = parent;
    }
    return 0;
}

/* The window that Mono hands out for a top-level one: its first child, or itself. */
static Window client(Display *d, Window top)
{
    Window root, parent, *children, w = top;
    unsigned int n;
    if (XQueryTree(d, top, &root, &parent, &children, &n) && children) {
        if (n) w = children[0];
        XFree(children);
    }
    return w;
}

Window GetDesktopWindow(void)
{
    Display *d = display();
    return d ? DefaultRootWindow(d) : 0;
}

Window GetActiveWindow(void)
{
    Display *d = display();
    Window root, parent, *children, active = 0;
    unsigned int n, i;
    XWindowAttributes a;
    if (!d || !XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &n)) return 0;
    for (i = n; i-- > 0 && !active;) {
        if (XGetWindowAttributes(d, children[i], &a) && a.map_state == IsViewable && a.class == InputOutput)
            active = client(d, children[i]);
    }
    if (children) XFree(children);
    return active;
}

static int equals(const uint16_t *wide, const char *text)
{
    while (*wide && *text && *wide == (unsigned char)*text) { wide++; text++; }
    return *wide == 0 && *text == 0;
}

/* By class "HHTaskBar", or by a top-level window's title (ASCII titles). */
Window FindWindowW(const uint16_t *className, const uint16_t *windowName)
{
    Display *d = display();
    Window root, parent, *children, found = 0;
    unsigned int n, i;
    char *title;
    if (className && equals(className, "HHTaskBar")) return TASKBAR;
    if (!d || !windowName || !XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &n)) return 0;
    for (i = 0; i < n && !found; i++) {
        if (XFetchName(d, children[i], &title) && title) {
            if (equals(windowName, title)) found = client(d, children[i]);
            XFree(title);
        }
    }
    if (children) XFree(children);
    return found;
}

int GetWindowRect(Window w, RECT *rect)
{
    Display *d = display();
    XWindowAttributes a;
    Window child;
    int x, y;
    if (w == TASKBAR) {
        rect->left = rect->top = rect->bottom = 0;
        rect->right = d ? DisplayWidth(d, DefaultScreen(d)) : 0;
        return 1;
    }
    if (!d || !w || !XGetWindowAttributes(d, w, &a)) return 0;
    XTranslateCoordinates(d, w, DefaultRootWindow(d), 0, 0, &x, &y, &child);
    rect->left = x;
    rect->top = y;
    rect->right = x + a.width;
    rect->bottom = y + a.height;
    return 1;
}

int SetForegroundWindow(Window w)
{
    Display *d = display();
    Window top;
    if (!d) return 0;
    if (w == DefaultRootWindow(d)) return 1;
    if (!(top = top_level(d, w))) return 0;
    XMapRaised(d, top);
    XFlush(d);
    return 1;
}

int ShowWindow(Window w, int command)
{
    Display *d = display();
    Window top;
    if (!d || !(top = top_level(d, w))) return 0;
    if (command == SW_HIDE) XUnmapWindow(d, top);
    else if (command == SW_MINIMIZE) XLowerWindow(d, top);
    else XMapRaised(d, top);
    XFlush(d);
    return 1;
}
