/*
 * Stand-in for Windows handing a klc: link to the program registered for it; built into
 * libklcopen.so and loaded with LD_PRELOAD. Process.Start("klc://...") makes Mono look for a
 * program named <cwd>/klc://...: this library says that program is there and, when Mono runs it,
 * runs $KLC_HANDLER with the link instead.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

static const char *link_in(const char *path)
{
    return path ? strstr(path, "klc:/") : NULL;
}

int access(const char *path, int mode)
{
    static int (*real_access)(const char *, int);
    if (link_in(path))
        return 0;
    if (!real_access)
        real_access = (int (*)(const char *, int))dlsym(RTLD_NEXT, "access");
    return real_access(path, mode);
}

/* The link stands for a program: a regular file that may be run. */
int stat(const char *path, struct stat *st)
{
    static int (*real_stat)(const char *, struct stat *);
    if (link_in(path))
    {
        memset(st, 0, sizeof *st);
        st->st_mode = S_IFREG | 0755;
        return 0;
    }
    if (!real_stat)
        real_stat = (int (*)(const char *, struct stat *))dlsym(RTLD_NEXT, "stat");
    return real_stat(path, st);
}

int execve(const char *path, char *const argv[], char *const envp[])
{
    static int (*real_execve)(const char *, char *const[], char *const[]);
    const char *link = link_in(path);
    const char *handler = getenv("KLC_HANDLER");
    if (!real_execve)
        real_execve = (int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve");
    if (link && handler)
    {
        char *args[] = {(char *)handler, (char *)link, NULL};
        return real_execve(handler, args, envp);
    }
    return real_execve(path, argv, envp);
}
