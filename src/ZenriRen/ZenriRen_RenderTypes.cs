/*
 * Value types that carry a parsed tablature score from parsing to drawing. MusicScoreRender holds
 * the tracks. Each TrackRender holds beats, measures and span annotations, along with width and
 * time arrays. LineRender cuts the layout into lines by index ranges. Beats hold notes, notes hold
 * grace and bend details, and measures hold ParseInfor grouping data. Nearly everything here is a
 * struct, so assignment copies the fields while the arrays inside stay shared between copies, and
 * an edited copy taken out of an array must be written back.
 */
using UnityEngine;

namespace ZenriRen {
    public struct RALVEBEXPoint
    {
        public float x;
        public float y;
    }

    public struct RALVEBEXSize
    {
        public float width;
        public float height;
    }

    /// <summary>
    /// Pairs an origin point with a size rather than storing two corner points.
    /// </summary>
    public struct RALVEBEXRect
    {
        public RALVEBEXPoint origin;
        public RALVEBEXSize size;
    }

    /// <summary>
    /// One laid-out line of the score: its size, vertical offset and string count. For measures,
    /// beats, lyrics and chords it keeps a start index, an end index and a length, which together
    /// pick out the part of each sequence that falls on this line.
    /// </summary>
    public struct LineRender
    {
        public int lineIndex;
        public float lineHeight;
        public float lineWidth;
        public float offsetY;
        public int stringNum;
        public float beatBaseWidth;
        public float chordHeight;
        public float topHeight;
        public float bottomHeight;
        public float lyricsHeight;
        public int measureStartIndex;
        public int measureEndIndex;
        public int measureLength;
        public int beatStartIndex;
        public int beatEndIndex;
        public int beatLength;
        public int lyricsStartIndex;
        public int lyricsEndIndex;
        public int lyricsLength;
        public int chordStartIndex;
        public int chordEndIndex;
        public int chordLength;
    }

    /// <summary>
    /// Per-measure layout and metadata: the time signature as numerator over denominator, tempo,
    /// key, position and scale, the split points drawn for the measure, its ParseInfor grouping
    /// data, and flags for the chord and strum play styles.
    /// </summary>
    public struct MeasureRender
    {
        public int measureInforIndex;
        public int measureRenderIndex;
        public int numerator;
        public int denominator;
        public int tempo;
        public byte celf;
        public RALVEBEXPoint point;
        public float scaleX;
        public float scaleY;
        public RALVEBEXPoint[] alterSplitPointArr;
        public RALVEBEXPoint[] borderSplitPointArr;
        public sbyte key;
        public byte triplet;
        public int length;
        public int beatOffsetLength;
        public float measureWidth;
        public float measureOffsetWidth;
        /// <summary>
        /// ParseInfor is a struct, so each measure holds its own copy of the counts, but the arrays
        /// inside are references shared with any copy of the struct.
        /// </summary>
        public ParseInfor parseInfor;
        public int isEmpty;
        //Chord
        public int isThrum;//T
        public int isChordThrum;//t
        public int isResolveChord;//A
        //Strum & Rhythm
        public int isRhythmStrum;//S
        public int[] gameValueArr1;
        public int[] gameValueArr2;
        public int gameValueLen;
    }
    /// <summary>
    /// The central per-beat record. It keeps source-score indexes and render-order indexes side by
    /// side, stroke and technique flags, the notes, and the chord shape and lyric tied to the beat.
    /// It also holds time and width with their running offsets, drawing coordinates,
    /// numbered-notation fields and one nested grace beat.
    /// </summary>
    public struct BeatRender//3
    {
        public byte isEmpty;//原谱
        public int numerator;//原谱，分子
        public int denominator;//原谱，分母
        public int measureInforIndex;//原谱，小节线信息索引
        public int measureRenderIndex;//渲染绘制时，小节线信息索引
        public int beatInMeasureIndex;//原谱，针对小节线的索引
        public int beatRenderIndex;//渲染绘制时，针对绘制组的索引
        public byte upStroke;//上扫[*]
        public byte downStroke;//下扫[*]
        public byte upArpeggio;//上扫琶音
        public byte downArpeggio;//下扫琶音
        public byte isTapping;//拍击[T]
        public byte isPopping;//跳指[p]
        public byte isSlapping;//击弦[s]
        public byte isRasguedo;//轻轻扫[R]
        public byte pickStroke;//拨[.]
        /// <summary>
        /// A single BendRender holding one char describes the tremolo bar for the whole beat.
        /// </summary>
        public BendRender tremoloBarRender;//颤音杆[b]
        public byte octaveAB;//八度集合
        public byte isTorus;
        public byte isCrescendo;//渐强
        public byte isDiminendo;//渐弱
        /// <summary>
        /// NoteRender is a struct, so noteRenderArr[i].fret = v changes the stored note, while
        /// changing a local copy of an element has no effect until it is assigned back.
        /// </summary>
        public NoteRender[] noteRenderArr;
        public int length;
        public string markName;//标记|和弦名
        public string chordName;//和弦名
        public byte baseFret;//和弦基础品数
        /// <summary>
        /// The chord shape arrays are sbyte, so their entries can be negative, which the byte fret
        /// of NoteRender cannot hold.
        /// </summary>
        public sbyte[] fretArr;//和弦按法
        public sbyte[] fingerArr;//和弦指法
        public string rawName;//原始输入名称：A
        public float chordWidth;
        public string lyrics;//歌词

