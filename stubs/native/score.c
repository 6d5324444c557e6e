/* Stand-in for libbgtandroid (score engine "ZenriRen" + game scoring): reads the text score of SCORE_FORMAT.md and
   builds the MusicScoreRender tree of ZenriRen_Internal.cs, laid out plainly; gameScore_* score by the passed rules. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include <ctype.h>
#include "render.h"

/* ---------- arena: every render built by an engine lives until the engine is freed ---------- */
typedef struct Blk { struct Blk *next; } Blk;
static Blk *g_arena; /* the arena being filled */
static void *A(size_t n) { Blk *b = calloc(1, sizeof(Blk) + n + 8); b->next = g_arena; g_arena = b; return b + 1; }
static char EMPTY8[16]; /* non-NULL pointer for empty arrays, so C# gets [] rather than null */
#define ARR(T, n) ((n) > 0 ? (T *)A(sizeof(T) * (size_t)(n)) : (T *)(void *)EMPTY8)
static char *S(const char *s) { char *r = A(strlen(s) + 1); strcpy(r, s); return r; }
static void arena_free(Blk *b) { while (b) { Blk *n = b->next; free(b); b = n; } }

/* ---------- score model read from the text file ---------- */
#define MAXP 12
#define MAXT 16
typedef struct { int np, p[MAXP]; u8 tie[MAXP]; int dur, dots, trip; } Beat;
typedef struct { int tempo, num, den, fifths, minor, clef, nb, cap; Beat *b; } Measure;
typedef struct { char name[64]; int program, clef, hand, nm, cap; Measure *m; } Track;
typedef struct { char title[128], subtitle[128], author[128], album[128], copyright[128]; int nt; Track t[MAXT]; } Score;

static int clef_code(const char *s) { return *s == 'F' ? 2 : *s == 'C' ? 3 : *s == 'n' ? 5 : 1; }

static int read_score(const char *path, Score *sc) {
  FILE *f = fopen(path, "r");
  if (!f) { fprintf(stderr, "[bgtandroid] cannot open score %s\n", path); return 0; }
  char line[4096]; int magic = 0, tempo = 120, num = 4, den = 4, fifths = 0, minor = 0, clef = 1;
  memset(sc, 0, sizeof *sc);
  Track *t = NULL;
  while (fgets(line, sizeof line, f)) {
    char *h = strchr(line, '#'); if (h) *h = 0;
    char *s = line; while (isspace((unsigned char)*s)) s++;
    size_t n = strlen(s); while (n && isspace((unsigned char)s[n - 1])) s[--n] = 0;
    if (!*s) continue;
    if (!magic) { if (strncmp(s, "ralvebex-text", 13)) { fprintf(stderr, "[bgtandroid] %s: not a stand-in text score\n", path); fclose(f); return 0; } magic = 1; continue; }
    char kw[32] = {0}; sscanf(s, "%31s", kw); char *arg = s + strlen(kw); while (isspace((unsigned char)*arg)) arg++;
    if (!strcmp(kw, "title")) snprintf(sc->title, 128, "%s", arg);
    else if (!strcmp(kw, "subtitle")) snprintf(sc->subtitle, 128, "%s", arg);
    else if (!strcmp(kw, "author")) snprintf(sc->author, 128, "%s", arg);
    else if (!strcmp(kw, "album")) snprintf(sc->album, 128, "%s", arg);
    else if (!strcmp(kw, "copyright")) snprintf(sc->copyright, 128, "%s", arg);
    else if (!strcmp(kw, "tempo")) tempo = atoi(arg) > 0 ? atoi(arg) : 120;
    else if (!strcmp(kw, "time")) { if (sscanf(arg, "%d/%d", &num, &den) != 2 || num <= 0 || den <= 0) num = den = 4; }
    else if (!strcmp(kw, "key")) { fifths = atoi(arg); if (fifths > 7) fifths = 7; if (fifths < -7) fifths = -7; minor = strstr(arg, "minor") != NULL; }
    else if (!strcmp(kw, "clef")) { if (t) t->clef = clef_code(arg); else clef = clef_code(arg); }
    else if (!strcmp(kw, "track")) {
      if (sc->nt >= MAXT) break;
      t = &sc->t[sc->nt]; snprintf(t->name, 64, "%s", arg); t->clef = clef; t->hand = sc->nt < 2 ? sc->nt : 2; sc->nt++;
    } else if (!strcmp(kw, "program") && t) t->program = atoi(arg);
    else if (!strcmp(kw, "hand") && t) t->hand = !strcmp(arg, "right") ? 0 : !strcmp(arg, "left") ? 1 : 2;
    else if (*s == '|') {
      if (!t) { t = &sc->t[sc->nt++]; strcpy(t->name, "Track 1"); t->clef = clef; }
      if (t->nm == t->cap) { t->cap = t->cap ? t->cap * 2 : 16; t->m = realloc(t->m, sizeof(Measure) * t->cap); }
      Measure *m = &t->m[t->nm++]; memset(m, 0, sizeof *m);
      m->tempo = tempo; m->num = num; m->den = den; m->fifths = fifths; m->minor = minor; m->clef = t->clef;
      for (char *tok = strtok(s + 1, " \t|"); tok; tok = strtok(NULL, " \t|")) {
        Beat b; memset(&b, 0, sizeof b); char *c = strchr(tok, ':');
        if (!c) { fprintf(stderr, "[bgtandroid] bad beat '%s'\n", tok); continue; }
        *c = 0; b.dur = atoi(c + 1); if (b.dur != 1 && b.dur != 2 && b.dur != 4 && b.dur != 8 && b.dur != 16 && b.dur != 32) b.dur = 4;
        for (char *q = c + 1; *q; q++) { if (*q == '.') b.dots++; if (*q == 't') b.trip = 1; }
        if (b.dots > 2) b.dots = 2;
        if (*tok != 'r') for (char *p = tok; *p && b.np < MAXP; ) {
          b.p[b.np] = (int)strtol(p, &p, 10); if (*p == '~') { b.tie[b.np] = 1; p++; }
          if (b.p[b.np] > 0 && b.p[b.np] < 128) b.np++;
          if (*p == '+') p++; else break;
        }
        if (m->nb == m->cap) { m->cap = m->cap ? m->cap * 2 : 8; m->b = realloc(m->b, sizeof(Beat) * m->cap); }
        m->b[m->nb++] = b;
      }
    }
  }
  fclose(f);
  if (!magic) fprintf(stderr, "[bgtandroid] %s: empty\n", path);
  return magic;
}
static void free_score(Score *sc) { for (int i = 0; i < sc->nt; i++) { for (int j = 0; j < sc->t[i].nm; j++) free(sc->t[i].m[j].b); free(sc->t[i].m); } memset(sc, 0, sizeof *sc); }

