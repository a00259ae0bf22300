/*
 * Stand-in for the BYK USB communication library bykusbcom.dll (and for the three kernel32
 * functions NativeMethods' static constructor calls), used by AN.Drivers.LORVENEX under
 * Mono. It is a simulated set of instruments, not a driver: it lists a BYK-mac i, an AM6i, an AM3
 * and a TriGloss, opens one at a time, and answers the command codes the command classes send
 * (2-byte little-endian code plus parameters) from each instrument's own state (clock, settings,
 * operation mode, worklist, last measurement) as tab-separated ASCII replies. A code it does not
 * know gets DeviceError InvalidCommand. Return codes: 0 = OK, low 16 bits ProtocolError, high 16
 * bits DeviceError. Built by the AN.Drivers.LORVENEX project with gcc and mapped by AN.Drivers.LORVENEX.dll.config.
 */
#include <dlfcn.h>
#include <math.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

typedef uint32_t u32;
typedef uint8_t u8;

#define PE_MORE_OUTPUT_SPACE 0x0003u
#define PE_CANNOT_OPEN_USB 0x0101u
#define PE_NO_UNIT 0x0102u
#define PE_CANNOT_WRITE 0x0201u
#define DE_INVALID_COMMAND (1u << 16)
#define DE_INVALID_PARAMETER (3u << 16)
#define DE_MEMORY_FULL (6u << 16)

#define WAVES 31
#define GEOS 6          /* -15, 15, 25, 45, 75, 110 */
#define MAX_RECORDS 50
#define IMAGE_SIZE (640 * 480)

enum kind { MAC, AM6I, AM3, TRIGLOSS };

struct record {                  /* one stored measurement (BYK-mac i / AM6i memory) */
    int id;
    char name[64];
    time_t when;
    int sample;
};

struct device {
    int port, kind, type, subtype, serial, catalog;
    const char *name, *firmware;
    long clock_offset;           /* seconds between the instrument clock and the host clock */
    int flags[15];               /* unit flags, in the order the settings commands read them */
    int operation_mode, service; /* 0 OEM, 1 AM6i; service login for protected commands */
    int switch_off;              /* seconds, 0 = never */
    int camera75, chinese;       /* 75° camera on; AM3 Chinese mode */
    double outlier[6];           /* outlier limits -15, 15, 25, 45, 75, 110 */
    u32 ambient_light_limit;
    int camera_done, color_done; /* a camera / colour operation (measurement, calibration, photo) finished */
    int samples;                 /* measurements taken; the last one is sample 'samples' */
    double unit_temperature, surface_temperature;
    time_t white_calibration, camera_calibration, cyan_check, qcal_color, qcal_camera;
    /* worklist sent to a BYK-mac i / AM6i: names the next measurements are stored under */
    char joblist[MAX_RECORDS][64];
    int jobs, next_job, next_id;
    struct record records[MAX_RECORDS];
    int record_count;
    /* AM3 job and car lists */
    char am3_jobs[MAX_RECORDS][100];
    int am3_job_count, am3_cars, am3_upload;
    int calibration_interval, cyan_interval;
    /* TriGloss */
    double gloss[3], thickness;
    int thickness_mode, gloss_calibrated, thickness_calibrated[2];
    time_t gloss_calibration;
};

static struct device devices[] = {
    { .port = 1, .kind = MAC, .type = 7, .subtype = 1, .serial = 1100234, .catalog = 7030,
      .name = "BYK-mac i", .firmware = "4.12", .operation_mode = 0 },
    { .port = 2, .kind = AM6I, .type = 7, .subtype = 2, .serial = 1100577, .catalog = 6363,
      .name = "AM6i", .firmware = "4.12", .operation_mode = 1 },
    { .port = 3, .kind = AM3, .type = 5, .subtype = 1, .serial = 1300081, .catalog = 6315,
      .name = "AM3", .firmware = "2.5" },
    { .port = 4, .kind = TRIGLOSS, .type = 9, .subtype = 1, .serial = 1500912, .catalog = 4564,
      .name = "TriGloss", .firmware = "1.8" },
};
#define DEVICE_COUNT ((int)(sizeof(devices) / sizeof(devices[0])))

static struct device *open_device;
static int initialized;
static u32 last_error;

static char out[12000];
static int out_len;

static void reply(const char *fmt, ...)
{
    va_list ap;
    va_start(ap, fmt);
    int n = vsnprintf(out + out_len, sizeof(out) - out_len, fmt, ap);
    va_end(ap);
    if (n > 0) out_len += n;
    if (out_len >= (int)sizeof(out)) out_len = sizeof(out) - 1;
}

