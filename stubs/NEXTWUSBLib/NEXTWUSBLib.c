/*
 * Stand-in for NEXTWUSBLib.dll, the USB driver of the MELVAVEL EtherCAT master kit.
 *
 * The kit and its driver can't be had here, so this file simulates them plainly: a master
 * and a small fixed bus of slaves, as shared/device.md describes. It is not the vendor's
 * code; every answer is computed from the commands that ECMUSB (USB_MELVAVEL.cs) sent.
 * The build compiles it with gcc and renames the four entry points to the ordinals that
 * ECMUSB imports (#1 OpenECMUSB, #2 CloseECMUSB, #3 ECMUSBWrite, #4 ECMUSBRead).
 */
#include <string.h>

#define BUS_SLAVES 4          /* slaves on the simulated bus */
#define FRAME_MAX 512         /* 42 x 12 or 32 x 16 bytes */
#define KIT_VERSION 0x5801    /* (version & 0xFF00) == 0x5800: an SK kit */
#define QUEUE_ROOM 512        /* free room of the command queue: there is no queue */
#define HOMING_CYCLES 300     /* bus cycles (reads) that homing lasts */
#define SDO_OBJECTS 16        /* objects each slave keeps */

enum { DRIVE = 0, IO = 1, HSP = 2, STEP = 3 };

struct slave {
    unsigned short cmd;                /* last command, answered */
    int servo, homing, homed;          /* homing: bus cycles left */
    int pos[2], vel[2];                /* HSP: two channels */
    short torque;
    unsigned io[2];                    /* outputs, wired to the inputs */
    int objects;
    unsigned key[SDO_OBJECTS], value[SDO_OBJECTS];
};

static int opened, state, size = 12, slots = 42;
static unsigned short masterCmd, sdoCmd, sdoParm;
static unsigned masterResult, masterIO, crcFlags, topology[5], sdoIndex, sdoValue;
static struct slave bus[BUS_SLAVES + 1];

static unsigned get16(const unsigned char *p) { return p[0] | p[1] << 8; }
static unsigned get32(const unsigned char *p) { return get16(p) | get16(p + 2) << 16; }
static void put16(unsigned char *p, unsigned v) { p[0] = v; p[1] = v >> 8; }
static void put32(unsigned char *p, unsigned v) { put16(p, v); put16(p + 2, v >> 16); }

/* CRC-8, polynomial 0x07, initial 0, no reflection, no final xor */
static unsigned char crc8(const unsigned char *p, int n)
{
    unsigned char crc = 0;
    while (n--) {
        crc ^= *p++;
        for (int bit = 0; bit < 8; bit++)
            crc = crc & 0x80 ? (crc << 1) ^ 0x07 : crc << 1;
    }
    return crc;
}

static int kind(int n)
{
    return topology[(n - 1) / 8] >> 4 * ((n - 1) % 8) & 0xF;
}

static unsigned *object(struct slave *s, unsigned key)
{
    for (int i = 0; i < s->objects; i++)
        if (s->key[i] == key) return &s->value[i];
    return 0;
}

static unsigned objectValue(struct slave *s, unsigned key)
{
    unsigned *v = object(s, key);
    return v ? *v : 0;
}

static unsigned statusword(struct slave *s)
{
    return (s->homing ? 0 : 0x400) | (s->homed ? 0x1000 : 0) | (s->servo ? 0x7 : 0);
}

static void masterCommand(const unsigned char *f)
{
    unsigned cmd = f[0], data1 = get32(f + 4);
    if (cmd == 0x00) return;
    masterCmd = cmd;
    masterResult = 0;
    switch (cmd) {
    case 0x01: state = data1 & 0xFF; break;
    case 0x02:
        if (f[2] < 5) topology[f[2]] = data1;
        masterResult = BUS_SLAVES;
        break;
    case 0x04: crcFlags = data1; break;   /* takes effect at the next reboot */
    case 0x22: masterIO = data1;          /* the inputs are wired to the outputs */
        /* fall through */
    case 0x21: masterResult = masterIO; break;
    case 0xF0: masterResult = KIT_VERSION; break;
    }
}

/* CSP (0x15) sets the position, reached at once; CSV (0x16) the velocity */
static void move(struct slave *s, int ch, unsigned cmd, unsigned value)
{
    if (cmd == 0x16) s->vel[ch] = value;
    else { s->pos[ch] = value; s->vel[ch] = 0; }
}

