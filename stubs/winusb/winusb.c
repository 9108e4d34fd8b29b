/*
 * Stand-in for the loggers on USB and for the parts of winusb.dll, kernel32.dll and setupapi.dll that
 * Valmebex.Communications.WinUSB calls, so that the USB layer runs on Linux under Mono.
 *
 * The loggers are the sub-folders of the folder named by VALMEBEX_USB_LOGGERS. A sub-folder with an
 * "info" file is a logger plugged in; removing it pulls the logger out. The info file holds
 * "Name=Value" lines (SerialNumber, SiteName, ApplicationVersion, BootLoaderVersion, HasModem,
 * LoggerMaxChannels) that the INFO command reports; "store" is the logger's file store; "clock" holds
 * the date and time last set; "application.hex" is a copy of the app.hex the logger took at its last
 * restart.
 *
 * Each logger is a full-speed device with bulk IN pipe 0x81 and bulk OUT pipe 0x01 of 64 bytes. A
 * write of one 0 byte asks for the prompt; a line ending in CR is a command "#NAME store [args]",
 * answered with the line, the reply lines and "OK" or "ERR reason", in reads of 64 bytes at most, then
 * the prompt "\r\n> \0" in a read of its own. A read with nothing to give waits briefly and returns
 * nothing, as a pipe time-out does.
 */
#include <dirent.h>
#include <errno.h>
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
#define PACKET 64
#define ERROR_NO_MORE_ITEMS 259
#define ERROR_SEM_TIMEOUT 121
#define ERROR_DEVICE_NOT_CONNECTED 1167

/* The device interface, VID and PID that the loggers show: placeholders, the same as DeltaProperties' defaults */
static const uint8_t LOGGER_GUID[16] = {0x10, 0x5f, 0x3b, 0x8a, 0x00, 0x00, 0x00, 0x40,
                                        0x80, 0x00, 0x00, 0x00, 0x00, 0x00, 0xd1, 0x7a};
static const char *LOGGER_GUID_TEXT = "{8a3b5f10-0000-4000-8000-00000000d17a}";
static const char *LOGGER_IDS = "vid_ffff&pid_0001";

static __thread uint32_t last_error;

typedef struct packet { struct packet *next; size_t length; char data[PACKET]; } packet;

typedef struct logger {
    struct logger *next;
    char folder[1100];
    int generation;          /* bumped by each restart: older handles are gone */
    double offline_until;    /* off USB until then, while restarting */
    int restart_pending;     /* restart once the prompt after RESTART has been read */
    double restart_at;       /* then, a moment later, it restarts */
    packet *head, *tail;     /* reads waiting for the host */
    char line[512];
    size_t line_length;
    FILE *writing;           /* open while a FileWrite takes the raw bytes that follow */
    int write_ended;
    char write_line[512];
} logger;

typedef struct { logger *device; int generation; int closed; } session;

typedef struct { int count; char names[64][256]; } device_set;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static logger *loggers;

static double now(void)
{
    struct timeval tv;
    gettimeofday(&tv, NULL);
    return tv.tv_sec + tv.tv_usec / 1e6;
}

static void path_in(char *out, size_t size, const char *folder, const char *name)
{
    snprintf(out, size, "%s/%s", folder, name);
}

static int exists(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0;
}

static logger *find_logger(const char *folder, int create)
{
    for (logger *l = loggers; l; l = l->next)
        if (strcmp(l->folder, folder) == 0)
            return l;
    if (!create)
        return NULL;
    logger *l = calloc(1, sizeof(logger));
    snprintf(l->folder, sizeof l->folder, "%s", folder);
    l->next = loggers;
    loggers = l;
    return l;
}

static void restart(logger *l);

/* A logger is on USB while its folder holds an info file and it is not restarting */
static int plugged_in(const char *folder)
{
    char info[1100];
    path_in(info, sizeof info, folder, "info");
    if (!exists(info))
        return 0;
    logger *l = find_logger(folder, 0);
    if (l && l->restart_at > 0 && now() >= l->restart_at)
        restart(l);
    return !l || now() >= l->offline_until;
}

static int connected(session *s)
{
    return s && !s->closed && s->generation == s->device->generation && plugged_in(s->device->folder);
}

static void clear_queue(logger *l)
{
    while (l->head) {
        packet *p = l->head;
        l->head = p->next;
        free(p);
    }
    l->tail = NULL;
}

