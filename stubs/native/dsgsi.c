/*
 * Stand-in for the native GSI2 access libraries (DsGSIError, DsGSIUtil, DsGSIAccess).
 * No unit is reached: the units are read from a plain text file, named by the environment
 * variable DSGSI_UNITS_FILE, or the units file beside this source when it is unset.
 * The same source is built into libDsGSIError.so, libDsGSIUtil.so and libDsGSIAccess.so; the
 * state they share travels in the error handle and the device handle.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#ifndef DEFAULT_UNITS_FILE
#define DEFAULT_UNITS_FILE "gsi2-units.txt"
#endif

#define ERR_BUFFER_TOO_SMALL 4358
#define ERR_NOT_FOUND 4359
#define ERR_NO_UNITS_FILE 4360
#define ERR_UNKNOWN_ID 4361
#define RT_ETH_INSTANCE_INFO 0x10001120u
#define MAX_UNITS 64
#define MAX_PORTS 4

typedef struct {
    int32_t ds_number;
    int32_t serial_number;
    int32_t version;
    char board_name[256];
    char system_name[256];
    int32_t interface_type;
    uint32_t ip_address;
    uint32_t subnet_mask;
} DsGSIDeviceList;

typedef struct {
    uint16_t port;
    uint8_t protocol;
    uint8_t available;
} dci_gsi2_rt_eth_instance_info_t;

typedef struct {
    uint8_t count;
    uint8_t reserved;
    uint16_t size_of_instance;
    dci_gsi2_rt_eth_instance_info_t instance_info[MAX_PORTS];
} dci_gsi2_rt_eth_info_t;

typedef struct {
    DsGSIDeviceList device;
    int refuses;
    int port_count;
    dci_gsi2_rt_eth_instance_info_t ports[MAX_PORTS];
} unit_t;

typedef struct {
    int last_error;
} error_handle_t;

/* Dotted IPv4 text to a uint32 whose bytes in memory are the address in network order. */
static int parse_address(const char *text, uint32_t *address)
{
    unsigned a, b, c, d;
    char rest;
    if (sscanf(text, "%u.%u.%u.%u%c", &a, &b, &c, &d, &rest) != 4 || a > 255 || b > 255 || c > 255 || d > 255)
        return -1;
    uint8_t bytes[4] = { (uint8_t)a, (uint8_t)b, (uint8_t)c, (uint8_t)d };
    memcpy(address, bytes, 4);
    return 0;
}

/* Reads the units file; answers the number of units or -1 when it cannot be read. */
static int read_units(unit_t *units, int capacity)
{
    const char *path = getenv("DSGSI_UNITS_FILE");
    FILE *file = fopen(path && *path ? path : DEFAULT_UNITS_FILE, "r");
    if (!file)
        return -1;
    char line[1024];
    int count = 0;
    while (fgets(line, sizeof line, file)) {
        char kind[16] = "", name[256] = "", ip[64] = "", mask[64] = "", flag[16] = "";
        int number = 0, serial = 0, available = 0;
        if (sscanf(line, "%15s", kind) != 1 || kind[0] == '#')
            continue;
        if (strcmp(kind, "unit") == 0 && count < capacity) {
            if (sscanf(line, "%*s %d %d %255s %63s %63s %15s", &number, &serial, name, ip, mask, flag) < 5)
                continue;
            unit_t *unit = &units[count];
            memset(unit, 0, sizeof *unit);
            unit->device.ds_number = number;
            unit->device.serial_number = serial;
            strcpy(unit->device.board_name, "unknown");
            strcpy(unit->device.system_name, name);
            if (parse_address(ip, &unit->device.ip_address) || parse_address(mask, &unit->device.subnet_mask))
                continue;
            unit->refuses = strcmp(flag, "refuse") == 0;
            count++;
        } else if (strcmp(kind, "port") == 0 && count > 0) {
            char protocol[16] = "";
            unit_t *unit = &units[count - 1];
            if (unit->port_count >= MAX_PORTS
                || sscanf(line, "%*s %d %15s %d", &number, protocol, &available) != 3)
                continue;
            dci_gsi2_rt_eth_instance_info_t *port = &unit->ports[unit->port_count++];
            port->port = (uint16_t)number;
            port->protocol = strcmp(protocol, "TCP") == 0 ? 1 : 0;
            port->available = available ? 1 : 0;
        }
    }
    fclose(file);
    return count;
}

