/* Virtual serial device for tests and tries: a pseudo-terminal, linked at a port name, that plays
 * a device and answers only when the program has set the device's own baud rate.
 *
 *   vdev LINK wit BAUD [VERSION]        streaming sensor: 0x51/0x52/0x53 frames every 50 ms,
 *                                       register reads FF AA 27 reg 00 answered with 55 5F frames
 *   vdev LINK modbus BAUD ADDR [VERSION] Modbus sensor: read requests (function 3) to ADDR or
 *                                       0xFF answered from ADDR
 *   vdev LINK ble BAUD FORM             Bluetooth 2.0 module driven by AT commands without line
 *                                       end (a pause ends a command); FORM 0 reads "AT+BAUD" and
 *                                       writes "AT+NAMExyz", FORM 1 reads "AT+BAUD=?" and writes
 *                                       "AT+NAME=xyz" and leaves a bare "AT+BAUD" unanswered
 *   vdev LINK silent BAUD               a port with nothing on it
 *
 * At another rate a streaming sensor is seen as noise and requests are not understood.
 * Register 0x2E holds VERSION. The pty's name is printed on the first line once LINK exists. */
#define _XOPEN_SOURCE 600
#define _DEFAULT_SOURCE
#include <fcntl.h>
#include <poll.h>
#include <signal.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <termios.h>
#include <time.h>
#include <unistd.h>

static int master_fd;
static const char *link_path;
static char kind[16];
static int own_baud, addr = 0x50, tick;
static short regs[256];
static unsigned char in_buf[4096];
static int in_len;
static long last_input;
static int ble_form, ble_master;
static char ble_parity[8] = "NONE", ble_name[64] = "IMU-BLE", ble_pin[16] = "1234";
/* Form-0 baud codes: code n is the n-th rate. */
static const int ble_bauds[] = {1200, 2400, 4800, 9600, 19200, 38400, 57600, 115200, 230400, 460800, 921600, 1382400};

static const struct { speed_t speed; int baud; } speeds[] = {
    {B1200, 1200}, {B2400, 2400}, {B4800, 4800}, {B9600, 9600}, {B19200, 19200}, {B38400, 38400},
    {B57600, 57600}, {B115200, 115200}, {B230400, 230400}, {B460800, 460800}, {B921600, 921600}};

/* The rate the program set on its side of the pty; 0 when unknown. */
static int app_baud(void)
{
    struct termios t;
    if (tcgetattr(master_fd, &t) != 0) return 0;
    speed_t s = cfgetospeed(&t);
    for (size_t i = 0; i < sizeof speeds / sizeof speeds[0]; i++)
        if (speeds[i].speed == s) return speeds[i].baud;
    return 0;
}

static long now_ms(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return ts.tv_sec * 1000L + ts.tv_nsec / 1000000L;
}

static void send_bytes(const unsigned char *data, int len)
{
    if (write(master_fd, data, len) < 0) { /* the program closed its side */ }
}

/* Streaming protocol frame: 0x55, type, four little-endian words, checksum. */
static void send_frame(unsigned char type, short w0, short w1, short w2, short w3)
{
    unsigned char f[11] = {0x55, type, w0 & 0xFF, (w0 >> 8) & 0xFF, w1 & 0xFF, (w1 >> 8) & 0xFF,
                           w2 & 0xFF, (w2 >> 8) & 0xFF, w3 & 0xFF, (w3 >> 8) & 0xFF, 0};
    for (int i = 0; i < 10; i++) f[10] += f[i];
    send_bytes(f, 11);
}

static unsigned short crc16(const unsigned char *data, int len)
{
    unsigned short crc = 0xFFFF;
    for (int i = 0; i < len; i++) {
        crc ^= data[i];
        for (int b = 0; b < 8; b++) crc = (crc & 1) ? (crc >> 1) ^ 0xA001 : crc >> 1;
    }
    return crc;
}

/* The sensor's own readings, moving a little with every tick. */
static void update_regs(void)
{
    regs[0x34] = (short)(tick % 100);   /* acceleration */
    regs[0x35] = 0;
    regs[0x36] = 2048;                  /* 1 g */
    regs[0x37] = (short)(tick % 50);    /* angular speed */
    regs[0x38] = 0;
    regs[0x39] = 0;
    regs[0x3D] = (short)(tick * 10);    /* angle */
    regs[0x3E] = 0;
    regs[0x3F] = 0;
    regs[0x40] = 2500;                  /* 25.00 degrees */
}