/* ---------- engine ---------- */
typedef struct { int t, m, b, v; } OctAB;
typedef struct Engine {
  Score sc; int loaded, headNum, isGame, gameIndex, type, uniform; float sp, bw;
  int pairA, pairB; float pairDet; int nmr;           /* measures in the render (incl. head measures) */
  int *keyOv;                                         /* per render measure: key code from addKey (0x7fff none) */
  int *clefOv[MAXT], *keyOvT[MAXT], *octOv[MAXT];     /* per track, per render measure (calMeasureRenderForCelfKey) */
  OctAB *oab; int noab;
  Blk *arena; MusicScoreRender *msr;
} Engine;
static Engine g_default;
#define NOKEY 0x7fff

static int key_code(int fifths, int minor) { int b = minor ? 10 : 20; return fifths >= 0 ? b + fifths : -(b - fifths); }
static void key_from_code(int c, int *fifths, int *minor) { int a = abs(c); *minor = a < 20; int n = a - (*minor ? 10 : 20); *fifths = c < 0 ? -n : n; }

/* spelling: letter 0..6 (C..B) and accidental for a pitch class */
static const int SL[12] = {0,0,1,1,2,3,3,4,4,5,5,6}, SA[12] = {0,1,0,1,0,0,1,0,1,0,1,0};
static const int FL[12] = {0,1,1,2,2,3,4,4,5,5,6,6}, FA[12] = {0,-1,0,-1,0,0,-1,0,-1,0,-1,0};
static int key_acc(int fifths, int letter) {
  static const int sh[7] = {3,0,4,1,5,2,6}, fl[7] = {6,2,5,1,4,0,3};
  for (int i = 0; i < abs(fifths) && i < 7; i++) if ((fifths > 0 ? sh : fl)[i] == letter) return fifths > 0 ? 1 : -1;
  return 0;
}
static int clef_ref(int clef) { return clef == 2 ? 18 : clef == 3 ? 24 : clef == 4 ? 22 : 30; } /* diatonic number of the bottom line */
static int diat(int pitch, int fifths, int *letter, int *acc) {
  int pc = pitch % 12; *letter = fifths >= 0 ? SL[pc] : FL[pc]; *acc = fifths >= 0 ? SA[pc] : FA[pc];
  return (pitch / 12 - 1) * 7 + *letter;
}
/* numbered notation relative to tonic pc; returns digit, sets octave and accidental */
static void numbered(int pitch, int tonic, int flat, u8 *num, s8 *oct, u8 *asc, u8 *desc) {
  static const int deg[12] = {1,1,2,2,3,4,4,5,5,6,6,7}, chrom[12] = {0,1,0,1,0,0,1,0,1,0,1,0};
  int iv = ((pitch - tonic) % 12 + 12) % 12, base = pitch - iv, t0 = 60 + tonic - (tonic > 6 ? 12 : 0);
  *num = deg[iv]; *asc = *desc = 0;
  if (chrom[iv]) { if (flat) { *num = deg[iv] + 1; *desc = 1; } else *asc = 1; }
  int d = base - t0; *oct = (s8)(d >= 0 ? d / 12 : -((-d + 11) / 12));
}
static int gcd(int a, int b) { while (b) { int t = a % b; a = b; b = t; } return a; }
static double beat_q(const Beat *b) { double q = 4.0 / b->dur; if (b->dots == 1) q *= 1.5; if (b->dots == 2) q *= 1.75; if (b->trip) q *= 2.0 / 3; return q; }

static const Measure *grid(Engine *e, int i) { /* tempo/time/key source for render measure i: first track */
  Track *t0 = &e->sc.t[0]; int k = i - e->headNum; if (k < 0) k = 0; if (k >= t0->nm) k = t0->nm - 1; return &t0->m[k];
}
/* beats of render measure i of track t (head measures and missing measures are rests, one per beat of the time) */
static int measure_beats(Engine *e, int t, int i, const Beat **out, Beat *tmp) {
  Track *tr = &e->sc.t[t]; int k = i - e->headNum;
  if (k >= 0 && k < tr->nm && tr->m[k].nb > 0) { *out = tr->m[k].b; return tr->m[k].nb; }
  const Measure *g = grid(e, i); int n = g->num > 32 ? 32 : g->num;
  for (int j = 0; j < n; j++) { memset(&tmp[j], 0, sizeof(Beat)); tmp[j].dur = g->den <= 32 ? g->den : 4; }
  *out = tmp; return n;
}

