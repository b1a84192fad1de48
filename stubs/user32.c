/* Stand-in for Windows' User32.dll, FindWindow and SendMessage only. A window is a Unix
   socket named after its title in $USER32_WINDOWS (/tmp where unset). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>

typedef struct { intptr_t dwData; int cbData; char *lpData; } COPYDATASTRUCT;

/* The windows found; a handle is an index into them, counted from 1. */
static struct sockaddr_un windows[64];
static int count;

/* Answers a handle to the window titled windowName, 0 where none exists. */
int FindWindow(const char *className, const char *windowName)
{
    const char *folder = getenv("USER32_WINDOWS");
    if (windowName == NULL || count == 64)
        return 0;
    windows[count].sun_family = AF_UNIX;
    snprintf(windows[count].sun_path, sizeof windows[0].sun_path, "%s/%s", folder ? folder : "/tmp", windowName);
    return access(windows[count].sun_path, F_OK) == 0 ? ++count : 0;
}

/* Hands the message to the window's process and returns its answer, 0 where it can't. */
int SendMessage(int hWnd, int Msg, int wParam, COPYDATASTRUCT *lParam)
{
    struct { int msg, wParam; intptr_t dwData; int cbData; } head = { Msg, wParam, lParam->dwData, lParam->cbData };
    int answer = 0, fd = socket(AF_UNIX, SOCK_STREAM, 0);
    if (hWnd > 0 && hWnd <= count && connect(fd, (struct sockaddr *)&windows[hWnd - 1], sizeof windows[0]) == 0
        && write(fd, &head, sizeof head) == sizeof head && write(fd, lParam->lpData, head.cbData) == head.cbData)
        recv(fd, &answer, sizeof answer, MSG_WAITALL);
    close(fd);
    return answer;
}
