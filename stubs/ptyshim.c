/* 替身垫片：Mono的SerialPort.Open用TIOCMGET/TIOCMSET设DTR/RTS，伪终端以ENOTTY拒绝；
 * 此处当作没有调制解调器线的串口（TIOCMGET得0）并返回成功。由LD_PRELOAD载入。 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long req, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    void *arg;
    int ret;

    va_start(ap, req);
    arg = va_arg(ap, void *);
    va_end(ap);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    ret = real_ioctl(fd, req, arg);
    if (ret < 0 && errno == ENOTTY && (req == TIOCMGET || req == TIOCMSET))
    {
        if (req == TIOCMGET)
            *(int *)arg = 0;
        return 0;
    }
    return ret;
}
