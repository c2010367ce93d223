/* Stand-in for the payment terminal's native driver library pbx_term ("pbx_term.dll"), with the entry
 * points that PbxTermDotNet's PbxTerm calls: pbx_freopen_console, pbx_enumerate, pbx_open,
 * pbx_sendData, pbx_receiveData, pbx_close.
 * A terminal here is a Unix socket in the folder $PBX_TERM_DIR (default /tmp/pbx_term), named by the
 * terminal's serial number; whoever listens on it plays the terminal and gets the bytes the library sends. */
#include <dirent.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <time.h>
#include <unistd.h>

#define NAME_LEN 16     /* one slot of the enumerate buffer */
#define MAX_DEVICES 127

typedef struct { int fd; } pbx_handle;

static const char *device_dir(void)
{
    const char *dir = getenv("PBX_TERM_DIR");
    return dir != NULL && *dir != 0 ? dir : "/tmp/pbx_term";
}

static long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000L + ts.tv_nsec / 1000000L;
}

/* The driver's debug output goes to the process's stdout, which here is already the console:
 * nothing to reopen, the result says whether stdout is there. */
int pbx_freopen_console(void)
{
    return fflush(stdout) == 0;
}

/* Writes the serial number of every terminal, zero-padded, into a 16-byte slot each; returns the count. */
int pbx_enumerate(char *output)
{
    DIR *dir = opendir(device_dir());
    struct dirent *entry;
    int count = 0;
    if (dir == NULL)
        return 0;
    while (count < MAX_DEVICES && (entry = readdir(dir)) != NULL) {
        if (entry->d_type != DT_SOCK || strlen(entry->d_name) > NAME_LEN)
            continue;
        strncpy(output + count * NAME_LEN, entry->d_name, NAME_LEN);
        count++;
    }
    closedir(dir);
    return count;
}

/* NULL when no terminal of that serial number answers. */
void *pbx_open(const char *name)
{
    struct sockaddr_un addr = { .sun_family = AF_UNIX };
    pbx_handle *handle;
    int fd;
    if (name == NULL || snprintf(addr.sun_path, sizeof addr.sun_path, "%s/%s", device_dir(), name) >= (int)sizeof addr.sun_path)
        return NULL;
    fd = socket(AF_UNIX, SOCK_STREAM, 0);
    if (fd < 0)
        return NULL;
    if (connect(fd, (struct sockaddr *)&addr, sizeof addr) != 0) {
        close(fd);
        return NULL;
    }
    handle = malloc(sizeof *handle);
    handle->fd = fd;
    return handle;
}

void pbx_close(void *handle)
{
    close(((pbx_handle *)handle)->fd);
    free(handle);
}

/* Waits up to timeout ms for the socket; 1 ready, 0 timed out, -1 error. */
static int wait_for(int fd, short events, long deadline)
{
    struct pollfd p = { .fd = fd, .events = events };
    long left = deadline - now_ms();
    int rc = poll(&p, 1, left > 0 ? (int)left : 0);
    if (rc > 0 && (p.revents & (POLLERR | POLLNVAL)) != 0)
        return -1;
    return rc;
}

/* Bytes sent within the timeout, or -1 when the terminal is gone. */
int pbx_sendData(void *handle, const unsigned char *buffer, int len, int timeout)
{
    int fd = ((pbx_handle *)handle)->fd;
    long deadline = now_ms() + timeout;
    int done = 0;
    while (done < len) {
        int ready = wait_for(fd, POLLOUT, deadline);
        ssize_t n;
        if (ready <= 0)
            return ready < 0 ? -1 : done;
        n = send(fd, buffer + done, len - done, MSG_NOSIGNAL);
        if (n < 0)
            return -1;
        done += n;
    }
    return done;
}

/* Reads until len bytes are there or the timeout ends; the count read, 0 on a timeout with no data,
 * -1 when the terminal is gone. */
int pbx_receiveData(void *handle, unsigned char *buffer, int len, int timeout)
{
    int fd = ((pbx_handle *)handle)->fd;
    long deadline = now_ms() + timeout;
    int done = 0;
    while (done < len) {
        int ready = wait_for(fd, POLLIN, deadline);
        ssize_t n;
        if (ready == 0)
            break;
        n = ready < 0 ? -1 : recv(fd, buffer + done, len - done, 0);
        if (n <= 0)
            return done > 0 ? done : -1;
        done += n;
    }
    return done;
}
