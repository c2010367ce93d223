/* Stand-in for the evis LEGIC stored-value readers' native libraries 3rd_DLL3 ("3rd_DLL3.dll") and 3rd_DLL5
 * ("3rd_DLL5.dll"), which have the same calls; here are the ones that 001's EvisLegic and EvisLegic5 drivers make:
 * ThirdInitObj, ThirdOpenRS232Mode, ThirdSetTimeout, TXRX_Synchronisieren, TXRX_KategorieLesen, TXRX_BetragLesen,
 * TXRX_DatWerteUnikatAdvantLesen, ThirdWriteBetrag, ThirdClose, ThirdDestroyObj.
 * The reader at address n is the text file COM<n> in the folder $EVIS_DIR (default /tmp/evis); the card on it is
 * the line "<user number> <balance in cents>" in that file (no file: no card). A booking writes the new balance back.
 * Reads answer 0 (COM_READY) when done; a booking answers 1 (written), 2 when the balance does not cover it. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define COM_READY 0
#define WRITTEN 1
#define NOT_ENOUGH 2
#define NO_CARD 3
#define NOT_OPEN 4
#define MAX_BALANCE 999999u

static int s_objects;
static int s_open_object;
static int s_address;

static void reader_path(char *path, size_t size)
{
    const char *dir = getenv("EVIS_DIR");
    snprintf(path, size, "%s/COM%d", dir && *dir ? dir : "/tmp/evis", s_address);
}

static int read_card(int obj, uint32_t *number, uint32_t *balance)
{
    char path[512];
    if (obj != s_open_object || s_address == 0)
        return NOT_OPEN;
    reader_path(path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f)
        return NO_CARD;
    int n = fscanf(f, "%u %u", number, balance);
    fclose(f);
    return n == 2 ? COM_READY : NO_CARD;
}

int ThirdInitObj(int *obj)
{
    *obj = ++s_objects;
    return 1;
}

int ThirdOpenRS232Mode(int obj, uint8_t address, uint32_t speed, uint8_t data_mode)
{
    if (obj <= 0 || address == 0)
        return 0;
    s_open_object = obj;
    s_address = address;
    return 1;
}

/* The reader answers within the time given (ms); the simulated one always does. */
int ThirdSetTimeout(int obj, uint32_t time)
{
    return obj == s_open_object;
}

int TXRX_Synchronisieren(int obj, uint32_t *software_number)
{
    if (obj != s_open_object)
        return NOT_OPEN;
    *software_number = 300;
    return COM_READY;
}

int TXRX_KategorieLesen(int obj, uint8_t *department, uint8_t *user_category, uint8_t *price_category, uint32_t *user_number)
{
    uint32_t balance;
    int result = read_card(obj, user_number, &balance);
    *department = 1;
    *user_category = 1;
    *price_category = 1;
    return result;
}

int TXRX_BetragLesen(int obj, uint32_t *balance, uint32_t *max_balance)
{
    uint32_t number;
    *max_balance = MAX_BALANCE;
    return read_card(obj, &number, balance);
}

/* The card's unique serial: here its user number, as 4 bytes, lowest first. */
int TXRX_DatWerteUnikatAdvantLesen(int obj, uint8_t *standard, uint8_t *count, void *value)
{
    uint32_t number, balance;
    int result = read_card(obj, &number, &balance);
    *standard = 1;
    *count = 4;
    if (result == COM_READY)
        memcpy(value, &number, 4);
    return result;
}

int ThirdWriteBetrag(int obj, int32_t change, uint32_t key, uint32_t *new_balance, uint32_t *user_number)
{
    char path[512];
    uint32_t balance;
    int result = read_card(obj, user_number, &balance);
    if (result != COM_READY)
        return result;
    if ((int64_t)balance + change < 0 || (int64_t)balance + change > MAX_BALANCE)
        return NOT_ENOUGH;
    reader_path(path, sizeof path);
    FILE *f = fopen(path, "w");
    if (!f)
        return NO_CARD;
    *new_balance = (uint32_t)((int64_t)balance + change);
    fprintf(f, "%u %u\n", *user_number, *new_balance);
    fclose(f);
    return WRITTEN;
}

int ThirdClose(int obj)
{
    if (obj != s_open_object)
        return 0;
    s_open_object = 0;
    s_address = 0;
    return 1;
}

int ThirdDestroyObj(int obj)
{
    return obj > 0 && obj <= s_objects;
}