/* factory settings (also what the reset command restores) */
static void reset_settings(struct device *d)
{
    int flags[15] = { 1, 1, 1, 0, 1, 1, 0, 1, 1, 3, 1, 0, 1, 1, 1 };
    memcpy(d->flags, flags, sizeof(flags));
    d->calibration_interval = 30;
    d->cyan_interval = 28;
    d->switch_off = 0;
    d->camera75 = 1;
    double outlier[6] = { 1.4, 1.4, 1.2, 0.8, 0.5, 0.4 };
    memcpy(d->outlier, outlier, sizeof(outlier));
    d->ambient_light_limit = 75000;
}

static void init(void)
{
    if (initialized) return;
    initialized = 1;
    time_t now = time(NULL);
    for (int i = 0; i < DEVICE_COUNT; i++) {
        struct device *d = &devices[i];
        reset_settings(d);
        d->unit_temperature = 23.4;
        d->surface_temperature = 21.9;
        d->white_calibration = d->camera_calibration = d->cyan_check = now - 2 * 86400;
        d->qcal_color = d->qcal_camera = now - 30 * 86400;
        d->next_id = 1;
        d->gloss_calibration = now - 86400;
        d->thickness_mode = 2;
    }
}

/* ---- simulated sample: a smooth reflectance curve per geometry, changing with each sample ---- */

static const double geometry_factor[GEOS] = { 1.55, 1.40, 1.25, 1.00, 0.80, 0.70 };

static double reflectance(int sample, int geo, int wave)  /* percent */
{
    double base = 20.0 + 6.0 * (sample % 4);
    double phase = 1.3 * sample;
    return base * geometry_factor[geo] * (1.0 + 0.45 * sin(2.0 * M_PI * wave / (WAVES - 1) + phase));
}

static double lab_f(double t) { return t > 0.008856 ? cbrt(t) : 7.787 * t + 16.0 / 116.0; }

/* Rough colorimetry: Y from the mean reflectance, X and Z from the long and short wavelengths. */
static void lab(int sample, int geo, double *l, double *a, double *b)
{
    double x = 0, y = 0, z = 0;
    for (int w = 0; w < WAVES; w++) y += reflectance(sample, geo, w);
    for (int w = 16; w < WAVES; w++) x += reflectance(sample, geo, w);
    for (int w = 0; w <= 10; w++) z += reflectance(sample, geo, w);
    y /= WAVES * 100.0; x /= 15 * 100.0; z /= 11 * 100.0;
    *l = 116.0 * lab_f(y) - 16.0;
    *a = 500.0 * (lab_f(x) - lab_f(y));
    *b = 200.0 * (lab_f(y) - lab_f(z));
}

static double texture(int sample, int i) { return 0.5 + 0.25 * i + 0.1 * (sample % 5); }

#define CYAN_TILE 3     /* the cyan tile is simulated as this sample */

static const int camera_geometry[4] = { 1, 3, 4, 5 };   /* cameras 15, 45, 75, diffuse (110) */

/* exposure time of a camera: longer the less light the last sample reflects there */
static int exposure(struct device *d, int camera)
{
    return (int)(100000.0 / reflectance(d->samples, camera_geometry[camera], 15));
}

static void take_measurement(struct device *d)
{
    d->samples++;
    d->color_done = 1;
    d->unit_temperature = 23.0 + 0.1 * (d->samples % 5);
    d->surface_temperature = 21.5 + 0.2 * (d->samples % 3);
    if (d->kind != MAC && d->kind != AM6I) return;
    if (d->record_count == MAX_RECORDS) return;
    struct record *r = &d->records[d->record_count++];
    r->id = d->next_id++;
    r->sample = d->samples;
    r->when = time(NULL) + d->clock_offset;
    if (d->next_job < d->jobs)
        snprintf(r->name, sizeof(r->name), "%s", d->joblist[d->next_job++]);
    else
        snprintf(r->name, sizeof(r->name), "Sample %d", d->samples);
}

/* ---- dates ---- */

static int bcd(int v) { return ((v / 10) << 4) | (v % 10); }
static int from_bcd(u8 v) { return (v >> 4) * 10 + (v & 0x0f); }

static time_t clock_now(struct device *d) { return time(NULL) + d->clock_offset; }

