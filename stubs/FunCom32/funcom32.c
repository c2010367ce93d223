/* Stand-in for the segment card reader's native library FunCom32 ("FunCom32.dll"), with the entry points that
 * 001's funcomdll32 driver calls to read a card: _FC_OpenPort, _FC_ClosePort, _FC_GetSegmentBlockInfo,
 * _FC_OpenSegment, _FC_ReadSegmentBlock, _FC_CloseSegment, _FC_ControlDevice.
 * _FC_OpenPort takes "port§§speed§§format" and answers the port number as port index, so the other calls (which
 * may come through a second copy of this library) know the port. The reader on port n is the text file COM<n> in
 * the folder $FUNCOM_DIR (default /tmp/funcom); the card on it is the number in that file (no file: no card).
 * A segment block is read as seven "§§"-terminated fields, the card number last. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define FC_OK 0
#define FC_NO_PORT 1
#define FC_NO_CARD 2
#define MAX_HEADER_LEN 7

typedef struct { int data[MAX_HEADER_LEN]; } ty_header_array;

static int read_card(int port, long *number)
{
    char path[512];
    const char *dir = getenv("FUNCOM_DIR");
    snprintf(path, sizeof path, "%s/COM%d", dir && *dir ? dir : "/tmp/funcom", port);
    FILE *f = fopen(path, "r");
    if (!f)
        return FC_NO_CARD;
    int n = fscanf(f, "%ld", number);
    fclose(f);
    return n == 1 ? FC_OK : FC_NO_CARD;
}

int _FC_OpenPort(char *data, int *port_index)
{
    int port = atoi(data);
    if (port <= 0)
        return FC_NO_PORT;
    *port_index = port;
    return FC_OK;
}

int _FC_ClosePort(int *port_index)
{
    if (*port_index <= 0)
        return FC_NO_PORT;
    *port_index = 0;
    return FC_OK;
}

/* Switches the reader's outputs (beeper, light) on for a time; the simulated reader has nothing to show. */
int _FC_ControlDevice(int port_index, int address, int action, int remain_on_ms, int *input_state, int *trigger_state)
{
    *input_state = 0;
    *trigger_state = 0;
    return port_index > 0 ? FC_OK : FC_NO_PORT;
}

/* Describes block block_num of the segment the header names; the header needs its item count. */
int _FC_GetSegmentBlockInfo(ty_header_array *header, int items_sub1, int block_num, char *data)
{
    return items_sub1 >= 0 && items_sub1 < MAX_HEADER_LEN ? FC_OK : FC_NO_CARD;
}

int _FC_OpenSegment(int port_index, int address, ty_header_array *header, int items_sub1, int search_start, int max_segs, int *logged_seg, int *card_id)
{
    long number;
    int result = read_card(port_index, &number);
    if (result == FC_OK) {
        *logged_seg = search_start;
        *card_id = (int)number;
    }
    return result;
}

int _FC_ReadSegmentBlock(int port_index, int address, int card_id, int block_num, int auto_repair, char *data)
{
    long number;
    int result = read_card(port_index, &number);
    if (result == FC_OK)
        sprintf(data, "0§§0§§0§§0§§0§§%d§§%ld§§", block_num, number);
    return result;
}

int _FC_CloseSegment(int port_index, int address, int card_id)
{
    return port_index > 0 ? FC_OK : FC_NO_PORT;
}
