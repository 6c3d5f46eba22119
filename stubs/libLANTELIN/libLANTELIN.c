/*
 * Stand-in for libLANTELIN, the LANTELIN sensor SDK (a native library): every entry point that
 * LibLANTELIN.cs imports, plus host_* calls with which the host switches sensors on, tilts them
 * and sends any event. There is no radio: a sensor exists once the host switches it on.
 */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <ctype.h>

typedef void (*EventDelegate)(const char *status, const char *message);
typedef void (*LogDelegate)(int level, const char *message);

typedef struct
{
    char type[32], id[64];
    unsigned vendor, device, version;
    int battery;
} Sensor;

static EventDelegate s_event;
static LogDelegate s_log;
static Sensor s_sensors[8];
static int s_count, s_connected = -1, s_scanning;
static float s_tilt[2];

static void send(const char *status, const char *message)
{
    if (s_event)
        s_event(status, message);
}

static void sendf(const char *status, const char *format, ...)
{
    char message[256];
    va_list args;
    va_start(args, format);
    vsnprintf(message, sizeof message, format, args);
    va_end(args);
    send(status, message);
}

static void found(const Sensor *s)
{
    sendf("setString", "SENSOR_state:%s:FOUND:%s", s->type, s->id);
    sendf("foundSensor", "%s:%u:%u:%u:%s", s->type, s->vendor, s->device, s->version, s->id);
}

void setLogCallback(LogDelegate logDelegate) { s_log = logDelegate; }

void init(const char *xmlSettings, EventDelegate eventDelegate)
{
    (void)xmlSettings;
    s_event = eventDelegate;
    send("isInitialized", "");
}

void scan(void)
{
    s_scanning = 1;
    send("setString", "SENSOR_state::SCANNING:");
    for (int i = 0; i < s_count; i++)
        found(&s_sensors[i]);
}

void connectSensor(const char *sensorId)
{
    for (int i = 0; i < s_count; i++)
    {
        if (strcmp(s_sensors[i].id, sensorId) == 0)
        {
            s_scanning = 0;
            s_connected = i;
            sendf("setString", "SENSOR_state:%s:CONNECTED:%s", s_sensors[i].type, sensorId);
            send("setInt", "LANTELIN_connected:1");
            sendf("setInt", "LANTELIN_batteryLevel:%d", s_sensors[i].battery);
            return;
        }
    }
    send("setString", "SENSOR_state::NOT_FOUND:");
}

void disconnectSensor(void)
{
    if (s_connected < 0)
        return;
    sendf("setString", "SENSOR_state:%s:DISCONNECTED:", s_sensors[s_connected].type);
    send("setInt", "LANTELIN_connected:0");
    s_connected = -1;
}

void calibrate(void)
{
    if (s_connected < 0)
        return;
    for (int p = 10; p <= 100; p += 10)
        sendf("setFixed", "LANTELIN_startProgress:%d", p);
    send("goto", "START");
}

int isConnected(void) { return s_connected >= 0; }

void getSensorData(float *outData)
{
    outData[0] = s_connected >= 0 ? s_tilt[0] : 0;
    outData[1] = s_connected >= 0 ? s_tilt[1] : 0;
}

const char *getLanguage(void)
{
    static char lang[3];
    const char *env = getenv("LANG");
    strcpy(lang, "en");
    if (env && isalpha((unsigned char)env[0]) && isalpha((unsigned char)env[1]) && strcmp(env, "POSIX") != 0)
    {
        lang[0] = (char)tolower((unsigned char)env[0]);
        lang[1] = (char)tolower((unsigned char)env[1]);
    }
    return lang;
}

void printLog(int level, const char *message)
{
    if (s_log)
        s_log(level, message);
}

void finalize(void)
{
    disconnectSensor();
    s_scanning = 0;
    s_event = NULL;
}

/* ---- the host's side (not SDK calls) ---- */

void host_sensorOn(const char *type, unsigned vendor, unsigned device, unsigned version, const char *id, int battery)
{
    if (s_count == 8)
        return;
    Sensor *s = &s_sensors[s_count++];
    snprintf(s->type, sizeof s->type, "%s", type);
    snprintf(s->id, sizeof s->id, "%s", id);
    s->vendor = vendor;
    s->device = device;
    s->version = version;
    s->battery = battery;
    if (s_scanning)
        found(s);
}

void host_tilt(float x, float y)
{
    s_tilt[0] = x;
    s_tilt[1] = y;
}

void host_send(const char *status, const char *message) { send(status, message); }

void host_reset(void)
{
    s_count = 0;
    s_connected = -1;
    s_scanning = 0;
    s_tilt[0] = s_tilt[1] = 0;
}