/* sec, min, hour, weekday, day, month, year as the decimal values of their BCD bytes */
static void reply_bcd_date(time_t t)
{
    struct tm tm;
    gmtime_r(&t, &tm);
    reply("%d\t%d\t%d\t%d\t%d\t%d\t%d", bcd(tm.tm_sec), bcd(tm.tm_min), bcd(tm.tm_hour), tm.tm_wday,
          bcd(tm.tm_mday), bcd(tm.tm_mon + 1), bcd(tm.tm_year % 100));
}

/* parameters: sec, min, hour, 0, day, month, year in BCD */
static time_t bcd_to_time(const u8 *p)
{
    struct tm tm = { 0 };
    tm.tm_sec = from_bcd(p[0]);
    tm.tm_min = from_bcd(p[1]);
    tm.tm_hour = from_bcd(p[2]);
    tm.tm_mday = from_bcd(p[4]);
    tm.tm_mon = from_bcd(p[5]) - 1;
    tm.tm_year = from_bcd(p[6]) + 100;
    return timegm(&tm);
}

static void reply_date_string(time_t t, int month_first)
{
    struct tm tm;
    gmtime_r(&t, &tm);
    reply("%02d/%02d/%02d %02d:%02d:%02d", month_first ? tm.tm_mon + 1 : tm.tm_mday,
          month_first ? tm.tm_mday : tm.tm_mon + 1, tm.tm_year % 100, tm.tm_hour, tm.tm_min, tm.tm_sec);
}

static double oa_date(time_t t) { return 25569.0 + t / 86400.0; }

/* ---- replies shared by the BYK-mac i, AM6i and TriGloss ---- */

static void reply_info(struct device *d)
{
    reply("\"BYK-Gardner\"\t%d\t\"%d\"\t%d\t%d\t\"%s\"\t\"%s\"\t\"2024-03-01\"\t2\t\"%s.7\"\t\"2024-03-01\"",
          d->catalog, d->serial, 4, 12, d->name, d->firmware, d->firmware);
}

static void reply_spectra(struct device *d, double scale, double offset)
{
    for (int g = 0; g < GEOS; g++)
        for (int w = 0; w < WAVES; w++)
            reply(g + w ? "\t%.2f" : "%.2f", reflectance(d->samples, g, w) * scale + offset);
}

static void reply_lab(int sample)
{
    for (int g = 0; g < GEOS; g++) {
        double l, a, b;
        lab(sample, g, &l, &a, &b);
        reply(g ? "\t%.2f\t%.2f\t%.2f" : "%.2f\t%.2f\t%.2f", l, a, b);
    }
}

static void reply_record(struct device *d, struct record *r)
{
    static const char *geometry[GEOS] = { "-15", "15", "25", "45", "75", "110" };
    reply("\"Name\"\t\"%s\"\t\"Timestamp\"\t%.5f\t\"Identifier\"\t%d\t\"n\"\t1", r->name, oa_date(r->when), r->id);
    for (int g = 0; g < GEOS; g++) {
        double l, a, b;
        lab(r->sample, g, &l, &a, &b);
        reply("\t\"Lab %s\"\t%.2f\t%.2f\t%.2f\t%.2f\t%.2f", geometry[g], l, a, b, hypot(a, b),
              fmod(atan2(b, a) * 180.0 / M_PI + 360.0, 360.0));
    }
    reply("\t\"Gl25\"\t%.2f\t\"Gl45\"\t%.2f\t\"Gl75\"\t%.2f\t\"DC\"\t%.2f\t\"C\"\t%.2f", texture(r->sample, 2),
          texture(r->sample, 3), texture(r->sample, 4), texture(r->sample, 1), texture(r->sample, 0));
    for (int g = 0; g < GEOS; g++) {
        reply("\t\"Spectra %s\"", geometry[g]);
        for (int w = 0; w < WAVES; w++) reply("\t%.2f", reflectance(r->sample, g, w));
    }
    reply("\t\"QCal check CAM\"\t%.5f\t\"QCal check COL\"\t%.5f\t\"Pin sensitivity\"\t%d\t\"Temperature C\"\t%.1f",
          oa_date(d->qcal_camera), oa_date(d->qcal_color), d->flags[7], d->surface_temperature);
    if (d->kind == MAC)
        reply("\t\"Sparkle_Grade 15\"\t%.2f\t\"Sparkle_Grade 45\"\t%.2f\t\"Sparkle_Grade 75\"\t%.2f",
              texture(r->sample, 5), texture(r->sample, 6), texture(r->sample, 7));
}

static struct record *find_record(struct device *d, int id, int *index)
{
    for (int i = 0; i < d->record_count; i++)
        if (d->records[i].id == id) { *index = i; return &d->records[i]; }
    return NULL;
}

