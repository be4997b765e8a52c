/*
 * A stand-in for a Windows COM port driver's modem-line and serial-info requests, so the program's
 * SerialPort can open a pseudo-terminal under Mono. Loaded with LD_PRELOAD, it wraps ioctl: only
 * where the real call failed with ENOTTY (a pty has no modem lines or UART) it answers TIOCMGET
 * with all lines up, TIOCMSET/TIOCMBIS/TIOCMBIC/TIOCSSERIAL with success, and TIOCGSERIAL with a
 * zeroed serial_struct whose baud_base (24000000) lets Mono set rates above 921600.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <linux/serial.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, ...);
	va_list ap;
	void *arg;
	int ret, saved = errno;

	va_start(ap, request);
	arg = va_arg(ap, void *);
	va_end(ap);

	if (real_ioctl == NULL)
		real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

	ret = real_ioctl(fd, request, arg);
	if (ret != -1 || errno != ENOTTY)
		return ret;

	switch (request) {
	case TIOCMGET:
		*(int *)arg = TIOCM_DTR | TIOCM_RTS | TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
		break;
	case TIOCGSERIAL:
		memset(arg, 0, sizeof(struct serial_struct));
		((struct serial_struct *)arg)->baud_base = 24000000;
		break;
	case TIOCMSET:
	case TIOCMBIS:
	case TIOCMBIC:
	case TIOCSSERIAL:
		break;
	default:
		return ret;
	}
	errno = saved;
	return 0;
}