static void queue_read(logger *l, const char *data, size_t length)
{
    while (length > 0) {
        packet *p = calloc(1, sizeof(packet));
        p->length = length < PACKET ? length : PACKET;
        memcpy(p->data, data, p->length);
        if (l->tail) l->tail->next = p; else l->head = p;
        l->tail = p;
        data += p->length;
        length -= p->length;
    }
}

static void queue_prompt(logger *l)
{
    queue_read(l, "\r\n> \0", 5);
}

/* The answer to a command line: the line, the reply lines, the status, then the prompt */
static void answer(logger *l, const char *line, const char *reply, const char *status)
{
    size_t size = strlen(line) + strlen(reply) + strlen(status) + 8;
    char *text = malloc(size);
    snprintf(text, size, "%s\r\n%s%s\r\n", line, reply, status);
    queue_read(l, text, strlen(text));
    free(text);
    queue_prompt(l);
}

static void append(char **text, size_t *size, const char *more)
{
    size_t used = strlen(*text), extra = strlen(more);
    if (used + extra + 1 > *size) {
        *size = (used + extra + 1) * 2;
        *text = realloc(*text, *size);
    }
    memcpy(*text + used, more, extra + 1);
}

static int copy_file(const char *from, const char *to)
{
    FILE *in = fopen(from, "rb");
    if (!in)
        return 0;
    FILE *out = fopen(to, "wb");
    char buffer[4096];
    size_t n;
    while (out && (n = fread(buffer, 1, sizeof buffer, in)) > 0)
        fwrite(buffer, 1, n, out);
    fclose(in);
    if (out)
        fclose(out);
    return out != NULL;
}

static void run_command(logger *l, const char *line)
{
    char copy[512], store[1100], file[1400];
    snprintf(copy, sizeof copy, "%s", line);
    char *name = strtok(copy, " ");
    char *area = name ? strtok(NULL, " ") : NULL;
    char *first = area ? strtok(NULL, " ") : NULL;
    char *second = first ? strtok(NULL, " ") : NULL;
    path_in(store, sizeof store, l->folder, "store");
    if (name && name[0] == '#')
        name++;
    if (!name) {
        answer(l, line, "", "ERR empty command");
    } else if (strcmp(name, "INFO") == 0) {
        char info[1100], text[512];
        path_in(info, sizeof info, l->folder, "info");
        FILE *f = fopen(info, "r");
        size_t size = 256;
        char *reply = calloc(1, size);
        while (f && fgets(text, sizeof text, f)) {
            text[strcspn(text, "\r\n")] = 0;
            if (text[0]) {
                append(&reply, &size, text);
                append(&reply, &size, "\r\n");
            }
        }
        if (f)
            fclose(f);
        answer(l, line, reply, f ? "OK" : "ERR no information");
        free(reply);
    } else if (strcmp(name, "FLIST") == 0) {
        DIR *dir = opendir(store);
        size_t size = 256;
        char *reply = calloc(1, size), entry[1700];
        struct dirent *e;
        while (dir && (e = readdir(dir))) {
            struct stat st;
            path_in(file, sizeof file, store, e->d_name);
            if (stat(file, &st) == 0 && S_ISREG(st.st_mode)) {
                snprintf(entry, sizeof entry, "%s,%lld\r\n", e->d_name, (long long)st.st_size);
                append(&reply, &size, entry);
            }
        }
        if (dir)
            closedir(dir);
        answer(l, line, reply, dir ? "OK" : "ERR no store");
        free(reply);
    } else if (strcmp(name, "FDEL") == 0 && first) {
        path_in(file, sizeof file, store, first);
        answer(l, line, "", unlink(file) == 0 ? "OK" : "ERR file not found");
    } else if (strcmp(name, "FWRITE") == 0 && first) {
        path_in(file, sizeof file, store, first);
        l->writing = fopen(file, "wb");
        if (!l->writing) {
            answer(l, line, "", "ERR cannot write");
            return;
        }
        l->write_ended = 0;
        snprintf(l->write_line, sizeof l->write_line, "%s", line);
    } else if (strcmp(name, "DT") == 0 && first && second) {
        char clock[1100];
        path_in(clock, sizeof clock, l->folder, "clock");
        FILE *f = fopen(clock, "w");
        if (f) {
            fprintf(f, "%s %s\n", first, second);
            fclose(f);
        }
        answer(l, line, "", f ? "OK" : "ERR clock not set");
    } else if (strcmp(name, "RESTART") == 0) {
        l->restart_pending = 1;
        answer(l, line, "!RESTARTING\r\n", "OK");
    } else {
        answer(l, line, "", "ERR unknown command");
    }
}