/* ---- BYK-mac i and AM6i ---- */

static u32 command_mac(struct device *d, int code, const u8 *p, int n)
{
    int index;
    switch (code) {
    case 0x0000: reply_info(d); return 0;
    case 0x0001: reply("\"%s\"\t\"%s\"\t4\t12\t3\t1\t5", d->name, d->firmware); return 0;
    case 0x0002:                                                       /* switch-off time; without seconds it is read back */
        if (n < 1) { reply("%d", d->switch_off); return 0; }
        d->switch_off = p[0]; d->flags[3] = p[0] != 0; return 0;
    case 0x0003: reply("1\t1\t1\t%d", d->flags[7]); return 0;        /* camera, black, white, pins */
    case 0x0005: if (n < 7) return DE_INVALID_PARAMETER;
        d->clock_offset = (long)(bcd_to_time(p) - time(NULL)); return 0;
    case 0x000c:
        for (int i = 0; i < 15; i++) reply(i ? "\t%d" : "%d", d->flags[i]);
        return 0;
    case 0x0011: reply("%d", d->catalog); return 0;
    case 0x0013: reset_settings(d); return 0;
    case 0x0015: if (n < 1) return DE_INVALID_PARAMETER; d->flags[4] = p[0] != 0; return 0;
    case 0x001a: reply_date_string(clock_now(d), 0); return 0;
    case 0x001f:                                                       /* service login / logout */
        d->service = n >= 8 && memcmp(p, "SERVICE!", 8) == 0; return 0;
    case 0x0022: d->flags[7] = 1; return 0;
    case 0x0025: reply("%d", d->flags[7]); return 0;                   /* pins in order */
    case 0x0027: reply("%.1f", d->unit_temperature); return 0;
    case 0x0028: reply("%.1f", d->surface_temperature); return 0;
    case 0x0030: d->unit_temperature = 23.4; return 0;
    case 0x0031: d->surface_temperature = 21.9; return 0;
    case 0x0035: if (n < 1) return DE_INVALID_PARAMETER; d->flags[11] = p[0] != 0; return 0;
    case 0x0036: if (n < 1) return DE_INVALID_PARAMETER; d->flags[12] = p[0] != 0; return 0;
    case 0x0037: if (n < 1) return DE_INVALID_PARAMETER; d->flags[13] = p[0] != 0; return 0;
    case 0x003d: reply_lab(CYAN_TILE); return 0;                       /* Lab references of the cyan tile */
    case 0x0047: if (n < 1) return DE_INVALID_PARAMETER; d->flags[7] = p[0] != 0; return 0;
    case 0x0048: reply("%d", d->flags[7]); return 0;
    case 0x0064: if (n < 1 || p[0] > 5) return DE_INVALID_PARAMETER; d->camera_done = 1; return 0;  /* photo */
    case 0x006a: d->camera_done = 1; return 0;                         /* photos at every camera */
    case 0x0067: if (n < 1) return DE_INVALID_PARAMETER; d->camera75 = p[0] != 0; return 0;
    case 0x006d:                                                       /* limits 15/45/75/diffuse, 75° camera, manual exposure, diffuse filter */
        reply("1\t1\t1\t1\t%d\t0\t1", d->camera75); return 0;
    case 0x006c: d->camera_calibration = clock_now(d); d->camera_done = 1; return 0;
    case 0x0076: reply_bcd_date(d->camera_calibration); return 0;
    case 0x007b: reply("%d", d->camera_done); return 0;
    case 0x007c: case 0x00e1: reply("0"); return 0;                    /* no camera / spectro error */
    case 0x0083:                                                       /* C, DC, glints 25/45/75 */
        reply("%.2f\t%.2f\t%.2f\t%.2f\t%.2f", texture(d->samples, 0), texture(d->samples, 1),
              texture(d->samples, 2), texture(d->samples, 3), texture(d->samples, 4));
        return 0;
    case 0x0086: reply("2\t1\t0"); return 0;                         /* texture algorithm version */
    case 0x0087: reply("1.0\t0.5\t0.25\t0.125"); return 0;            /* texture constants */
    case 0x0092: reply("%.1f", d->unit_temperature); return 0;
    case 0x0093: reply("%.1f", d->surface_temperature); return 0;
    case 0x0099: {                                                     /* 10-bit histogram of the last photo */
        if (n < 1 || p[0] > 3) return DE_INVALID_PARAMETER;
        int bins[1024] = { 0 }, lo = 0, hi = 1023;
        for (int x = 0; x < 640; x++) bins[x * 1023 / 639 * d->camera_done] += IMAGE_SIZE / 640;
        while (!bins[lo]) lo++;
        while (!bins[hi]) hi--;
        reply("%d\t%d\t4\t%d", lo, hi, exposure(d, p[0]));           /* min, max, dark value, exposure */
        for (int i = 0; i < 1024; i++) reply("\t%d", bins[i]);
        return 0;
    }
    case 0x0097: case 0x009e:                                          /* ViUPS raw (15) / corrected (14), per camera */
        for (int k = 0; k < (code == 0x0097 ? 15 : 14); k++)
            for (int c = 0; c < 4; c++) {
                double l, a, b;
                lab(d->samples, camera_geometry[c], &l, &a, &b);
                reply(k + c ? "\t%.2f" : "%.2f", (l + 0.5 * k) * (code == 0x0097 ? 0.97 : 1.0));
            }
        return 0;
    case 0x009b: reply_bcd_date(d->qcal_camera); return 0;
    case 0x009c: if (n < 7) return DE_INVALID_PARAMETER; d->qcal_camera = bcd_to_time(p); return 0;
    case 0x00a2: for (int c = 0; c < 4; c++) reply(c ? "\t%d" : "%d", exposure(d, c)); return 0;
    case 0x00a3: d->camera_done = 1; /* fall through */
    case 0x00ca: take_measurement(d); return 0;
    case 0x00a7:                                                       /* sparkle grade/area/intensity, graininess */
        if (d->kind != MAC) return DE_INVALID_COMMAND;
        for (int i = 0; i < 10; i++) reply(i ? "\t%.2f" : "%.2f", texture(d->samples, 5 + i));
        return 0;
    case 0x00c6: reply("%d", d->kind == MAC); return 0;                /* power LED board for the 75° camera */
    case 0x00d6:                                                       /* 26 LED voltages for each of 8 angles, falling as the LEDs warm */
        for (int a = 0; a < 8; a++)
            for (int i = 0; i < 26; i++)
                reply(a + i ? "\t%.3f" : "%.3f", 3.0 + 0.1 * a - 0.005 * (d->unit_temperature + 0.1 * (i % 4)));
        return 0;
    case 0x00e3: d->color_done = 1; return 0;                          /* black calibration */
    case 0x00e4: d->white_calibration = clock_now(d); d->color_done = 1; return 0;
    case 0x00e9:
        for (int i = 0; i < 26; i++) reply(i ? "\t%.1f" : "%.1f", d->unit_temperature + 0.1 * (i % 4));
        return 0;
    case 0x00ea: reply_lab(d->samples); return 0;                      /* Lab of the last measurement */
    case 0x00eb: reply_spectra(d, 1.0, 0.0); return 0;
    case 0x01b4: reply_spectra(d, 0.97, 0.4); return 0;               /* before the instrument's correction */
    case 0x01b3: if (d->kind != MAC) return DE_INVALID_COMMAND; reply("%.2f", 0.1 + 0.05 * (d->samples % 4)); return 0;
    case 0x00f7: reply_bcd_date(d->white_calibration); return 0;
    case 0x00f3: if (n < 1) return DE_INVALID_PARAMETER; d->flags[6] = p[0] != 0; return 0;  /* MacBeth mode */
    case 0x00fa: d->cyan_check = clock_now(d); d->color_done = 1; return 0;
    case 0x00fb: reply("%u", d->ambient_light_limit); return 0;
    case 0x00fc: reply_bcd_date(d->cyan_check); return 0;
    case 0x00fe: reply("%d", d->color_done); return 0;
    case 0x0100: reply("%d", d->cyan_interval); return 0;
    case 0x0103: reply("%d", d->cyan_check >= d->white_calibration); return 0;  /* cyan checked since the white calibration */
    case 0x0109: reply_bcd_date(d->qcal_color); return 0;
    case 0x010a: if (n < 7) return DE_INVALID_PARAMETER; d->qcal_color = bcd_to_time(p); return 0;
    case 0x010f:
        for (int i = 0; i < 6; i++) reply(i ? "\t%.2f" : "%.2f", d->outlier[i]);
        return 0;
    case 0x0117: reply("%.1f", d->unit_temperature); return 0;
    case 0x0118: reply("%.1f", d->surface_temperature); return 0;
    case 0x011a:                                                       /* ambient light limit, 4 bytes little-endian */
        if (!d->service || n < 4) return DE_INVALID_PARAMETER;
        d->ambient_light_limit = p[0] | p[1] << 8 | p[2] << 16 | (u32)p[3] << 24; return 0;
    case 0x0266: reply("%d", d->operation_mode); return 0;
    case 0xff34:                                                       /* outlier limits: six big-endian floats */
        if (!d->service || n < 24) return DE_INVALID_PARAMETER;
        for (int i = 0; i < 6; i++) {
            u32 v = (u32)p[4 * i] << 24 | p[4 * i + 1] << 16 | p[4 * i + 2] << 8 | p[4 * i + 3];
            float f;
            memcpy(&f, &v, sizeof(f));
            d->outlier[i] = f;
        }
        return 0;
    case 0xff60:                                                       /* set operation mode: 0, mode */
        if (!d->service || n < 2 || p[1] > 1) return DE_INVALID_PARAMETER;
        d->operation_mode = p[1]; return 0;
    case 0x1000: return 0;                                             /* no manual activity */
    case 0x1500: reply("%d", d->record_count); return 0;
    case 0x1501:
        index = n >= 2 ? p[0] | p[1] << 8 : -1;
        if (index < 0 || index >= d->record_count) return DE_INVALID_PARAMETER;
        reply_record(d, &d->records[index]);
        return 0;
    case 0x150e: d->record_count = 0; return 0;
    case 0x150f:
        if (n < 2 || !find_record(d, p[0] | p[1] << 8, &index)) return DE_INVALID_PARAMETER;
        memmove(&d->records[index], &d->records[index + 1], (d->record_count - index - 1) * sizeof(struct record));
        d->record_count--;
        return 0;
    case 0x1512: d->jobs = d->next_job = 0; return 0;                  /* new worklist: its name follows */
    case 0x1513:
        index = n >= 2 ? p[0] | p[1] << 8 : -1;
        if (index < 0) return DE_INVALID_PARAMETER;
        if (index >= MAX_RECORDS) return DE_MEMORY_FULL;
        snprintf(d->joblist[index], sizeof(d->joblist[index]), "%.*s", n - 2, (const char *)p + 2);
        if (index >= d->jobs) d->jobs = index + 1;
        return 0;
    }
    return DE_INVALID_COMMAND;
}

