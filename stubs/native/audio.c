/* Stand-in for libnative-lib (the phone's audio engine, AudioProcess_Internal.cs): handles and settings kept, audio tracks
   played by the clock, a latency test that reports a delay, and a microphone that hears the WAV file named by APP_MIC_WAV
   (silence without one); the pitch heard is reported as the phone reports it to AndroidCallbackHelper.
   Results reach C# by polling (stubs/Plugins/AudioPluginBridge.cs turns them into UnitySendMessage calls to
   AndroidCallbackHelper, as the phone's Java side does): audioBridge_poll(float *out, int cap) (call it from
   one thread, about every 20 ms) advances the clock, then fills rows of 5 floats {kind, v0, v1, v2, v3}:
     1  stave   (status 1 heard / 0 missed, beatIndex, isExistEndPoint 0, offsetTime in 20 ms units, + = late)
     2  tuner   (fre Hz, amp)              3  delay test (fre 0, delay seconds)
     4  volume  (level 0..1)               16 chord (fre Hz, amp, 1 if it matches an expected note else 0)
   and audioBridge_log() returns the next device log line ("[device] ...") or NULL. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <stdint.h>
#include <time.h>
#include <pthread.h>
#include "pitch.h"

float getFilterDB(void); /* libAudioAnalyze */