static int fail(void *error_handle, int code)
{
    if (error_handle)
        ((error_handle_t *)error_handle)->last_error = code;
    return -1;
}

void *DsGSI_createErrorHandle(void)
{
    error_handle_t *handle = calloc(1, sizeof *handle);
    return handle ? (void *)handle : (void *)(intptr_t)-1;
}

void DsGSI_destroyErrorHandle(void *error_handle)
{
    if (error_handle != (void *)(intptr_t)-1)
        free(error_handle);
}

int DsGSI_getLastError(void *error_handle)
{
    return ((error_handle_t *)error_handle)->last_error;
}

/* Lists the units of ds_number; with too small a count it fails and writes back the count needed. */
int DsGSI_findDevices(void *error_handle, DsGSIDeviceList *device_list, uint32_t *device_count,
                      uint32_t ds_number, uint8_t deep_scan)
{
    unit_t units[MAX_UNITS];
    int count = read_units(units, MAX_UNITS);
    if (count < 0)
        return fail(error_handle, ERR_NO_UNITS_FILE);
    uint32_t matching = 0;
    for (int i = 0; i < count; i++)
        if ((uint32_t)units[i].device.ds_number == ds_number)
            matching++;
    if (matching > *device_count) {
        *device_count = matching;
        return fail(error_handle, ERR_BUFFER_TOO_SMALL);
    }
    uint32_t written = 0;
    for (int i = 0; i < count; i++)
        if ((uint32_t)units[i].device.ds_number == ds_number)
            device_list[written++] = units[i].device;
    *device_count = written;
    return 0;
}

/* Connects to the unit at ip_address; -1 for an address that the file does not hold. */
void *DsGSI_connectDevice(void *error_handle, uint32_t ip_address, uint32_t key)
{
    unit_t units[MAX_UNITS];
    int count = read_units(units, MAX_UNITS);
    for (int i = 0; i < count; i++) {
        if (units[i].device.ip_address == ip_address && !units[i].refuses) {
            unit_t *unit = malloc(sizeof *unit);
            if (unit) {
                *unit = units[i];
                return unit;
            }
        }
    }
    fail(error_handle, ERR_NOT_FOUND);
    return (void *)(intptr_t)-1;
}

int DsGSI_disconnectDevice(void *error_handle, void *device_handle)
{
    free(device_handle);
    return 0;
}

/* Answers the unit's ports for RT_ETH_INSTANCE_INFO; a too small length fails with the length needed. */
int DsGSI_getRuntimeBuffer(void *error_handle, void *device_handle, uint32_t id, uint16_t param,
                           void *buffer, uint32_t *length)
{
    if (id != RT_ETH_INSTANCE_INFO)
        return fail(error_handle, ERR_UNKNOWN_ID);
    if (*length < sizeof(dci_gsi2_rt_eth_info_t)) {
        *length = sizeof(dci_gsi2_rt_eth_info_t);
        return fail(error_handle, ERR_BUFFER_TOO_SMALL);
    }
    unit_t *unit = device_handle;
    dci_gsi2_rt_eth_info_t info;
    memset(&info, 0, sizeof info);
    info.count = (uint8_t)unit->port_count;
    info.size_of_instance = sizeof(dci_gsi2_rt_eth_instance_info_t);
    memcpy(info.instance_info, unit->ports, sizeof unit->ports);
    memcpy(buffer, &info, sizeof info);
    *length = sizeof info;
    return 0;
}