/* ---- AM3 ---- */

static const int am3_geometries[3] = { 2, 3, 5 };   /* 25, 45, 110 */

static void reply_am3_job(struct device *d, int index)
{
    const char *job = d->am3_jobs[index];
    time_t t = clock_now(d);
    struct tm tm;
    gmtime_r(&t, &tm);
    reply("\"%.8s\"\t\"%.20s\"\t\"%04d-%02d-%02d\"\t\"%02d:%02d:%02d\"", job, job + 8, tm.tm_year + 1900,
          tm.tm_mon + 1, tm.tm_mday, tm.tm_hour, tm.tm_min, tm.tm_sec);
    for (int g = 0; g < 3; g++)
        for (int w = 0; w < WAVES; w++) reply("\t%.2f", reflectance(d->samples, am3_geometries[g], w));
    reply("\t\"%.20s\"\t\"\"\t%d\t%d", job + 28, d->am3_job_count, d->am3_job_count);
}

static u32 command_am3(struct device *d, int code, const u8 *p, int n)
{
    if ((code & 0xff) == 0xf8) { d->calibration_interval = code >> 8; reply("0"); return 0; }
    if ((code & 0xff) == 0xfd) { d->cyan_interval = code >> 8; reply("0"); return 0; }
    switch (code) {
    case 0x0000:                                                       /* id, serial, catalog, type, subtype, versions */
        reply("\"%s\"\t%d\t\"%d\"\t%d\t%d\t\"1.2\"\t\"%s\"\t2\t\"3.1\"", d->name, d->serial, d->catalog, d->type,
              d->subtype, d->firmware);
        return 0;
    case 0x0001: reply("1\t2\t2\t5\t17"); return 0;                 /* bootloader 1.2, firmware 2.5.17 */
    case 0x0002: case 0x0013: case 0x0025: case 0x0035: case 0x0036: case 0x0037: case 0x00e3: case 0x00e4: case 0x00fa:
        return command_mac(d, code, p, n);                             /* taken as the BYK-mac i takes them */
    case 0x0003: reply("1\t1"); return 0;
    case 0x0005: if (n < 7) return DE_INVALID_PARAMETER;
        d->clock_offset = (long)(bcd_to_time(p) - time(NULL)); return 0;
    case 0x0007: reply("%d", d->flags[7]); return 0;
    case 0x000c: {
        static const int am3_flag[10] = { 0, 1, 2, 3, 4, 7, 11, 12, 13, 14 };
        for (int i = 0; i < 10; i++) reply(i ? "\t%d" : "%d", d->flags[am3_flag[i]]);
        return 0;
    }
    case 0x000d: reply("%.1f", d->unit_temperature); return 0;
    case 0x0011: reply("%d", d->catalog); return 0;
    case 0x001a: reply_date_string(clock_now(d), 1); return 0;
    case 0x00ca: take_measurement(d); return 0;
    case 0x00e1: reply("0"); return 0;
    case 0x00f5:
        for (int g = 0; g < 3; g++)
            for (int w = 0; w < WAVES; w++)
                reply(g + w ? "\t%.2f" : "%.2f", reflectance(d->samples, am3_geometries[g], w));
        return 0;
    case 0x00f7: reply_bcd_date(d->white_calibration); return 0;
    case 0x00f9: reply("%d", d->calibration_interval); return 0;
    case 0x00fc: reply_bcd_date(d->cyan_check); return 0;
    case 0x00fe: reply("%d", d->color_done); return 0;
    case 0x0100: reply("%d", d->cyan_interval); return 0;
    case 0x0103: reply("1"); return 0;
    case 0x0107: reply("%.1f", d->surface_temperature); return 0;
    case 0x0109: reply_bcd_date(d->qcal_color); return 0;
    case 0x010a: if (n < 7) return DE_INVALID_PARAMETER; d->qcal_color = bcd_to_time(p); return 0;
    case 0x012c: reply("%d", d->chinese); return 0;
    case 0x012d: if (n < 1) return DE_INVALID_PARAMETER; d->chinese = p[0] != 0; return 0;
    case 0x1000:                                                       /* job: list name(8) item(20) car make(20) */
        if (n == 0) return 0;                                          /* nothing sent: no manual activity */
        if (d->am3_job_count == MAX_RECORDS) return DE_MEMORY_FULL;
        snprintf(d->am3_jobs[d->am3_job_count++], sizeof(d->am3_jobs[0]), "%.*s", n, (const char *)p);
        reply("%d", MAX_RECORDS - d->am3_job_count);
        return 0;
    case 0x1002: case 0x1003:
        if (code == 0x1002) d->am3_upload = 0;
        if (d->am3_upload >= d->am3_job_count) return DE_INVALID_PARAMETER;
        reply_am3_job(d, d->am3_upload++);
        return 0;
    case 0x1004:                                                       /* car make(20) */
        if (d->am3_cars == MAX_RECORDS) return DE_MEMORY_FULL;
        d->am3_cars++;
        reply("%d", MAX_RECORDS - d->am3_cars);
        return 0;
    case 0x1008: reply("%d", d->am3_job_count); return 0;
    case 0x1013: d->am3_job_count = 0; reply("0"); return 0;
    case 0x1014: d->am3_cars = 0; return 0;
    case 0x1015: reply("0"); return 0;
    }
    return DE_INVALID_COMMAND;
}