uint64_t getTimeStamp(void) { struct timespec ts; clock_gettime(CLOCK_MONOTONIC, &ts); return (uint64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000; }

/* ---------- event and log queues ---------- */
static pthread_mutex_t g_mx = PTHREAD_MUTEX_INITIALIZER;
#define QN 2048
static float g_q[QN][5]; static int g_qh, g_qt;
static char g_log[256][240]; static int g_lh, g_lt; static char g_logOut[240];
static void push(int kind, float a, float b, float c, float d) {
  pthread_mutex_lock(&g_mx); if ((g_qt + 1) % QN != g_qh) { float *r = g_q[g_qt]; r[0] = kind; r[1] = a; r[2] = b; r[3] = c; r[4] = d; g_qt = (g_qt + 1) % QN; }
  pthread_mutex_unlock(&g_mx);
}
static void logf_(const char *fmt, ...) __attribute__((format(printf, 1, 2)));
#include <stdarg.h>
static void logf_(const char *fmt, ...) {
  pthread_mutex_lock(&g_mx); if ((g_lt + 1) % 256 != g_lh) { va_list ap; va_start(ap, fmt); vsnprintf(g_log[g_lt], 240, fmt, ap); va_end(ap); g_lt = (g_lt + 1) % 256; }
  pthread_mutex_unlock(&g_mx);
}

/* ---------- handles ---------- */
#define MAGIC 0x41505321
typedef struct { char file[512]; int durMs; float start; int silent, ended; } Track;
typedef struct { uint64_t ts; float dur; float fre[16]; int nf, beatIndex, done; } Expect;
typedef struct { float fre, fre1, freAmp, correctFre, power; int *chord_statusArr; float *chord_freArr; int chord_status, chord_length, chord_validStatus; } ToneData;
typedef void (*ChordCb)(ToneData *, int);
typedef struct AP {
  int magic, kind; /* 1 engine, 2 latency test */
  int rate, running, recognize, tuneCal, chordCal, volCal, es, writeRec, tuneType, recType, playVolume; float delay;
  Track tr[32]; int ntr, playing; uint64_t playT0;
  Expect ex[64]; int nex;
  int tune[32], ntune, capo, key; ChordCb chordCb;
  float *wav; long nwav; int wavRate; double pos; uint64_t lastT; float lastVol; uint64_t lastVolT;
  char file[512]; uint64_t testT0; int testing;
  struct AP *next;
} AP;
static AP *g_all;
static pthread_mutex_t g_apx = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP; /* handles vs the bridge thread's clock */
#define L pthread_mutex_lock(&g_apx)
#define U pthread_mutex_unlock(&g_apx)
static AP *ok(void *p) { AP *a = p; if (!a) return NULL; for (AP *x = g_all; x; x = x->next) if (x == a && a->magic == MAGIC) return a; return NULL; }
static AP *make(int kind) { AP *a = calloc(1, sizeof *a); a->magic = MAGIC; a->kind = kind; a->playVolume = 0;
  L; a->next = g_all; g_all = a; U; return a; }
static void drop(AP *a) { L; for (AP **p = &g_all; *p; p = &(*p)->next) if (*p == a) { *p = a->next; break; }
  a->magic = 0; free(a->wav); free(a); U; }

/* ---------- WAV (PCM 8/16/24/32 bit or float32, any channels -> mono) ---------- */
static int load_wav(const char *path, float **out, long *n, int *rate) {
  FILE *f = fopen(path, "rb"); if (!f) return 0;
  unsigned char h[12]; if (fread(h, 1, 12, f) != 12 || memcmp(h, "RIFF", 4) || memcmp(h + 8, "WAVE", 4)) { fclose(f); return 0; }
  int fmt = 0, ch = 0, bits = 0; *rate = 0; unsigned char c[8];
  while (fread(c, 1, 8, f) == 8) {
    uint32_t len = c[4] | c[5] << 8 | c[6] << 16 | (uint32_t)c[7] << 24;
    if (!memcmp(c, "fmt ", 4)) { unsigned char b[40] = {0}; size_t r = fread(b, 1, len < 40 ? len : 40, f); (void)r; if (len > 40) fseek(f, len - 40, SEEK_CUR);
      fmt = b[0] | b[1] << 8; ch = b[2] | b[3] << 8; *rate = b[4] | b[5] << 8 | b[6] << 16 | b[7] << 24; bits = b[14] | b[15] << 8;
      if (fmt == 0xFFFE && len >= 26) fmt = b[24] | b[25] << 8; if (len & 1) fseek(f, 1, SEEK_CUR); }
    else if (!memcmp(c, "data", 4)) {
      if (!ch || !bits || !*rate) break; int bps = bits / 8; long frames = len / (bps * ch);
      unsigned char *raw = malloc(len ? len : 1); long got = (long)fread(raw, 1, len, f); frames = got / (bps * ch);
      float *m = calloc(frames + 1, sizeof(float));
      for (long i = 0; i < frames; i++) { double s = 0; for (int k = 0; k < ch; k++) { unsigned char *p = raw + (i * ch + k) * bps; double v = 0;
          if (fmt == 3 && bits == 32) { float fv; memcpy(&fv, p, 4); v = fv; }
          else if (bits == 8) v = (p[0] - 128) / 128.0;
          else if (bits == 16) v = (int16_t)(p[0] | p[1] << 8) / 32768.0;
          else if (bits == 24) v = ((int32_t)((uint32_t)p[0] << 8 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 24) >> 8) / 8388608.0;
          else if (bits == 32) v = (int32_t)(p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24) / 2147483648.0;
          s += v; } m[i] = (float)(s / ch); }
      free(raw); fclose(f); *out = m; *n = frames; return frames > 0;
    } else fseek(f, len + (len & 1), SEEK_CUR);
  }
  fclose(f); return 0;
}

/* ---------- the clock: microphone hops, expected beats, tracks, latency test ---------- */
static float midi_fre(int p) { return 440.0f * powf(2.0f, (p - 69) / 12.0f); }
static int matches(float f, float g) { if (f <= 0 || g <= 0) return 0; float r = f / g; for (int o = 0; o < 3; o++) { float q = r / (1 << o); if (q > 0.97f && q < 1.03f) return 1; q = r * (1 << o); if (q > 0.97f && q < 1.03f) return 1; } return 0; }
static void hop(AP *a, uint64_t now, float fre, float amp) {
  if (a->tuneCal && fre > 0) push(2, fre, amp, 0, 0);
  int hit = 0;
  for (int i = 0; i < a->nex; i++) { Expect *e = &a->ex[i]; if (e->done) continue;
    double at = (double)e->ts + a->delay * 1000.0, win = e->dur > 300 ? e->dur : 300;
    if (fre > 0 && now + 200 >= at && now <= at + win) for (int k = 0; k < e->nf; k++) if (matches(fre, e->fre[k])) {
      hit = 1; e->done = 1; if (a->recognize) push(1, 1, (float)e->beatIndex, 0, (float)(int)((now - at) / 20.0)); break; }
    if (!e->done && now > at + win) { e->done = 1; if (a->recognize) push(1, 0, (float)e->beatIndex, 0, 0); }
  }
  if (a->chordCal && fre > 0) push(16, fre, amp, (float)hit, 0);
  if (a->volCal && now - a->lastVolT >= 100) { a->lastVolT = now; push(4, amp > 1 ? 1 : amp, 0, 0, 0); }
}
static void advance(AP *a, uint64_t now) {
  if (a->kind == 2) { if (a->testing && now - a->testT0 >= 1500) { a->testing = 0; push(3, 0, 0.12f, 0, 0);
      logf_("[device] latency test: played %s, heard it back after 120 ms", a->file); } return; }
  if (a->playing) for (int i = 0; i < a->ntr; i++) { Track *t = &a->tr[i];
    if (!t->ended && t->durMs > 0 && now - a->playT0 >= (uint64_t)(t->durMs - t->start * 1000 > 0 ? t->durMs - t->start * 1000 : 0)) { t->ended = 1; logf_("[device] audio track %d ended (%s)", i, t->file); } }
  if (!a->running) { a->lastT = now; return; }
  const int HOP = 50; if (now - a->lastT > 2000) a->lastT = now - 2000;
  float gate = powf(10.0f, getFilterDB() / 20.0f);
  while (now - a->lastT >= HOP) {
    a->lastT += HOP; float fre = 0, amp = 0;
    if (a->wav && a->nwav > 0) {
      int need = (int)(a->wavRate / 55) * 2 + 256; if (need > 4000) need = 4000; static float fr[4096];
      a->pos += a->wavRate * HOP / 1000.0; if (a->pos >= a->nwav) a->pos -= a->nwav * (long)(a->pos / a->nwav); /* the file loops */
      long st = (long)a->pos - need; for (int i = 0; i < need; i++) { long k = st + i; while (k < 0) k += a->nwav; fr[i] = a->wav[k % a->nwav]; }
      amp = frame_rms(fr, need); if (amp >= gate) fre = detect_pitch(fr, need, (float)a->wavRate); else amp = 0;
    }
    hop(a, a->lastT, fre, amp);
  }
}
int audioBridge_poll(float *out, int cap) {
  uint64_t now = getTimeStamp();
  L; for (AP *a = g_all; a; a = a->next) advance(a, now); U;
  int n = 0; pthread_mutex_lock(&g_mx);
  while (g_qh != g_qt && n < cap) { memcpy(out + 5 * n, g_q[g_qh], sizeof(float) * 5); g_qh = (g_qh + 1) % QN; n++; }
  pthread_mutex_unlock(&g_mx);
  L; for (int i = 0; i < n; i++) if (out[5 * i] == 16) for (AP *a = g_all; a; a = a->next) if (a->chordCb) {
    static int st[1]; static float fr[1]; st[0] = (int)out[5 * i + 3]; fr[0] = out[5 * i + 1];
    ToneData t = {out[5 * i + 1], 0, out[5 * i + 2], out[5 * i + 1], out[5 * i + 2], st, fr, st[0] ? 0 : 1, 1, 1}; a->chordCb(&t, 1); }
  U; return n;
}
const char *audioBridge_log(void) {
  const char *r = NULL; pthread_mutex_lock(&g_mx);
  if (g_lh != g_lt) { strcpy(g_logOut, g_log[g_lh]); g_lh = (g_lh + 1) % 256; r = g_logOut; }
  pthread_mutex_unlock(&g_mx); return r;
}

/* ---------- entry points ---------- */
void *audioProcess_new(int rate) { AP *a = make(1); a->rate = rate; logf_("[device] audio engine created (%d Hz)", rate); return a; }
void audioProcess_start(void *p) { L;
  AP *a = ok(p); if (!a) { U; return; } const char *w = getenv("APP_MIC_WAV");
  if (!a->wav && w && *w) { if (load_wav(w, &a->wav, &a->nwav, &a->wavRate)) logf_("[device] microphone hears %s (%ld samples at %d Hz)", w, a->nwav, a->wavRate);
    else logf_("[device] microphone: cannot read WAV %s, silence", w); }
  a->running = 1; a->lastT = getTimeStamp(); logf_("[device] microphone on%s", a->wav ? "" : " (silence)");
 U; }
void audioProcess_pause(void *p) { AP *a = ok(p); if (a && a->running) { a->running = 0; logf_("[device] microphone off"); } }
void audioProcess_free(void *p) { AP *a = ok(p); if (a) { logf_("[device] audio engine freed"); drop(a); } }
void *audioProcess_enableRecognize(void *p, int f) { AP *a = ok(p); if (a) a->recognize = f; return p; }
void *audioProcess_enableWriteRecordFile(void *p, int f) { AP *a = ok(p); if (a) a->writeRec = f; return p; }
int audioProcess_resetWriteRecordFile(void *p) { return ok(p) ? 1 : 0; }
float audioProcess_enableTuneCal(void *p, int f) { AP *a = ok(p); if (a) a->tuneCal = f; return 0; }
float audioProcess_enableChordCal(void *p, int f) { AP *a = ok(p); if (a) a->chordCal = f; return 0; }
float audioProcess_enableRecordVolumeCal(void *p, int f) { AP *a = ok(p); if (a) a->volCal = f; return 0; }
void audioProcess_enableES(void *p, int f) { AP *a = ok(p); if (a) a->es = f; }
void audioProcess_setTuneType(void *p, int *t) { AP *a = ok(p); if (a && t) a->tuneType = *t; }
void audioProcess_setRecognizeType(void *p, int *t) { AP *a = ok(p); if (a && t) a->recType = *t; }
void audioProcess_setAudioDelay(void *p, float d) { AP *a = ok(p); if (a) a->delay = d; }
int audioProcess_getAudioPlayVolume(void *p) { AP *a = ok(p); return a ? a->playVolume : 0; }
void audioProcess_setAudioPlayVolume(void *p, int v) { AP *a = ok(p); if (a) { a->playVolume = v; logf_("[device] playback volume %d", v); } }
void audioProcess_setChordCallBack(void *p, void *cb) { AP *a = ok(p); if (a) a->chordCb = (ChordCb)cb; }
void audioProcess_setChordInfor(void *p, int *tune, int n, int capo, int key) { L;
  AP *a = ok(p); if (!a) { U; return; } a->ntune = n > 32 ? 32 : n < 0 ? 0 : n; if (tune) memcpy(a->tune, tune, sizeof(int) * a->ntune); a->capo = capo; a->key = key;
 U; }
/* frequencies of (string, fret) pairs: open-string pitch of the tuning set by setChordInfor (standard guitar without one) */
float *audioProcess_setChordFreArr(void *p, int *pairs, int n, int *valid, int nvalid) {
  static const int guitar[6] = {64, 59, 55, 50, 45, 40}; AP *a = ok(p); int m = n / 2; float *r = malloc(sizeof(float) * (m + 1));
  for (int i = 0; i < m; i++) { int s = pairs[2 * i] - 1, fret = pairs[2 * i + 1], open;
    if (a && a->ntune > 0) open = s >= 0 && s < a->ntune ? a->tune[s] : a->tune[0]; else open = guitar[s >= 0 && s < 6 ? s : 0];
    r[i] = midi_fre(open + fret + (a ? a->capo : 0)); }
  return r;
}
typedef struct { uint64_t timeStamp; float duration; int *soundArr; int soundLength; int beatIndex; uint8_t *_tuneArr; uint8_t _stringNum; int _adKey;
  int sfftFlag, sfft_isFirst; float *sfft_referFreArr; int sfft_referLength; float *sfft_tieFreArr; int sfft_tieFreLength;
  float *sfft_validFreArr; int sfft_validFreLength; int sfft_isBeforeSame, sfft_enableDetectEndPoint; } AudioEvent;
/* an expected beat: its frequencies are sfft_referFreArr when given, else soundArr read as MIDI pitches (values 21..108),
   else soundArr as (string, fret) pairs on _tuneArr; string 0 (no string, as the score engine stand-in writes) = the fret is the MIDI pitch */
void audioProcess_audioDispatch(void *p, AudioEvent *ev) { L;
  AP *a = ok(p); if (!a || !ev) { U; return; }
  if (a->nex == 64) { int k = 0; for (int i = 0; i < 64; i++) if (!a->ex[i].done) a->ex[k++] = a->ex[i]; a->nex = k; if (k == 64) a->nex = 63; }
  Expect *e = &a->ex[a->nex++]; memset(e, 0, sizeof *e); e->ts = ev->timeStamp; e->dur = ev->duration; e->beatIndex = ev->beatIndex;
  if (ev->sfft_referFreArr && ev->sfft_referLength > 0) for (int i = 0; i < ev->sfft_referLength && e->nf < 16; i++) e->fre[e->nf++] = ev->sfft_referFreArr[i];
  else if (ev->soundArr) {
    int midi = 1; for (int i = 0; i < ev->soundLength; i++) if (ev->soundArr[i] < 21 || ev->soundArr[i] > 108) midi = 0;
    if (midi) for (int i = 0; i < ev->soundLength && e->nf < 16; i++) e->fre[e->nf++] = midi_fre(ev->soundArr[i]);
    else for (int i = 0; i + 1 < ev->soundLength && e->nf < 16; i += 2) { int s = ev->soundArr[i] - 1;
      int open = s < 0 ? 0 : ev->_tuneArr && s < ev->_stringNum ? ev->_tuneArr[s] : 64; e->fre[e->nf++] = midi_fre(open + ev->soundArr[i + 1]); }
  }
  if (e->nf == 0) e->done = 1;
 U; }
void audioProcess_addAudioTrackFileName(void *p, int durMs, const char *file) { L;
  AP *a = ok(p); if (!a || a->ntr == 32) { U; return; } Track *t = &a->tr[a->ntr++]; memset(t, 0, sizeof *t);
  snprintf(t->file, sizeof t->file, "%s", file ? file : ""); t->durMs = durMs;
 U; }
void audioProcess_setTrackStartTime(void *p, int i, float s) { AP *a = ok(p); if (a && i >= 0 && i < a->ntr) a->tr[i].start = s; }
void audioProcess_playAllTracks(void *p) { L;
  AP *a = ok(p); if (!a) { U; return; } a->playing = 1; a->playT0 = getTimeStamp();
  for (int i = 0; i < a->ntr; i++) { a->tr[i].ended = 0; logf_("[device] play audio track %d %s from %.2f s%s", i, a->tr[i].file, a->tr[i].start, a->tr[i].silent ? " (silent)" : ""); }
 U; }
void audioProcess_stopAllTracks(void *p) { AP *a = ok(p); if (a && a->playing) { a->playing = 0; logf_("[device] audio tracks stopped"); } }
void audioProcess_silentTrack(void *p, int i) { AP *a = ok(p); if (a && i >= 0 && i < a->ntr) { a->tr[i].silent = 1; logf_("[device] audio track %d muted", i); } }
void audioProcess_resumeSilentTrack(void *p, int i) { AP *a = ok(p); if (a && i >= 0 && i < a->ntr) { a->tr[i].silent = 0; logf_("[device] audio track %d unmuted", i); } }
void audioProcess_clearAllTracks(void *p) { L; AP *a = ok(p); if (a) { a->ntr = 0; a->playing = 0; }  U; }
void *audioProcess_createAudioDelayTest(const char *file) { AP *a = make(2); snprintf(a->file, sizeof a->file, "%s", file ? file : ""); return a; }
void *audioProcess_startAudioDelayTest(void *p) { AP *a = ok(p); if (a && a->kind == 2) { a->testing = 1; a->testT0 = getTimeStamp(); logf_("[device] latency test: playing %s", a->file); } return p; }
void *audioProcess_destroyAudioDelayTest(void *p) { AP *a = ok(p); if (a && a->kind == 2) drop(a); return NULL; }
