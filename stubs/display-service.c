/* Stand-in for the IXVEVO Display Service: opens its window as user32.c finds windows, prints
   dwData, cbData and the text of each WM_COPYDATA and answers 1 (TRUE). */
#include <signal.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

/* The window */
static struct sockaddr_un window = { AF_UNIX };

/* Closes the window and ends. */
static void stop(int signal)
{
    unlink(window.sun_path);
    _exit(0);
}

int main(void)
{
    const char *folder = getenv("USER32_WINDOWS");
    struct { int msg, wParam; intptr_t dwData; int cbData; } head;
    int server = socket(AF_UNIX, SOCK_STREAM, 0), client, answer;
    char text[65536];
    snprintf(window.sun_path, sizeof window.sun_path, "%s/IXVEVO Display Service", folder ? folder : "/tmp");
    unlink(window.sun_path);
    if (bind(server, (struct sockaddr *)&window, sizeof window) != 0 || listen(server, 8) != 0)
        return perror(window.sun_path), 1;
    signal(SIGINT, stop);
    signal(SIGTERM, stop);
    setvbuf(stdout, NULL, _IOLBF, 0);
    for (;;)
    {
        client = accept(server, NULL, NULL);
        if (recv(client, &head, sizeof head, MSG_WAITALL) == sizeof head && head.cbData < sizeof text
            && recv(client, text, head.cbData, MSG_WAITALL) == head.cbData)
        {
            text[head.cbData] = 0;
            if ((answer = head.msg == 0x004A))
                printf("%ld %d %s\n", (long)head.dwData, head.cbData, text);
            write(client, &answer, sizeof answer);
        }
        close(client);
    }
}