/* ---- TriGloss ---- */

static u32 command_trigloss(struct device *d, int code, const u8 *p, int n)
{
    switch (code) {
    case 0x0000: reply_info(d); return 0;
    case 0x0007: {
        struct tm tm;
        gmtime_r(&d->gloss_calibration, &tm);
        reply("%d\t%04d-%02d-%02d %02d:%02d:%02d", d->gloss_calibrated ? 0 : 1, tm.tm_year + 1900, tm.tm_mon + 1,
              tm.tm_mday, tm.tm_hour, tm.tm_min, tm.tm_sec);
        return 0;
    }
    case 0x0011: reply("%d", d->catalog); return 0;
    case 0x0017:                                                       /* values of the last measurement */
        reply("5\t%d\t0\t%.1f\t%.1f\t%.1f\t%.1f\t0\t0\t0\t%d\t%d\t%d\t0", d->thickness_mode, d->gloss[0], d->gloss[1],
              d->gloss[2], d->thickness, !d->gloss_calibrated, !d->gloss_calibrated, !d->gloss_calibrated);
        return 0;
    case 0x0027: reset_settings(d); return 0;
    case 0x0039: {                                                     /* calibration status */
        int s = !d->gloss_calibrated;
        reply("%d\t%d\t%d\t%d\t%d", s, s, s, !d->thickness_calibrated[0], !d->thickness_calibrated[1]);
        return 0;
    }
    case 0x0040: d->gloss_calibrated = 1; d->gloss_calibration = clock_now(d); return 0;
    case 0x0509:
        d->samples++;
        d->gloss[0] = 40.0 + 2.5 * (d->samples % 4);
        d->gloss[1] = 75.0 + 1.5 * (d->samples % 4);
        d->gloss[2] = 90.0 + 0.5 * (d->samples % 4);
        return 0;
    }
    if ((code & 0xff) == 0x11) return 0;                               /* beeper on / off */
    if ((code & 0xff) == 0x37) {                                       /* thickness in mode (code >> 8) */
        if (d->catalog != 4564 || (code >> 8) > 2) return DE_INVALID_PARAMETER;
        d->thickness_mode = code >> 8;
        d->thickness = 35.0 + 1.5 * (++d->samples % 5);
        return 0;
    }
    if ((code & 0xff) == 0x38) {                                       /* calibrate thickness: mode, zero/air */
        if (d->catalog != 4564 || (code >> 8) > 1 || n < 1 || p[0] < 1 || p[0] > 2) return DE_INVALID_PARAMETER;
        d->thickness_calibrated[code >> 8] = 1;
        return 0;
    }
    return DE_INVALID_COMMAND;
}