        public float beatTime;
        public float beatOffsetTime;
        public RALVEBEXPoint point;//绘制坐标
        public float beatWidth;
        public float beatOffsetWidth;
        public float beatOffsetMeasureWidth;


        //绘制辅助属性
        public float leftX;
        public float midX;//[X]
        public float rightX;
        public float midScaleX;
        public float marginScaleX;
        //特殊属性
        public int[] soundArr;//硬件弹奏数组，value：chordIndex * 100000 + fret * 1000 + string * 10 + originalOrder
        /// <summary>
        /// Decoding example for pitchArr: 1205031 gives beatIndex 1205031/100000 = 12, fret
        /// (x%100000)/1000 = 5, string (x%1000)/10 = 3 and flag x%10 = 1. Because the value is an
        /// int, the leading index must stay at or below 21474, since 21475 * 100000 exceeds
        /// int.MaxValue. soundArr packs the same way, with chordIndex leading.
        /// </summary>
        public int[] pitchArr;//演奏编辑器数组，value1：beatIndex * 100000 + fret * 1000 + string * 10 + flag * 1
        public int[] dynamicArr;
        public int status;//自己添加的属性
        public int blockStatus;//0-no,1-可跳过
        public int chordStatus;
        public int zIndex;//绘制层级


        public byte isDotted;//附点
        public byte isDoubleDotted;//附点
        public byte duration;//音符时值：0代表无效
        public byte nTuplet;//连音|附加音符时值数量
        public NoteRender[] noteRenderLinearArr;//连音|附加
        public byte linearType;
        public sbyte direction;//0-null 1-up 2-down
        public sbyte directionValue;
        public sbyte maxPositionIndex;
        public sbyte minPositionIndex;
        //线性绘制辅助
        public float startY;
        public float endY;
        public int groupNum;
        public string text;

        public byte numbered;//简谱1-7
        public byte isAsc;//升
        public byte isDesc;//降
        public sbyte octave;

        //GPIF导出属性
        public byte _isHPS;
        public byte _isTie;
        public byte _isDead;
        /// <summary>
        /// A struct cannot contain a field of its own type, so the grace beat uses BeatRender1, a
        /// copy of this layout without graceRender; as a result, grace beats cannot nest any
        /// deeper.
        /// </summary>
        public BeatRender1 graceRender;
    }
    /// <summary>
    /// Mirrors BeatRender field for field except graceRender, so a field added to BeatRender must
    /// also be added here if grace beats are to carry it.
    /// </summary>
    public struct BeatRender1//2
    {
        public byte isEmpty;//原谱
        public int numerator;//原谱，分子
        public int denominator;//原谱，分母
        public int measureInforIndex;//原谱，小节线信息索引
        public int measureRenderIndex;//渲染绘制时，小节线信息索引
        public int beatInMeasureIndex;//原谱，针对小节线的索引
        public int beatRenderIndex;//渲染绘制时，针对绘制组的索引
        public byte upStroke;//上扫[*]
        public byte downStroke;//下扫[*]
        public byte upArpeggio;//上扫琶音
        public byte downArpeggio;//下扫琶音
        public byte isTapping;//拍击[T]
        public byte isPopping;//跳指[p]
        public byte isSlapping;//击弦[s]
        public byte isRasguedo;//轻轻扫[R]
        public byte pickStroke;//拨[.]
        public BendRender tremoloBarRender;//颤音杆[b]
        public byte octaveAB;//八度集合
        public byte isTorus;
        public byte isCrescendo;//渐强
        public byte isDiminendo;//渐弱
        public NoteRender[] noteRenderArr;
        public int length;
        public string markName;//标记|和弦名
        public string chordName;//和弦名
        public byte baseFret;//和弦基础品数
        public sbyte[] fretArr;//和弦按法
        public sbyte[] fingerArr;//和弦指法
        public string rawName;//原始输入名称：A
        public float chordWidth;
        public string lyrics;//歌词

