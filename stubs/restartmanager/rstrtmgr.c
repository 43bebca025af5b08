/*
 * Stand-in for the Windows Restart Manager (rstrtmgr.dll) on Linux, for Spawner4Vista under Mono.
 * Built into librstrtmgr.so next to Spawner4Vista.exe. A session records each registered app's
 * pid, command line (/proc/<pid>/cmdline) and folder (/proc/<pid>/cwd); RmShutdown kills them and
 * RmRestart starts them again, detached, with the same command line in the same folder.
 * RmStartSession writes a random session key.
 * Strings arrive as UTF-8 (CharSet.Auto under Mono); files and services are ignored.
 */
#include <fcntl.h>
#include <limits.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>
#include <unistd.h>

typedef struct
{
    unsigned int dwLowDateTime;
    unsigned int dwHighDateTime;
} FILETIME;

typedef struct
{
    int dwProcessId;
    FILETIME ProcessStartTime;
} RM_UNIQUE_PROCESS;

typedef void (*RM_WRITE_STATUS_CALLBACK)(unsigned int nPercentComplete);

typedef struct
{
    int pid;
    char **argv;
    char cwd[PATH_MAX];
} app;

typedef struct
{
    int count;
    app *apps;
} session;

/* Writes a new random key of 32 hex digits (and a NUL) into strSessionKey. */
int RmStartSession(session **pSessionHandle, int dwSessionFlags, char *strSessionKey)
{
    unsigned char bytes[16];
    int fd = open("/dev/urandom", O_RDONLY);
    if (fd < 0)
        return 1;
    ssize_t len = read(fd, bytes, sizeof(bytes));
    close(fd);
    if (len != sizeof(bytes))
        return 1;
    for (int i = 0; i < 16; i++)
        sprintf(strSessionKey + 2 * i, "%02x", bytes[i]);
    *pSessionHandle = calloc(1, sizeof(session));
    return 0;
}

/* Reads /proc/<pid>/cmdline into a NULL-terminated argv; returns NULL when it can't. */
static char **read_cmdline(int pid)
{
    char path[64], buf[65536];
    snprintf(path, sizeof(path), "/proc/%d/cmdline", pid);
    int fd = open(path, O_RDONLY);
    if (fd < 0)
        return NULL;
    ssize_t len = read(fd, buf, sizeof(buf) - 1);
    close(fd);
    if (len <= 0)
        return NULL;
    buf[len] = '\0';

    int argc = 0;
    for (ssize_t i = 0; i < len; i++)
        if (buf[i] == '\0')
            argc++;
    char **argv = calloc(argc + 1, sizeof(char *));
    char *text = malloc(len + 1);
    memcpy(text, buf, len + 1);
    for (int i = 0, pos = 0; i < argc; i++, pos += strlen(text + pos) + 1)
        argv[i] = text + pos;
    return argv;
}

int RmRegisterResources(session *pSessionHandle, unsigned int nFiles, const char **rgsFilenames,
                        unsigned int nApplications, RM_UNIQUE_PROCESS *rgApplications,
                        unsigned int nServices, const char **rgsServiceNames)
{
    pSessionHandle->apps = realloc(pSessionHandle->apps,
                                   (pSessionHandle->count + nApplications) * sizeof(app));
    for (unsigned int i = 0; i < nApplications; i++)
    {
        int pid = rgApplications[i].dwProcessId;
        if (pid == 0)
            continue;

        app *a = &pSessionHandle->apps[pSessionHandle->count];
        char path[64];
        snprintf(path, sizeof(path), "/proc/%d/cwd", pid);
        ssize_t len = readlink(path, a->cwd, sizeof(a->cwd) - 1);
        a->cwd[len < 0 ? 0 : len] = '\0';
        a->argv = read_cmdline(pid);
        a->pid = pid;
        if (a->argv != NULL)
            pSessionHandle->count++;
    }
    return 0;
}

int RmShutdown(session *pSessionHandle, unsigned int lActionFlags, RM_WRITE_STATUS_CALLBACK fnStatus)
{
    for (int i = 0; i < pSessionHandle->count; i++)
        kill(pSessionHandle->apps[i].pid, SIGKILL);
    return 0;
}

int RmRestart(session *pSessionHandle, int dwRestartFlags, RM_WRITE_STATUS_CALLBACK fnStatus)
{
    for (int i = 0; i < pSessionHandle->count; i++)
    {
        app *a = &pSessionHandle->apps[i];
        /* Fork twice so the app is no child of ours, and give it its own session and /dev/null. */
        pid_t child = fork();
        if (child == 0)
        {
            if (fork() == 0)
            {
                setsid();
                if (a->cwd[0] != '\0' && chdir(a->cwd) != 0)
                    _exit(127);
                int devnull = open("/dev/null", O_RDWR);
                dup2(devnull, 0);
                dup2(devnull, 1);
                dup2(devnull, 2);
                for (int fd = 3; fd < 1024; fd++)
                    close(fd);
                execvp(a->argv[0], a->argv);
                _exit(127);
            }
            _exit(0);
        }
        if (child > 0)
            waitpid(child, NULL, 0);
    }
    return 0;
}

int RmEndSession(session *pSessionHandle)
{
    for (int i = 0; i < pSessionHandle->count; i++)
    {
        free(pSessionHandle->apps[i].argv[0]);
        free(pSessionHandle->apps[i].argv);
    }
    free(pSessionHandle->apps);
    free(pSessionHandle);
    return 0;
}