/* ---- exported functions ---- */

u32 BYKCom_VersionDLL(char *res, int max)
{
    snprintf(res, max, "1.0.0");
    return 0;
}

u32 BYKCom_Settings(const char *settings)
{
    (void)settings;
    return 0;
}

u32 BYKCom_ListDevices(char *res, int max, int *written)
{
    init();
    out_len = 0;
    for (int i = 0; i < DEVICE_COUNT; i++) {
        struct device *d = &devices[i];
        reply("%d\t\"%s\"\t%d\t%d\t%d\t%s\t%d\r\n", d->port, d->name, d->type, d->subtype, d->serial, d->firmware,
              d->catalog);
    }
    if (out_len >= max) return PE_MORE_OUTPUT_SPACE;
    memcpy(res, out, out_len + 1);
    *written = out_len;
    return 0;
}

u32 BYKCom_Open(int port, int *handle)
{
    init();
    if (open_device) return PE_CANNOT_OPEN_USB;
    for (int i = 0; i < DEVICE_COUNT; i++)
        if (devices[i].port == port) {
            open_device = &devices[i];
            *handle = 0x100 + port;
            return 0;
        }
    return PE_NO_UNIT;
}

u32 BYKCom_Close(int handle)
{
    if (!open_device || handle != 0x100 + open_device->port) return PE_NO_UNIT;
    open_device = NULL;
    return 0;
}