        public float beatTime;
        public float beatOffsetTime;
        public RALVEBEXPoint point;//绘制坐标
        public float beatWidth;
        public float beatOffsetWidth;
        public float beatOffsetMeasureWidth;


        //绘制辅助属性
        public float leftX;
        public float midX;//[X]
        public float rightX;
        public float midScaleX;
        public float marginScaleX;
        //特殊属性
        public int[] soundArr;//硬件弹奏数组，value：chordIndex * 100000 + fret * 1000 + string * 10 + originalOrder
        public int[] pitchArr;//演奏编辑器数组，value1：beatIndex * 100000 + fret * 1000 + string * 10 + flag * 1
        public int[] dynamicArr;
        public int status;//自己添加的属性
        public int blockStatus;//拍点的状态，0-正常，1-可以跳过
        public int chordStatus;
        public int zIndex;

        public byte isDotted;//附点
        public byte isDoubleDotted;//附点
        public byte duration;//音符时值：0代表无效
        public byte nTuplet;//连音|附加音符时值数量
        public NoteRender[] noteRenderLinearArr;//连音|附加
        public byte linearType;
        public sbyte direction;//0-null 1-up 2-down
        public sbyte directionValue;
        public sbyte maxPositionIndex;
        public sbyte minPositionIndex;
        //线性绘制辅助
        public float startY;
        public float endY;
        public int groupNum;
        public string text;

        public byte numbered;//简谱1-7
        public byte isAsc;//升
        public byte isDesc;//降
        public sbyte octave;

        //GPIF导出属性
        public byte _isHPS;
        public byte _isTie;
        public byte _isDead;
    }

    /// <summary>
    /// Holds the same five horizontal drawing values that BeatRender keeps from leftX to
    /// marginScaleX.
    /// </summary>
    public struct NoteProperty
    {
        public float leftX;
        public float midX;
        public float rightX;
        public float midScaleX;
        public float marginScaleX;
    }

    /// <summary>
    /// One note on one string: fret, dynamic and index, articulation and technique flags, grace and
    /// bend detail, three anchor points, three status ints, and two sets of numbered-notation
    /// fields.
    /// </summary>
    public struct NoteRender
    {
        public byte fret;//{0-100}
        public byte dynamic;
        public byte index;

        public sbyte[] fingerArr;
        public byte isTied;
        public byte isLeftHandTapping;//[$]左手击弦
        public byte isHammerOnOrPullOff;//连击[h][p]
        public byte isPalmMute;//闷音
        public byte isDead;//闷音|强闷音
        public byte isStaccato;//断奏
        public byte isAccented;//强奏
        public byte isHeavyAccented;
        public byte isTremoloPicking;//颤弹
        public byte isLetRing;//延音
        //倚音装饰音
        public GraceRender graceRender;
        /// <summary>
        /// graceRender and bendRender are embedded structs, so every note carries both whether or
        /// not it has a grace note or a bend.
        /// </summary>
        public BendRender bendRender;//弯弦
        public byte trill;//颤音
        //滑弦
        public byte slide;
        public byte isGhost;
        public byte isLeftHandVibrato;//左手颤音
        public byte isWideVibrato;//VIBRATION
        public byte harmonic;//泛音

        public RALVEBEXPoint leftPoint;//leftX
        public RALVEBEXPoint midPoint;
        public RALVEBEXPoint rightPoint;//rightX