static void fill_track(Engine *e, int t, TrackRender *tr, MusicScoreRender *ms) {
  Track *src = &e->sc.t[t]; float sp = e->sp, bw = e->bw; int M = e->nmr; Beat tmp[32];
  int nbt = 0;
  for (int i = 0; i < M; i++) { const Beat *bb; nbt += measure_beats(e, t, i, &bb, tmp); }
  tr->beatRenderArr = ARR(BeatRender, nbt); tr->beatRenderLength = nbt;
  tr->beatWidthArr = ARR(float, nbt); tr->beatWidthOffsetArr = ARR(float, nbt); tr->beatTimeArr = ARR(float, nbt); tr->beatTimeOffsetArr = ARR(float, nbt);
  tr->measureRenderArr = ARR(MeasureRender, M); tr->measureRenderLength = M;
  tr->measureWidthArr = ARR(float, M); tr->measureWidthOffsetArr = ARR(float, M);
  tr->chordRenderArr = ARR(ChordRender, 0); tr->chordWidthArr = tr->chordWidthOffsetArr = ARR(float, 0);
#define EMPTYSPAN(n) tr->n##RenderArr = ARR(SpanRender, 0); tr->n##WidthArr = tr->n##WidthOffsetArr = ARR(float, 0)
  EMPTYSPAN(octaveAB); EMPTYSPAN(crescendo); EMPTYSPAN(letRing); EMPTYSPAN(vibrato); EMPTYSPAN(trill); EMPTYSPAN(torus);
  tr->lyricsRenderArr = ARR(LyricsRender, 0); tr->lyricsWidthArr = tr->lyricsWidthOffsetArr = ARR(float, 0);
  tr->strYArr = tr->yArr = ARR(float, 0);
  tr->name = S(src->name); tr->instrument = src->program; tr->volume = 100; tr->port = 0;
  tr->channel = tr->channelE = t >= 9 ? t + 1 : t; tr->part = (u8)src->hand;
  tr->_adKey = key_code(grid(e, 0)->fifths, grid(e, 0)->minor);
  tr->flag1 = (t == e->pairA && e->pairB >= 0) ? e->pairB + 1 : (t == e->pairB && e->pairA >= 0) ? e->pairA + 1 : 0;
  tr->data1 = ARR(int, nbt); tr->data2 = ARR(int, nbt);
  tr->thrumStartIndexArr = tr->thrumEndIndexArr = tr->resolveChordStartIndexArr = tr->resolveChordEndIndexArr = ARR(int, 0);
  tr->rhythmStrumStartIndexArr = tr->rhythmStrumEndIndexArr = tr->strumRhythmIndexArr = tr->strumRhythmCountArr = ARR(int, 0);
  tr->strumRhythmBeatCountArr = tr->strumRhythmMinDurationArr = ARR(int, 0); tr->strumRhythmRatioArr = ARR(float, 0);
  tr->majorTempo = grid(e, 0)->num; tr->minUnitDuration = 1;

  float x = 0, time = 0; int bi = 0, groupNo = 0, pclef = -1, pkey = NOKEY, pnum = -1, pden = -1;
  int prevPitch[MAXP], prevTie[MAXP], nprev = 0;
  for (int i = 0; i < M; i++) {
    const Measure *g = grid(e, i); const Beat *bb; int nb = measure_beats(e, t, i, &bb, tmp);
    int k = i - e->headNum; const Measure *own = (k >= 0 && k < src->nm) ? &src->m[k] : NULL;
    int clef = own ? own->clef : (src->nm ? src->m[k < 0 ? 0 : src->nm - 1].clef : src->clef);
    int fifths = g->fifths, minor = g->minor, oct = 0;
    if (e->keyOv && e->keyOv[i] != NOKEY) key_from_code(e->keyOv[i], &fifths, &minor);
    if (e->clefOv[t] && e->clefOv[t][i] > 0) clef = e->clefOv[t][i];
    if (e->keyOvT[t] && e->keyOvT[t][i] != NOKEY) key_from_code(e->keyOvT[t][i], &fifths, &minor);
    if (e->octOv[t]) oct = e->octOv[t][i];
    int kc = key_code(fifths, minor), tonic = ((fifths * 7) % 12 + 12 + (minor ? 9 : 0)) % 12;
    MeasureRender *mr = &tr->measureRenderArr[i];
    mr->measureInforIndex = mr->measureRenderIndex = i; mr->numerator = g->num; mr->denominator = g->den; mr->tempo = g->tempo;
    mr->celf = (u8)clef; mr->key = (s8)kc; mr->scaleX = mr->scaleY = 1; mr->length = nb; mr->beatOffsetLength = bi;
    mr->point.x = x; mr->point.y = (t == e->pairB && e->pairA >= 0) ? e->pairDet : 0; mr->measureOffsetWidth = x;
    float lead = bw * 0.5f;
    if (clef != pclef) lead += bw; if (kc != pkey) lead += bw * 0.3f * (abs(fifths) + (pkey != NOKEY)); if (g->num != pnum || g->den != pden) lead += bw * 0.75f;
    pclef = clef; pkey = kc; pnum = g->num; pden = g->den;
    int accState[80]; for (int d = 0; d < 80; d++) accState[d] = key_acc(fifths, d % 7);
    mr->gameValueArr1 = ARR(int, nb); mr->gameValueArr2 = ARR(int, nb); mr->gameValueLen = nb;
    ParseInfor *pi = A(sizeof(ParseInfor)); mr->parseInfor = pi; pi->length = nb; pi->_refNum = 1;
    pi->durationInforArr = ARR(DurationInfor, nb); pi->drawInforArr = ARR(DrawInfor, nb); pi->blockArr = ARR(int, 0);
    int *grp = ARR(int, nb), ng = 0; TupletInfor *ti = A(sizeof(TupletInfor)); pi->tupletInfor = ti;
    ti->tupletArr = ARR(int, nb); ti->indexArr = ARR(int, nb); ti->countArr = ARR(int, nb);
    double W = (g->den == 8 && g->num % 3 == 0) ? 1.5 : 1.0, s = 0; float mx = lead; int allRest = 1, gstart = -1; double gwin = -1;
    for (int j = 0; j < nb; j++, bi++) {
      const Beat *b = &bb[j]; BeatRender *br = &tr->beatRenderArr[bi]; double q = beat_q(b);
      float w = bw * (float)q; if (!e->uniform && w < bw * 0.75f) w = bw * 0.75f;
      float secs = (float)(q * 60.0 / g->tempo);
      br->numerator = g->num; br->denominator = g->den; br->measureInforIndex = br->measureRenderIndex = i;
      br->beatInMeasureIndex = j; br->beatRenderIndex = bi; br->duration = (u8)b->dur; br->isDotted = b->dots == 1; br->isDoubleDotted = b->dots == 2;
      br->nTuplet = b->trip ? 3 : 0; br->beatTime = secs; br->beatOffsetTime = time; br->beatWidth = w; br->beatOffsetWidth = x + mx;
      br->beatOffsetMeasureWidth = mx; br->point.x = x + mx; br->leftX = mx; br->midX = mx + w / 2; br->rightX = mx + w; br->midScaleX = 1;
      br->chordName = br->markName = br->rawName = br->lyrics = br->text = NULL; br->zIndex = bi;
      if (b->dur > tr->minUnitDuration) tr->minUnitDuration = b->dur;
      tr->beatWidthArr[bi] = w; tr->beatWidthOffsetArr[bi] = x + mx; tr->beatTimeArr[bi] = secs; tr->beatTimeOffsetArr[bi] = time;
      int n = b->np, order[MAXP]; for (int a = 0; a < n; a++) order[a] = a;
      for (int a = 1; a < n; a++) for (int c = a; c > 0 && b->p[order[c]] < b->p[order[c - 1]]; c--) { int z = order[c]; order[c] = order[c - 1]; order[c - 1] = z; }
      br->length = n; br->isEmpty = n == 0; br->noteRenderArr = ARR(NoteRender, n); br->noteRenderLinearArr = ARR(NoteRender *, n);
      br->soundArr = ARR(int, 2 * n); br->pitchArr = ARR(int, n); br->dynamicArr = ARR(int, n);
      int tiedAny = 0, isArc = 0, mn = 127, mxp = -128;
      for (int a = 0; a < n; a++) {
        int p = b->p[order[a]], letter, acc; NoteRender *nr = &br->noteRenderArr[a];
        int d = diat(p, fifths, &letter, &acc), pos = d - clef_ref(clef) - 7 * oct;
        for (int o = 0; o < e->noab; o++) if (e->oab[o].t == t && e->oab[o].m == i && e->oab[o].b == j) { int v = e->oab[o].v; br->octaveAB = (u8)v; pos += v == 1 ? -7 : v == 2 ? 7 : v == 3 ? -14 : v == 4 ? 14 : 0; }
        nr->fret = (u8)p; nr->dynamic = 5; nr->index = (u8)a; nr->positionIndex = (s8)pos;
        if (d >= 0 && d < 80 && accState[d] != acc) { if (acc > 0) nr->isAsc = 1; else if (acc < 0) nr->isDesc = 1; else nr->isReset = 1; accState[d] = acc; }
        u8 na, nd; numbered(p, tonic, fifths < 0, &nr->numbered, &nr->octave, &na, &nd);
        if (!nr->isAsc && !nr->isDesc && !nr->isReset) { nr->isAsc = na; nr->isDesc = nd; }
        numbered(p, 0, fifths < 0, &nr->numbered1, &nr->octave1, &nr->isAsc1, &nr->isDesc1);
        for (int c = 0; c < nprev; c++) if (prevPitch[c] == p && prevTie[c]) { nr->isTied = 1; tiedAny = 1; isArc = 1; }
        br->soundArr[2 * a] = 0; br->soundArr[2 * a + 1] = p; br->pitchArr[a] = p; br->dynamicArr[a] = 5;
        br->noteRenderLinearArr[a] = nr; if (pos < mn) mn = pos; if (pos > mxp) mxp = pos;
      }
      for (int a = 1; a < n; a++) if (br->noteRenderArr[a].positionIndex - br->noteRenderArr[a - 1].positionIndex == 1 && br->noteRenderArr[a - 1].direction == 0)
        br->noteRenderArr[a].direction = -1; /* second in a chord: upper head to the right (stem side fixed below) */
      nprev = n; for (int a = 0; a < n; a++) { prevPitch[a] = b->p[order[a]]; prevTie[a] = b->tie[order[a]]; }
      br->_isTie = (u8)tiedAny;
      if (n) {
        allRest = 0; NoteRender *top = &br->noteRenderArr[n - 1];
        br->numbered = top->numbered; br->octave = top->octave; br->isAsc = top->isAsc; br->isDesc = top->isDesc;
        br->maxPositionIndex = (s8)mxp; br->minPositionIndex = (s8)mn;
        br->direction = (mn + mxp) / 2.0 < 4 ? 1 : -1;
        br->startY = br->direction > 0 ? mn * sp / 2 : mxp * sp / 2;
        br->endY = br->direction > 0 ? mxp * sp / 2 + 3.5f * sp : mn * sp / 2 - 3.5f * sp;
        if (br->direction < 0) for (int a = 1; a < n; a++) if (br->noteRenderArr[a].direction == -1) { br->noteRenderArr[a].direction = 0; br->noteRenderArr[a - 1].direction = 1; }
      } else { br->maxPositionIndex = br->minPositionIndex = 4; br->startY = br->endY = 4 * sp / 2; }
      /* durations and game values */
      int nu = 1, de = b->dur; if (b->dots == 1) { nu = 3; de *= 2; } if (b->dots == 2) { nu = 7; de *= 4; } if (b->trip) { nu *= 2; de *= 3; }
      int gg = gcd(nu, de); pi->durationInforArr[j].numerator = nu / gg; pi->durationInforArr[j].denominator = de / gg;
      mr->gameValueArr1[j] = (int)(q * 4 + 0.5) > 0 ? (int)(q * 4 + 0.5) : 1; mr->gameValueArr2[j] = isArc;
      /* beam groups: 8th or shorter notes inside one beat window */
      int beamable = n > 0 && b->dur >= 8; double win = floor(s / W + 1e-6);
      if (beamable && gstart >= 0 && win == gwin && floor((s + q) / W - 1e-6) == win) { grp[ng - 1]++; }
      else { grp[ng++] = 1; groupNo++; gstart = beamable ? j : -1; gwin = (beamable && floor((s + q) / W - 1e-6) == win) ? win : -1; if (gwin < 0) gstart = -1; }
      br->groupNum = groupNo;
      s += q; mx += w; time += secs;
    }
    /* per group: one stem direction, flat beam at the outermost stem end; draw statuses */
    for (int gi = 0, j0 = 0; gi < ng; j0 += grp[gi++]) {
      int len = grp[gi], b0 = mr->beatOffsetLength + j0;
      if (len > 1) {
        double sum = 0; int cnt = 0, mnp = 127, mxq = -128;
        for (int j = 0; j < len; j++) { BeatRender *br = &tr->beatRenderArr[b0 + j]; sum += br->minPositionIndex + br->maxPositionIndex; cnt += 2;
          if (br->minPositionIndex < mnp) mnp = br->minPositionIndex; if (br->maxPositionIndex > mxq) mxq = br->maxPositionIndex; }
        int dir = sum / cnt < 4 ? 1 : -1; float ey = dir > 0 ? mxq * sp / 2 + 3.5f * sp : mnp * sp / 2 - 3.5f * sp;
        for (int j = 0; j < len; j++) { BeatRender *br = &tr->beatRenderArr[b0 + j]; br->direction = (s8)dir;
          br->startY = dir > 0 ? br->minPositionIndex * sp / 2 : br->maxPositionIndex * sp / 2; br->endY = ey; }
      }
      for (int j = 0; j < len; j++) { DrawInfor *di = &pi->drawInforArr[j0 + j]; BeatRender *br = &tr->beatRenderArr[b0 + j];
        di->length = 1; di->statusArr = ARR(int, 1); di->statusArr[0] = len < 2 ? 0 : j == 0 ? 1 : j == len - 1 ? 3 : 2;
        di->direct = br->isEmpty ? 0 : br->direction > 0 ? 1 : 2; di->dottedNum = br->isDotted + 2 * br->isDoubleDotted; }
    }
    pi->groupArr = grp; pi->groupLength = ng;
    for (int j = 0; j < nb; ) { /* tuplets: runs of triplet beats, three at a time */
      if (!bb[j].trip) { j++; continue; }
      int c = 0; while (j + c < nb && bb[j + c].trip && c < 3) c++;
      ti->tupletArr[ti->length] = 3; ti->indexArr[ti->length] = j; ti->countArr[ti->length] = c; ti->length++; j += c;
    }
    mr->isEmpty = allRest; mx += bw * 0.5f; mr->measureWidth = mx;
    int ns = g->num - 1 > 2 ? g->num - 1 : 2; mr->alterSplitPointArr = ARR(Pt, ns); mr->borderSplitPointArr = ARR(Pt, 2);
    for (int a = 0; a < g->num - 1; a++) mr->alterSplitPointArr[a].x = lead + (mx - lead - bw * 0.5f) * (a + 1) / g->num;
    mr->borderSplitPointArr[1].x = mx;
    tr->measureWidthArr[i] = mx; tr->measureWidthOffsetArr[i] = x; x += mx;
  }
  tr->totalWidth = x;
  if (t == 0) { ms->totalTime = time; ms->totalWidth = x; }
}

