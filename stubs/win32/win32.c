/*
 * Stand-in for the Windows calls of DalleRex.CommonLib (user32.dll, gdi32.dll, kernel32.dll and comctl32.dll),
 * so that Win32API, GDI32API, RubberbandRectangle, TrackerRect, PrinterBounds and AnimationCtrl run on Linux under
 * Mono. It serves only the functions that library declares.
 *
 * The kernel32 file, search, overlapped and event calls are handed on to POSIX: files are really created, written,
 * read and found. The GDI, user32 and comctl32 calls are a plain stand-in for one screen and one printer: they keep
 * the objects they hand out (pens, device contexts, menus, libraries) and the state of each device context, and
 * answer as such a screen would (1024x768) and such a printer would (a quarter-inch hard margin at 96 dots an inch),
 * but draw nothing.
 */
#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <fnmatch.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

typedef int BOOL;
#define TRUE 1
#define FALSE 0
#define INVALID_HANDLE ((void *)(intptr_t)-1)
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_INVALID_HANDLE 6
#define ERROR_NO_MORE_FILES 18
#define ERROR_FILE_EXISTS 80
#define WAIT_TIMEOUT 258
#define WAIT_FAILED 0xFFFFFFFFu

enum kind { FILE_HANDLE = 1, FIND_HANDLE, EVENT_HANDLE, PEN_OBJECT, STOCK_OBJECT, DC_OBJECT, MENU_OBJECT, LIBRARY_OBJECT };

typedef struct object {
    enum kind kind;
    int fd;                                       /* file */
    DIR *dir; char folder[1024]; char pattern[256]; /* search */
    int manual, signalled;                        /* event */
    int style, width, color;                      /* pen */
    int items;                                    /* menu */
} object;

/* What each device context has selected, keyed by the handle the caller got from Graphics.GetHdc or CreateDC */
typedef struct dc_state {
    struct dc_state *next;
    void *hdc;
    int rop;
    void *pen, *brush;
} dc_state;

typedef struct window_menu { struct window_menu *next; void *hwnd; object *menu; } window_menu;

static __thread int last_error;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t signalled = PTHREAD_COND_INITIALIZER;
static dc_state *dcs;
static window_menu *menus;
static object stock[20];

static object *new_object(enum kind kind)
{
    object *o = calloc(1, sizeof(object));
    o->kind = kind;
    o->fd = -1;
    return o;
}

static object *as(void *handle, enum kind kind)
{
    object *o = handle;
    if (!o || handle == INVALID_HANDLE || o->kind != kind) {
        last_error = ERROR_INVALID_HANDLE;
        return NULL;
    }
    return o;
}

/* A pointer-sized argument that the caller declares as an int arrives with its upper half unset */
static void *pointer_argument(void *p)
{
    return ((uintptr_t)p & 0xFFFFFFFFu) ? p : NULL;
}

/* ---- kernel32: files ---- */

typedef struct { uintptr_t internal, internal_high; uint32_t offset, offset_high; void *event; } overlapped;

void *CreateFile(const char *name, uint32_t access, int share, void *security, int disposition, int flags, void *tmpl)
{
    int mode = (access & 0x80000000u) && (access & 0x40000000u) ? O_RDWR : (access & 0x40000000u) ? O_WRONLY : O_RDONLY;
    switch (disposition) {
    case 1: mode |= O_CREAT | O_EXCL; break;  /* CREATE_NEW */
    case 2: mode |= O_CREAT | O_TRUNC; break; /* CREATE_ALWAYS */
    case 4: mode |= O_CREAT; break;           /* OPEN_ALWAYS */
    case 5: mode |= O_TRUNC; break;           /* TRUNCATE_EXISTING */
    }
    int fd = open(name, mode, 0644);
    if (fd < 0) {
        last_error = errno == EEXIST ? ERROR_FILE_EXISTS : ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE;
    }
    object *o = new_object(FILE_HANDLE);
    o->fd = fd;
    return o;
}

static void complete(overlapped *ov, int transferred)
{
    ov->internal = 0;
    ov->internal_high = (uintptr_t)transferred;
    object *event = ov->event;
    if (event && event->kind == EVENT_HANDLE) {
        pthread_mutex_lock(&lock);
        event->signalled = 1;
        pthread_cond_broadcast(&signalled);
        pthread_mutex_unlock(&lock);
    }
}