static void consume(int n)
{
    memmove(in_buf, in_buf + n, in_len - n);
    in_len -= n;
}

static void handle_wit(void)
{
    while (in_len >= 5) {
        if (in_buf[0] != 0xFF || in_buf[1] != 0xAA) { consume(1); continue; }
        if (in_buf[2] == 0x27) {
            int reg = in_buf[3];
            send_frame(0x5F, regs[reg], regs[(reg + 1) & 0xFF], regs[(reg + 2) & 0xFF], regs[(reg + 3) & 0xFF]);
        }
        consume(5);
    }
}

static void handle_modbus(void)
{
    while (in_len >= 8) {
        if (in_buf[1] != 0x03 || (in_buf[0] != addr && in_buf[0] != 0xFF) ||
            crc16(in_buf, 6) != (in_buf[6] | (in_buf[7] << 8))) { consume(1); continue; }
        int reg = (in_buf[2] << 8) | in_buf[3], count = (in_buf[4] << 8) | in_buf[5];
        consume(8);
        if (count < 1 || count > 125) continue;
        unsigned char reply[256];
        int n = 0;
        reply[n++] = addr;
        reply[n++] = 0x03;
        reply[n++] = count * 2;
        for (int i = 0; i < count; i++) {
            short v = regs[(reg + i) & 0xFF];
            reply[n++] = (v >> 8) & 0xFF;
            reply[n++] = v & 0xFF;
        }
        unsigned short crc = crc16(reply, n);
        reply[n++] = crc & 0xFF;
        reply[n++] = crc >> 8;
        send_bytes(reply, n);
    }
}

static void reply_text(const char *text)
{
    send_bytes((const unsigned char *)text, strlen(text));
}

static void reply_value(const char *name, const char *value)
{
    char text[128];
    snprintf(text, sizeof text, "+%s=%s\r\n", name, value);
    reply_text(text);
}

/* One AT command: a read answers "+NAME=value", a write answers "OK" and changes the state;
 * a new rate takes effect after the answer. */
static void handle_ble_command(char *cmd)
{
    if (strcmp(cmd, "AT") == 0) { reply_text("OK\r\n"); return; }
    if (strncmp(cmd, "AT+", 3) != 0) return;
    char *body = cmd + 3;
    static const char *names[] = {"BAUD", "ROLE", "NAME", "PIN", "VERSION", "CLEAR", "PN", "PE", "PO"};
    const char *name = NULL;
    for (size_t i = 0; i < sizeof names / sizeof names[0]; i++)
        if (strncmp(body, names[i], strlen(names[i])) == 0) { name = names[i]; break; }
    if (!name) return;
    char *value = body + strlen(name);
    int read;
    if (ble_form == 1) {
        if (*value != '=') return;
        value++;
        read = strcmp(value, "?") == 0;
    } else {
        if (*value == '=') value++;
        read = *value == 0;
    }
    char text[64];
    if (strcmp(name, "PN") == 0 || strcmp(name, "PE") == 0 || strcmp(name, "PO") == 0) {
        if (ble_form == 1) return;
        strcpy(ble_parity, name[1] == 'N' ? "NONE" : name[1] == 'E' ? "EVEN" : "ODD");
        reply_text("OK\r\n");
    } else if (strcmp(name, "BAUD") == 0) {
        if (read) {
            snprintf(text, sizeof text, "%d,%s", own_baud, ble_parity);
            reply_value(name, text);
            return;
        }
        int baud;
        if (ble_form == 0) {
            int code = (int)strtol(value, NULL, 16);
            if (code < 1 || code > 12) return;
            baud = ble_bauds[code - 1];
        } else {
            baud = atoi(value);
            char *comma = strchr(value, ',');
            if (comma) strcpy(ble_parity, comma[1] == 'E' ? "EVEN" : comma[1] == 'O' ? "ODD" : "NONE");
        }
        reply_text("OK\r\n");
        tcdrain(master_fd);
        usleep(20000);
        own_baud = baud;
    } else if (strcmp(name, "ROLE") == 0) {
        if (read) { reply_value(name, ble_master ? "SppMaster" : "SppSlave"); return; }
        ble_master = *value == 'M';
        reply_text("OK\r\n");
    } else if (strcmp(name, "NAME") == 0) {
        if (read) { reply_value(name, ble_name); return; }
        snprintf(ble_name, sizeof ble_name, "%s", value);
        reply_text("OK\r\n");
    } else if (strcmp(name, "PIN") == 0) {
        if (read) { reply_value(name, ble_pin); return; }
        snprintf(ble_pin, sizeof ble_pin, "%s", value);
        reply_text("OK\r\n");
    } else if (strcmp(name, "VERSION") == 0) {
        reply_value(name, "2.0");
    } else {
        reply_text("OK\r\n");
    }
}