u32 BYKCom_FmtCommand(int handle, const u8 *cmd, int len, char *res, int max, int *written)
{
    *written = 0;
    if (!open_device || handle != 0x100 + open_device->port) return PE_CANNOT_WRITE;
    if (len < 1) return DE_INVALID_COMMAND;
    int code = len > 1 ? cmd[0] | cmd[1] << 8 : cmd[0];
    const u8 *p = cmd + (len > 1 ? 2 : 1);
    int n = len > 1 ? len - 2 : 0;
    out_len = 0;
    u32 result;
    switch (open_device->kind) {
    case AM3: result = command_am3(open_device, code, p, n); break;
    case TRIGLOSS: result = command_trigloss(open_device, code, p, n); break;
    default: result = command_mac(open_device, code, p, n); break;
    }
    if (result) return result;
    if (out_len >= max) return PE_MORE_OUTPUT_SPACE;
    memcpy(res, out, out_len + 1);
    *written = out_len;
    return 0;
}

/* 8-bit camera images (last photo 0x0065, dark photo 0x006f) as raw bytes */
u32 sicUSBRawCommand(int handle, const u8 *cmd, int len, u8 *res, int max, int *written)
{
    *written = 0;
    if (!open_device || handle != 0x100 + open_device->port) return PE_CANNOT_WRITE;
    int code = len > 1 ? cmd[0] | cmd[1] << 8 : -1;
    if ((open_device->kind != MAC && open_device->kind != AM6I) || (code != 0x0065 && code != 0x006f))
        return DE_INVALID_COMMAND;
    int size = max < IMAGE_SIZE ? max : IMAGE_SIZE;
    for (int i = 0; i < size; i++)
        res[i] = code == 0x006f ? 4 : (u8)((i % 640) * 255 / 639 * open_device->camera_done);
    *written = size;
    return 0;
}

/* kernel32 */
void *LoadLibrary(const char *path)
{
    void *h = dlopen(path, RTLD_NOW);
    if (!h) last_error = 126;   /* module not found */
    return h;
}

u32 GetLastError(void) { return last_error; }

void SetLastError(u32 code) { last_error = code; }