static BOOL transfer(void *handle, void *buffer, int count, int *done, overlapped *ov, int writing)
{
    object *o = as(handle, FILE_HANDLE);
    ov = pointer_argument(ov);
    if (!o)
        return FALSE;
    ssize_t n;
    if (ov) {
        off_t at = ((off_t)ov->offset_high << 32) | ov->offset;
        n = writing ? pwrite(o->fd, buffer, count, at) : pread(o->fd, buffer, count, at);
    } else {
        n = writing ? write(o->fd, buffer, count) : read(o->fd, buffer, count);
    }
    if (n < 0) {
        last_error = ERROR_INVALID_HANDLE;
        return FALSE;
    }
    if (done)
        *done = (int)n;
    if (ov)
        complete(ov, (int)n);
    return TRUE;
}

BOOL WriteFile(void *handle, void *buffer, int count, int *written, overlapped *ov)
{
    return transfer(handle, buffer, count, written, ov, 1);
}

BOOL ReadFile(void *handle, void *buffer, int count, int *read, overlapped *ov)
{
    return transfer(handle, buffer, count, read, ov, 0);
}

BOOL GetOverlappedResult(void *handle, overlapped *ov, int *transferred, BOOL wait)
{
    if (!as(handle, FILE_HANDLE))
        return FALSE;
    *transferred = (int)ov->internal_high;
    return TRUE;
}

BOOL CancelIo(void *handle)
{
    return as(handle, FILE_HANDLE) != NULL;
}

int GetLastError(void)
{
    return last_error;
}

/* ---- kernel32: file search ---- */

typedef struct {
    int32_t attributes;
    uint32_t created_low, created_high, accessed_low, accessed_high, written_low, written_high;
    uint32_t size_high, size_low;
    int32_t reserved0, reserved1;
    char name[260];
    char alternate[14];
} find_data;

static void file_time(time_t t, uint32_t *low, uint32_t *high)
{
    uint64_t ticks = ((uint64_t)t + 11644473600ull) * 10000000ull;
    *low = (uint32_t)ticks;
    *high = (uint32_t)(ticks >> 32);
}

static BOOL next_match(object *o, find_data *data)
{
    struct dirent *e;
    while ((e = readdir(o->dir))) {
        char path[1400];
        struct stat st;
        if (fnmatch(o->pattern, e->d_name, 0) != 0)
            continue;
        snprintf(path, sizeof path, "%s/%s", o->folder, e->d_name);
        if (stat(path, &st) != 0)
            continue;
        memset(data, 0, sizeof *data);
        data->attributes = S_ISDIR(st.st_mode) ? 0x10 : 0x80;
        file_time(st.st_ctime, &data->created_low, &data->created_high);
        file_time(st.st_atime, &data->accessed_low, &data->accessed_high);
        file_time(st.st_mtime, &data->written_low, &data->written_high);
        data->size_high = (uint32_t)((uint64_t)st.st_size >> 32);
        data->size_low = (uint32_t)st.st_size;
        snprintf(data->name, sizeof data->name, "%s", e->d_name);
        return TRUE;
    }
    last_error = ERROR_NO_MORE_FILES;
    return FALSE;
}

void *FindFirstFile(const char *spec, find_data *data)
{
    object *o = new_object(FIND_HANDLE);
    const char *slash = strrchr(spec, '/');
    snprintf(o->folder, sizeof o->folder, "%.*s", slash ? (int)(slash - spec) : 1, slash ? spec : ".");
    snprintf(o->pattern, sizeof o->pattern, "%s", slash ? slash + 1 : spec);
    o->dir = opendir(o->folder);
    if (!o->dir || !next_match(o, data)) {
        if (o->dir)
            closedir(o->dir);
        free(o);
        last_error = ERROR_FILE_NOT_FOUND;
        return INVALID_HANDLE;
    }
    return o;
}

BOOL FindNextFile(void *handle, find_data *data)
{
    object *o = as(handle, FIND_HANDLE);
    return o && next_match(o, data);
}