static void slaveCommand(int n, const unsigned char *f)
{
    struct slave *s = &bus[n];
    unsigned data1 = get32(f + 4), data2 = get32(f + 8);
    s->cmd = f[0];
    switch (s->cmd) {
    case 0x11: s->servo = 1; break;
    case 0x12: s->servo = 0; break;
    case 0x14: s->io[0] = data1; break;
    case 0x15:
    case 0x16:
        if (kind(n) == HSP && size == 16) {   /* Pulse1, InOut1, Pulse2, InOut2 */
            move(s, 0, s->cmd, data1);
            s->io[0] = get16(f + 8);
            move(s, 1, s->cmd, get32(f + 10));
            s->io[1] = get16(f + 14);
        } else {
            move(s, 0, s->cmd, data1);
            if (kind(n) == HSP) s->io[0] = data2 & 0xFFFF;
        }
        break;
    case 0x17: s->torque = data1; break;
    case 0x18: s->homing = HOMING_CYCLES; s->homed = 0; break;
    case 0x19: s->homing = 0; break;
    }
}

static void sdoCommand(const unsigned char *f)
{
    unsigned cmd = f[0], parm = get16(f + 2), n = parm & 0xFF, value = get32(f + 8);
    struct slave *s = n >= 1 && n <= BUS_SLAVES ? &bus[n] : 0;
    if (cmd != 0x07 && cmd != 0x08) return;
    sdoCmd = cmd;
    sdoParm = parm;
    sdoIndex = get32(f + 4);
    if (cmd == 0x08) {
        unsigned *kept = s ? object(s, sdoIndex) : 0;
        if (kept) *kept = value;
        else if (s && s->objects < SDO_OBJECTS) {
            s->key[s->objects] = sdoIndex;
            s->value[s->objects++] = value;
        }
        sdoValue = value;
    } else
        sdoValue = s ? objectValue(s, sdoIndex) : 0;
}

/* one bus cycle: velocities move the positions, homing runs on */
static void busCycle(void)
{
    for (int n = 1; n <= BUS_SLAVES; n++) {
        struct slave *s = &bus[n];
        s->pos[0] += s->vel[0];
        s->pos[1] += s->vel[1];
        if (s->homing && --s->homing == 0) {
            s->pos[0] = -(int)objectValue(s, 0x607C0000);
            s->pos[1] = -(int)objectValue(s, 0x687C0000);
            s->vel[0] = s->vel[1] = 0;
            s->homed = 1;
        }
    }
}

static void answer(unsigned char *b)
{
    put16(b, masterCmd);
    b[2] = state;
    put32(b + 4, masterResult);
    put32(b + 8, QUEUE_ROOM);
    for (int n = 1; n <= BUS_SLAVES && n < slots - 1; n++) {
        struct slave *s = &bus[n];
        unsigned char *f = b + n * size;
        put16(f, s->cmd);
        switch (kind(n)) {
        case IO: put32(f + 4, s->io[0]); break;
        case HSP:
            put16(f + 2, statusword(s));
            put32(f + 4, s->pos[0]);
            if (size == 16) {
                put16(f + 8, s->io[0]);
                put32(f + 10, s->pos[1]);
                put16(f + 14, s->io[1]);
            } else
                put32(f + 8, s->io[0]);
            break;
        default:   /* drive or step */
            put16(f + 2, statusword(s));
            put32(f + 4, s->pos[0]);
            put32(f + 8, (unsigned short)s->torque);
        }
    }
    unsigned char *f = b + (slots - 1) * size;
    put16(f, sdoCmd);
    put16(f + 2, sdoParm);
    put32(f + 4, sdoIndex);
    put32(f + 8, sdoValue);
    b[3] = crc8(b, slots * size);
}

int OpenECMUSB(void)
{
    opened = 1;
    state = 1;
    memset(bus, 0, sizeof bus);
    memset(topology, 0, sizeof topology);
    masterCmd = sdoCmd = sdoParm = 0;
    masterResult = masterIO = crcFlags = sdoIndex = sdoValue = 0;
    return 1;
}

void CloseECMUSB(void)
{
    opened = 0;
}

int ECMUSBWrite(const void *frame, int length)
{
    unsigned char f[FRAME_MAX] = { 0 };
    if (!opened) return 0;
    size = length > 42 * 12 ? 16 : 12;
    slots = size == 16 ? 32 : 42;
    memcpy(f, frame, length < slots * size ? length : slots * size);
    masterCommand(f);
    for (int n = 1; n <= BUS_SLAVES; n++)
        slaveCommand(n, f + n * size);
    sdoCommand(f + (slots - 1) * size);
    return 1;
}

int ECMUSBRead(unsigned char *buffer, int length)
{
    unsigned char b[FRAME_MAX] = { 0 };
    if (!opened) return 0;
    busCycle();
    answer(b);
    memset(buffer, 0, length);
    memcpy(buffer, b, length < slots * size ? length : slots * size);
    return 1;
}
