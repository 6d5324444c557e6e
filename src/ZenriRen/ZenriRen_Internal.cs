/*
 * Declares the native score-rendering interface. It covers a call that creates a render handle, a
 * parse call, follow-up calculations on tracks, measures and beats, a free call, and helper
 * functions over float arrays. The structs mirror native structures in sequential layout, keeping
 * nested arrays as IntPtr addresses and most sizes in separate count fields. Reading one means
 * copying it with PtrToStructure and then following each pointer with its count, as RALVEBEXUtil
 * does for ChordExcavate_Internal.
 */
using System;
using System.Runtime.InteropServices;
namespace ZenriRen
{
	 public class ZenriRen_Internal
      {
          private const string PluginName="bgtandroid";
		/// <summary>
		/// Three array pointers share the single length field after them; no per-array count is
		/// stored.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct TupletInfor{
			public IntPtr tupletArr;      
  			public IntPtr indexArr;       
  			public IntPtr countArr;       
  			public int length;            
		}
		[StructLayout(LayoutKind.Sequential)] 
		public struct DurationInfor{
  			/// <summary>
  			/// A fraction such as 3 over 8 is stored as two ints, numerator first, 8 bytes in all.
  			/// </summary>
  			public int numerator;      
  			public int denominator;    
		}
		/// <summary>
		/// statusArr is an address; the three ints after it hold no pointer, so only its offset
		/// depends on the platform's pointer size.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
		public struct DrawInfor{
  			public IntPtr statusArr;      
  			public int direct;            
  			public int length;            
  			public int dottedNum;         
		}
		[StructLayout(LayoutKind.Sequential)] 
		public struct ParseInfor{
  			/// <summary>
  			/// groupArr is paired with groupLength and blockArr with blockLength; the length field
  			/// after drawInforArr is the only count for the three pointers before it.
  			/// </summary>
  			public IntPtr groupArr;                 
  			public int groupLength;                 
  			public IntPtr tupletInfor;              
  			public IntPtr durationInforArr;           
  			public IntPtr drawInforArr;                          
  			public int length;                      
  			public IntPtr blockArr;            //中空属性信息，对应blockStatus                     
  			public int blockLength;                 
  			public int _refNum;                     
		}
		/// <summary>
		/// Top-level render data; indexArr, trackRenderArr and measureRenderArr are each followed
		/// directly by their count.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct MusicScoreRender{
			//base attr
  			public IntPtr indexArr;            
  			public int indexLength;            
  			public IntPtr trackRenderArr;      
  			public int trackNum;               
  			public IntPtr measureRenderArr;    
  			public int measureRenderLength;    
  			public float totalTime;      
  			public int lyricsTrackIndex;       
  			/// <summary>
  			/// From here on, pointer fields take 4 bytes in a 32-bit process and 8 in a 64-bit one,
  			/// so offsets differ between the two.
  			/// </summary>
  			public IntPtr render;              
  			public IntPtr renderStave;         
  			public IntPtr strYArr;             
  			public IntPtr yArr;                              
  			public float borderSplitScaleY;    
  			public float alterSplitScaleY;     
  			public float totalWidth;       
  			public IntPtr measureWidthArr;     
  			public IntPtr measureWidthOffsetArr;
  			public int strCount;               
  			public IntPtr _renderInfor;        
  			public float speed;    
  			public IntPtr version;             
  			public IntPtr title;               
  			public IntPtr subtitle;            
  			public IntPtr interpret;           
  			public IntPtr album;               
  			public IntPtr author;              
  			public IntPtr copyright;           
  			public IntPtr tablatureAuthor;     
  			public IntPtr tablatureInfor;      
  			public int tempo;            
  			/// <summary>
  			/// Signed one-byte value; padding follows it up to the alignment of the lyrics pointer,
  			/// so changing its type moves lyrics.
  			/// </summary>
  			public sbyte key;            
  			public IntPtr lyrics;              
		}
		/// <summary>
		/// Beats and each decoration kind repeat one pattern: an item array, its count, a width
		/// array and a width-offset array. Chord, octaveAB, crescendo, letRing, vibrato, trill and
		/// torus then add an int flag; beats add time arrays instead, and lyrics have neither.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct TrackRender{
			//ralvebex property
  			public IntPtr beatRenderArr;       
  			public int beatRenderLength;       
  			public IntPtr beatWidthArr;        
  			public IntPtr beatWidthOffsetArr;  
  			/// <summary>
  			/// beatTimeArr and beatTimeOffsetArr share beatRenderLength, being the only other
  			/// arrays before the chord group.
  			/// </summary>
  			public IntPtr beatTimeArr;         
  			public IntPtr beatTimeOffsetArr;   
  			public IntPtr chordRenderArr;      
  			public int chordRenderLength;      
  			public IntPtr chordWidthArr;       
  			public IntPtr chordWidthOffsetArr; 
  			public int hasChord;         
  			public IntPtr octaveABRenderArr;   
  			public int octaveABRenderLength;   
  			public IntPtr octaveABWidthArr;    
  			public IntPtr octaveABWidthOffsetArr;    
  			public int hasOctaveAB;      
  			public IntPtr crescendoRenderArr;    
  			public int crescendoRenderLength;    
  			public IntPtr crescendoWidthArr;     
  			public IntPtr crescendoWidthOffsetArr;   
  			public int hasCrescendo;     
  			public IntPtr letRingRenderArr;    
  			public int letRingRenderLength;    
  			public IntPtr letRingWidthArr;     
  			public IntPtr letRingWidthOffsetArr; 
  			public int hasLetRing;       
  			public IntPtr vibratoRenderArr;    
  			public int vibratoRenderLength;    
  			public IntPtr vibratoWidthArr;     
  			public IntPtr vibratoWidthOffsetArr; 
  			/// <summary>
  			/// The flag after the vibrato group is named hasLetVibrato, not hasVibrato.
  			/// </summary>
  			public int hasLetVibrato;    
  			public IntPtr trillRenderArr;      
  			public int trillRenderLength;      
  			public IntPtr trillWidthArr;       
  			public IntPtr trillWidthOffsetArr; 
  			public int hasTrill;         
  			public IntPtr torusRenderArr;      
  			public int torusRenderLength;      
  			public IntPtr torusWidthArr;       
  			public IntPtr torusWidthOffsetArr; 
  			public int hasTorus;         
  			public IntPtr lyricsRenderArr;       
  			public int lyricsRenderLength;       
  			public IntPtr lyricsWidthArr;        
  			public IntPtr lyricsWidthOffsetArr;  
  			/// <summary>
  			/// Ints after the lyrics group, not part of any array pattern.
  			/// </summary>
  			public int majorTempo;       //主流速度，小节中最大时值的数量
  			public int minUnitDuration;  //最小时值单位
  			public IntPtr measureRenderArr;      
  			public int measureRenderLength;      
  			public float totalWidth;       
  			public IntPtr measureWidthArr;       
  			public IntPtr measureWidthOffsetArr; 
  			public IntPtr strYArr;                      
  			public IntPtr yArr;                       
  			public IntPtr name;                  
  			public int instrument;       
  			/// <summary>
  			/// volume is a single byte between ints, so alignment padding follows it before
  			/// stringNum.
  			/// </summary>
  			public byte volume;          
  			public int stringNum;        
  			public int port;             
  			public int channel;          
  			public int channelE;         
  			/// <summary>
  			/// capo and part are bytes here, so the fields after each start at the next aligned
  			/// offset.
  			/// </summary>
  			public byte capo;            
  			public IntPtr tuneArr;           
  			public byte part;            
  			public int _adKey;           
  			/// <summary>
  			/// flag1 and flag2 are plain ints, read by value like the other scalar fields.
  			/// </summary>
  			public int flag1;            
  			public int flag2;            
  			public IntPtr data1; //market mode         
  			public IntPtr data2; //game mode         
  			/// <summary>
  			/// Nine floats follow: a ratio, a minimum time and an average time for each of thrum,
  			/// resolveChord and rhythmStrum.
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
  			/// Each of thrum, resolveChord and rhythmStrum uses two pointers, start and end,
  			/// followed by one count.
  			/// </summary>
  			public IntPtr thrumStartIndexArr;    
  			public IntPtr thrumEndIndexArr;      
  			public int thrumLen;         
  			public IntPtr resolveChordStartIndexArr;
  			public IntPtr resolveChordEndIndexArr;
  			public int resolveChordLen;  
  			public IntPtr rhythmStrumStartIndexArr;
  			public IntPtr rhythmStrumEndIndexArr;
  			public int rhythmStrumLen;   
  			public IntPtr strumRhythmIndexArr; //节奏型运用列表              
  			public IntPtr strumRhythmRatioArr;    //节奏型难易度                 
  			public IntPtr strumRhythmCountArr;    //节奏型拨弦个数                         
  			public IntPtr strumRhythmBeatCountArr;   //节奏型拍数                            
  			public IntPtr strumRhythmMinDurationArr; //节奏型最小时值                            
  			/// <summary>
  			/// The only count for all five strumRhythm pointers above.
  			/// </summary>
  			public int strumRhythmLen;   
		}
		/// <summary>
		/// The marshaled size of each RALVEBEXSize field moves the offset of every field after it.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct RenderInfor{                       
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
  			public IntPtr strSizeArr;                
  			public IntPtr validStrHeightArr;         
  			public IntPtr rawStrSizeArr;             
  			public IntPtr rawValidStrHeightArr;      
  			/// <summary>
  			/// rawStrCount goes with the raw arrays before it, and strCount further down with the
  			/// ArrArr fields before it.
  			/// </summary>
  			public int rawStrCount;      
  			public IntPtr strCountArr;               //每个小节的线数
  			public IntPtr indexArrArr;
  			public IntPtr strSizeArrArr;      
  			public IntPtr validStrHeightArrArr;            
  			public int strCount;         
  			public RALVEBEXSize borderSplitSize;                 
  			public RALVEBEXSize alterSplitSize;                             
  			public float spaceHeight;      
  			public float baseNoteWidth;    
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct MeasureRender{
			//measure infor
  			public int measureInforIndex;     
  			public int measureRenderIndex;    
  			public int numerator;             
  			public int denominator;           
  			public int tempo;                 
  			/// <summary>
  			/// celf is a byte and key an sbyte, each followed by padding up to the next wider
  			/// field; changing either type shifts later fields.
  			/// </summary>
  			public byte celf;                
  			/// <summary>
  			/// The marshaled size of RALVEBEXPoint fixes where scaleX starts.
  			/// </summary>
  			public RALVEBEXPoint point;   
  			public float scaleX;        
  			public float scaleY;        
  			public IntPtr alterSplitPointArr;                
  			public IntPtr borderSplitPointArr;                        
  			public sbyte key;                
  			public byte triplet;              
  			public int length;                
  			public int beatOffsetLength;       
  			public float measureWidth;      
  			public float measureOffsetWidth;  //含addBeat树木
  			public IntPtr parseInfor;
  			public int isEmpty;               
  			public int isThrum;               
  			public int isChordThrum;          
  			public int isResolveChord;        
  			public int isRhythmStrum;         
  			/// <summary>
  			/// Two game value pointers share the single gameValueLen that follows them.
  			/// </summary>
  			public IntPtr gameValueArr1;      
  			public IntPtr gameValueArr2;      
  			public int gameValueLen;          
		}
		/// <summary>
		/// Five floats and no pointers, so it is 20 bytes on every platform.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct NoteProperty{
  			public float leftX;         
  			public float midX;          
  			public float rightX;        
  			public float midScaleX;     
  			public float marginScaleX;  
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct ChordRender{
 			public IntPtr markName;
  			/// <summary>
  			/// baseFret sits between two pointers, so fretArr starts at offset 8 in a 32-bit
  			/// process and 16 in a 64-bit one.
  			/// </summary>
  			public byte baseFret;    
  			public IntPtr fretArr;            
  			public IntPtr fingerArr;      
  			public int chordRenderIndex;          
  			public int beatRenderIndex;           
  			public float chordOffsetWidth;      
  			public float chordWidth;            
		}
		/// <summary>
		/// Four bytes with no padding, 4 bytes in all.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct GraceRender{
  			public byte fret;    
  			public byte dynamic;    
  			public byte transition; 
  			public byte duration;    
		}
		/// <summary>
		/// fret, dynamic and index take offsets 0 to 2, then fingerArr is aligned to offset 4 in a
		/// 32-bit process or 8 in a 64-bit one.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct NoteRender{
  			public byte fret;    
  			public byte dynamic;    
  			public byte index;     
  			public IntPtr fingerArr;          
  			public byte isTied;     
  			public byte isLeftHandTapping;    
  			public byte isHammerOnOrPullOff;  
  			public byte isPalmMute;    
  			public byte isDead;     
  			public byte isStaccato;    
  			public byte isAccented;    
  			public byte isHeavyAccented;    
  			public byte isTremoloPicking;    
  			public byte isLetRing;    
  			public IntPtr graceRender;         
  			public IntPtr bendRender;       
  			public byte trill;    
  			public byte slide;    
  			public byte isGhost;    
  			public byte isLeftHandVibrato;  
  			public byte isWideVibrato;  
  			public byte harmonic;    
  			/// <summary>
  			/// The three RALVEBEXPoint fields are stored in order; their marshaled size moves
  			/// slideStatus and everything after it.
  			/// </summary>
  			public RALVEBEXPoint leftPoint;       
  			public RALVEBEXPoint midPoint;      
  			public RALVEBEXPoint rightPoint;      
  			public int slideStatus;           
  			public int hammerOnOrPullOffStatus; 
  			public int xStatus;                
  			public byte numbered;    
  			public byte isAsc;    
  			public byte isDesc;    
  			public byte isReset;    
  			public byte isHeavyAsc;    
  			public byte isHeavyDesc;    
  			/// <summary>
  			/// octave and octave1 are signed bytes, so negative values survive marshaling.
  			/// </summary>
  			public sbyte octave;     
  			public byte numbered1;    
  			public byte isAsc1;    
  			public byte isDesc1;    
  			public byte isReset1;    
  			public byte isHeavyAsc1;    
  			public byte isHeavyDesc1;    
  			public sbyte octave1;     
  			public sbyte positionIndex;   //在和弦中的位置
  			public sbyte direction;   //扫弦中的拨动方向  1 down, -1 up         
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct BendRender{
  			/// <summary>
  			/// Under the default Ansi character set a char field marshals as one byte, not the two
  			/// bytes a C# char takes in managed memory.
  			/// </summary>
  			public char type;   
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct LyricsRender{
  			public IntPtr data;   
  			public int lyricsRenderIndex;     
  			public int beatRenderIndex;       
  			public float lyricsOffsetWidth;      
  			public float lyricsWidth;         
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct BeatRender{
  			/// <summary>
  			/// isEmpty is one byte at offset 0, followed by three padding bytes, so numerator
  			/// starts at offset 4.
  			/// </summary>
  			public byte isEmpty;    
  			public int numerator;             
  			public int denominator;           
  			public int measureInforIndex;     
  			public int measureRenderIndex;    
  			public int beatInMeasureIndex;    
  			public int beatRenderIndex;       
  			public byte upStroke;    
  			public byte downStroke;    
  			public byte upArpeggio;    
  			public byte downArpeggio;    
  			public byte isTapping;    
  			public byte isPopping;    
  			public byte isSlapping;    
  			public byte isRasguedo;    
  			public byte pickStroke;    
  			public IntPtr tremoloBarRender;       
  			public byte octaveAB;    
  			public byte isTorus;    
  			public byte isCrescendo;    
  			public byte isDiminendo;    
  			/// <summary>
  			/// noteRenderArr is paired with length, the int right after it.
  			/// </summary>
  			public IntPtr noteRenderArr;          
  			public int length;               
  			public IntPtr chordName;
  			public byte baseFret;    
  			public IntPtr fretArr;            
  			public IntPtr fingerArr;          
  			public IntPtr markName;
  			public IntPtr rawName;
  			public float chordWidth;            
  			public IntPtr lyrics;             
  			public float beatTime;              
  			public float beatOffsetTime;        
  			public RALVEBEXPoint point;   
  			public float beatWidth;          
  			public float beatOffsetWidth;    
  			public float beatOffsetMeasureWidth; 
  			public float leftX;             
  			public float midX;              
  			public float rightX;            
  			public float midScaleX;         
  			public float marginScaleX;      
  			public IntPtr soundArr;           
  			public IntPtr pitchArr;           
  			public IntPtr dynamicArr;         
  			public int status;                //    0 下 1 上   2 上 + 上  3 上 + 下  4 下 + 上  5 下 + 下                  6 下 + 上 + 上  
			//                                  7 下 + 下 + 上          8下 + 下 + 下 + 上   9 上 + 上 + 上 + 上   a 下 + 下 + 下 + 下                              
  			public int blockStatus;           
  			public int chordStatus;           //0:text    1:写死的和弦 2：根据吉他指法生成  
  			public int zIndex;                
  			public byte numbered;    
  			public byte isAsc;    
  			public byte isDesc;    
  			public sbyte octave;     
  			public byte _isHPS;   //hammerOnOrPullOff   
  			public byte _isTie;      
  			public byte _isDead;      
  			public byte isDotted;    
  			public byte isDoubleDotted;    
  			public byte duration;    
  			public byte nTuplet;     
  			public IntPtr noteRenderLinearArr;    
  			public byte linearType;  
  			/// <summary>
  			/// direction and directionValue are signed bytes, so negative values are kept.
  			/// </summary>
  			public sbyte direction;   
  			public sbyte directionValue;
  			public sbyte maxPositionIndex;   
  			public sbyte minPositionIndex;   
  			public float startY;                
  			public float endY;                  
  			public int groupNum;            
  			public IntPtr text;               
  			public IntPtr graceRender;        
		}
		/// <summary>
		/// VibratoRender, TrillRender, OctaveABRender, CrescendoRender, LetRingRender and
		/// TorusRender share this layout. value sits at offset 0 and index at 4 after padding, then
		/// the two beat indices at 8 and 12 and the two floats at 16 and 20, 24 bytes in all.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
        public struct VibratoRender{
  			public byte value;    
  			public int index;                 
  			public int beatRenderStartIndex;  
  			public int beatRenderEndIndex;    
  			public float offsetWidth;           
  			public float width;                 
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct TrillRender{
  			public byte value;    
  			public int index;                 
  			public int beatRenderStartIndex;  
  			public int beatRenderEndIndex;    
  			public float offsetWidth;           
  			public float width;                 
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct OctaveABRender{
  			public byte value;    
  			public int index;                 
  			public int beatRenderStartIndex;  
  			public int beatRenderEndIndex;    
  			public float offsetWidth;           
  			public float width;                 
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct CrescendoRender{
  			public byte value;    
  			public int index;                 
  			public int beatRenderStartIndex;  
  			public int beatRenderEndIndex;    
  			public float offsetWidth;           
  			public float width;                 
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct LetRingRender{
  			public byte value;    
  			public int index;                 
  			public int beatRenderStartIndex;  
  			public int beatRenderEndIndex;    
  			public float offsetWidth;           
  			public float width;                 
		}
		[StructLayout(LayoutKind.Sequential)] 
        public struct TorusRender{
  			public byte value;    
  			public int index;                 
  			public int beatRenderStartIndex;  
  			public int beatRenderEndIndex;    
  			public float offsetWidth;           
  			public float width;                 
		}

		/// <summary>
		/// renderPtr is passed by reference so the native call can store the new handle in the
		/// caller's variable.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "ralvebexRender_new")]
        public static extern int ralvebexRender_new(ref IntPtr renderPtr);
		/// <summary>
		/// fileName, headNum, isGame, gameIndex and renderInfor are addresses, so their values must
		/// first be placed in unmanaged memory, as RALVEBEXUtil does for headNum; type and
		/// uniformFlag are passed by value.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "ralvebexRender_parse")]
        public static extern IntPtr ralvebexRender_parse(IntPtr ralvebexRenderPtr,IntPtr fileName, IntPtr headNum,IntPtr isGame,IntPtr gameIndex,IntPtr renderInfor,int type,int uniformFlag);
		/// <summary>
		/// indexArrPtr and keyArrPtr are addresses; the last argument is a plain int.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "ralvebexRender_addKey")]
        public static extern void ralvebexRender_addKey(IntPtr ralvebexRenderPtr,IntPtr indexArrPtr,IntPtr keyArrPtr,int lenOrKey);
		/// <summary>
		/// Takes the handle and returns an IntPtr.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "ralvebexRender_free")]
        public static extern IntPtr ralvebexRender_free(IntPtr ralvebexRenderPtr);
		[DllImport(PluginName, EntryPoint = "ralvebexRender_associatePair")]
        public static extern IntPtr ralvebexRender_associatePair(IntPtr ralvebexRenderPtr,int index1,int index2,float det);
		/// <summary>
		/// indexArrPtr and lengthPtr are addresses, unlike the by-value trackIndex, celf, key and
		/// detOctave.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "ralvebexRender_calMeasureRenderForCelfKey")]
        public static extern IntPtr ralvebexRender_calMeasureRenderForCelfKey(IntPtr ralvebexRenderPtr,int trackIndex,byte celf,int key,int detOctave,IntPtr indexArrPtr,IntPtr lengthPtr);      
		/// <summary>
		/// Every argument after the handle is passed by value, including measureIndex, beatIndex
		/// and octaveAB.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "ralvebexRender_calBeatRenderForOctaveAB")]
        public static extern IntPtr ralvebexRender_calBeatRenderForOctaveAB(IntPtr ralvebexRenderPtr,int trackIndex,byte celf, int key,int detOctave,int measureIndex,int beatIndex,byte octaveAB);      






		/// <summary>
		/// The reuse helpers take each float array as an address plus an element count.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "reuse_getValueIndex")]
  		public static extern int reuse_getValueIndex(float y,IntPtr arr,int length);
		/// <summary>
		/// Returns an IntPtr and also takes an outLen address, which the caller must supply as
		/// unmanaged memory.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "reuse_createArr")]
  		public static extern IntPtr reuse_createArr(float y,IntPtr arr,int length,float size, IntPtr outLen);
		[DllImport(PluginName, EntryPoint = "reuse_calUnionArr")]
  		public static extern IntPtr reuse_calUnionArr(IntPtr preArr,int preLength,IntPtr curArr,int curLength, IntPtr outLen);
		/// <summary>
		/// Takes the same two arrays and counts as reuse_calUnionArr but returns a plain int and
		/// takes no outLen.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "reuse_calUnionLength")]
  		public static extern int reuse_calUnionLength(IntPtr preArr,int preLength,IntPtr curArr,int curLength);
		/// <summary>
		/// Returns an int rather than a bool, so callers compare it numerically.
		/// </summary>
		[DllImport(PluginName, EntryPoint = "reuse_isEqual")]
  		public static extern int reuse_isEqual(IntPtr arr1,int length1,IntPtr arr2,int length2);



      }
}