BOOL FindClose(void *handle)
{
    object *o = as(handle, FIND_HANDLE);
    if (!o)
        return FALSE;
    closedir(o->dir);
    free(o);
    return TRUE;
}

/* ---- kernel32: events ---- */

void *CreateEvent(int32_t security, BOOL manual, BOOL initial, const char *name)
{
    object *o = new_object(EVENT_HANDLE);
    o->manual = manual;
    o->signalled = initial;
    return o;
}

BOOL ResetEvent(void *handle)
{
    object *o = as(handle, EVENT_HANDLE);
    if (!o)
        return FALSE;
    pthread_mutex_lock(&lock);
    o->signalled = 0;
    pthread_mutex_unlock(&lock);
    return TRUE;
}

uint32_t WaitForMultipleObjects(int count, void **handles, BOOL all, uint32_t milliseconds)
{
    struct timeval now;
    gettimeofday(&now, NULL);
    struct timespec until = { now.tv_sec + milliseconds / 1000, (now.tv_usec + (milliseconds % 1000) * 1000L) * 1000L };
    if (until.tv_nsec >= 1000000000L) {
        until.tv_sec++;
        until.tv_nsec -= 1000000000L;
    }
    for (int i = 0; i < count; i++)
        if (!as(handles[i], EVENT_HANDLE))
            return WAIT_FAILED;
    pthread_mutex_lock(&lock);
    for (;;) {
        int ready = 0, first = -1;
        for (int i = 0; i < count; i++) {
            if (((object *)handles[i])->signalled) {
                ready++;
                if (first < 0)
                    first = i;
            }
        }
        if (all ? ready == count : ready > 0) {
            for (int i = 0; i < count; i++) {
                object *o = handles[i];
                if (!o->manual && (all || i == first))
                    o->signalled = 0;
            }
            pthread_mutex_unlock(&lock);
            return (uint32_t)first;
        }
        if (milliseconds != 0xFFFFFFFFu && pthread_cond_timedwait(&signalled, &lock, &until) != 0) {
            pthread_mutex_unlock(&lock);
            return WAIT_TIMEOUT;
        }
        if (milliseconds == 0xFFFFFFFFu)
            pthread_cond_wait(&signalled, &lock);
    }
}

BOOL CloseHandle(void *handle)
{
    object *o = handle;
    if (!o || handle == INVALID_HANDLE || (o->kind != FILE_HANDLE && o->kind != EVENT_HANDLE)) {
        last_error = ERROR_INVALID_HANDLE;
        return FALSE;
    }
    if (o->kind == FILE_HANDLE)
        close(o->fd);
    free(o);
    return TRUE;
}

/* ---- kernel32: libraries ---- */

void *LoadLibraryEx(const char *name, int file, int flags)
{
    return new_object(LIBRARY_OBJECT);
}

BOOL FreeLibrary(void *library)
{
    object *o = as(library, LIBRARY_OBJECT);
    if (!o)
        return FALSE;
    o->kind = 0;
    free(o);
    return TRUE;
}

/* ---- comctl32 ---- */

void InitCommonControls(void)
{
}

BOOL InitCommonControlsEx(void *controls)
{
    return TRUE;
}

/* ---- user32 ---- */

int SendMessage(void *hwnd, int message, int wparam, void *lparam)
{
    return 0;
}

void *GetSystemMenu(void *hwnd, int revert)
{
    pthread_mutex_lock(&lock);
    window_menu *w = menus;
    while (w && w->hwnd != hwnd)
        w = w->next;
    if (!w) {
        w = calloc(1, sizeof *w);
        w->hwnd = hwnd;
        w->menu = new_object(MENU_OBJECT);
        w->menu->items = 7; /* restore, move, size, minimise, maximise, separator, close */
        w->next = menus;
        menus = w;
    } else if (revert) {
        w->menu->items = 7;
    }
    pthread_mutex_unlock(&lock);
    return revert ? NULL : w->menu;
}

BOOL AppendMenu(void *menu, uint32_t flags, uint32_t id, const char *item)
{
    object *o = as(menu, MENU_OBJECT);
    if (o)
        o->items++;
    return o != NULL;
}