static MusicScoreRender *build(Engine *e) {
  if (!e->loaded || e->sc.nt == 0) return NULL;
  g_arena = e->arena;
  MusicScoreRender *ms = A(sizeof *ms); int nt = e->sc.nt;
  ms->trackRenderArr = ARR(TrackRender, nt); ms->trackNum = nt;
  for (int t = 0; t < nt; t++) fill_track(e, t, &ms->trackRenderArr[t], ms);
  TrackRender *t0 = &ms->trackRenderArr[0];
  ms->measureRenderArr = t0->measureRenderArr; ms->measureRenderLength = t0->measureRenderLength;
  ms->measureWidthArr = t0->measureWidthArr; ms->measureWidthOffsetArr = t0->measureWidthOffsetArr;
  ms->indexLength = e->nmr; ms->indexArr = ARR(int, e->nmr); for (int i = 0; i < e->nmr; i++) ms->indexArr[i] = i;
  ms->lyricsTrackIndex = -1; ms->strYArr = ms->yArr = ARR(float, 0); ms->speed = 1; ms->borderSplitScaleY = ms->alterSplitScaleY = 1;
  ms->_renderInfor = A(sizeof(RenderInfor)); ms->_renderInfor->spaceHeight = e->sp; ms->_renderInfor->baseNoteWidth = e->bw;
  ms->version = S("ralvebex-text 1"); ms->title = S(e->sc.title); ms->subtitle = S(e->sc.subtitle); ms->interpret = S(e->sc.author);
  ms->album = S(e->sc.album); ms->author = S(e->sc.author); ms->copyright = S(e->sc.copyright); ms->tablatureAuthor = S(""); ms->tablatureInfor = S("");
  const Measure *g = grid(e, e->headNum); ms->tempo = g->tempo; ms->key = (s8)key_code(g->fifths, g->minor); ms->lyrics = NULL;
  e->arena = g_arena; e->msr = ms;
  return ms;
}
static Engine *eng(void *p) { return p ? (Engine *)p : &g_default; }
static void clear_overrides(Engine *e) {
  free(e->keyOv); e->keyOv = NULL; free(e->oab); e->oab = NULL; e->noab = 0; e->pairA = e->pairB = -1;
  for (int t = 0; t < MAXT; t++) { free(e->clefOv[t]); free(e->keyOvT[t]); free(e->octOv[t]); e->clefOv[t] = e->keyOvT[t] = e->octOv[t] = NULL; }
}
static int *ov_arr(Engine *e, int **slot, int fill) {
  if (!*slot) { *slot = malloc(sizeof(int) * (e->nmr + 1)); for (int i = 0; i <= e->nmr; i++) (*slot)[i] = fill; } return *slot;
}

