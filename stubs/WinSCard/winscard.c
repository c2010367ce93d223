/* Stand-in for the PC/SC library WinSCard ("WinSCard.dll"), with the calls that 001's winscarddll driver makes to
 * read a card's UID: SCardEstablishContext, SCardConnect, SCardTransmit (the command FF CA 00 00 00, "get UID"),
 * SCardDisconnect, SCardReleaseContext.
 * A reader is the text file named like the reader in the folder $PCSC_DIR (default /tmp/pcsc); the card on it is
 * its UID in that file as hex digits, e.g. 04A1B2C3 (empty file: no card; no file: no such reader). */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SCARD_S_SUCCESS 0
#define SCARD_E_INVALID_HANDLE ((int32_t)0x80100003)
#define SCARD_E_UNKNOWN_READER ((int32_t)0x80100009)
#define SCARD_E_NO_SMARTCARD ((int32_t)0x8010000C)
#define SCARD_E_NOT_TRANSACTED ((int32_t)0x80100016)

typedef struct { uint32_t protocol; int32_t pci_length; } SCARD_IO_REQUEST;

/* the handles are pointer-sized (SCARDCONTEXT and SCARDHANDLE), and like the real library's they are addresses */
static intptr_t s_context;
static intptr_t s_card;
static uint8_t s_uid[16];
static int s_uid_length;

int32_t SCardEstablishContext(int32_t scope, const void *reserved1, const void *reserved2, intptr_t *context)
{
    *context = s_context = (intptr_t)&s_context;
    return SCARD_S_SUCCESS;
}

int32_t SCardReleaseContext(intptr_t context)
{
    if (context != s_context || context == 0)
        return SCARD_E_INVALID_HANDLE;
    s_context = 0;
    return SCARD_S_SUCCESS;
}

int32_t SCardConnect(intptr_t context, const char *reader, int32_t share_mode, int32_t protocols, intptr_t *card, int32_t *active_protocol)
{
    char path[512], hex[64] = "";
    const char *dir = getenv("PCSC_DIR");
    if (context != s_context || context == 0)
        return SCARD_E_INVALID_HANDLE;
    snprintf(path, sizeof path, "%s/%s", dir && *dir ? dir : "/tmp/pcsc", reader ? reader : "");
    FILE *f = fopen(path, "r");
    if (!f)
        return SCARD_E_UNKNOWN_READER;
    int n = fscanf(f, "%63s", hex);
    fclose(f);
    s_uid_length = 0;
    for (int i = 0; n == 1 && hex[i] && hex[i + 1] && s_uid_length < (int)sizeof s_uid; i += 2) {
        char byte[3] = { hex[i], hex[i + 1], 0 };
        s_uid[s_uid_length++] = (uint8_t)strtoul(byte, NULL, 16);
    }
    if (s_uid_length == 0)
        return SCARD_E_NO_SMARTCARD;
    *card = s_card = (intptr_t)&s_card;
    *active_protocol = protocols & 2 ? 2 : 1;
    return SCARD_S_SUCCESS;
}

int32_t SCardTransmit(intptr_t card, const void *send_pci, const uint8_t *send, int32_t send_length, SCARD_IO_REQUEST *recv_pci, uint8_t *recv, int32_t *recv_length)
{
    static const uint8_t get_uid[] = { 0xFF, 0xCA, 0x00, 0x00, 0x00 };
    if (card != s_card || card == 0)
        return SCARD_E_INVALID_HANDLE;
    if (send_length != 5 || memcmp(send, get_uid, 5) != 0 || *recv_length < s_uid_length + 2)
        return SCARD_E_NOT_TRANSACTED;
    memcpy(recv, s_uid, s_uid_length);
    recv[s_uid_length] = 0x90;
    recv[s_uid_length + 1] = 0x00;
    *recv_length = s_uid_length + 2;
    return SCARD_S_SUCCESS;
}

int32_t SCardDisconnect(intptr_t card, int32_t disposition)
{
    if (card != s_card || card == 0)
        return SCARD_E_INVALID_HANDLE;
    s_card = 0;
    return SCARD_S_SUCCESS;
}
