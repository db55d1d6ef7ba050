/*
 * Rtshublib.c: a plain stand-in for the hub vendor's Rtshublib and for the hub and monitor behind
 * it, so that the device code runs without them. It is not the vendor's library.
 *
 * The hub and the monitor are attached while the file monitor_flash.bin exists in the current
 * directory; it holds the monitor's flash. The monitor's controller is 256 one-byte registers at
 * I2C slave address 0x94, whose operations finish at once:
 *   0x60 with bit 0 set while 0x61 holds 0xD8 erases the 64 KiB block [0x64]:00:00 to 0xFF;
 *   0x70 takes a 256-byte write into the page buffer;
 *   0x6F with bit 5 set programs the page buffer at [0x64]:[0x65]:[0x66] (clearing bits only).
 * The flash is read from the file by RH_InitDevice and written back by RH_CloseDevice.
 *
 * Build: gcc -shared -fPIC -o libRtshublib.so Rtshublib.c (Linux), or as Rtshublib.dll with a
 * Windows C compiler.
 */
#include <stdio.h>
#include <string.h>

#ifdef _WIN32
#define RH_API __declspec(dllexport)
#else
#define RH_API
#endif

#define FLASH_FILE      "monitor_flash.bin"
#define FLASH_SIZE      0x1000000
#define BLOCK_SIZE      0x10000
#define PAGE_SIZE       0x100
#define RTK_USB_VID     0x0bda
#define RTK_USB_PID     0x5411
#define MONITOR_ADDRESS 0x94

static unsigned char flash[FLASH_SIZE];
static unsigned char reg[256];
static unsigned char page[PAGE_SIZE];
static long written_end;
static int initialised, opened, slave_address;

static void mark_written(unsigned long address)
{
    long block_end = (long)(address / BLOCK_SIZE + 1) * BLOCK_SIZE;
    if (block_end > written_end)
        written_end = block_end;
}

RH_API unsigned char RH_InitDevice(void)
{
    FILE *f = fopen(FLASH_FILE, "rb");
    opened = 0;
    initialised = f != NULL;
    if (!initialised)
        return 0;
    memset(flash, 0xFF, sizeof flash);
    fread(flash, 1, sizeof flash, f);
    fclose(f);
    memset(reg, 0, sizeof reg);
    written_end = 0;
    return 1;
}

RH_API void RH_ReleaseDevice(void)
{
    initialised = 0;
    opened = 0;
}

RH_API unsigned char RH_OpenDevice(unsigned int wPID, unsigned int wVID, int iTimeout)
{
    (void)iTimeout;
    opened = initialised && wPID == RTK_USB_PID && wVID == RTK_USB_VID;
    return (unsigned char)opened;
}

RH_API void RH_CloseDevice(void)
{
    if (opened && written_end > 0)
    {
        FILE *f = fopen(FLASH_FILE, "r+b");
        if (f != NULL)
        {
            fwrite(flash, 1, (size_t)written_end, f);
            fclose(f);
        }
    }
    opened = 0;
    written_end = 0;
}

RH_API unsigned int RH_I2CConfigImpl(unsigned char slaveAddr, unsigned char memAddr, unsigned char speed)
{
    (void)memAddr;
    (void)speed;
    if (!opened)
        return 0;
    slave_address = slaveAddr;
    return slave_address == MONITOR_ADDRESS;
}

RH_API unsigned int RH_I2CReadImpl(unsigned int dwAddr, unsigned char *buffer, unsigned short wLen)
{
    if (!opened || slave_address != MONITOR_ADDRESS)
        return 0;
    if (wLen > 0)
        buffer[0] = reg[dwAddr & 0xFF];
    return 1;
}

RH_API unsigned int RH_I2CWriteImpl(unsigned int dwAddr, unsigned char *buffer, unsigned short wLen)
{
    unsigned long address;
    int i;

    if (!opened || slave_address != MONITOR_ADDRESS)
        return 0;
    if (dwAddr == 0x70 && wLen == PAGE_SIZE)
    {
        memcpy(page, buffer, PAGE_SIZE);
        return 1;
    }
    if (wLen != 1)
        return 1;

    reg[dwAddr & 0xFF] = buffer[0];
    if (dwAddr == 0x60 && (buffer[0] & 0x01))
    {
        if (reg[0x61] == 0xD8)
        {
            address = (unsigned long)reg[0x64] * BLOCK_SIZE;
            memset(flash + address, 0xFF, BLOCK_SIZE);
            mark_written(address);
        }
        reg[0x60] &= 0xFE;
    }
    else if (dwAddr == 0x6F)
    {
        if (buffer[0] & 0x20)
        {
            /* A page program wraps inside its 256-byte page, as NOR flash does. */
            address = ((unsigned long)reg[0x64] << 16) | ((unsigned long)reg[0x65] << 8) | reg[0x66];
            for (i = 0; i < PAGE_SIZE; i++)
                flash[(address & ~0xFFUL) | ((address + i) & 0xFF)] &= page[i];
            mark_written(address);
        }
        reg[0x6F] = (unsigned char)((buffer[0] & ~0x25) | 0x10);
    }
    return 1;
}