static Engine *g_engines[256]; /* engines handed out, so free() can tell an engine from a render pointer */
int ralvebexRender_new(void **out) {
  Engine *e = calloc(1, sizeof(Engine)); e->pairA = e->pairB = -1; if (out) *out = e;
  for (int i = 0; i < 256; i++) if (!g_engines[i]) { g_engines[i] = e; break; }
  return 1;
}

MusicScoreRender *ralvebexRender_parse(void *ep, const char *file, int *headNum, int *isGame, int *gameIndex, RenderInfor *ri, int type, int uniform) {
  Engine *e = eng(ep); free_score(&e->sc); clear_overrides(e);
  e->loaded = file && read_score(file, &e->sc) && e->sc.nt > 0;
  if (!e->loaded) return NULL;
  e->headNum = headNum && *headNum > 0 ? *headNum : 0; e->isGame = isGame ? *isGame : -1; e->gameIndex = gameIndex ? *gameIndex : 0;
  e->type = type; e->uniform = uniform;
  e->sp = ri && ri->spaceHeight > 0 ? ri->spaceHeight : 16; e->bw = ri && ri->baseNoteWidth > 0 ? ri->baseNoteWidth : 48;
  int mx = 0; for (int t = 0; t < e->sc.nt; t++) if (e->sc.t[t].nm > mx) mx = e->sc.t[t].nm;
  if (mx == 0) { Track *t0 = &e->sc.t[0]; t0->m = calloc(1, sizeof(Measure)); t0->nm = t0->cap = 1; t0->m->tempo = 120; t0->m->num = t0->m->den = 4; t0->m->clef = t0->clef; mx = 1; }
  e->nmr = e->headNum + mx;
  return build(e);
}
void ralvebexRender_addKey(void *ep, int *idx, int *keys, int lenOrKey) {
  Engine *e = eng(ep); if (!e->loaded) return;
  int *k = ov_arr(e, &e->keyOv, NOKEY);
  if (!idx) { for (int i = 0; i < e->nmr; i++) k[i] = lenOrKey; }
  else for (int i = 0; i < lenOrKey; i++) if (idx[i] >= 0 && idx[i] < e->nmr) k[idx[i]] = keys ? keys[i] : NOKEY;
  build(e);
}
void *ralvebexRender_free(void *p) {
  if (!p) return NULL;
  int k = 0; while (k < 256 && g_engines[k] != p) k++;
  if (k == 256) return NULL;                        /* a render pointer: it lives until its engine is freed */
  Engine *e = p; g_engines[k] = NULL;
  free_score(&e->sc); clear_overrides(e); arena_free(e->arena); free(e);
  return NULL;
}
MusicScoreRender *ralvebexRender_associatePair(void *ep, int i1, int i2, float det) {
  Engine *e = eng(ep); if (!e->loaded) return NULL;
  e->pairA = i1 >= 0 && i1 < e->sc.nt ? i1 : -1; e->pairB = i2 >= 0 && i2 < e->sc.nt ? i2 : -1; e->pairDet = det;
  return build(e);
}
MusicScoreRender *ralvebexRender_calMeasureRenderForCelfKey(void *ep, int t, u8 celf, int key, int detOctave, int *idx, int *len) {
  Engine *e = eng(ep); if (!e->loaded || t < 0 || t >= e->sc.nt) return e->msr;
  int *c = ov_arr(e, &e->clefOv[t], 0), *k = ov_arr(e, &e->keyOvT[t], NOKEY), *o = ov_arr(e, &e->octOv[t], 0);
  int n = idx && len ? *len : e->nmr;
  for (int a = 0; a < n; a++) { int i = idx && len ? idx[a] : a; if (i < 0 || i >= e->nmr) continue;
    c[i] = celf; if ((key >= 10 && key <= 27) || (key <= -11 && key >= -27)) k[i] = key; o[i] = detOctave; }
  return build(e);
}
MusicScoreRender *ralvebexRender_calBeatRenderForOctaveAB(void *ep, int t, u8 celf, int key, int detOctave, int m, int b, u8 octaveAB) {
  Engine *e = eng(ep); if (!e->loaded) return NULL;
  if (t >= 0 && t < e->sc.nt && m >= 0 && m < e->nmr) {
    int *c = ov_arr(e, &e->clefOv[t], 0), *o = ov_arr(e, &e->octOv[t], 0); c[m] = celf; o[m] = detOctave;
    if ((key >= 10 && key <= 27) || (key <= -11 && key >= -27)) ov_arr(e, &e->keyOvT[t], NOKEY)[m] = key;
    e->oab = realloc(e->oab, sizeof(OctAB) * (e->noab + 1)); e->oab[e->noab++] = (OctAB){t, m, b, octaveAB};
  }
  return build(e);
}

