/* Stand-in for the modem lines (DTR, RTS, ...) that a pseudo-terminal lacks, so a serial port
 * library that sets them can open a pty as if it were the board's USB serial link.
 * Built as a library for LD_PRELOAD: where the real ioctl fails with ENOTTY for TIOCMGET,
 * TIOCMSET, TIOCMBIS or TIOCMBIC, the line bits are kept here and the call succeeds; every other
 * call passes through unchanged. */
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
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY && arg)
    {
        int *bits = arg;
        switch (request)
        {
        case TIOCMGET: *bits = lines; return 0;
        case TIOCMSET: lines = *bits; return 0;
        case TIOCMBIS: lines |= *bits; return 0;
        case TIOCMBIC: lines &= ~*bits; return 0;
        }
    }
    return result;
}
