/*
 * Stand-in for the program that drives the help viewer (HTMLView32): it opens the viewer's
 * shared buffer HelpMessageBuf and hands it each argument as one command, in order.
 * Usage: send-help-command cmd[,args] ...   e.g. send-help-command 110 "20,40,60" 90 254
 */
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>

#define BUFFER_SIZE 4096
#define WAIT_STEPS 500 /* 10 ms each: 5 seconds for the viewer to take a command */

int main(int argc, char **argv)
{
    volatile uint8_t *map;
    int fd, i, step;

    fd = shm_open("/HelpMessageBuf", O_RDWR, 0);
    if (fd < 0)
    {
        perror("HelpMessageBuf (is the viewer running?)");
        return 1;
    }
    map = mmap(NULL, BUFFER_SIZE, PROT_READ | PROT_WRITE, MAP_SHARED, fd, 0);
    if (map == MAP_FAILED)
    {
        perror("mmap");
        return 1;
    }

    for (i = 1; i < argc; i++)
    {
        /* iMap: DataOffset (UInt16) at 0, DataReady (byte) at 2, the command at DataOffset.
           A new buffer is ready once the viewer has set DataOffset. */
        uint16_t offset;

        for (step = 0; (map[2] != 0 || (map[0] | map[1]) == 0) && step < WAIT_STEPS; step++)
            usleep(10000);
        if (map[2] != 0 || (map[0] | map[1]) == 0)
        {
            fprintf(stderr, "the viewer is not ready or did not take the last command\n");
            return 1;
        }
        memcpy(&offset, (const void *)map, sizeof(offset));
        if (offset + strlen(argv[i]) >= BUFFER_SIZE)
        {
            fprintf(stderr, "command too long: %s\n", argv[i]);
            return 1;
        }
        memcpy((void *)(map + offset), argv[i], strlen(argv[i]) + 1);
        __sync_synchronize();
        map[2] = 1;
    }
    return 0;
}