/* ---------- reuse helpers (index arithmetic for recycling nodes) ---------- */
int reuse_getValueIndex(float y, float *arr, int n) { int r = -1; for (int i = 0; i < n; i++) if (arr[i] <= y) r = i; else break; return r; }
int *reuse_createArr(float y, float *arr, int n, float size, int *outLen) {
  int up = reuse_getValueIndex(y, arr, n), down = reuse_getValueIndex(y + size, arr, n); if (up < 0) up = 0;
  int len = down - up + 1 > 0 ? down - up + 1 : 0; int *r = malloc(sizeof(int) * (len + 1));
  for (int i = 0; i < len; i++) r[i] = up + i; if (outLen) *outLen = len; return r;
}
int reuse_calUnionLength(int *a, int na, int *b, int nb) {
  if (!a || !b || na <= 0 || nb <= 0) return 0;
  int lo = a[0] > b[0] ? a[0] : b[0], hi = a[na - 1] < b[nb - 1] ? a[na - 1] : b[nb - 1]; return hi >= lo ? hi - lo + 1 : 0;
}
int *reuse_calUnionArr(int *a, int na, int *b, int nb, int *outLen) { /* overlap (intersection) of two index ranges */
  int len = reuse_calUnionLength(a, na, b, nb), lo = len ? (a[0] > b[0] ? a[0] : b[0]) : 0; int *r = malloc(sizeof(int) * (len + 1));
  for (int i = 0; i < len; i++) r[i] = lo + i; if (outLen) *outLen = len; return r;
}
int reuse_isEqual(int *a, int na, int *b, int nb) { if (!a || !b || na != nb) return 0; for (int i = 0; i < na; i++) if (a[i] != b[i]) return 0; return 1; }

