/* Stand-in for the native AudioMixerEffects plug-in that 005 NativeAudioMixerEffects imports: a three-band
   equalizer (low shelf, peak, high shelf biquads) and a small Schroeder reverb, each kept per slot.
   Buffers are interleaved; length counts floats. */
#include <math.h>
#include <stdlib.h>
#include <string.h>

#define SLOTS 64
#define COMBS 4
#define ALLPASSES 2
#define PI 3.14159265358979f

typedef struct { float b0, b1, b2, a1, a2, z1[2], z2[2]; } Biquad;
typedef struct { int ready; float master; Biquad band[3]; } Equalizer;
typedef struct { float *buf; int len, pos; float store; } Line;
typedef struct {
  int ready;
  float feedback[COMBS], damp, diffusion, wet, gain, lp, lpState[2];
  Line comb[2][COMBS], allpass[2][ALLPASSES];
} Reverb;

static Equalizer equalizers[SLOTS];
static Reverb reverbs[SLOTS];
static const int combTuning[COMBS] = { 1116, 1188, 1277, 1356 };
static const int allpassTuning[ALLPASSES] = { 556, 441 };

static int valid(int slot) { return slot >= 0 && slot < SLOTS; }

static float db(float gain) { return powf(10.0f, gain / 20.0f); }

/* kind 0: low shelf, 1: peak, 2: high shelf (RBJ cookbook) */
static void biquadInit(Biquad *f, int kind, float sr, float cutoff, float gain, float q) {
  float a = powf(10.0f, gain / 40.0f), w = 2 * PI * fminf(cutoff, sr * 0.49f) / sr;
  float c = cosf(w), alpha = sinf(w) / (2 * fmaxf(q, 0.01f)), s = 2 * sqrtf(a) * alpha;
  float b0, b1, b2, a0, a1, a2;
  if (kind == 1) {
    b0 = 1 + alpha * a; b1 = -2 * c; b2 = 1 - alpha * a; a0 = 1 + alpha / a; a1 = -2 * c; a2 = 1 - alpha / a;
  } else {
    float sign = kind == 0 ? 1.0f : -1.0f;
    b0 = a * ((a + 1) - sign * (a - 1) * c + s);
    b1 = 2 * sign * a * ((a - 1) - sign * (a + 1) * c);
    b2 = a * ((a + 1) - sign * (a - 1) * c - s);
    a0 = (a + 1) + sign * (a - 1) * c + s;
    a1 = -2 * sign * ((a - 1) + sign * (a + 1) * c);
    a2 = (a + 1) + sign * (a - 1) * c - s;
  }
  f->b0 = b0 / a0; f->b1 = b1 / a0; f->b2 = b2 / a0; f->a1 = a1 / a0; f->a2 = a2 / a0;
  memset(f->z1, 0, sizeof f->z1); memset(f->z2, 0, sizeof f->z2);
}

static float biquadRun(Biquad *f, int ch, float x) {
  float y = f->b0 * x + f->z1[ch];
  f->z1[ch] = f->b1 * x - f->a1 * y + f->z2[ch];
  f->z2[ch] = f->b2 * x - f->a2 * y;
  return y;
}

void EqualizerInitialize(int slot, float masterGain, float sampleRate,
                         float lowCutoff, float lowGain, float lowQ,
                         float midCutoff, float midGain, float midQ,
                         float highCutoff, float highGain, float highQ) {
  if (!valid(slot)) return;
  Equalizer *e = &equalizers[slot];
  e->master = db(masterGain);
  biquadInit(&e->band[0], 0, sampleRate, lowCutoff, lowGain, lowQ);
  biquadInit(&e->band[1], 1, sampleRate, midCutoff, midGain, midQ);
  biquadInit(&e->band[2], 2, sampleRate, highCutoff, highGain, highQ);
  e->ready = 1;
}

void EqualizerProcess(int slot, float *input, float *output, int length, int channels) {
  if (!valid(slot) || !equalizers[slot].ready) { memmove(output, input, sizeof(float) * length); return; }
  Equalizer *e = &equalizers[slot];
  for (int i = 0; i < length; i++) {
    int ch = channels > 1 ? i % channels : 0;
    float x = input[i];
    if (ch < 2) for (int b = 0; b < 3; b++) x = biquadRun(&e->band[b], ch, x);
    output[i] = x * e->master;
  }
}

void EqualizerReset(int slot) {
  if (!valid(slot)) return;
  for (int b = 0; b < 3; b++) {
    memset(equalizers[slot].band[b].z1, 0, sizeof(float) * 2);
    memset(equalizers[slot].band[b].z2, 0, sizeof(float) * 2);
  }
}