static void on_exit_signal(int sig)
{
    unlink(link_path);
    _exit(0);
}

int main(int argc, char **argv)
{
    if (argc < 4) {
        fprintf(stderr, "usage: vdev LINK wit|modbus|ble|silent BAUD [ADDR|FORM] [VERSION]\n");
        return 2;
    }
    link_path = argv[1];
    snprintf(kind, sizeof kind, "%s", argv[2]);
    own_baud = atoi(argv[3]);
    int next = 4;
    if (strcmp(kind, "modbus") == 0 && argc > next) addr = (int)strtol(argv[next++], NULL, 0);
    if (strcmp(kind, "ble") == 0 && argc > next) ble_form = atoi(argv[next++]);
    regs[0x2E] = argc > next ? (short)strtol(argv[next], NULL, 0) : 0;
    update_regs();

    master_fd = posix_openpt(O_RDWR | O_NOCTTY);
    if (master_fd < 0 || grantpt(master_fd) != 0 || unlockpt(master_fd) != 0) { perror("pty"); return 1; }
    const char *slave = ptsname(master_fd);
    int slave_fd = open(slave, O_RDWR | O_NOCTTY);
    struct termios t;
    tcgetattr(slave_fd, &t);
    cfmakeraw(&t);
    tcsetattr(slave_fd, TCSANOW, &t);
    close(slave_fd);

    unlink(link_path);
    if (symlink(slave, link_path) != 0) { perror("symlink"); return 1; }
    signal(SIGTERM, on_exit_signal);
    signal(SIGINT, on_exit_signal);
    printf("%s\n", slave);
    fflush(stdout);

    long last_send = now_ms();
    for (;;) {
        struct pollfd p = {master_fd, POLLIN, 0};
        poll(&p, 1, 10);
        if (p.revents & POLLHUP) { usleep(10000); in_len = 0; continue; }
        int matched = app_baud() == own_baud;
        if (p.revents & POLLIN) {
            int n = read(master_fd, in_buf + in_len, sizeof in_buf - 1 - in_len);
            if (n > 0) { in_len += n; last_input = now_ms(); }
            if (!matched) in_len = 0;
            else if (strcmp(kind, "wit") == 0) handle_wit();
            else if (strcmp(kind, "modbus") == 0) handle_modbus();
            else if (strcmp(kind, "ble") != 0) in_len = 0;
            if (in_len == (int)sizeof in_buf - 1) in_len = 0;
        }
        if (strcmp(kind, "ble") == 0 && in_len > 0 && now_ms() - last_input >= 30) {
            in_buf[in_len] = 0;
            in_len = 0;
            if (matched) handle_ble_command((char *)in_buf);
        }
        if (now_ms() - last_send >= 50) {
            last_send = now_ms();
            tick++;
            update_regs();
            if (strcmp(kind, "wit") != 0) continue;
            if (matched) {
                send_frame(0x51, regs[0x34], regs[0x35], regs[0x36], regs[0x40]);
                send_frame(0x52, regs[0x37], regs[0x38], regs[0x39], regs[0x40]);
                send_frame(0x53, regs[0x3D], regs[0x3E], regs[0x3F], regs[0x40]);
            } else {
                unsigned char noise[16];
                memset(noise, 0xFE, sizeof noise);
                send_bytes(noise, sizeof noise);
            }
        }
    }
}
