/* Stand-in for a serial port driver's modem lines on a pty (Mono 6.8 cannot open a pty as a
 * serial port: setting RTS gives "Inappropriate ioctl for device"). Loaded with LD_PRELOAD, it
 * keeps the modem-line bits of each pty descriptor, as a port's driver would, and answers
 * TIOCMGET, TIOCMSET, TIOCMBIS and TIOCMBIC from them; every other call goes through. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modem_lines[4096];

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list args;
    va_start(args, request);
    void *argument = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    int result = real_ioctl(fd, request, argument);
    if (result == 0 || errno != ENOTTY || !isatty(fd) || fd < 0 || fd >= 4096)
        return result;
    int *bits = argument;
    switch (request)
    {
    case TIOCMGET: *bits = modem_lines[fd]; return 0;
    case TIOCMSET: modem_lines[fd] = *bits; return 0;
    case TIOCMBIS: modem_lines[fd] |= *bits; return 0;
    case TIOCMBIC: modem_lines[fd] &= ~*bits; return 0;
    }
    return result;
}
