/*
 * Stand-in for a serial line's modem lines (LD_PRELOAD library). A pty, which stands in for the
 * serial device here, refuses the modem-line ioctls with ENOTTY; Mono's SerialPort sets DTR and
 * RTS through them when it opens a port. Where the device refuses them, this answers them from
 * lines it keeps itself, so the port opens, writes and closes as it would on a real line.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int lines;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    int *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, int *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY)
    {
        switch (request)
        {
        case TIOCMGET: *arg = lines; return 0;
        case TIOCMSET: lines = *arg; return 0;
        case TIOCMBIS: lines |= *arg; return 0;
        case TIOCMBIC: lines &= ~*arg; return 0;
        }
    }

    return result;
}