        //OUT-Property
        public int slideStatus;
        public int hammerOnOrPullOffStatus;
        public int xStatus;
        //简谱属性
        public byte numbered;//简谱1-7
        public byte isAsc;//升
        public byte isDesc;//降
        public byte isReset;//还原
        public byte isHeavyAsc;
        public byte isHeavyDesc;
        public sbyte octave;

        //调式和变音状态下
        public byte numbered1;//简谱1-7
        /// <summary>
        /// The 1-suffixed fields repeat numbered through octave one for one, so the note has two
        /// independent numbered-notation readings.
        /// </summary>
        public byte isAsc1;//升
        public byte isDesc1;//降
        public byte isReset1;//还原
        public byte isHeavyAsc1;
        public byte isHeavyDesc1;
        public sbyte octave1;
        public sbyte positionIndex;
        public sbyte direction;
    }

    /// <summary>
    /// Grouping data for one measure. groupArr and blockArr have their own counts, groupLength and
    /// blockLength, while a single length field follows the duration and draw arrays.
    /// </summary>
    public struct ParseInfor
    {
        public int[] groupArr;
        public int groupLength;
        public TupletInfor tupletInfor;
        public DurationInfor[] durationInforArr;
        public DrawInfor[] drawInforArr;
        public int length;
        public int[] blockArr;
        public int blockLength;
        public int _refNum;
    }

    public struct TupletInfor
    {
        public int[] tupletArr;
        public int[] indexArr;
        public int[] countArr;
        public int length;
    }

    /// <summary>
    /// An integer numerator and denominator keep fractions such as 1/3 exact, where a float would
    /// round.
    /// </summary>
    public struct DurationInfor
    {
        public int numerator;
        public int denominator;
    }
    /// <summary>
    /// Under the statusArr codes, a linked run of three notes reads 1, 2, 3, and a run of five
    /// reads 1, 2, 2, 2, 3.
    /// </summary>
    public struct DrawInfor
    {
        public int[] statusArr;//0-no,1:start,2:middle,3:end
        public int direct;//0-null,1:up,2:down
        public int length;

        public int dottedNum;
    }

    /// <summary>
    /// Serializable lets Unity serialize this chord shape. It is the only struct in this namespace
    /// marked that way, so Unity's serializer skips the other structs.
    /// </summary>
    [System.Serializable]
    public struct ChordInfor
    {
        public string name;
        public byte baseFret;
        public sbyte[] fretArr;
        public sbyte[] fingerArr;
        public byte barreNum;
        public byte[] barreFretArr;
        public byte[] barreStartArr;
        public byte[] barreEndArr;
        public byte capo;
        public sbyte addKey;
    }

    /// <summary>
    /// A chord diagram placed in the render stream: its shape, its own index, the index of the beat
    /// it attaches to, and its horizontal offset and width.
    /// </summary>
    public struct ChordRender
    {
        public string markName;
        public byte baseFret;
        public sbyte[] fretArr;
        public sbyte[] fingerArr;
        public int chordRenderIndex;
        public int beatRenderIndex;
        public float chordOffsetWidth;
        public float chordWidth;
    }


    //Extend Render
    public struct LyricsRender
    {
        /// <summary>
        /// Lyric text placed the same way as ChordRender, by its own index, the beat it attaches
        /// to, an offset and a width.
        /// </summary>
        public string data;
        public int lyricsRenderIndex;
        public int beatRenderIndex;
        public float lyricsOffsetWidth;
        public float lyricsWidth;
    }

    /// <summary>
    /// Grace-note detail stored as four bytes inside every NoteRender.
    /// </summary>
    public struct GraceRender
    {
        public byte fret;//	倚音的fret
        public byte dynamic;//	倚音主弦对应力度
        public byte transition;
        public byte duration;//	倚音的时值
    }

    public struct BendRender
    {
        /// <summary>
        /// A bend is described only by this one char type; no bend amount is stored here.
        /// </summary>
        public char type;
    }

    /// <summary>
    /// A span annotation running from one beat render index to another, with an offset and a width.
    /// TrillRender, TorusRender, OctaveABRender, CrescendoRender and LetRingRender share this exact
    /// field layout.
    /// </summary>
    public struct VibratoRender
    {
        public byte value;
        public int index;
        public int beatRenderStartIndex;
        public int beatRenderEndIndex;
        public float offsetWidth;
        public float width;
    }