/* Off USB for about a second; back with app.hex as its application */
static void restart(logger *l)
{
    char app[1400], taken[1100], store[1100];
    path_in(store, sizeof store, l->folder, "store");
    path_in(app, sizeof app, store, "app.hex");
    path_in(taken, sizeof taken, l->folder, "application.hex");
    copy_file(app, taken);
    l->restart_pending = 0;
    l->restart_at = 0;
    l->generation++;
    l->offline_until = now() + 1.0;
    l->line_length = 0;
    clear_queue(l);
}

static void take_bytes(logger *l, const uint8_t *data, size_t length)
{
    if (length == 1 && data[0] == 0) {
        if (l->writing) {
            fclose(l->writing);
            l->writing = NULL;
            answer(l, l->write_line, "", "OK");
        } else {
            queue_prompt(l);
        }
        return;
    }
    for (size_t i = 0; i < length; i++) {
        uint8_t b = data[i];
        if (l->writing) {
            if (b == 0)
                l->write_ended = 1;
            else if (!l->write_ended)
                fputc(b, l->writing);
        } else if (b == '\r') {
            l->line[l->line_length] = 0;
            l->line_length = 0;
            run_command(l, l->line);
        } else if (b != 0 && b != '\n' && l->line_length < sizeof l->line - 1) {
            l->line[l->line_length++] = (char)b;
        }
    }
}

/* kernel32.dll */

void SetLastError(uint32_t code) { last_error = code; }

uint32_t GetLastError(void) { return last_error; }

void *CreateFileA(const char *path, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                  uint32_t flags, void *tmpl)
{
    const char *root = getenv("VALMEBEX_USB_LOGGERS");
    char name[256] = "", folder[1100];
    const char *start = strstr(path ? path : "", LOGGER_IDS);
    if (!root || !start || sscanf(start + strlen(LOGGER_IDS), "#%255[^#]", name) != 1) {
        last_error = 2;
        return INVALID_HANDLE;
    }
    path_in(folder, sizeof folder, root, name);
    pthread_mutex_lock(&lock);
    session *s = NULL;
    if (plugged_in(folder)) {
        s = calloc(1, sizeof(session));
        s->device = find_logger(folder, 1);
        s->generation = s->device->generation;
    }
    pthread_mutex_unlock(&lock);
    if (!s)
        last_error = 2;
    return s ? (void *)s : INVALID_HANDLE;
}

/* Handles are marked closed, not freed, so that a read still running on another thread stays safe */
BOOL CloseHandle(session *handle)
{
    if (!handle || (void *)handle == INVALID_HANDLE)
        return FALSE;
    handle->closed = 1;
    return TRUE;
}

/* setupapi.dll */

void *SetupDiGetClassDevsA(const uint8_t *guid, const char *enumerator, void *parent, uint32_t flags)
{
    device_set *set = calloc(1, sizeof(device_set));
    const char *root = getenv("VALMEBEX_USB_LOGGERS");
    DIR *dir = root && memcmp(guid, LOGGER_GUID, 16) == 0 ? opendir(root) : NULL;
    struct dirent *e;
    pthread_mutex_lock(&lock);
    while (dir && (e = readdir(dir)) && set->count < 64) {
        char folder[1100];
        if (e->d_name[0] == '.')
            continue;
        path_in(folder, sizeof folder, root, e->d_name);
        if (plugged_in(folder))
            snprintf(set->names[set->count++], 256, "%s", e->d_name);
    }
    pthread_mutex_unlock(&lock);
    if (dir)
        closedir(dir);
    return set;
}

typedef struct { uint32_t size; uint8_t guid[16]; uint32_t flags; uintptr_t reserved; } interface_data;

BOOL SetupDiEnumDeviceInterfaces(device_set *set, void *info, const uint8_t *guid, uint32_t index, interface_data *data)
{
    if ((int)index >= set->count) {
        last_error = ERROR_NO_MORE_ITEMS;
        return FALSE;
    }
    memcpy(data->guid, guid, 16);
    data->flags = 1;
    data->reserved = index;
    return TRUE;
}

