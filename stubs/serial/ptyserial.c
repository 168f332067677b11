/*
 * STAND-IN helper for serial ports: an LD_PRELOAD shim that lets Mono's SerialPort open a
 * pseudo-terminal (the bike stand-in's /dev/ttyUSB0 and /dev/ttyUSB1 are socat ptys). Mono sets
 * and reads the modem lines (TIOCMBIS, TIOCMBIC, TIOCMGET, TIOCMSET), which a pty refuses; on a
 * pty, and only there, those four calls succeed here. Everything else goes to the real ioctl.
 * Build: gcc -shared -fPIC -O2 -o libptyserial.so ptyserial.c -ldl   (scripts/run.sh does this)
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>

/* Unix98 pty slaves have majors 136..143. */
static int is_pty(int fd)
{
    struct stat st;
    return fstat(fd, &st) == 0 && S_ISCHR(st.st_mode) && major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int result;

    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result < 0 && (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMGET || request == TIOCMSET) && is_pty(fd)) {
        if (request == TIOCMGET && arg)
            *(int *)arg = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;
        return 0;
    }
    return result;
}