/* ---------- chord excavation: the distinct chords (beats of 2+ notes) of a track ---------- */
static void chord_name(const BeatRender *br, char *out) {
  static const char *nm[12] = {"C","C#","D","Eb","E","F","F#","G","Ab","A","Bb","B"};
  int root = br->pitchArr[0] % 12, has[12] = {0}; for (int i = 0; i < br->length; i++) has[br->pitchArr[i] % 12] = 1;
  sprintf(out, "%s%s", nm[root], has[(root + 3) % 12] && !has[(root + 4) % 12] ? "m" : "");
}
static ChordExcavate *excavate(MusicScoreRender *ms, int t) {
  ChordExcavate *c = calloc(1, sizeof *c); c->length1 = c->length2 = 0;
  TrackRender *tr = ms && t >= 0 && t < ms->trackNum ? &ms->trackRenderArr[t] : NULL; int n = tr ? tr->beatRenderLength : 0;
  if (tr) { c->stringNum = tr->stringNum; c->capo = tr->capo; }
  c->fretArrArr1 = calloc(n + 1, sizeof(int *)); c->fingerArrArr1 = calloc(n + 1, sizeof(int *)); c->nameArr1 = calloc(n + 1, sizeof(char *));
  c->fretArrArr2 = calloc(n + 1, sizeof(int *)); c->fingerArrArr2 = calloc(n + 1, sizeof(int *)); c->nameArr2 = calloc(n + 1, sizeof(char *));
  c->strumRhythmIndexArr = calloc(n + 1, sizeof(int)); c->tuneArr = calloc(1, 8);
  float sum = 0;
  for (int i = 0; i < n; i++) {
    BeatRender *br = &tr->beatRenderArr[i]; if (br->length < 2) continue;
    char nm[16]; chord_name(br, nm); int seen = 0;
    for (int k = 0; k < c->length1; k++) if (!strcmp(c->nameArr1[k], nm)) seen = 1;
    if (!seen) { c->nameArr1[c->length1] = strdup(nm); c->fretArrArr1[c->length1] = calloc(c->stringNum + 1, sizeof(int)); c->fingerArrArr1[c->length1++] = calloc(c->stringNum + 1, sizeof(int)); }
    c->nameArr2[c->length2] = strdup(nm); c->fretArrArr2[c->length2] = calloc(c->stringNum + 1, sizeof(int)); c->fingerArrArr2[c->length2++] = calloc(c->stringNum + 1, sizeof(int));
    c->strumRhythmIndexArr[c->strumRhythmLen++] = i;
    if (c->minTime == 0 || br->beatTime < c->minTime) c->minTime = br->beatTime; sum += br->beatTime;
  }
  c->avgTime = c->strumRhythmLen ? sum / c->strumRhythmLen : 0;
  return c;
}
ChordExcavate *createChordExcavate(const char *path, int *headNum, int *track) {
  void *ep; ralvebexRender_new(&ep); Engine *e = ep; RenderInfor ri; memset(&ri, 0, sizeof ri);
  MusicScoreRender *ms = ralvebexRender_parse(e, path, headNum, NULL, NULL, &ri, 0, 0);
  ChordExcavate *c = excavate(ms, track ? *track : 0); ralvebexRender_free(e); return c;
}
ChordExcavate *createChordExcavate1(MusicScoreRender *ms, int *track) { return excavate(ms, track ? *track : 0); }
void freeChordExcavate(ChordExcavate *c) {
  if (!c) return;
  for (int i = 0; i < c->length1; i++) { free(c->fretArrArr1[i]); free(c->fingerArrArr1[i]); free(c->nameArr1[i]); }
  for (int i = 0; i < c->length2; i++) { free(c->fretArrArr2[i]); free(c->fingerArrArr2[i]); free(c->nameArr2[i]); }
  free(c->fretArrArr2); free(c->fingerArrArr2); free(c->nameArr2);
  free(c->fretArrArr1); free(c->fingerArrArr1); free(c->nameArr1); free(c->strumRhythmIndexArr); free(c->tuneArr); free(c);
}
void debugChordExcavate(ChordExcavate *c) {
  if (!c) return; fprintf(stderr, "[bgtandroid] chords %d (%d uses), min %.3fs avg %.3fs:", c->length1, c->length2, c->minTime, c->avgTime);
  for (int i = 0; i < c->length1; i++) fprintf(stderr, " %s", c->nameArr1[i]); fprintf(stderr, "\n");
}

/* ---------- game scoring ----------
   statusRuleArr[i] = points for one judgement of status i (AudioProcess.getNewStatus: 0 miss, 1 early, 4 late, 5 exact).
   Each continue rule (addRule row) is {minStatus, comboLength, bonus}: every time the run of consecutive judgements with
   status >= minStatus reaches a multiple of comboLength, bonus is added; on one update only the rules of the highest
   priority that fire count. continueRuleArr exposes each rule's comboLength, continueCountArr how often it fired.
   statusExclusiveCountArr[i] counts judgements of status i, statusCountArr[i] those of status >= i. */
