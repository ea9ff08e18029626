/*
 * STAND-IN for the FTDI D2XX driver (FTD2XX.dll), with the seven calls the product makes. No FTDI
 * USB-serial adapter is attached to this machine, so "opening device 0" connects over TCP to the
 * device stand-in (stubs/DeviceSimulator), at the address:port given by the environment variable
 * FTD2XX_DEVICE (for example 127.0.0.2:5020), and the bytes written and read pass through that
 * connection. Without the variable, or when nothing answers there, no device is found.
 */
#include <arpa/inet.h>
#include <netinet/in.h>
#include <stdlib.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/socket.h>
#include <unistd.h>

enum { FT_OK, FT_INVALID_HANDLE, FT_DEVICE_NOT_FOUND, FT_DEVICE_NOT_OPENED, FT_IO_ERROR };

int FT_Open(unsigned int device, unsigned int *handle)
{
    const char *setting = getenv("FTD2XX_DEVICE");
    char host[64];
    const char *colon;
    struct sockaddr_in address;
    int fd;

    if (device != 0 || setting == NULL || (colon = strchr(setting, ':')) == NULL || colon - setting >= (int)sizeof(host))
        return FT_DEVICE_NOT_FOUND;
    memcpy(host, setting, colon - setting);
    host[colon - setting] = 0;
    memset(&address, 0, sizeof(address));
    address.sin_family = AF_INET;
    address.sin_port = htons((unsigned short)atoi(colon + 1));
    if (inet_pton(AF_INET, host, &address.sin_addr) != 1)
        return FT_DEVICE_NOT_FOUND;
    fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0)
        return FT_IO_ERROR;
    if (connect(fd, (struct sockaddr *)&address, sizeof(address)) != 0)
    {
        close(fd);
        return FT_DEVICE_NOT_FOUND;
    }
    *handle = (unsigned int)fd + 1;
    return FT_OK;
}

int FT_Close(unsigned int handle)
{
    if (handle == 0 || close((int)handle - 1) != 0)
        return FT_INVALID_HANDLE;
    return FT_OK;
}

int FT_Read(unsigned int handle, unsigned char *buffer, unsigned int count, unsigned int *returned)
{
    unsigned int got = 0;
    while (got < count)
    {
        ssize_t n = recv((int)handle - 1, buffer + got, count - got, 0);
        if (n <= 0)
            break;
        got += (unsigned int)n;
    }
    *returned = got;
    return got == count ? FT_OK : FT_IO_ERROR;
}

int FT_Write(unsigned int handle, unsigned char *buffer, unsigned int count, unsigned int *written)
{
    ssize_t n = send((int)handle - 1, buffer, count, 0);
    *written = n > 0 ? (unsigned int)n : 0;
    return n == (ssize_t)count ? FT_OK : FT_IO_ERROR;
}

/* The link to the stand-in has no line speed or framing: both are accepted as set. */
int FT_SetBaudRate(unsigned int handle, unsigned int baudRate)
{
    return handle == 0 || baudRate == 0 ? FT_INVALID_HANDLE : FT_OK;
}

int FT_SetDataCharacteristics(unsigned int handle, unsigned char wordLength, unsigned char stopBits, unsigned char parity)
{
    return handle == 0 ? FT_INVALID_HANDLE : FT_OK;
}

int FT_GetStatus(unsigned int handle, unsigned int *rxQueue, unsigned int *txQueue, unsigned int *eventStatus)
{
    int available = 0;
    if (handle == 0 || ioctl((int)handle - 1, FIONREAD, &available) != 0)
        return FT_IO_ERROR;
    *rxQueue = (unsigned int)available;
    *txQueue = 0;
    *eventStatus = 0;
    return FT_OK;
}