    public struct TrillRender
    {
        public byte value;
        public int index;
        public int beatRenderStartIndex;
        public int beatRenderEndIndex;
        public float offsetWidth;
        public float width;
    }

    public struct TorusRender
    {
        public byte value;
        public int index;
        public int beatRenderStartIndex;
        public int beatRenderEndIndex;
        public float offsetWidth;
        public float width;
    }

    public struct OctaveABRender
    {
        public byte value;
        public int index;
        public int beatRenderStartIndex;
        public int beatRenderEndIndex;
        public float offsetWidth;
        public float width;
    }

    public struct CrescendoRender
    {
        public byte value;
        public int index;
        public int beatRenderStartIndex;
        public int beatRenderEndIndex;
        public float offsetWidth;
        public float width;
    }

    public struct LetRingRender
    {
        public byte value;
        public int index;
        public int beatRenderStartIndex;
        public int beatRenderEndIndex;
        public float offsetWidth;
        public float width;
    }
    
    // Renders
    public struct TrackRender
    {
        /// <summary>
        /// Beat renders are structs stored in an array, so beatRenderArr[i].status = v updates in
        /// place, while var b = beatRenderArr[i] makes a copy that must be assigned back.
        /// </summary>
        public BeatRender[] beatRenderArr;
        public int beatRenderLength;
        /// <summary>
        /// Width and time arrays sit beside beatRenderArr, with beatRenderLength as the count. The
        /// chord group and each span kind below follow the same grouping of array, count, width
        /// array, offset array and has-flag.
        /// </summary>
        public float[] beatWidthArr;
        public float[] beatWidthOffsetArr;
        public float[] beatTimeArr;
        public float[] beatTimeOffsetArr;

        public ChordRender[] chordRenderArr;
        public int chordRenderLength;
        public float[] chordWidthArr;
        public float[] chordWidthOffsetArr;
        public int hasChord;

        public OctaveABRender[] octaveABRenderArr;
        public int octaveABRenderLength;
        public float[] octaveABWidthArr;
        public float[] octaveABWidthOffsetArr;
        public int hasOctaveAB;

        public CrescendoRender[] crescendoRenderArr;
        public int crescendoRenderLength;
        public float[] crescendoWidthArr;
        public float[] crescendoWidthOffsetArr;
        public int hasCrescendo;

        public LetRingRender[] letRingRenderArr;
        public int letRingRenderLength;
        public float[] letRingWidthArr;
        public float[] letRingWidthOffsetArr;
        public int hasLetRing;

        public VibratoRender[] vibratoRenderArr;
        public int vibratoRenderLength;
        public float[] vibratoWidthArr;
        public float[] vibratoWidthOffsetArr;
        public int hasLetVibrato;

        public TrillRender[] trillRenderArr;
        public int trillRenderLength;
        public float[] trillWidthArr;
        public float[] trillWidthOffsetArr;
        public int hasTrill;

        public TorusRender[] torusRenderArr;
        public int torusRenderLength;
        public float[] torusWidthArr;
        public float[] torusWidthOffsetArr;
        public int hasTorus;

        //Non-Visual
        public LyricsRender[] lyricsRenderArr;
        /// <summary>
        /// Lyrics carry an array, a count and width arrays but no has-flag, unlike the span groups
        /// above.
        /// </summary>
        public int lyricsRenderLength;
        public float[] lyricsWidthArr;
        public float[] lyricsWidthOffsetArr;

        public int majorTempo;

        public int minUnitDuration;
        /// <summary>
        /// Measures pair an array with measureRenderLength like the beat group. totalWidth and the
        /// measure width and offset arrays give the horizontal extent along the track.
        /// </summary>
        public MeasureRender[] measureRenderArr;
        public int measureRenderLength;
        public float totalWidth;
        public float[] measureWidthArr;
        public float[] measureWidthOffsetArr;
        public float[] strYArr;
        public float[] yArr;

        public string name;
        public int instrument;
        public byte volume;//volume
        public int stringNum;
        public int port;
        public int channel;
        public int channelE;
        public byte capo;
        /// <summary>
        /// tuneArr and _adKey have the same types as AudioEvent's _tuneArr and _adKey, so they can
        /// be assigned across without conversion.
        /// </summary>
        public byte[] tuneArr;
        public byte part;
        public int _adKey;
        public int flag1;
        public int flag2;

