/*
 * Stand-in for set_signal of Mono's libMonoPosixHelper, which System.IO.Ports.SerialPort calls to set
 * DTR/RTS when it opens a port. The simulated AMX runs behind a pseudo-terminal (socat), which has no
 * modem lines: Linux answers the ioctl with ENOTTY and Mono 6.8 then fails Open. Like later Mono, this
 * one takes ENOTTY and EINVAL as "a pseudo-terminal" and succeeds. The AMX tests map MonoPosixHelper's
 * set_signal to it (mono_dllmap_insert) before the driver opens the port.
 */
#include <errno.h>
#include <sys/ioctl.h>

/* SerialSignal values of Mono: Dtr = 8, Rts = 16. */
int set_signal(int fd, int signal, int value)
{
    int lines, bit = signal == 8 ? TIOCM_DTR : signal == 16 ? TIOCM_RTS : 0;

    if (ioctl(fd, TIOCMGET, &lines) == -1)
        return errno == ENOTTY || errno == EINVAL ? 1 : -1;
    lines = value ? lines | bit : lines & ~bit;
    return ioctl(fd, TIOCMSET, &lines) == -1 ? -1 : 1;
}
