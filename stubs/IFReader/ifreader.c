/* Stand-in for the interflex ID reader's native library IFReader ("IFReader.dll"), with the entry points that
 * 001's IFReader driver calls to read a card: setPort and getMC.
 * The reader on port n is the text file COM<n> in the folder $IFREADER_DIR (default /tmp/ifreader); the card on
 * it is the number in that file (no file: no card). */
#include <stdio.h>
#include <stdlib.h>

#define IF_OK 0
#define IF_NO_PORT 1
#define IF_NO_CARD 2

static int s_port;

short setPort(int port)
{
    s_port = port;
    return port > 0 ? IF_OK : IF_NO_PORT;
}

/* Reads the card's main code (MC) into *value. */
short getMC(long long mode, int *value)
{
    char path[512];
    const char *dir = getenv("IFREADER_DIR");
    if (s_port <= 0)
        return IF_NO_PORT;
    snprintf(path, sizeof path, "%s/COM%d", dir && *dir ? dir : "/tmp/ifreader", s_port);
    FILE *f = fopen(path, "r");
    if (!f)
        return IF_NO_CARD;
    int n = fscanf(f, "%d", value);
    fclose(f);
    return n == 1 ? IF_OK : IF_NO_CARD;
}
