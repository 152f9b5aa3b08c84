/* Stand-in for the Windows kernel32.dll calls that open another process and reach into its memory,
 * built as libkernel32.so for Mono; not Windows. The shell of the user32 stand-in lives in this
 * process, so only this process opens, its handle is its id, and its "remote" memory is this
 * process's own. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

intptr_t OpenProcess(unsigned access, int inherit, unsigned pid)
{
    return pid == (unsigned)getpid() ? pid : 0;
}

void *VirtualAllocEx(intptr_t process, void *address, size_t size, unsigned type, unsigned protect)
{
    return calloc(1, size);
}

int ReadProcessMemory(intptr_t process, const void *address, void *buffer, size_t size, size_t *read)
{
    memcpy(buffer, address, size);
    *read = size;
    return 1;
}

int CloseHandle(intptr_t handle)
{
    return handle == getpid();
}

int VirtualFreeEx(intptr_t process, void *address, size_t size, unsigned type)
{
    free(address);
    return 1;
}