BOOL SetupDiGetDeviceInterfaceDetailA(device_set *set, interface_data *data, uint8_t *detail, uint32_t size,
                                      uint32_t *required, void *info)
{
    char path[512];
    snprintf(path, sizeof path, "\\\\?\\usb#%s#%s#%s", LOGGER_IDS, set->names[data->reserved], LOGGER_GUID_TEXT);
    uint32_t needed = 4 + (uint32_t)strlen(path) + 1;
    if (required)
        *required = needed < 8 ? 8 : needed;
    if (!detail || size < needed) {
        last_error = 122;
        return FALSE;
    }
    memcpy(detail + 4, path, strlen(path) + 1);
    return TRUE;
}

BOOL SetupDiDestroyDeviceInfoList(device_set *set)
{
    free(set);
    return TRUE;
}

/* winusb.dll */

BOOL WinUsb_Initialize(session *file, session **handle)
{
    if (!file || (void *)file == INVALID_HANDLE)
        return FALSE;
    session *s = malloc(sizeof(session));
    *s = *file;
    *handle = s;
    return TRUE;
}

BOOL WinUsb_Free(session *handle)
{
    return CloseHandle(handle);
}

BOOL WinUsb_QueryDeviceInformation(session *s, uint32_t type, uint32_t *length, uint8_t *buffer)
{
    pthread_mutex_lock(&lock);
    int ok = type == 1 && connected(s);
    pthread_mutex_unlock(&lock);
    if (!ok) {
        last_error = ERROR_DEVICE_NOT_CONNECTED;
        return FALSE;
    }
    *buffer = 2; /* full speed */
    *length = 1;
    return TRUE;
}

BOOL WinUsb_QueryInterfaceSettings(session *s, uint8_t alternate, uint8_t *descriptor)
{
    uint8_t d[9] = {9, 4, 0, 0, 2, 0xff, 0, 0, 0};
    memcpy(descriptor, d, sizeof d);
    return TRUE;
}

typedef struct { int32_t type; uint8_t id; uint16_t max_packet; uint8_t interval; } pipe_information;

BOOL WinUsb_QueryPipe(session *s, uint8_t alternate, uint8_t index, pipe_information *pipe)
{
    if (index > 1)
        return FALSE;
    pipe->type = 2; /* bulk */
    pipe->id = index == 0 ? 0x81 : 0x01;
    pipe->max_packet = PACKET;
    pipe->interval = 0;
    return TRUE;
}

BOOL WinUsb_WritePipe(session *s, uint8_t pipe, const uint8_t *buffer, uint32_t length, uint32_t *transferred, void *overlapped)
{
    pthread_mutex_lock(&lock);
    int ok = pipe == 0x01 && connected(s);
    if (ok)
        take_bytes(s->device, buffer, length);
    pthread_mutex_unlock(&lock);
    *transferred = ok ? length : 0;
    if (!ok)
        last_error = ERROR_DEVICE_NOT_CONNECTED;
    return ok;
}

BOOL WinUsb_ReadPipe(session *s, uint8_t pipe, uint8_t *buffer, uint32_t length, uint32_t *transferred, void *overlapped)
{
    *transferred = 0;
    pthread_mutex_lock(&lock);
    if (pipe != 0x81 || !connected(s)) {
        pthread_mutex_unlock(&lock);
        last_error = ERROR_DEVICE_NOT_CONNECTED;
        return FALSE;
    }
    logger *l = s->device;
    packet *p = l->head;
    if (p && p->length <= length) {
        l->head = p->next;
        if (!l->head)
            l->tail = NULL;
        memcpy(buffer, p->data, p->length);
        *transferred = (uint32_t)p->length;
        if (l->restart_pending && !l->head) {
            l->restart_pending = 0;
            l->restart_at = now() + 0.2;
        }
        free(p);
    }
    pthread_mutex_unlock(&lock);
    if (*transferred == 0) {
        usleep(10000);
        last_error = ERROR_SEM_TIMEOUT;
        return FALSE;
    }
    return TRUE;
}

BOOL WinUsb_ResetPipe(session *s, uint8_t pipe) { return TRUE; }

BOOL WinUsb_FlushPipe(session *s, uint8_t pipe) { return TRUE; }

BOOL WinUsb_AbortPipe(session *s, uint8_t pipe) { return TRUE; }
