/* Stand-in for the device's window calls in coredll that HyperTouch makes, over this machine's X
 * display. A window handle of Mono's is an X window inside the one the window manager manages. The
 * foreground (active) window is the window manager's active one (_NET_ACTIVE_WINDOW), or without a
 * window manager the topmost mapped window. SetForegroundWindow and showing activate a window;
 * hiding and minimizing unmap it (the device shows its Today screen in its place). The device's shell keeps a taskbar, "HHTaskBar":
 * this screen has no room for it, so it is a window of no height at the top. */
#include <X11/Xatom.h>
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

/* A window may be gone by the time it is asked about: while a call runs, X errors are ignored
 * (and then the previous handler, Mono's, is put back). */
static int ignore(Display *d, XErrorEvent *e) { (void)d; (void)e; return 0; }
static int (*previous)(Display *, XErrorEvent *);
static Display *begin(void)
{
    Display *d = display();
    if (d) previous = XSetErrorHandler(ignore);
    return d;
}
static void end(Display *d)
{
    if (!d) return;
    XSync(d, False);
    XSetErrorHandler(previous);
}

static Window parent_of(Display *d, Window w)
{
    Window root, parent, *children;
    unsigned int n;
    if (!XQueryTree(d, w, &root, &parent, &children, &n)) return 0;
    if (children) XFree(children);
    return parent == root ? 0 : parent;
}

/* The window the window manager manages that holds w (it has WM_STATE), else w's top-level one. */
static Window managed(Display *d, Window w)
{
    Atom state = XInternAtom(d, "WM_STATE", False), type;
    Window top = w, up;
    int format;
    unsigned long n, after;
    unsigned char *data;
    for (up = w; up; up = parent_of(d, up)) {
        if (XGetWindowProperty(d, up, state, 0, 0, False, AnyPropertyType, &type, &format, &n, &after, &data) == Success && data) XFree(data);
        if (type != None) return up;
        top = up;
    }
    return top;
}

/* The window that Mono hands out for a managed one: its first child, or itself. */
static Window client(Display *d, Window w)
{
    Window root, parent, *children, c = w;
    unsigned int n;
    if (XQueryTree(d, w, &root, &parent, &children, &n) && children) {
        if (n) c = children[0];
        XFree(children);
    }
    return c;
}

Window GetDesktopWindow(void)
{
    Display *d = display();
    return d ? DefaultRootWindow(d) : 0;
}

static Window active_window(void)
{
    Display *d = display();
    Window root, parent, *children, active = 0;
    Atom type;
    int format;
    unsigned long n, after;
    unsigned char *data = NULL;
    unsigned int count, i;
    XWindowAttributes a;
    if (!d) return 0;
    if (XGetWindowProperty(d, DefaultRootWindow(d), XInternAtom(d, "_NET_ACTIVE_WINDOW", False), 0, 1, False, XA_WINDOW,
                           &type, &format, &n, &after, &data) == Success && data) {
        if (n) active = *(Window *)data;
        XFree(data);
        if (type == XA_WINDOW) return active ? client(d, active) : 0;
    }
    if (!XQueryTree(d, DefaultRootWindow(d), &root, &parent, &children, &count)) return 0;
    for (i = count; i-- > 0 && !active;) {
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
static Window find_window(const uint16_t *className, const uint16_t *windowName)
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

static int window_rect(Window w, RECT *rect)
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

static void activate(Display *d, Window w)
{
    XEvent e;
    memset(&e, 0, sizeof(e));
    e.xclient.type = ClientMessage;
    e.xclient.window = w;
    e.xclient.message_type = XInternAtom(d, "_NET_ACTIVE_WINDOW", False);
    e.xclient.format = 32;
    e.xclient.data.l[0] = 1;
    XMapRaised(d, w);
    XSendEvent(d, DefaultRootWindow(d), False, SubstructureRedirectMask | SubstructureNotifyMask, &e);
    XFlush(d);
}

static int set_foreground(Window w)
{
    Display *d = display();
    if (!d || !w) return 0;
    if (w != DefaultRootWindow(d)) activate(d, managed(d, w));
    return 1;
}

static int show_window(Window w, int command)
{
    Display *d = display();
    Window m;
    if (!d || !w) return 0;
    m = managed(d, w);
    if (command == SW_HIDE || command == SW_MINIMIZE) XUnmapWindow(d, m);
    else activate(d, m);
    XFlush(d);
    return 1;
}

Window GetActiveWindow(void)
{
    Display *d = begin();
    Window w = active_window();
    end(d);
    return w;
}

Window FindWindowW(const uint16_t *className, const uint16_t *windowName)
{
    Display *d = begin();
    Window w = find_window(className, windowName);
    end(d);
    return w;
}

int GetWindowRect(Window w, RECT *rect)
{
    Display *d = begin();
    int done = window_rect(w, rect);
    end(d);
    return done;
}

int SetForegroundWindow(Window w)
{
    Display *d = begin();
    int done = set_foreground(w);
    end(d);
    return done;
}

int ShowWindow(Window w, int command)
{
    Display *d = begin();
    int done = show_window(w, command);
    end(d);
    return done;
}