BOOL InsertMenu(void *menu, int position, uint32_t flags, uint32_t id, const char *item)
{
    return AppendMenu(menu, flags, id, item);
}

int GetSystemMetrics(int index)
{
    static const int metrics[] = { 1024, 768, 17, 17, 23, 1, 1, 3, 3, 17, 17, 32, 32, 32, 32, 20, 1024, 705, 0, 1, 17, 17,
                                   0, 0, 0, 0, 0, 0, 136, 39, 36, 22, 4, 4, 136, 39, 4, 4, 75, 75 };
    return index >= 0 && index < (int)(sizeof metrics / sizeof metrics[0]) ? metrics[index] : 0;
}

BOOL ClientToScreen(void *hwnd, int *point)
{
    return hwnd != NULL; /* the stand-in screen shows each window's client area at its origin */
}

/* ---- gdi32 ---- */

static dc_state *state_of(void *hdc)
{
    dc_state *s = dcs;
    while (s && s->hdc != hdc)
        s = s->next;
    if (!s) {
        s = calloc(1, sizeof *s);
        s->hdc = hdc;
        s->rop = 13; /* R2_COPYPEN */
        s->pen = &stock[7];   /* BLACK_PEN */
        s->brush = &stock[0]; /* WHITE_BRUSH */
        s->next = dcs;
        dcs = s;
    }
    return s;
}

void *CreateDC(const char *driver, const char *device, const char *output, void *data)
{
    object *o = new_object(DC_OBJECT);
    pthread_mutex_lock(&lock);
    state_of(o);
    pthread_mutex_unlock(&lock);
    return o;
}

BOOL DeleteDC(void *hdc)
{
    object *o = as(hdc, DC_OBJECT);
    if (!o)
        return FALSE;
    pthread_mutex_lock(&lock);
    for (dc_state **s = &dcs; *s; s = &(*s)->next) {
        if ((*s)->hdc == hdc) {
            dc_state *gone = *s;
            *s = gone->next;
            free(gone);
            break;
        }
    }
    pthread_mutex_unlock(&lock);
    free(o);
    return TRUE;
}

int GetDeviceCaps(void *hdc, int index)
{
    switch (index) {
    case 8: return 1024;             /* HORZRES */
    case 10: return 768;             /* VERTRES */
    case 88: case 90: return 96;     /* LOGPIXELSX, LOGPIXELSY */
    case 112: case 113: return 24;   /* PHYSICALOFFSETX, PHYSICALOFFSETY: a quarter inch */
    default: return 0;
    }
}

BOOL BitBlt(void *dest, int x, int y, int width, int height, void *source, int sx, int sy, int rop)
{
    return dest != NULL && source != NULL;
}

int SetROP2(void *hdc, int mode)
{
    pthread_mutex_lock(&lock);
    dc_state *s = state_of(hdc);
    int old = s->rop;
    s->rop = mode;
    pthread_mutex_unlock(&lock);
    return old;
}

void *CreatePen(int style, int width, int color)
{
    object *o = new_object(PEN_OBJECT);
    o->style = style;
    o->width = width;
    o->color = color;
    return o;
}

void *GetStockObject(int index)
{
    if (index < 0 || index >= (int)(sizeof stock / sizeof stock[0]))
        return NULL;
    stock[index].kind = STOCK_OBJECT;
    return &stock[index];
}

void *SelectObject(void *hdc, void *handle)
{
    object *o = handle;
    if (!o)
        return NULL;
    pthread_mutex_lock(&lock);
    dc_state *s = state_of(hdc);
    void *old;
    /* stock objects 0..5 are brushes, 6..8 pens */
    int brush = o->kind == STOCK_OBJECT && (o - stock) <= 5;
    if (brush) {
        old = s->brush;
        s->brush = o;
    } else {
        old = s->pen;
        s->pen = o;
    }
    pthread_mutex_unlock(&lock);
    return old;
}

BOOL DeleteObject(void *handle)
{
    object *o = handle;
    if (!o || o->kind == STOCK_OBJECT)
        return o != NULL;
    if (o->kind != PEN_OBJECT)
        return FALSE;
    free(o);
    return TRUE;
}

BOOL Rectangle(void *hdc, int left, int top, int right, int bottom)
{
    return hdc != NULL;
}
