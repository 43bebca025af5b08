/*
 * Stand-in for kernel32.dll's GetProcessTimes on Linux, for Spawner4Vista under Mono. Built into
 * libkernel32.so next to Spawner4Vista.exe. It always fails (returns false) and leaves the times
 * as they are; the restart manager stand-in identifies a process by its pid alone.
 */
int GetProcessTimes(void *hProcess, void *lpCreationTime, void *lpExitTime, void *lpKernelTime,
                    void *lpUserTime)
{
    return 0;
}