typedef struct { GameScore g; float (*rules)[3]; int *prio, *run; } Scorer;
GameScore *gameScore_init(float *arr, int n) {
  Scorer *s = calloc(1, sizeof *s); if (n < 0) n = 0;
  s->g.statusRuleArr = calloc(n + 1, sizeof(float)); if (arr) memcpy(s->g.statusRuleArr, arr, sizeof(float) * n);
  s->g.statusRuleArrLength = n; s->g.statusCountArr = calloc(n + 1, sizeof(int)); s->g.statusExclusiveCountArr = calloc(n + 1, sizeof(int));
  s->g.continueRuleArr = calloc(1, sizeof(float)); s->g.continueCountArr = calloc(1, sizeof(int));
  return &s->g;
}
void gameScore_addRule(GameScore *g, float **rows, int n, int priority) {
  if (!g || !rows || n <= 0) return; Scorer *s = (Scorer *)g; int old = g->continueRuleArrLength, m = old + n;
  s->rules = realloc(s->rules, sizeof(float[3]) * m); s->prio = realloc(s->prio, sizeof(int) * m); s->run = realloc(s->run, sizeof(int) * m);
  g->continueRuleArr = realloc(g->continueRuleArr, sizeof(float) * m); g->continueCountArr = realloc(g->continueCountArr, sizeof(int) * m);
  for (int i = 0; i < n; i++) { memcpy(s->rules[old + i], rows[i], sizeof(float[3])); s->prio[old + i] = priority; s->run[old + i] = 0;
    g->continueRuleArr[old + i] = rows[i][1]; g->continueCountArr[old + i] = 0; }
  g->continueRuleArrLength = m;
}
float gameScore_update(GameScore *g, float value) {
  if (!g) return 0; Scorer *s = (Scorer *)g; int n = g->statusRuleArrLength;
  int idx = (int)value; if (idx < 0) idx = 0; if (n > 0 && idx >= n) idx = n - 1;
  float score = n > 0 ? g->statusRuleArr[idx] : 0; int best = -0x7fffffff; float bonus = 0;
  for (int r = 0; r < g->continueRuleArrLength; r++) {
    s->run[r] = value >= s->rules[r][0] ? s->run[r] + 1 : 0; int len = (int)s->rules[r][1];
    if (len > 0 && s->run[r] > 0 && s->run[r] % len == 0) {
      if (s->prio[r] > best) { best = s->prio[r]; bonus = 0; }
      if (s->prio[r] == best) { bonus += s->rules[r][2]; g->continueCountArr[r]++; }
    }
  }
  g->priority = best == -0x7fffffff ? 0 : best;
  g->curStatus = value; g->statusIndex = idx; g->involveCount++;
  if (n > 0) { g->statusExclusiveCountArr[idx]++; for (int i = 0; i <= idx; i++) g->statusCountArr[i]++; }
  g->curScore = score + bonus; g->curTotalScore += g->curScore;
  return g->curScore;
}
void gameScore_resetData(GameScore *g) {
  if (!g) return; Scorer *s = (Scorer *)g;
  memset(g->statusCountArr, 0, sizeof(int) * g->statusRuleArrLength); memset(g->statusExclusiveCountArr, 0, sizeof(int) * g->statusRuleArrLength);
  for (int r = 0; r < g->continueRuleArrLength; r++) { g->continueCountArr[r] = 0; s->run[r] = 0; }
  g->involveCount = 0; g->curStatus = 0; g->statusIndex = 0; g->curScore = g->curTotalScore = 0; g->priority = 0;
}
void gameScore_free(GameScore *g) {
  if (!g) return; Scorer *s = (Scorer *)g;
  free(g->statusRuleArr); free(g->statusCountArr); free(g->statusExclusiveCountArr); free(g->continueRuleArr); free(g->continueCountArr);
  free(s->rules); free(s->prio); free(s->run); free(s);
}
void gameScroe_debug(GameScore *g) {
  if (g) fprintf(stderr, "[bgtandroid] score total %.1f last %.1f notes %d status %.0f\n", g->curTotalScore, g->curScore, g->involveCount, g->curStatus);
}
GameScoreInfor *createGameScoreInfor(float *a1, int n1, float *a2, int n2) {
  GameScoreInfor *i = calloc(1, sizeof *i); i->statusRuleArr = calloc(n1 + 1, sizeof(float)); i->continueRuleArr = calloc(n2 + 1, sizeof(float));
  if (a1 && n1 > 0) memcpy(i->statusRuleArr, a1, sizeof(float) * n1); if (a2 && n2 > 0) memcpy(i->continueRuleArr, a2, sizeof(float) * n2);
  i->statusRuleArrLength = n1; i->continueRuleArrLength = n2; return i;
}
void freeGameScoreInfor(GameScoreInfor *i) { if (i) { free(i->statusRuleArr); free(i->continueRuleArr); free(i); } }

/* ---------- for the MidiPlayer stand-in (stubs/Plugins): the notes of a render as
   {track, start s, duration s, pitch, velocity} rows, then metronome clicks as track trackNum (pitch 76 downbeat, 77 other beats); returns the number of rows (fills at most cap) ---------- */
int standin_renderNotes(MusicScoreRender *ms, float *out, int cap) {
  int k = 0; if (!ms) return 0;
  for (int t = 0; t < ms->trackNum; t++) { TrackRender *tr = &ms->trackRenderArr[t];
    for (int b = 0; b < tr->beatRenderLength; b++) { BeatRender *br = &tr->beatRenderArr[b];
      for (int a = 0; a < br->length; a++) {
        if (br->noteRenderArr[a].isTied) continue;
        float dur = br->beatTime; /* extend over tied continuations */
        for (int c = b + 1; c < tr->beatRenderLength; c++) { BeatRender *nb = &tr->beatRenderArr[c]; int tied = 0;
          for (int d = 0; d < nb->length; d++) if (nb->noteRenderArr[d].isTied && nb->pitchArr[d] == br->pitchArr[a]) tied = 1;
          if (!tied) break; dur += nb->beatTime; }
        if (k < cap && out) { float *r = out + 5 * k; r[0] = t; r[1] = br->beatOffsetTime; r[2] = dur; r[3] = br->pitchArr[a]; r[4] = 16 * br->dynamicArr[a]; }
        k++;
      } } }
  if (ms->trackNum > 0) { TrackRender *t0 = &ms->trackRenderArr[0]; /* metronome: track trackNum, one click per beat */
    for (int m = 0; m < t0->measureRenderLength; m++) { MeasureRender *mr = &t0->measureRenderArr[m]; if (mr->length == 0) continue;
      float t = t0->beatRenderArr[mr->beatOffsetLength].beatOffsetTime, step = 4.0f / mr->denominator * 60.0f / (mr->tempo > 0 ? mr->tempo : 120);
      for (int c = 0; c < mr->numerator; c++, k++) if (k < cap && out) { float *r = out + 5 * k; r[0] = ms->trackNum; r[1] = t + c * step; r[2] = 0.05f; r[3] = c ? 77 : 76; r[4] = 100; } } }
  return k;
}
