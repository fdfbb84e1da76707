/* Stand-in for kernel32.dll under Mono on Linux: only the two calls of Common.VerifyFileIsOpen,
   _lopen (as with OF_READWRITE | OF_SHARE_DENY_NONE) and CloseHandle. */
#include <dirent.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/stat.h>
#include <unistd.h>

/* Whether any process holds the file open: an entry of /proc/PID/fd on the same device and inode. */
static int held_open(const struct stat *file)
{
    DIR *procs = opendir("/proc");
    struct dirent *proc, *fd;
    char path[600];
    struct stat st;
    int found = 0;
    if (!procs)
        return 0;
    while (!found && (proc = readdir(procs)))
    {
        snprintf(path, sizeof path, "/proc/%s/fd", proc->d_name);
        DIR *fds = opendir(path);
        if (!fds)
            continue;
        while (!found && (fd = readdir(fds)))
        {
            snprintf(path, sizeof path, "/proc/%s/fd/%s", proc->d_name, fd->d_name);
            found = stat(path, &st) == 0 && st.st_dev == file->st_dev && st.st_ino == file->st_ino;
        }
        closedir(fds);
    }
    closedir(procs);
    return found;
}

/* Returns -1 (HFILE_ERROR) while the file is held open or cannot be opened for reading and writing. */
intptr_t _lopen(const char *path, int mode)
{
    struct stat file;
    if (stat(path, &file) != 0 || held_open(&file))
        return -1;
    return open(path, O_RDWR);
}

int CloseHandle(intptr_t handle)
{
    return close((int)handle) == 0;
}
