/* Stand-in for libAudioProcess / libtestTuner (Tuner.cs, Tuner_Internal.cs): pitch of a frame of float samples. */
#include <stdint.h>
#include <stdlib.h>
#include "pitch.h"
typedef struct { void *soundArr; int soundLength; float *data; int frameLength; float sampleRate; uint8_t *_tuneArr; uint8_t _stringNum; int _adKey; } RecognizeData;
typedef struct { float fre, fre1, freAmp, correctFre, power; int *chord_statusArr; float *chord_freArr; int chord_status, chord_length, chord_validStatus; } ToneData;
float __audio_tune(float *data, int length, float samplate) { return data ? detect_pitch(data, length, samplate) : 0; }
static ToneData g_tone;
/* both C# overloads land here (a reference frequency array, when passed, is not used) */
ToneData *audio_tune(RecognizeData *r) {
  ToneData t = {0}; if (r) { float *x = r->data ? r->data : (float *)r->soundArr; int n = r->data ? r->frameLength : r->soundLength;
    if (x && n > 0) { t.fre = t.correctFre = detect_pitch(x, n, r->sampleRate); t.power = t.freAmp = frame_rms(x, n); } }
  g_tone = t; return &g_tone;
}
ToneData *fake_audio_tune(RecognizeData *r) { ToneData t = {0}; t.fre = t.correctFre = 440; t.power = t.freAmp = 1; g_tone = t; return &g_tone; }
