/*
 * Stand-in for the card's display library GvDisplayA.dll, which is a device library and cannot be
 * had here. It exports the five cdecl calls that Invoke/GvDisplayDll.cs and Invoke/I2CDll.cs
 * declare, with the structs laid out as GVDISP_VGA_INFO and GVDISP_I2C_REGADDR. It reports two
 * cards; card 0's SSID is the Model_SSID of src/resource/config.db. Only card 0 answers on I2C:
 * it appends every write to i2c.log in the current folder as one line of hex, and answers the
 * chipset query with chipset 2. Any other card index fails. Built by the test project as
 * GvDisplayA.dll.so.
 */
#include <stdio.h>
#include <string.h>

#define CARD_MAXNUM 10
#define CARD_SSID 0x0A2C

typedef struct
{
    unsigned char acBus;
    unsigned char acDevice;
    unsigned char acFunction;
} GVDISP_VGA_LOC;

typedef struct
{
    int nNumCards;
    int nCardTypes[CARD_MAXNUM];
    int nMemorySizes[CARD_MAXNUM];
    unsigned short wVIDs[CARD_MAXNUM];
    unsigned short wDIDs[CARD_MAXNUM];
    unsigned short wSSIDs[CARD_MAXNUM];
    unsigned short wSVIDs[CARD_MAXNUM];
    char szDevInsPath[1000];
    char szDevDescs[640];
    char szDrvDates[320];
    char szDrvVersions[320];
    GVDISP_VGA_LOC stLocs[CARD_MAXNUM];
} GVDISP_VGA_INFO;

typedef struct
{
    unsigned char nSavePort;
    int nRegAddrUsed;
    unsigned char szRegAddr[256];
    int nDataSize;
    int nI2cSpeed;
    unsigned char nDDCPort;
} GVDISP_I2C_REGADDR;

unsigned int GvInitDispLib(void)
{
    return 0;
}

unsigned int GvFreeDispLib(void)
{
    return 0;
}

unsigned int GvGetVgaInfo(GVDISP_VGA_INFO *pInfo)
{
    memset(pInfo, 0, sizeof(*pInfo));
    pInfo->nNumCards = 2;
    pInfo->wVIDs[0] = 0x1234;
    pInfo->wSSIDs[0] = CARD_SSID;
    pInfo->wSVIDs[0] = 0x9ABC;
    strcpy(pInfo->szDevInsPath, "PCI\\VEN_1234&DEV_5678&SUBSYS_0A2C9ABC\\0");
    strcpy(pInfo->szDevDescs, "Stand-in display adapter");
    strcpy(pInfo->szDrvDates, "12-18-2026");
    strcpy(pInfo->szDrvVersions, "1.0.0.0");
    /* Card 1 fills the second slot of each text buffer: 100, 64, 32 and 32 chars wide. */
    pInfo->wSSIDs[1] = 0x0B11;
    strcpy(pInfo->szDevInsPath + 100, "PCI\\VEN_1234&DEV_5679&SUBSYS_0B119ABC\\0");
    strcpy(pInfo->szDevDescs + 64, "Second stand-in adapter");
    strcpy(pInfo->szDrvDates + 32, "12-17-2026");
    strcpy(pInfo->szDrvVersions + 32, "1.0.0.1");
    return 0;
}

unsigned int GvWriteI2C(int nGpuIndex, GVDISP_I2C_REGADDR *pRegAddr)
{
    FILE *pLog;
    int i;

    if (nGpuIndex != 0 || pRegAddr->nDataSize < 0 || pRegAddr->nDataSize > 256)
        return 1;
    pLog = fopen("i2c.log", "a");
    if (pLog == NULL)
        return 1;
    for (i = 0; i < pRegAddr->nDataSize; i++)
        fprintf(pLog, "%02X", pRegAddr->szRegAddr[i]);
    fputc('\n', pLog);
    fclose(pLog);
    return 0;
}

unsigned int GvReadI2C(int nGpuIndex, GVDISP_I2C_REGADDR *pRegAddr, unsigned char *szData, int nSize)
{
    if (nGpuIndex != 0)
        return 1;
    memset(szData, 0, nSize);
    if (pRegAddr->szRegAddr[0] == 0x10 && nSize >= 2)
    {
        szData[0] = 0x10;
        szData[1] = 0x02;
    }
    return 0;
}
