/* Stand-in for the cable's modem lines: answers the TIOCMGET and TIOCMSET that a pty refuses. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <asm/ioctls.h>

int ioctl (int fd, unsigned long request, void *arg)
{
    int (*real) (int, unsigned long, void *) = dlsym (RTLD_NEXT, "ioctl");
    return request == TIOCMGET || request == TIOCMSET ? 0 : real (fd, request, arg);
}