static void lineInit(Line *l, int len) {
  free(l->buf);
  l->len = len < 1 ? 1 : len;
  l->buf = calloc(l->len, sizeof(float));
  l->pos = 0; l->store = 0;
}

static void lineClear(Line *l) {
  if (l->buf) memset(l->buf, 0, sizeof(float) * l->len);
  l->pos = 0; l->store = 0;
}

static void reverbFree(Reverb *r) {
  for (int ch = 0; ch < 2; ch++) {
    for (int i = 0; i < COMBS; i++) { free(r->comb[ch][i].buf); r->comb[ch][i].buf = NULL; }
    for (int i = 0; i < ALLPASSES; i++) { free(r->allpass[ch][i].buf); r->allpass[ch][i].buf = NULL; }
  }
  r->ready = 0;
}

/* time: decay time in seconds (RT60), lengthened by resonance (0..1); cuthi: low-pass on the reverb input (Hz);
   cutlo: cutoff of the damping in the tail (Hz), weighted by decay (%); diffusion: allpass gain (%);
   stereo: spread of the right channel's delays (%); gain: reverb level (dB); wet: mix (%). */
void ReverbInitialize(int slot, int sr, float cuthi, float cutlo, float decay, float diffusion,
                      float gain, float resonance, float stereo, float time, float wet) {
  if (!valid(slot) || sr <= 0) return;
  Reverb *r = &reverbs[slot];
  float scale = sr / 44100.0f;
  int spread = (int)(23 * scale * stereo / 100.0f);
  for (int ch = 0; ch < 2; ch++) {
    for (int i = 0; i < COMBS; i++) lineInit(&r->comb[ch][i], (int)(combTuning[i] * scale) + ch * spread);
    for (int i = 0; i < ALLPASSES; i++) lineInit(&r->allpass[ch][i], (int)(allpassTuning[i] * scale) + ch * spread);
  }
  float t = fmaxf(time, 0.01f) * (1 + fminf(fmaxf(resonance, 0), 1));
  for (int i = 0; i < COMBS; i++) r->feedback[i] = powf(10.0f, -3.0f * combTuning[i] / 44100.0f / t);
  r->damp = expf(-2 * PI * fminf(fmaxf(cutlo, 1), sr * 0.49f) / sr) * fminf(fmaxf(decay, 0), 100) / 100.0f;
  r->diffusion = fminf(fmaxf(diffusion, 0), 100) / 100.0f * 0.7f;
  r->wet = fminf(fmaxf(wet, 0), 100) / 100.0f;
  r->gain = db(gain);
  r->lp = 1 - expf(-2 * PI * fminf(fmaxf(cuthi, 1), sr * 0.49f) / sr);
  memset(r->lpState, 0, sizeof r->lpState);
  r->ready = 1;
}

void ReverbProcess(int slot, float *input, float *output, int length, int channels) {
  if (!valid(slot) || !reverbs[slot].ready) { memmove(output, input, sizeof(float) * length); return; }
  Reverb *r = &reverbs[slot];
  for (int i = 0; i < length; i++) {
    int ch = channels > 1 ? i % channels : 0;
    float dry = input[i];
    if (ch > 1) { output[i] = dry; continue; }
    r->lpState[ch] += r->lp * (dry - r->lpState[ch]);
    float x = r->lpState[ch] * 0.05f, sum = 0;
    for (int c = 0; c < COMBS; c++) {
      Line *l = &r->comb[ch][c];
      float y = l->buf[l->pos];
      l->store = y * (1 - r->damp) + l->store * r->damp;
      l->buf[l->pos] = x + l->store * r->feedback[c];
      if (++l->pos >= l->len) l->pos = 0;
      sum += y;
    }
    for (int a = 0; a < ALLPASSES; a++) {
      Line *l = &r->allpass[ch][a];
      float b = l->buf[l->pos];
      l->buf[l->pos] = sum + b * r->diffusion;
      if (++l->pos >= l->len) l->pos = 0;
      sum = b - sum;
    }
    output[i] = dry * (1 - r->wet) + sum * r->gain * r->wet;
  }
}

void ReverbReset(int slot) {
  if (!valid(slot)) return;
  Reverb *r = &reverbs[slot];
  for (int ch = 0; ch < 2; ch++) {
    for (int i = 0; i < COMBS; i++) lineClear(&r->comb[ch][i]);
    for (int i = 0; i < ALLPASSES; i++) lineClear(&r->allpass[ch][i]);
  }
  memset(r->lpState, 0, sizeof r->lpState);
}

void Release(void) {
  for (int i = 0; i < SLOTS; i++) { reverbFree(&reverbs[i]); equalizers[i].ready = 0; }
}
