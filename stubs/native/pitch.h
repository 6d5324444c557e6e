/* Stand-in DSP shared by the audio-engine stand-ins: level and fundamental frequency of a frame (YIN-style difference function). */
#ifndef PITCH_H
#define PITCH_H
#include <math.h>
static float frame_rms(const float *x, int n) { double s = 0; for (int i = 0; i < n; i++) s += x[i] * x[i]; return n > 0 ? (float)sqrt(s / n) : 0; }
/* returns Hz, or 0 when the frame has no clear pitch; x must hold n samples, n >= 2 * rate / 55 */
static float detect_pitch(const float *x, int n, float rate) {
  if (n < 64 || rate <= 0 || frame_rms(x, n) < 1e-4f) return 0;
  int minLag = (int)(rate / 2200), maxLag = (int)(rate / 55); if (minLag < 2) minLag = 2;
  if (maxLag > n / 2) maxLag = n / 2; int W = n - maxLag; if (W < 32 || maxLag <= minLag) return 0;
  static float d[4096]; if (maxLag >= 4096) maxLag = 4095;
  double run = 0; d[0] = 1;
  for (int tau = 1; tau <= maxLag; tau++) {
    double s = 0; for (int i = 0; i < W; i++) { double v = x[i] - x[i + tau]; s += v * v; }
    run += s; d[tau] = run > 0 ? (float)(s * tau / run) : 1;
  }
  int best = -1;
  for (int tau = minLag; tau < maxLag; tau++) if (d[tau] < 0.15f) { while (tau + 1 < maxLag && d[tau + 1] < d[tau]) tau++; best = tau; break; }
  if (best < 0) return 0;
  float a = d[best - 1], b = d[best], c = d[best + 1], den = a - 2 * b + c, off = den != 0 ? 0.5f * (a - c) / den : 0;
  if (off > 1 || off < -1) off = 0;
  return rate / (best + off);
}
#endif
