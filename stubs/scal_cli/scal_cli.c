/*
 * Stand-in for the scale vendor's native client library scal_cli.dll (Scale_open, Scale_close,
 * Scale_command), as RENNEDOR.V7500.Driver's RENNEDORConnector calls it, with a simulated
 * RENNEDOR V7500 scale inside it in place of the SrvCom server and the scale on the COM port.
 * Built by tests/Scale.Drivers.Tests as libscal_cli.so; RENNEDOR.V7500.Driver.dll.config maps
 * scal_cli.dll to it for Mono.
 *
 * The scale keeps its load on the pan, tare, target and last key press, and answers the CLI
 * commands: "W;<S>;<timeout>[;<highres>]" stability settings, "SI;N" / "SI;V" serial number and
 * firmware ("SI;<value>\r"), "T;S" tare, "W" net weight less the target, what is still to pour
 * ("W;<S|D>;<value>;g\r"), "KB;G" last key ("KB;G;<code>\r", 0 = none, read once), "TP;W;<x.x>"
 * target. A load below zero (pan lifted)
 * is an underflow: "W" and "T;S" answer "ED;F;54"; unknown commands answer "ED;I;0".
 * Sim_load, Sim_press_key, Sim_target and Sim_tare are the operator's side, for the tests.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define SCALE_HANDLE ((void *)1)

static int scale_open;
static double load, tare, target;
static int last_key;

void *Scale_open(const char *com, const char *mode)
{
    if (strncmp(com, "COM", 3) != 0)
        return (void *)-4;      /* port name does not begin with COM */
    if (scale_open)
        return (void *)-16;     /* the scale interface can be opened only once at a time */
    scale_open = 1;
    tare = target = 0;
    return SCALE_HANDLE;
}

int Scale_close(void *handle)
{
    if (handle != SCALE_HANDLE || !scale_open)
        return -10;
    scale_open = 0;
    return 0;
}

int Scale_command(void *handle, const char *out, int outcount, unsigned char *in, int maxdata, int *incount)
{
    char cmd[128], reply[128] = "";

    if (handle != SCALE_HANDLE || !scale_open) {
        *incount = -9;          /* command before open */
        return -9;
    }
    if (outcount < 0 || outcount >= (int)sizeof cmd) {
        *incount = -1;          /* longer than the internal buffers */
        return -1;
    }
    memcpy(cmd, out, outcount);
    cmd[outcount] = '\0';

    if (strcmp(cmd, "SI;N") == 0)
        strcpy(reply, "SI;0037412345\r");
    else if (strcmp(cmd, "SI;V") == 0)
        strcpy(reply, "SI;01-70-05\r");
    else if (strncmp(cmd, "W;", 2) == 0)
        ;                       /* stability settings: taken, no answer */
    else if (strcmp(cmd, "W") == 0)
        if (load < 0)
            strcpy(reply, "ED;F;54\r\n");
        else
            snprintf(reply, sizeof reply, "W;S;%9.2f;g\r", load - tare - target);
    else if (strcmp(cmd, "T;S") == 0)
        if (load < 0)
            strcpy(reply, "ED;F;54\r\n");
        else
            tare = load;
    else if (strcmp(cmd, "KB;G") == 0) {
        snprintf(reply, sizeof reply, "KB;G;%d\r", __atomic_exchange_n(&last_key, 0, __ATOMIC_SEQ_CST));
    }
    else if (strncmp(cmd, "TP;W;", 5) == 0)
        target = atof(cmd + 5);
    else
        strcpy(reply, "ED;I;0\r\n");

    if ((int)strlen(reply) > maxdata) {
        *incount = -13;         /* receive buffer smaller than the data */
        return -13;
    }
    memcpy(in, reply, strlen(reply));
    *incount = (int)strlen(reply);
    return 0;
}

void Sim_load(double grams) { load = grams; }
void Sim_press_key(int code) { __atomic_store_n(&last_key, code, __ATOMIC_SEQ_CST); }
double Sim_target(void) { return target; }
double Sim_tare(void) { return tare; }
