/*
 * Stand-in for kernel32's named mutex (Windows's own library), for running Updater under Mono
 * on Linux. Only the two calls that Program.Main makes: CreateMutex and ReleaseMutex.
 * A named mutex is an flock on the file <temp folder>/<name>.lock, so it is shared between
 * processes. Build: gcc -shared -fPIC -o libkernel32.so kernel32.c; load it with LD_PRELOAD.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/file.h>
#include <unistd.h>

#define ERROR_ALREADY_EXISTS 183

/* Returns a handle (the lock file's descriptor), or 0 when the file can't be opened.
   errno is left at ERROR_ALREADY_EXISTS when another process holds the name, else at 0. */
void *CreateMutex(void *attributes, int initialOwner, const char *name)
{
    const char *tmp = getenv("TMPDIR");
    char path[4096];
    snprintf(path, sizeof path, "%s/%s.lock", tmp && *tmp ? tmp : "/tmp", name);
    int fd = open(path, O_RDWR | O_CREAT | O_CLOEXEC, 0666);
    if (fd < 0)
        return 0;
    errno = flock(fd, LOCK_EX | LOCK_NB) != 0 ? ERROR_ALREADY_EXISTS : 0;
    return (void *)(intptr_t)fd;
}

/* Unlocks the name and closes the handle. */
int ReleaseMutex(void *mutex)
{
    int fd = (int)(intptr_t)mutex;
    flock(fd, LOCK_UN);
    return close(fd) == 0;
}
