/* Stand-in for the LEGIC reader's native library LegicDLL ("LegicDLL.dll"), whose functions 001's Braincon driver
 * calls by ordinal: #1 CloseCom, #2 intGetCardNr, #3 OpenCom (#4 ReOpen and #5 SetLogFile are declared, not
 * called). The ordinals are the exported names here ("#3"), which is how Mono looks them up.
 * The reader on port n is the text file COM<n> in the folder $LEGICDLL_DIR (default /tmp/legicdll); the card on it
 * is the number in that file (no file: no card). */
#include <stdio.h>
#include <stdlib.h>

#define LEGIC_OK 0
#define LEGIC_NOT_OPEN 1
#define LEGIC_NO_CARD 2

static int s_port;

int OpenCom(int port) __asm__("\"#3\"");
int CloseCom(void) __asm__("\"#1\"");
int intGetCardNr(unsigned long long *number) __asm__("\"#2\"");

int OpenCom(int port)
{
    s_port = port;
    return port > 0 ? LEGIC_OK : LEGIC_NOT_OPEN;
}

int CloseCom(void)
{
    if (s_port <= 0)
        return LEGIC_NOT_OPEN;
    s_port = 0;
    return LEGIC_OK;
}

int intGetCardNr(unsigned long long *number)
{
    char path[512];
    const char *dir = getenv("LEGICDLL_DIR");
    if (s_port <= 0)
        return LEGIC_NOT_OPEN;
    snprintf(path, sizeof path, "%s/COM%d", dir && *dir ? dir : "/tmp/legicdll", s_port);
    FILE *f = fopen(path, "r");
    if (!f)
        return LEGIC_NO_CARD;
    int n = fscanf(f, "%llu", number);
    fclose(f);
    return n == 1 ? LEGIC_OK : LEGIC_NO_CARD;
}
