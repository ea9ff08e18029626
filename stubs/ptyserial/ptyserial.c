/*
 * STAND-IN for the modem-control lines of a serial port. A pseudo-terminal (made by socat) has no
 * DTR/RTS lines, and Linux answers their ioctl with ENOTTY, which Mono's SerialPort takes as a
 * failure when it opens the port. Loaded with LD_PRELOAD, this library lets those calls succeed
 * on a pseudo-terminal, with no line set, so the product's COM-port code and the device stand-in
 * can talk over a pseudo-terminal pair.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, void *);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC))
    {
        if (request == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