        public int[] data1;

        /// <summary>
        /// Nine floats give a ratio, a minimum time and an average time for each of thrum, resolve
        /// chord and rhythm strum, the same three styles that MeasureRender flags as isThrum,
        /// isResolveChord and isRhythmStrum.
        /// </summary>
        public float thrumRatio;
        public float resolveChordRatio;
        public float rhythmStrumRatio;
        public float minThrumTime;
        public float minResolveChordTime;
        public float minRhythmStrumTime;
        public float avgThrumTime;
        public float avgResolveChordTime;
        public float avgRhythmStrumTime;
        /// <summary>
        /// Each of the three styles keeps a start index array and an end index array, with a single
        /// length after the pair.
        /// </summary>
        public int[] thrumStartIndexArr;
        public int[] thrumEndIndexArr;
        public int thrumLen;
        public int[] resolveChordStartIndexArr;
        public int[] resolveChordEndIndexArr;
        public int resolveChordLen;
        public int[] rhythmStrumStartIndexArr;
        public int[] rhythmStrumEndIndexArr;
        public int rhythmStrumLen;
        /// <summary>
        /// The five strum-rhythm arrays have strumRhythmLen as their only count.
        /// </summary>
        public float[] strumRhythmRatioArr;
        public int[] strumRhythmCountArr;
        public int[] strumRhythmIndexArr;
        public int[] strumRhythmBeatCountArr;
        public int[] strumRhythmMinDurationArr;
        public int strumRhythmLen;
    }

    // Values
    public struct RenderInfor
    {
        /// <summary>
        /// Layout constants for drawing: base tempo and width, view size and margins, finger,
        /// background and split marker sizes, and several sets of string sizes and usable heights.
        /// </summary>
        public int baseTempo;
        public float baseWidth;

        public float viewHeight;
        public float viewWidth;
        public float top;
        public float bottom;
        public float detMargin;

        public RALVEBEXSize fingerSize;
        public RALVEBEXSize fingerMarginSize;
        public RALVEBEXSize backgroundSize;
        public RALVEBEXSize[] strSizeArr;
        public float[] validStrHeightArr;
        public RALVEBEXSize[] rawStrSizeArr;
        public float[] rawValidStrHeightArr;
        public int rawStrCount;
        public int[] strCountArr;
        /// <summary>
        /// Jagged arrays: each outer entry is its own array, which may differ in length, and each
        /// must be allocated separately before its elements are written.
        /// </summary>
        public int[][] indexArrArr;
        public RALVEBEXSize[][] strSizeArrArr;
        public float[][] validStrHeightArrArr;

        public int strCount;

        public RALVEBEXSize borderSplitSize;
        public RALVEBEXSize alterSplitSize;

        public float spaceHeight;
        public float baseNoteWidth;
    }

    public struct MusicScoreRender
    {
        public int[] indexArr;
        public int indexLength;
        public TrackRender[] trackRenderArr;
        public int trackNum;
        public int measureRenderLength;
        public float totalTime;
        public int lyricsTrackIndex;
        public string version;
        public string title;
        public string subtitle;
        public string interpret;
        public string album;
        public string author;
        public string copyright;
        public string tablatureAuthor;
        public string tablatureInfor;
        public int tempo;
        public sbyte key;
        public string lyrics;
    }

    /// <summary>
    /// Two independent chord lists, suffixed 1 and 2, each made of fret arrays, finger arrays and
    /// names with its own length. Alongside them sit strum-rhythm indexes, minimum and average
    /// times, tuning, capo and string count.
    /// </summary>
    public struct ChordExcavate
    {
        /// <summary>
        /// The fret and finger arrays here are int, unlike the sbyte arrays in ChordInfor and
        /// ChordRender, so copying shapes between them needs explicit casts to sbyte.
        /// </summary>
        public int[][] fretArrArr1;
        public int[][] fingerArrArr1;
        public string[] nameArr1;
        public int length1;
        public int[][] fretArrArr2;
        public int[][] fingerArrArr2;
        public string[] nameArr2;
        public int length2;
        public int[] strumRhythmIndexArr;
        public int strumRhythmLen;
        public float minTime;
        public float avgTime;
        public byte[] tuneArr;
        public int capo;
        public int stringNum;
    }
}
