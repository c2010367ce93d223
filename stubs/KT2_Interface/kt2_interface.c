/* Stand-in for the KT2 stored-value card reader's native library KT2_Interface ("KT2_Interface.dll"), with the
 * entry points that 001's KT2 driver calls: kt2_open_interface, kt2_close_interface, kt2_status, kt2_debit,
 * kt2_revalue, kt2_update, kt2_eject.
 * The reader on port n is the text file COM<n> in the folder $KT2_DIR (default /tmp/kt2); the card on it is the
 * line "<card number> <value in cents>" in that file (no file or number 0: no card). Debit and revalue write the
 * new value back. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define KT2_OK 0
#define KT2_NO_READER 1
#define KT2_NO_CARD 2
#define KT2_NOT_ENOUGH 3

typedef struct {
    uint32_t number, type, limit, value, transaction_counter;
    char info[8];
    uint32_t expiry_date;
    uint8_t rfu[64];
} card_decl;

typedef struct { int32_t card; uint32_t access_level, last_error; } terminal_stats_decl;

static void reader_path(uint32_t handle, char *path, size_t size)
{
    const char *dir = getenv("KT2_DIR");
    snprintf(path, size, "%s/COM%u", dir && *dir ? dir : "/tmp/kt2", handle);
}

static int read_card(uint32_t handle, uint32_t *number, uint32_t *value)
{
    char path[512];
    reader_path(handle, path, sizeof path);
    FILE *f = fopen(path, "r");
    if (!f)
        return KT2_NO_CARD;
    int n = fscanf(f, "%u %u", number, value);
    fclose(f);
    return n == 2 && *number != 0 ? KT2_OK : KT2_NO_CARD;
}

static int write_value(uint32_t handle, uint32_t number, uint32_t value)
{
    char path[512];
    reader_path(handle, path, sizeof path);
    FILE *f = fopen(path, "w");
    if (!f)
        return KT2_NO_READER;
    fprintf(f, "%u %u\n", number, value);
    fclose(f);
    return KT2_OK;
}

int kt2_open_interface(uint32_t *handle, int com, uint32_t option)
{
    if (com <= 0)
        return KT2_NO_READER;
    *handle = (uint32_t)com;
    return KT2_OK;
}

int kt2_close_interface(uint32_t *handle)
{
    if (*handle == 0)
        return KT2_NO_READER;
    *handle = 0;
    return KT2_OK;
}

int kt2_status(uint32_t *handle, card_decl *card, terminal_stats_decl *terminal)
{
    uint32_t number = 0, value = 0;
    int result = read_card(*handle, &number, &value);
    memset(card, 0, sizeof *card);
    if (result == KT2_OK) {
        card->number = number;
        card->value = value;
    }
    terminal->card = result == KT2_OK;
    terminal->access_level = 0;
    terminal->last_error = (uint32_t)result;
    return result;
}

static int book(uint32_t handle, card_decl *card, int64_t change, uint8_t *response, uint32_t *length)
{
    uint32_t number = 0, value = 0;
    int result = read_card(handle, &number, &value);
    if (result == KT2_OK && number != card->number)
        result = KT2_NO_CARD;
    if (result == KT2_OK && (int64_t)value + change < 0)
        result = KT2_NOT_ENOUGH;
    if (result == KT2_OK)
        result = write_value(handle, number, (uint32_t)((int64_t)value + change));
    if (result == KT2_OK) {
        card->value = (uint32_t)((int64_t)value + change);
        card->transaction_counter++;
    }
    *response = (uint8_t)result;
    *length = 1;
    return result;
}

int kt2_debit(uint32_t *handle, card_decl *card, uint32_t value, uint8_t *response, uint32_t *length)
{
    return book(*handle, card, -(int64_t)value, response, length);
}

int kt2_revalue(uint32_t *handle, card_decl *card, uint32_t value, uint8_t *response, uint32_t *length)
{
    return book(*handle, card, (int64_t)value, response, length);
}

/* Re-reads the card into the record. */
int kt2_update(uint32_t *handle, card_decl *card, uint32_t mode)
{
    terminal_stats_decl terminal;
    return kt2_status(handle, card, &terminal);
}

/* Takes the card off the reader. */
int kt2_eject(uint32_t *handle)
{
    char path[512];
    reader_path(*handle, path, sizeof path);
    return remove(path) == 0 ? KT2_OK : KT2_NO_CARD;
}
