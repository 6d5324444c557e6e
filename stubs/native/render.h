/* Stand-in for the score engine's data layout: C mirrors of ZenriRen_Internal / RALVEBEXUtil_Internal / GameScore_Internal
   structs (src/ZenriRen/ZenriRen_Internal.cs), field for field, natural alignment = C# LayoutKind.Sequential. */
#ifndef RENDER_H
#define RENDER_H
#include <stdint.h>
typedef uint8_t u8; typedef int8_t s8;
typedef struct { float x, y; } Pt;
typedef struct { float width, height; } Sz;
typedef struct { int *tupletArr, *indexArr, *countArr; int length; } TupletInfor;
typedef struct { int numerator, denominator; } DurationInfor;
typedef struct { int *statusArr; int direct, length, dottedNum; } DrawInfor;
typedef struct { int *groupArr; int groupLength; TupletInfor *tupletInfor; DurationInfor *durationInforArr;
  DrawInfor *drawInforArr; int length; int *blockArr; int blockLength; int _refNum; } ParseInfor;
typedef struct { u8 fret, dynamic, transition, duration; } GraceRender;
typedef struct { char type; } BendRender;
typedef struct {
  u8 fret, dynamic, index; s8 *fingerArr;
  u8 isTied, isLeftHandTapping, isHammerOnOrPullOff, isPalmMute, isDead, isStaccato, isAccented, isHeavyAccented, isTremoloPicking, isLetRing;
  GraceRender *graceRender; BendRender *bendRender;
  u8 trill, slide, isGhost, isLeftHandVibrato, isWideVibrato, harmonic;
  Pt leftPoint, midPoint, rightPoint;
  int slideStatus, hammerOnOrPullOffStatus, xStatus;
  u8 numbered, isAsc, isDesc, isReset, isHeavyAsc, isHeavyDesc; s8 octave;
  u8 numbered1, isAsc1, isDesc1, isReset1, isHeavyAsc1, isHeavyDesc1; s8 octave1;
  s8 positionIndex, direction;
} NoteRender;
typedef struct BeatRender {
  u8 isEmpty; int numerator, denominator, measureInforIndex, measureRenderIndex, beatInMeasureIndex, beatRenderIndex;
  u8 upStroke, downStroke, upArpeggio, downArpeggio, isTapping, isPopping, isSlapping, isRasguedo, pickStroke;
  BendRender *tremoloBarRender;
  u8 octaveAB, isTorus, isCrescendo, isDiminendo;
  NoteRender *noteRenderArr; int length;
  char *chordName; u8 baseFret; s8 *fretArr, *fingerArr; char *markName, *rawName; float chordWidth; char *lyrics;
  float beatTime, beatOffsetTime; Pt point; float beatWidth, beatOffsetWidth, beatOffsetMeasureWidth;
  float leftX, midX, rightX, midScaleX, marginScaleX;
  int *soundArr, *pitchArr, *dynamicArr;
  int status, blockStatus, chordStatus, zIndex;
  u8 numbered, isAsc, isDesc; s8 octave; u8 _isHPS, _isTie, _isDead, isDotted, isDoubleDotted, duration, nTuplet;
  NoteRender **noteRenderLinearArr; u8 linearType; s8 direction, directionValue, maxPositionIndex, minPositionIndex;
  float startY, endY; int groupNum; char *text; struct BeatRender *graceRender;
} BeatRender;
typedef struct { u8 value; int index, beatRenderStartIndex, beatRenderEndIndex; float offsetWidth, width; } SpanRender;
typedef struct { char *markName; u8 baseFret; s8 *fretArr, *fingerArr; int chordRenderIndex, beatRenderIndex; float chordOffsetWidth, chordWidth; } ChordRender;
typedef struct { char *data; int lyricsRenderIndex, beatRenderIndex; float lyricsOffsetWidth, lyricsWidth; } LyricsRender;
typedef struct {
  int measureInforIndex, measureRenderIndex, numerator, denominator, tempo; u8 celf; Pt point; float scaleX, scaleY;
  Pt *alterSplitPointArr, *borderSplitPointArr; s8 key; u8 triplet; int length, beatOffsetLength;
  float measureWidth, measureOffsetWidth; ParseInfor *parseInfor;
  int isEmpty, isThrum, isChordThrum, isResolveChord, isRhythmStrum; int *gameValueArr1, *gameValueArr2; int gameValueLen;
} MeasureRender;
#define SPAN(n) SpanRender *n##RenderArr; int n##RenderLength; float *n##WidthArr, *n##WidthOffsetArr
typedef struct {
  BeatRender *beatRenderArr; int beatRenderLength; float *beatWidthArr, *beatWidthOffsetArr, *beatTimeArr, *beatTimeOffsetArr;
  ChordRender *chordRenderArr; int chordRenderLength; float *chordWidthArr, *chordWidthOffsetArr; int hasChord;
  SPAN(octaveAB); int hasOctaveAB; SPAN(crescendo); int hasCrescendo; SPAN(letRing); int hasLetRing;
  SPAN(vibrato); int hasLetVibrato; SPAN(trill); int hasTrill; SPAN(torus); int hasTorus;
  LyricsRender *lyricsRenderArr; int lyricsRenderLength; float *lyricsWidthArr, *lyricsWidthOffsetArr;
  int majorTempo, minUnitDuration;
  MeasureRender *measureRenderArr; int measureRenderLength; float totalWidth; float *measureWidthArr, *measureWidthOffsetArr;
  float *strYArr, *yArr; char *name; int instrument; u8 volume; int stringNum, port, channel, channelE; u8 capo; u8 *tuneArr;
  u8 part; int _adKey, flag1, flag2; int *data1, *data2;
  float thrumRatio, resolveChordRatio, rhythmStrumRatio, minThrumTime, minResolveChordTime, minRhythmStrumTime,
        avgThrumTime, avgResolveChordTime, avgRhythmStrumTime;
  int *thrumStartIndexArr, *thrumEndIndexArr; int thrumLen; int *resolveChordStartIndexArr, *resolveChordEndIndexArr; int resolveChordLen;
  int *rhythmStrumStartIndexArr, *rhythmStrumEndIndexArr; int rhythmStrumLen;
  int *strumRhythmIndexArr; float *strumRhythmRatioArr; int *strumRhythmCountArr, *strumRhythmBeatCountArr, *strumRhythmMinDurationArr; int strumRhythmLen;
} TrackRender;
typedef struct {
  int baseTempo; float baseWidth, viewHeight, viewWidth, top, bottom, detMargin; Sz fingerSize, fingerMarginSize, backgroundSize;
  void *strSizeArr, *validStrHeightArr, *rawStrSizeArr, *rawValidStrHeightArr; int rawStrCount;
  void *strCountArr, *indexArrArr, *strSizeArrArr, *validStrHeightArrArr; int strCount;
  Sz borderSplitSize, alterSplitSize; float spaceHeight, baseNoteWidth;
} RenderInfor;
typedef struct {
  int *indexArr; int indexLength; TrackRender *trackRenderArr; int trackNum; MeasureRender *measureRenderArr; int measureRenderLength;
  float totalTime; int lyricsTrackIndex; void *render, *renderStave; float *strYArr, *yArr; float borderSplitScaleY, alterSplitScaleY, totalWidth;
  float *measureWidthArr, *measureWidthOffsetArr; int strCount; RenderInfor *_renderInfor; float speed;
  char *version, *title, *subtitle, *interpret, *album, *author, *copyright, *tablatureAuthor, *tablatureInfor;
  int tempo; s8 key; char *lyrics;
} MusicScoreRender;
typedef struct { int **fretArrArr1, **fingerArrArr1; char **nameArr1; int length1; int **fretArrArr2, **fingerArrArr2; char **nameArr2; int length2;
  int *strumRhythmIndexArr; int strumRhythmLen; float minTime, avgTime; u8 *tuneArr; int capo, stringNum; } ChordExcavate;
typedef struct { float *statusRuleArr; int statusRuleArrLength; float *continueRuleArr; int continueRuleArrLength; } GameScoreInfor;
typedef struct { float *statusRuleArr; int statusRuleArrLength; float *continueRuleArr; int continueRuleArrLength;
  int *statusCountArr, *continueCountArr; int involveCount; int *statusExclusiveCountArr; float curStatus; int statusIndex;
  float curScore, curTotalScore; int priority; } GameScore;
#endif
