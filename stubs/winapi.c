/*
 * Windows API stand-in for the help viewer (HTMLView32) on machines that are not Windows.
 * Mono maps Kernel32.dll and User32.dll here through the dllmap entries in the viewer's
 * App.config. It holds only the entry points the viewer calls: GetLastError,
 * CreateFileMapping and MapViewOfFile over a named POSIX shared-memory object, and plain
 * WindowFromPoint and PostMessage that write one line a call to standard error.
 */
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <sys/mman.h>
#include <unistd.h>

#define ERROR_ALREADY_EXISTS 183

static uint32_t last_error;

uint32_t GetLastError(void)
{
    return last_error;
}

/* lpName arrives as UTF-16 (CharSet.Unicode); the handle is the descriptor plus one. */
void *CreateFileMapping(uint32_t hFile, uint32_t nullvalonly, uint32_t flProtect,
                        uint32_t dwMaximumSizeHigh, uint32_t dwMaximumSizeLow, const uint16_t *lpName)
{
    char name[256] = "/";
    size_t i;
    int fd;

    for (i = 0; lpName[i] != 0 && i + 2 < sizeof(name); i++)
        name[i + 1] = (char)lpName[i];
    name[i + 1] = 0;

    last_error = 0;
    fd = shm_open(name, O_RDWR | O_CREAT | O_EXCL, 0666);
    if (fd < 0 && errno == EEXIST)
    {
        last_error = ERROR_ALREADY_EXISTS;
        fd = shm_open(name, O_RDWR, 0666);
    }
    if (fd < 0 || ftruncate(fd, dwMaximumSizeLow) != 0)
    {
        last_error = (uint32_t)errno;
        return NULL;
    }
    return (void *)(intptr_t)(fd + 1);
}

void *MapViewOfFile(void *hFileMappingObject, uint32_t dwDesiredAccess, uint32_t dwFileOffsetHigh,
                    uint32_t dwFileOffsetLow, uint32_t dwNumberOfBytesToMap)
{
    void *view = mmap(NULL, dwNumberOfBytesToMap, PROT_READ | PROT_WRITE, MAP_SHARED,
                      (int)(intptr_t)hFileMappingObject - 1, dwFileOffsetLow);

    if (view == MAP_FAILED)
    {
        last_error = (uint32_t)errno;
        return NULL;
    }
    return view;
}

int32_t WindowFromPoint(int32_t x, int32_t y)
{
    fprintf(stderr, "WindowFromPoint %d %d\n", x, y);
    return 0;
}

int32_t PostMessage(int32_t hWnd, uint32_t Msg, int32_t wParam, int32_t lParam)
{
    fprintf(stderr, "PostMessage %d %u %d %d\n", hWnd, Msg, wParam, lParam);
    return 1;
}
