/*
 * Stand-in for Mono's set_signal (libMonoPosixHelper), as Mono 6.8's System.IO.Ports.SerialPort calls
 * it when it opens a port: it sets DTR/RTS, and on a pseudo-terminal, which has no modem lines, the
 * ioctl fails with ENOTTY (Linux 5.13 and later) and Open throws. Later Mono accepts EINVAL and
 * ENOTTY there as a pseudo-terminal; so does this one. Every other MonoPosixHelper function comes
 * from the real library, which this one links. The tests map MonoPosixHelper's set_signal
 * to it (mono_dllmap_insert) before opening a simulated device's pseudo-terminal (Mettler, AMX).
 */
#include <errno.h>
#include <sys/ioctl.h>

enum { SIGNAL_CD = 1, SIGNAL_CTS = 2, SIGNAL_DSR = 4, SIGNAL_DTR = 8, SIGNAL_RTS = 16 };

int set_signal(int fd, int signal, int value)
{
    int signals, bit = signal == SIGNAL_DTR ? TIOCM_DTR : signal == SIGNAL_RTS ? TIOCM_RTS : 0;

    if (ioctl(fd, TIOCMGET, &signals) == -1)
        return errno == EINVAL || errno == ENOTTY ? 1 : -1;
    signals = value ? signals | bit : signals & ~bit;
    return ioctl(fd, TIOCMSET, &signals) == -1 ? -1 : 1;
}
