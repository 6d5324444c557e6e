/*
 * Wraps a native score engine. The engine is created with newRalvebexRender and then asked to
 * parse a score file, and the native tree it returns (score, tracks, measures, beats, notes,
 * chords, lyrics and effect spans) is turned into managed values by the convert methods. Managed
 * code can then slice a measure range out of a parsed score behind a kept prefix of head measures,
 * rebasing indexes, widths and times, and lay one track out into lines. Several calls share static
 * state. ralvebexRenderPtr must exist before parse or addKey is called, and msRenderPtr holds the
 * last parse result. convertTrackRender sets curTrackStringNum before the beats and chords of that
 * track read it. parse resets headTime and slicedOffsetTime, and the slicing code sets them.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using UnityEngine;

namespace ZenriRen {
	
	/// <summary>
	/// Every member is static, so the engine handle, the last parse result and the slice times are
	/// shared by all callers.
	/// </summary>
	public class ZenriRen {
		

		#region C# API
		/// <summary>
		/// convertTrackRender overwrites this for each track it converts, setting it to the track's
		/// stringNum when that is above 6 and to 6 otherwise. convertBeatRender, convertBeatRender1
		/// and convertChordRender then use it as the element count for fretArr and fingerArr.
		/// </summary>
		private static int curTrackStringNum = 6;//识别总的弦头的个数
		/// <summary>
		/// Only parse sets this, and each parse call replaces the previous value.
		/// currentMSRenderPtr returns it. Nothing in this class releases the pointer that parse
		/// stores here.
		/// </summary>
		private static IntPtr msRenderPtr = IntPtr.Zero; // render engine C pointer
		/// <summary>
		/// newRalvebexRender fills this handle. parse and ralvebex_addKey pass it to the native
		/// side. The parameterless ralvebex_free releases it and sets it back to zero, except on
		/// Android.
		/// </summary>
		public static IntPtr ralvebexRenderPtr = IntPtr.Zero;
		
		/// <summary>
		/// sliceMusicScoreRender sets this to the end time of the last head beat (offset time plus
		/// beat time), and it keeps the value from the last track processed. parse sets it back to
		/// 0.
		/// </summary>
		public static float headTime = 0.0f;// 头部舍弃所增加的时间
		/// <summary>
		/// _sliceBeatRenderArr sets this to the original time at which the slice begins, which is
		/// the end of the beat just before the first sliced beat. It is 0 when the slice starts at
		/// beat 0, and parse also resets it to 0.
		/// </summary>
		public static float slicedOffsetTime = 0.0f;
		
		/// <summary>
		/// GetKeyName builds this table lazily on its first call. Keys are the decimal text of the
		/// key code.
		/// </summary>
		public static Dictionary<string, string> keyNameMap = null;
		
		// create new render engine
		public static void newRalvebexRender()
		{
			// The native call writes the new engine handle into the static ralvebexRenderPtr
			// through the ref argument. Call this before parse, ralvebex_addKey or ralvebex_free.
			int n = ZenriRen_Internal.ralvebexRender_new (ref ralvebexRenderPtr);
		}
		
		#region parse
		/// <summary>
		/// Copies the file name, head count, optional game values and two layout values into
		/// unmanaged memory, then calls the native parser with the engine handle. The returned
		/// pointer is stored in msRenderPtr and converted into a managed MusicScoreRender before
		/// the temporary buffers are freed. If the native call returns IntPtr.Zero,
		/// convertMusicScoreRender yields an empty MusicScoreRender and no exception is thrown
		/// here. The method ends by zeroing the two slice times, so offsets from an earlier slice
		/// do not carry over to the new score.
		/// </summary>
		public static MusicScoreRender parse(string fileName, int headNum, int isGame, int gameIndex,
		                                     RenderInfor renderInfor, int type, int uniformFlag = 0){
			
			Debug.Log("parse ralvebex " + fileName);
			MusicScoreRender res = new MusicScoreRender();
			
			ZenriRen_Internal.MusicScoreRender rr = new ZenriRen_Internal.MusicScoreRender();
			ZenriRen_Internal.RenderInfor r_infor = new ZenriRen_Internal.RenderInfor();
			
			// The path is passed as an ANSI string in unmanaged memory. It is freed only after
			// both the native call and the conversion have finished.
			IntPtr pFileName = Marshal.StringToHGlobalAnsi(fileName);
			
			IntPtr headNumPtr = Marshal.AllocHGlobal (Marshal.SizeOf (typeof(int)));
			IntPtr infor = Marshal.AllocHGlobal (Marshal.SizeOf (typeof(ZenriRen_Internal.RenderInfor)));
			
			
			// The native side expects headNum by pointer, so the value is written into its own
			// one-int buffer.
			PtrConvert.PtrConvert.StructureToPtr<int> (headNum, headNumPtr);
			// Only spaceHeight and baseNoteWidth are forwarded from the managed RenderInfor. Every
			// other field of the native struct keeps its default.
			r_infor.spaceHeight = renderInfor.spaceHeight;
			r_infor.baseNoteWidth = renderInfor.baseNoteWidth;
			
			PtrConvert.PtrConvert.StructureToPtr<ZenriRen_Internal.RenderInfor> (r_infor,infor);
			
			
			IntPtr isGamePtr = IntPtr.Zero;
			IntPtr gameIndexPtr = IntPtr.Zero;
			// An isGame value of -1 means no game data. Both pointers then stay IntPtr.Zero, and
			// the native call receives null for the game flag and the game index.
			if (isGame != -1)
			{
				isGamePtr = Marshal.AllocHGlobal (Marshal.SizeOf (typeof(int)));
				gameIndexPtr = Marshal.AllocHGlobal (Marshal.SizeOf (typeof(int)));
				
				PtrConvert.PtrConvert.StructureToPtr<int> (isGame,isGamePtr);
				PtrConvert.PtrConvert.StructureToPtr<int> (gameIndex,gameIndexPtr);
			}
			// The engine handle must already exist, because this call passes ralvebexRenderPtr as
			// it stands.
			msRenderPtr = ZenriRen_Internal.ralvebexRender_parse(ralvebexRenderPtr, pFileName, headNumPtr,isGamePtr,gameIndexPtr, infor,type,uniformFlag);
			
			rr = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.MusicScoreRender>(msRenderPtr);
			// The native tree is read field by field through the convert methods. The managed
			// result therefore does not depend on the unmanaged buffers freed just below.
			res = ZenriRen.convertMusicScoreRender(msRenderPtr);
			
			
			// Marshal.FreeHGlobal does nothing for IntPtr.Zero, so the two game buffers can be
			// freed here even when isGame was -1 and they were never allocated.
			Marshal.FreeHGlobal(pFileName);
			Marshal.FreeHGlobal(headNumPtr);
			Marshal.FreeHGlobal(infor);
			Marshal.FreeHGlobal(isGamePtr);
			Marshal.FreeHGlobal(gameIndexPtr);
			
			Console.WriteLine("msRender is {0}", res.ToString());
			
			// The reset happens after conversion, so any later slice starts from zero head time
			// and zero sliced offset.
			headTime = 0.0f;
			slicedOffsetTime = 0.0f;
			
			return res;
		}
		
		// get the current renderer obj.
		public static IntPtr currentMSRenderPtr(){
			// Returns IntPtr.Zero until parse has run. associatePair and the re-layout calls do
			// not change this value.
			return msRenderPtr;
		}
		#endregion parseEnd
		
		// add additional tonalitys
		public static void ralvebex_addKey(int[] indexArr,int[] keyArr,int key){
			
			// indexArr and keyArr are parallel arrays, and both buffers are sized from
			// indexArr.Length, so the two arrays are expected to have the same length. When
			// indexArr is null, both pointers stay zero and the native call gets only key.
			IntPtr indexArrPtr = IntPtr.Zero;
			IntPtr keyArrPtr = IntPtr.Zero;
			int count = 0;
			if (indexArr != null) {
				count = indexArr.Length;
				indexArrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * count);
				keyArrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(int)) * count);
				
				PtrConvert.PtrConvert.StructureToPtr<int>(indexArr, indexArrPtr);
				PtrConvert.PtrConvert.StructureToPtr<int>(keyArr, keyArrPtr);
			}
			// The engine handle comes from the static field, so newRalvebexRender must have been
			// called first.
			ZenriRen_Internal.ralvebexRender_addKey (ZenriRen.ralvebexRenderPtr, indexArrPtr, keyArrPtr, key);
			// Frees the buffers only when they were allocated, which mirrors the null check above.
			if (indexArr != null) {
				Marshal.FreeHGlobal(indexArrPtr);
				Marshal.FreeHGlobal(keyArrPtr);
			}
			
		}
		
		// free the render engine
		public static void ralvebex_free(){
			// After the engine is freed the handle is set to zero, so a second call skips the
			// native free. On Android the native free is never made and the handle keeps its
			// value.
			Debug.Log ("ZenriRen ralvebex_free msRenderPtr");
			if (!PlatformUtil.isAndroid () && ZenriRen.ralvebexRenderPtr != IntPtr.Zero) {
				ZenriRen_Internal.ralvebexRender_free(ZenriRen.ralvebexRenderPtr);
				ZenriRen.ralvebexRenderPtr = IntPtr.Zero;
			}
		}
		
		
		// free the msRender
		public static void ralvebex_free(IntPtr msPtr){
			// Releases the given pointer with the same native free function used for the engine.
			// On Android, or for a zero pointer, nothing is released.
			if (!PlatformUtil.isAndroid () && msPtr != IntPtr.Zero) {
				ZenriRen_Internal.ralvebexRender_free(msPtr);
				msPtr = IntPtr.Zero;
			}
		}
		
		
		/// <summary>
		/// The ralvebexRenderPtr parameter hides the static field of the same name, and the
		/// parameter is what gets passed. A zero handle returns an empty MusicScoreRender without a
		/// native call. Otherwise the native result pointer for the two indexes and det is
		/// converted into managed form.
		/// </summary>
		public static MusicScoreRender ralvebex_associatePair(IntPtr ralvebexRenderPtr,int index1,int index2,float det){
			if (ralvebexRenderPtr != IntPtr.Zero) {
				IntPtr renderPtr = ZenriRen_Internal.ralvebexRender_associatePair (ralvebexRenderPtr, index1, index2, det);
				return ZenriRen.convertMusicScoreRender (renderPtr);
			} else {
				return new MusicScoreRender();
			}
		}
		
		// re-layput with clef and tonality for specific track
		public static MusicScoreRender render_calMeasureRenderCelfKey(
			IntPtr ralvebexRenderPtr, int trackIndex, byte celf, int key, int detOctave, int[] indexArr)
		{
			// A zero handle returns an empty MusicScoreRender. indexArr is optional: when it is
			// null, both the array pointer and the length pointer stay zero. When it is present,
			// the native side receives the indexes and their count, each by pointer.
			if (ralvebexRenderPtr != IntPtr.Zero) {
				IntPtr indexArrPtr = IntPtr.Zero;
				IntPtr indexLengthPtr = IntPtr.Zero;
				if (indexArr != null) {
					int indexLength = indexArr.Length;
					indexArrPtr = Marshal.AllocHGlobal (Marshal.SizeOf (typeof(int)) * indexLength);
					indexLengthPtr = Marshal.AllocHGlobal (Marshal.SizeOf (typeof(int)));
					
					PtrConvert.PtrConvert.StructureToPtr<int> (indexArr, indexArrPtr);
					PtrConvert.PtrConvert.StructureToPtr<int> (indexLength, indexLengthPtr);
				}
				// The native side returns a new render pointer for the given track, celf, key and
				// detOctave. It is converted after the temporary buffers are freed.
				IntPtr renderPtr = ZenriRen_Internal.ralvebexRender_calMeasureRenderForCelfKey (
						ralvebexRenderPtr, trackIndex, celf, key, detOctave, indexArrPtr, indexLengthPtr);
				// FreeHGlobal ignores IntPtr.Zero, so these frees are also correct when indexArr
				// was null.
				Marshal.FreeHGlobal (indexArrPtr);
				Marshal.FreeHGlobal (indexLengthPtr);
				return ZenriRen.convertMusicScoreRender (renderPtr);
			} else {
				return new MusicScoreRender();
			}
		}
		
		
		// re-layout with octaveAB tag
		public static MusicScoreRender render_calBeatRenderForOctaveAB(IntPtr ralvebexRenderPtr,
		                                                               int trackIndex,
		                                                               byte celf,
		                                                               int key,
		                                                               int detOctave,
		                                                               int measureIndex,
		                                                               int beatIndex,
		                                                               byte octaveAB)
		{
			// A zero handle returns an empty MusicScoreRender. Otherwise the native side
			// re-renders the beat at measureIndex and beatIndex of trackIndex with the given
			// octaveAB value, and the returned pointer is converted.
			if (ralvebexRenderPtr != IntPtr.Zero) {
				IntPtr renderPtr = ZenriRen_Internal.ralvebexRender_calBeatRenderForOctaveAB (
						ralvebexRenderPtr, trackIndex, celf, key, detOctave, measureIndex, beatIndex, octaveAB);
				return ZenriRen.convertMusicScoreRender (renderPtr);
			} else {
				return new MusicScoreRender();
			}
			
		}
		
		#region reuse
		// return the index of the value in array
		public static int reuse_getValueIndex(float y, float[] arr){
			// Copies arr into unmanaged floats and lets the native side find the index for y.
			// arr.Length is read first, so a null array throws NullReferenceException before
			// anything is allocated.
			int res = -1;
			int len = arr.Length;
			
			IntPtr arrPtr = Marshal.AllocHGlobal(Marshal.SizeOf (typeof(float)) * len);
			PtrConvert.PtrConvert.StructureToPtr<float>(arr, arrPtr);
			res = ZenriRen_Internal.reuse_getValueIndex(y, arrPtr, len);
			Marshal.FreeHGlobal(arrPtr);
			return res;
			
		}
		
		/// <summary>
		/// Managed search over an ascending arr for the index i where arr[i] &lt;= y &lt; arr[i+1],
		/// moving mid half-way left or right each round. For arr {0,10,20,30}: y=15 gives 1, y=25
		/// gives 2, and y=35 gives 3, because the last index is returned for values past the end. A
		/// positive y below arr[0] gives -1. A y of 0 or less returns 0 without searching. arr must
		/// not be empty when y &gt; 0.
		/// </summary>
		public static int _reuse_getValueIndex(float y, float[] arr){
			int res = 0;
			int len = arr.Length;
			// start is the last index known to hold a value above y. It begins at len, and right
			// moves step toward it.
			int start = len;
			int mid = len / 2;
			int control = 1;
			
			if (y > 0) {
				while (control != 0) {
					float valueMid = arr[mid];
					if (y >= valueMid) {
						if (mid + 1 < len) {
							float valueMidR = arr[mid + 1];
							if (y < valueMidR) {
								control = 0;
								res = mid;
							} else {
								// Moves right by half the gap to start. For len 4 and mid 2, mid
								// becomes (4-2)/2+2 = 3.
								mid = (start - mid) / 2 + mid;
							}
						} else {
							
							control = 0;
							res = mid;
						}
					} else {
						if (mid - 1 > -1) {
							float valueMidL = arr[mid - 1];
							if (y >= valueMidL) {
								control = 0;
								res = mid - 1;
							} else {
								// y lies below arr[mid-1], so mid becomes the new upper bound and
								// the search halves toward index 0.
								start = mid;
								mid = mid / 2;
							}
						} else {
							control = 0;
							// y is below arr[0], so the result is -1.
							res = mid - 1;
						}
						
					}
				}
			} else {
				//小于0的情况貌似没有
			}
			
			return res;
		}
		
		
		// return the indexes covered from y to y + size
		public static int[] reuse_createArr(float y, float[] arr, float size){
			// Goes straight to the managed version, so results follow _reuse_createArr and
			// _reuse_getValueIndex.
			return _reuse_createArr(y, arr, size);
		}
		
		/// <summary>
		/// Returns every index from the interval holding y to the interval holding y + size,
		/// inclusive. For arr {0,10,20,30}, y=5 and size=20, up is 0 and down is the index for 25,
		/// which is 2, so the result is {0,1,2}. The result is null when down is less than up.
		/// Because y &lt;= 0 maps to 0, a window starting at or before zero always begins at index
		/// 0.
		/// </summary>
		public static int[] _reuse_createArr(float y, float[] arr, float size){
			int[] resArr = null;
			int up = _reuse_getValueIndex (y, arr);
			int down = _reuse_getValueIndex (y + size, arr);
			// This count is 1 or more only when down >= up. Otherwise resArr stays null, so
			// callers must handle a null array.
			if (down - up + 1 > 0) {
				resArr = new int[down - up + 1];
				
				for (int i = up, j = 0; i < down + 1; i++, j++) {
					resArr[j] = i;
				}
			}
			
			return resArr;
			
		}
		
		//求两个数组的交集
		public static int[] reuse_calUnionArr(int[] preArr, int[] curArr){
			// Both inputs are copied into unmanaged ints. The native side returns a result array
			// and writes its length through resLenPtr. The result is copied into a managed int
			// array, and then the returned buffer is released with FreeHGlobal. A null input
			// throws at its Length before any allocation.
			int len1 = preArr.Length;
			int len2 = curArr.Length;
			
			IntPtr preArrPtr = Marshal.AllocHGlobal(Marshal.SizeOf (typeof(int)) * len1);
			PtrConvert.PtrConvert.StructureToPtr<int>(preArr, preArrPtr);
			IntPtr curArrPtr = Marshal.AllocHGlobal(Marshal.SizeOf (typeof(int)) * len2);
			PtrConvert.PtrConvert.StructureToPtr<int>(curArr, curArrPtr);
			IntPtr resArrPtr = IntPtr.Zero;
			IntPtr resLenPtr = Marshal.AllocHGlobal(Marshal.SizeOf (typeof(int)));
			resArrPtr = ZenriRen_Internal.reuse_calUnionArr(preArrPtr, len1, curArrPtr, len2, resLenPtr);
			// The length must be read before the result array is converted, because it sets how
			// many ints are copied.
			int resLen = PtrConvert.PtrConvert.PtrToStructure<int>(resLenPtr);
			int[] resArr = PtrConvert.PtrConvert.convertGenericArr<int, int>(resArrPtr, resLen, null);
			
			Marshal.FreeHGlobal(preArrPtr);
			Marshal.FreeHGlobal(curArrPtr);
			Marshal.FreeHGlobal(resArrPtr);
			Marshal.FreeHGlobal(resLenPtr);
			return resArr;
			
		}
		
		//求两个数组的交集的长度
		public static int reuse_calUnionLength(int[] preArr, int[] curArr){
			// Goes straight to the managed overlap count.
			return _reuse_calUnionLength (preArr, curArr);
		}
		
		/// <summary>
		/// Treats each array as a contiguous ascending range from its first to its last element, as
		/// _reuse_createArr builds them, and reads only those two ends. It returns how many
		/// integers the two ranges share. With pre {2..6} and cur {4..9}, down = min(9,6) = 6, so
		/// the count is 6-4+1 = 3. With pre {1,2} and cur {5..7}, down is 2, which is below 5, so
		/// the count is 0. A null input gives 0, and an empty array throws at index 0.
		/// </summary>
		public static int _reuse_calUnionLength(int[] preArr, int[] curArr){
			if (preArr == null || curArr == null) {
				return 0;
			}
			int resLength = 0;
			int len1 = preArr.Length;
			int len2 = curArr.Length;
			int preUp = preArr [0];
			int curUp = curArr [0];
			
			int preDown = preArr [len1 - 1];
			int curDown = curArr [len2 - 1];
			resLength = 0;
			// Picks whichever range starts later as the start of the overlap. The end of the
			// overlap is always the smaller of the two last elements.
			if (preUp < curUp) {
				
				//pre 上边界顶部小于cur的上边界
				
				if (preUp <= curDown) {
					//cur的下边界在preUp的下边
					int down = (curDown < preDown) ? curDown : preDown;
					// This guard catches ranges that do not touch, for example when the earlier
					// range ends before the later one begins.
					if (down >= curUp) {
						resLength = down - curUp + 1;
					}
				}
				
			} else {
				//pre 上边界顶部大于于等于 cur的上边界
				if (curUp <= preDown) {
					// Mirror case: cur starts first or both start together, so the overlap begins
					// at preUp.
					int down = (curDown < preDown) ? curDown : preDown;
					if (down >= preUp) {
						resLength = down - preUp + 1;
					}
				}
			}
			return resLength;
		}
		
		/// <summary>
		/// Goes straight to the managed equality check.
		/// </summary>
		public static bool reuse_isEqual(int[] arr1, int[] arr2){
			return _reuse_isEqual (arr1, arr2);
		}
		
		/// <summary>
		/// Compares element by element in order. Two empty arrays are equal. If either argument is
		/// null the result is false, even when both are null. Arrays of different lengths are
		/// unequal without comparing elements.
		/// </summary>
		public static bool _reuse_isEqual(int[] arr1, int[] arr2){
			if (arr1 == null || arr2 == null) {
				return false;
			}
			bool res = true;
			int len1 = arr1.Length;
			int len2 = arr2.Length;
			if (len1 != len2) {
				return false;
			}
			for (int i = 0; i < len1; i++) {
				if (arr1 [i] != arr2 [i]) {
					res = false;
					break;
				}
			}
			return res;
		}
		#endregion
		
		/// <summary>
		/// Maps a key code to its display name using a table built on first use. Codes 20 to 27 and
		/// -21 to -27 hold the names without the m suffix, and 10 to 17 and -11 to -17 hold the
		/// names with it. For example, 22 gives "1=D", -13 gives "1=Cm", and 0 or any other code
		/// not in the table gives "".
		/// </summary>
		public static string GetKeyName(int key){
			if (keyNameMap == null) {
				keyNameMap = new Dictionary<string, string> ();
				keyNameMap ["20"] = "1=C";
				keyNameMap ["21"] = "1=G";
				keyNameMap ["22"] = "1=D";
				keyNameMap ["23"] = "1=A";
				keyNameMap ["24"] = "1=E";
				keyNameMap ["25"] = "1=B";
				keyNameMap ["26"] = "1=F#";
				keyNameMap ["27"] = "1=C#";
				
				
				keyNameMap ["-21"] = "1=F";
				keyNameMap ["-22"] = "1=Bb";
				keyNameMap ["-23"] = "1=Eb";
				keyNameMap ["-24"] = "1=Ab";
				keyNameMap ["-25"] = "1=Db";
				keyNameMap ["-26"] = "1=Gb";
				keyNameMap ["-27"] = "1=Cb";
				
				
				keyNameMap ["10"] = "1=Am";
				keyNameMap ["11"] = "1=Em";
				keyNameMap ["12"] = "1=Bm";
				keyNameMap ["13"] = "1=F#m";
				keyNameMap ["14"] = "1=C#m";
				keyNameMap ["15"] = "1=G#m";
				keyNameMap ["16"] = "1=D#m";
				keyNameMap ["17"] = "1=A#m";
				
				
				keyNameMap ["-11"] = "1=Dm";
				keyNameMap ["-12"] = "1=Gm";
				keyNameMap ["-13"] = "1=Cm";
				keyNameMap ["-14"] = "1=Fm";
				keyNameMap ["-15"] = "1=Bbm";
				keyNameMap ["-16"] = "1=Ebm";
				keyNameMap ["-17"] = "1=Abm";
				
				
			}
			
			// The int is turned into its decimal text to match the string keys, so -21 looks up
			// "-21".
			if (keyNameMap.ContainsKey (""+key)) {
				return keyNameMap [""+key];
			} else {
				return "";
			}
		}
		#endregion
		
		
		//index from 1 (that's first measure)
		public static MusicScoreRender sliceMusicScoreRender(MusicScoreRender msRender,int headNum, int start, int end){
		
			// Slices every track in place: for each track, the first headNum measures and their
			// beats are kept, then measures start through end are appended. start and end count
			// from 1 after the head, so with headNum 2, start 3 and end 5, the zero-based measures
			// 4 to 6 follow measures 0 and 1. The object passed in is changed and returned. If
			// start or end is beyond track 0's measure count, the score is returned unchanged.
			int trackNum = msRender.trackNum;
			// Only track 0's measure count is checked, so every track is assumed to have the same
			// number of measures.
			int totalMeasureNum = msRender.trackRenderArr [0].measureRenderLength;
			if (start > totalMeasureNum || end > totalMeasureNum) {
				return msRender;
			}
			float totalTime = 0.0f;
			for (int i = 0; i < trackNum; ++i) {
				
				TrackRender trackRender = msRender.trackRenderArr [i];
				// The head measures are gathered before _sliceTrackRender replaces trackRender's
				// arrays, so they come from the unsliced track.
				MeasureRender[] headMeasureRenderArr = new MeasureRender[headNum];
				for (int j = 0; j < headNum; ++j) {
					headMeasureRenderArr[j] = trackRender.measureRenderArr[j];
				}
				
				// The head beat count equals the beatOffsetLength plus length of the last head
				// measure. For example, an offset of 6 and a length of 4 mean beats 0 to 9 belong
				// to the head, giving 10. With headNum 0 there are no head beats.
				int lastBeatRenderIndex = headNum == 0? 0 : headMeasureRenderArr [headNum - 1].beatOffsetLength + headMeasureRenderArr[headNum-1].length;
				BeatRender[] headBeatRenderArr = new BeatRender[lastBeatRenderIndex];
				
				for (int j = 0; j < lastBeatRenderIndex; ++j) {
					headBeatRenderArr [j] = trackRender.beatRenderArr [j];
				}
				
				// The end time of the last head beat. Each track overwrites this, so after the
				// loop headTime holds the last track's value.
				headTime = lastBeatRenderIndex == 0 ? 0.0f : headBeatRenderArr[lastBeatRenderIndex - 1].beatOffsetTime +
					headBeatRenderArr[lastBeatRenderIndex - 1].beatTime;
				
				// Converts the 1-based range after the head into zero-based measure indexes within
				// the full track.
				msRender.trackRenderArr [i] = _sliceTrackRender(trackRender, start - 1 + headNum, end - 1 + headNum,
				                                                headMeasureRenderArr, headBeatRenderArr);
				
				
			}
			// The score's total time is taken from track 0's rebuilt beat arrays: the offset plus
			// the duration of its last beat.
			int totalBeatNum = msRender.trackRenderArr [0].beatTimeArr.Length;
			totalTime = msRender.trackRenderArr [0].beatTimeArr[totalBeatNum - 1] +
				msRender.trackRenderArr[0].beatTimeOffsetArr[totalBeatNum - 1];
			msRender.totalTime = totalTime;
			
			return msRender;
			
		}
		

		/// <summary>
		/// Returns the end time of the first headNum measures on track 0 without changing anything:
		/// the offset time plus beat time of the last head beat. headNum 0 gives 0. headNum must
		/// not exceed track 0's measure count.
		/// </summary>
		public static float getHeadMeasureTime(MusicScoreRender msRender, int headNum){
			TrackRender trackRender = msRender.trackRenderArr [0];
			MeasureRender[] headMeasureRenderArr = trackRender.measureRenderArr;
			BeatRender[] headBeatRenderArr = trackRender.beatRenderArr;
			
			// Counts the beats in the head. For example, if the last head measure starts at beat
			// 12 and has 4 beats, the head ends at beat 15 and the count is 16.
			int lastBeatRenderIndex = headNum == 0? 0 : headMeasureRenderArr [headNum - 1].beatOffsetLength + headMeasureRenderArr[headNum-1].length;
			
			float curtime = lastBeatRenderIndex == 0 ? 0.0f : headBeatRenderArr[lastBeatRenderIndex - 1].beatOffsetTime +
					headBeatRenderArr[lastBeatRenderIndex - 1].beatTime;
			return curtime;
		}
		
		
		#region sliceMSRender
		/// <summary>
		/// start and end are zero-based measure indexes in the unsliced track. The beat range is
		/// worked out first from those measures. Chords and lyrics are then sliced while
		/// beatRenderArr still holds the original beats, because both read beat widths from it.
		/// Measures come next, and beats are replaced last. After each element array is replaced,
		/// its width, offset and time arrays are rebuilt from the new elements.
		/// </summary>
		private static TrackRender _sliceTrackRender(TrackRender trackRender,int start,int end, 
		                                             MeasureRender[] headMeasureRenderArr, BeatRender[] headBeatRenderArr){
			
			
			// Runs from the first beat of the start measure to the last beat of the end measure.
			// If the start measure begins at beat 10 and the end measure begins at beat 18 with
			// length 3, the range is beats 10 to 20.
			int startBeatOffLength = trackRender.measureRenderArr [start].beatOffsetLength;
			int endBeatOffLength = trackRender.measureRenderArr [end].beatOffsetLength + trackRender.measureRenderArr[end].length - 1;
			
			trackRender.chordRenderArr = _sliceChordRenderArr (trackRender.beatRenderArr, trackRender.chordRenderArr,
			                                                   startBeatOffLength, endBeatOffLength, headBeatRenderArr);
			// A track without chords keeps a null chord array, and its length becomes 0.
			trackRender.chordRenderLength = trackRender.chordRenderArr == null? 0 : trackRender.chordRenderArr.Length;
			
			float[] chordWidthArr = new float[trackRender.chordRenderLength];
			float[] chordWidthOffsetArr = new float[trackRender.chordRenderLength];
			for (int i = 0; i < trackRender.chordRenderLength; ++i) {
				ChordRender chordRender = trackRender.chordRenderArr [i];
				chordWidthArr [i] = chordRender.chordWidth;
				chordWidthOffsetArr [i] = chordRender.chordOffsetWidth;
				
			}
			trackRender.chordWidthArr = chordWidthArr;
			trackRender.chordWidthOffsetArr = chordWidthOffsetArr;
			
			
			
			trackRender.lyricsRenderArr = _sliceLyricsRenderArr (trackRender.beatRenderArr, trackRender.lyricsRenderArr,
			                                                     startBeatOffLength, endBeatOffLength, headBeatRenderArr);
			trackRender.lyricsRenderLength = trackRender.lyricsRenderArr == null? 0: trackRender.lyricsRenderArr.Length;
			
			float[] lyricsWidthArr = new float[trackRender.lyricsRenderLength];
			float[] lyricsWidthOffsetArr = new float[trackRender.lyricsRenderLength];
			for (int i = 0; i < trackRender.lyricsRenderLength; ++i) {
				LyricsRender lyricsRender = trackRender.lyricsRenderArr [i];
				lyricsWidthArr [i] = lyricsRender.lyricsWidth;
				lyricsWidthOffsetArr [i] = lyricsRender.lyricsOffsetWidth;
			}
			trackRender.lyricsWidthArr = lyricsWidthArr;
			trackRender.lyricsWidthOffsetArr = lyricsWidthOffsetArr;
			
			
			
			// Receives the head measures so that they stay at the front of the new array.
			trackRender.measureRenderArr = _sliceMeasureRenderArr (trackRender.measureRenderArr, start, end, headMeasureRenderArr);
			trackRender.measureRenderLength = trackRender.measureRenderArr.Length;
			
			float[] measureWidthArr = new float[trackRender.measureRenderLength];
			float[] measureOffsetWidthArr = new float[trackRender.measureRenderLength];
			for (int i = 0; i < trackRender.measureRenderLength; ++i) {
				MeasureRender measureRender = trackRender.measureRenderArr[i];
				measureWidthArr[i] = measureRender.measureWidth;
				measureOffsetWidthArr[i] = measureRender.measureOffsetWidth;
			}
			trackRender.measureWidthArr = measureWidthArr;
			trackRender.measureWidthOffsetArr = measureOffsetWidthArr;
			// The track width is the offset plus width of the last measure after rebasing, so it
			// covers both the head and the slice.
			trackRender.totalWidth = measureOffsetWidthArr [trackRender.measureRenderArr.Length - 1] + 
				measureWidthArr[trackRender.measureRenderArr.Length - 1];
			
			
			
			// Passes start, the first sliced measure in the old numbering, so beats can renumber
			// their measureRenderIndex to the new measure positions.
			trackRender.beatRenderArr = _sliceBeatRenderArr (trackRender.beatRenderArr, startBeatOffLength, 
			                                                 endBeatOffLength, start, headBeatRenderArr);
			trackRender.beatRenderLength = trackRender.beatRenderArr.Length;
			float[] beatTimeArr = new float[trackRender.beatRenderLength];
			float[] beatTimeOffsetArr = new float[trackRender.beatRenderLength];
			float[] beatWidthArr = new float[trackRender.beatRenderLength];
			float[] beatWidthOffsetArr = new float[trackRender.beatRenderLength];
			for (int i = 0; i < trackRender.beatRenderLength; ++i) {
				BeatRender beatRender = trackRender.beatRenderArr[i];

				beatTimeArr[i] = beatRender.beatTime;
				beatTimeOffsetArr[i] = beatRender.beatOffsetTime;
				beatWidthArr[i] = beatRender.beatWidth;
				beatWidthOffsetArr[i] = beatRender.beatOffsetWidth;
			}
			trackRender.beatTimeArr = beatTimeArr;
			trackRender.beatTimeOffsetArr = beatTimeOffsetArr;
			trackRender.beatWidthArr = beatWidthArr;
			trackRender.beatWidthOffsetArr = beatWidthOffsetArr;



			return trackRender;
			
		}
		
		/// <summary>
		/// Builds the head measures followed by measures start to end. Each appended measure is
		/// renumbered to its position in the result, and its beatOffsetLength and
		/// measureOffsetWidth are shifted so the slice begins where the head ends. Suppose the head
		/// ends at beat 10 and width 300, and the measure before start ends at beat 24 and width
		/// 700. Then a sliced measure with offset 24 and width offset 700 becomes 10+24-24 = 10 and
		/// 300+700-700 = 300.
		/// </summary>
		private static MeasureRender[] _sliceMeasureRenderArr(MeasureRender[] measureRenderArr, 
		                                                      int start, int end, 
		                                                      MeasureRender[] headMeasureRenderArr){
			int resLen = end - start + 1;
			
			// Reads the measure just before start to find where the slice begins. The index is
			// clamped to 0, and the value read is ignored when start is 0.
			MeasureRender startMeasureRender = measureRenderArr [(start > 0) ? start - 1 : 0];
			int startBeatOffLength = (start == 0) ? 0 : startMeasureRender.beatOffsetLength + startMeasureRender.length;
			float startMeasureOffsetWidth = (start == 0) ? 0.0f : (startMeasureRender.measureOffsetWidth + startMeasureRender.measureWidth);
			
			int headLen = headMeasureRenderArr.Length;
			int headBeatOffsetLength = 0;
			float headMeasureOffsetWidth = 0.0f;
			// With no head measures both offsets stay 0, so the slice begins at beat 0 and width
			// 0.
			if (headLen > 0) {
				MeasureRender headMeasureRender = headMeasureRenderArr[headLen - 1];
				headBeatOffsetLength = headMeasureRender.beatOffsetLength + 
					headMeasureRender.length;
				headMeasureOffsetWidth = headMeasureRender.measureOffsetWidth + 
					headMeasureRender.measureWidth;
			}
			
			MeasureRender[] res = new MeasureRender[resLen + headLen];
			for (int i = 0; i < headLen; ++i) {
				res[i] = headMeasureRenderArr[i];
			}
			for (int i = 0; i < resLen; ++i) {
				MeasureRender measureRender = measureRenderArr[start + i];
				// Both index fields are set to the same position in the result.
				measureRender.measureInforIndex = headLen + i;
				measureRender.measureRenderIndex = headLen + i;
				measureRender.beatOffsetLength = headBeatOffsetLength + measureRender.beatOffsetLength - startBeatOffLength;
				measureRender.measureOffsetWidth = headMeasureOffsetWidth + measureRender.measureOffsetWidth - startMeasureOffsetWidth;
				
				res[headLen + i] = measureRender;
				
			}//end for
			
			
			return res;
		}
		
		/// <summary>
		/// start and end are beat indexes in the old beat array, and offsetMeasureIndex is the old
		/// index of the first sliced measure. Head beats are kept at the front. Each sliced beat is
		/// renumbered, and its offset time and offset width are moved to begin at the end of the
		/// head. slicedOffsetTime records the original start time. The measure index maps the first
		/// sliced measure to one past the last head measure, so with no head it becomes 0.
		/// </summary>
		private static BeatRender[] _sliceBeatRenderArr(BeatRender[] beatRenderArr, 
		                                                              int start, int end,
		                                                              int offsetMeasureIndex, 
		                                                              BeatRender[] headBeatRenderArr){
			
			int resLen = end - start + 1;
			
			BeatRender startBeatRender = beatRenderArr [(start > 0) ? start - 1 : 0];
			float startBeatOffsetWidth = (start == 0) ? 0.0f : 
				(startBeatRender.beatOffsetWidth + startBeatRender.beatWidth);
			
			float startBeatOffset = (start == 0) ? 0.0f : 
				(startBeatRender.beatOffsetTime + startBeatRender.beatTime);
			
			// This is the slice's start time in the original score, before it was moved behind the
			// head.
			slicedOffsetTime = startBeatOffset;
			int headLen = headBeatRenderArr.Length;
			float headBeatOffset = 0.0f;
			float headBeatOffsetWidth = 0.0f;
			// Stays -1 when there is no head. The +1 below then maps offsetMeasureIndex to measure
			// 0.
			int headMeasureIndex = -1;
			if (headLen > 0) {
				BeatRender headBeatRender = headBeatRenderArr[headLen - 1];
				headBeatOffset = headBeatRender.beatOffsetTime + headBeatRender.beatTime;
				headBeatOffsetWidth = headBeatRender.beatOffsetWidth + headBeatRender.beatWidth;
				headMeasureIndex = headBeatRender.measureRenderIndex;
			}
			
			BeatRender[] res = new BeatRender[resLen + headLen];
			for (int i = 0; i < headLen; ++i) {
				res[i] = headBeatRenderArr[i];
			}
			for (int i = 0; i < resLen; ++i) {
				BeatRender beatRender = beatRenderArr[start + i];
				
				beatRender.beatRenderIndex = headLen + i;
				// Suppose the head ends at 8.0 and the slice originally starts at 30.0. A beat at
				// 31.5 then moves to 8.0+31.5-30.0 = 9.5.
				beatRender.beatOffsetTime = headBeatOffset + beatRender.beatOffsetTime - startBeatOffset;
				beatRender.beatOffsetWidth = headBeatOffsetWidth + beatRender.beatOffsetWidth - startBeatOffsetWidth;
				// If the head's last beat is in measure 1 and the slice starts at old measure 7, a
				// beat in old measure 8 becomes 1+8-7+1 = 3.
				beatRender.measureRenderIndex = headMeasureIndex + beatRender.measureRenderIndex - offsetMeasureIndex + 1;
				
				res[headLen + i] = beatRender;
			}
			return res;
		}
		
		/// <summary>
		/// Keeps the chords whose offset width lies in the horizontal window of beats start to end.
		/// Each kept chord gets a new index from 1, a beat index moved behind the head beats, and
		/// an offset width moved behind the head width. Slot 0 of the result is a newly built
		/// ChordRender, not a chord from the input. A null input gives null. When no chord matches,
		/// the result holds only that slot 0 entry.
		/// </summary>
		private static ChordRender[] _sliceChordRenderArr(BeatRender[] beatRenderArr, 
		                                                              ChordRender[] chordRenderArr,
		                                                              int start, int end, 
		                                                              BeatRender[] headBeatRenderArr){
			if (chordRenderArr == null) {
				return null;
			}
			int totalLen = chordRenderArr.Length;
			ChordRender[] tempRes = new ChordRender[totalLen];
			
			BeatRender startBeatRender = beatRenderArr [(start > 0) ? start - 1 : 0];
			BeatRender endBeatRender = beatRenderArr [end];
			float startBeatOffsetWidth = (start == 0) ? 0.0f : 
				(startBeatRender.beatOffsetWidth + startBeatRender.beatWidth);
			// The window is half open: a chord is kept when its offset is at least the end of the
			// beat before start and below the end of beat end. For the window [700, 1200), chords
			// at 700 and 1199 are kept, and chords at 650 and 1200 are dropped.
			float endBeatOffsetWidth = endBeatRender.beatOffsetWidth + endBeatRender.beatWidth;
			
			
			int headLen = headBeatRenderArr.Length;
			float headBeatOffsetWidth = 0.0f;
			
			if (headLen > 0) {
				BeatRender headBeatRender = headBeatRenderArr[headLen - 1];
				headBeatOffsetWidth = headBeatRender.beatOffsetWidth + headBeatRender.beatWidth;
			}
			
			int chordIndex = 0;
			// The loop starts at 1, so input element 0 is never kept. Its place is taken by the
			// new head entry.
			for (int i = 1; i < totalLen; ++i) {
				ChordRender chordRender = chordRenderArr [i];
				if (chordRender.chordOffsetWidth >= startBeatOffsetWidth && 
				    chordRender.chordOffsetWidth < endBeatOffsetWidth) {
					chordRender.chordRenderIndex = chordIndex + 1;
					// Moves the beat index so that old beat start becomes headLen. For example,
					// with 10 head beats and start 24, old beat 26 becomes 12.
					chordRender.beatRenderIndex = headLen + chordRender.beatRenderIndex - start;
					chordRender.chordOffsetWidth = headBeatOffsetWidth + chordRender.chordOffsetWidth  - startBeatOffsetWidth;
					
					tempRes[chordIndex] = chordRender;
					chordIndex ++;
				}
			}
			
			// One extra slot for the new entry at index 0.
			ChordRender[] res = new ChordRender[chordIndex + 1];
			
			ChordRender headChordRender = new ChordRender ();
			headChordRender.chordRenderIndex = 0;
			// The new entry uses the last kept chord's beat index minus 1, and 0 when nothing was
			// kept.
			headChordRender.beatRenderIndex = (chordIndex > 0) ? tempRes [chordIndex - 1].beatRenderIndex - 1 : 0;
			headChordRender.chordOffsetWidth = 0.0f;
			// The new entry's width is the offset of the last kept chord, or 0 when nothing was
			// kept.
			headChordRender.chordWidth = (chordIndex > 0) ? tempRes [chordIndex - 1].chordOffsetWidth : 0.0f;
			res [0] = headChordRender;
			for (int i = 0; i < chordIndex; ++i) {
				res [i + 1] = tempRes [i];
			}
			
			
			return res;
		}
		
		/// <summary>
		/// Same filtering, renumbering and new slot 0 entry as _sliceChordRenderArr, applied to
		/// lyrics by their offset width. A null input gives null. Input element 0 is never kept,
		/// and the result always has at least one element.
		/// </summary>
		private static LyricsRender[] _sliceLyricsRenderArr(BeatRender[] beatRenderArr, 
		                                                                  LyricsRender[] lyricsRender,
		                                                                  int start, int end, 
		                                                                  BeatRender[] headBeatRenderArr){
			if (lyricsRender == null) {
				return null;
			}
			int totalLen = lyricsRender.Length;
			LyricsRender[] tempRes = new LyricsRender[totalLen];
			
			BeatRender startBeatRender = beatRenderArr [(start > 0) ? start - 1 : 0];
			BeatRender endBeatRender = beatRenderArr [end];
			float startBeatOffsetWidth = (start == 0) ? 0.0f : 
				(startBeatRender.beatOffsetWidth + startBeatRender.beatWidth);
			// The window ends at the right edge of beat end. A lyric exactly at that edge is
			// outside the half-open range.
			float endBeatOffsetWidth = endBeatRender.beatOffsetWidth + endBeatRender.beatWidth;
			
			int headLen = headBeatRenderArr.Length;
			float headBeatOffsetWidth = 0.0f;
			
			if (headLen > 0) {
				BeatRender headBeatRender = headBeatRenderArr[headLen - 1];
				headBeatOffsetWidth = headBeatRender.beatOffsetWidth + headBeatRender.beatWidth;
			}
			
			int lyricsIndex = 0;
			for (int i = 1; i < totalLen; ++i) {
				LyricsRender lyricsRenderT = lyricsRender [i];
				if (lyricsRenderT.lyricsOffsetWidth >= startBeatOffsetWidth && 
				    lyricsRenderT.lyricsOffsetWidth < endBeatOffsetWidth) {
					lyricsRenderT.lyricsRenderIndex = lyricsIndex + 1;
					// Same beat rebasing as for chords: headLen + old index - start.
					lyricsRenderT.beatRenderIndex = headLen + lyricsRenderT.beatRenderIndex - start;
					lyricsRenderT.lyricsOffsetWidth = headBeatOffsetWidth + lyricsRenderT.lyricsOffsetWidth - startBeatOffsetWidth;
					
					tempRes[lyricsIndex] = lyricsRenderT;
					lyricsIndex ++;
				}
			}
			
			LyricsRender[] res = new LyricsRender[lyricsIndex + 1];
			LyricsRender headLyricsRender = new LyricsRender ();
			headLyricsRender.lyricsRenderIndex = 0;
			// The new slot 0 lyric takes the last kept lyric's beat index minus 1 and uses that
			// lyric's offset as its width. Both are 0 when nothing was kept.
			headLyricsRender.beatRenderIndex = (lyricsIndex > 0)? tempRes [lyricsIndex - 1].beatRenderIndex - 1 : 0;
			headLyricsRender.lyricsOffsetWidth = 0.0f;
			headLyricsRender.lyricsWidth = (lyricsIndex > 0) ? tempRes [lyricsIndex - 1].lyricsOffsetWidth : 0.0f;
			res [0] = headLyricsRender;
			for (int i = 0; i < lyricsIndex; ++i) {
				res [i + 1] = tempRes [i];
			}
			return res;
		}
		#endregion
		
		/// <summary>
		/// Builds a measure at position 0 with zero beat and width offsets. It copies meter, key,
		/// width, parse info, point, scale, tempo and triplet from nextMeasure. Its length is set
		/// to nextMeasure.numerator, so it spans as many beats as the numerator.
		/// </summary>
		private static MeasureRender _creatEmptyMeasureWithNextMeasure(MeasureRender nextMeasure){
			MeasureRender measureRender = new MeasureRender ();
			measureRender.beatOffsetLength = 0;
			measureRender.denominator = nextMeasure.denominator;
			measureRender.numerator = nextMeasure.numerator;
			measureRender.key = nextMeasure.key;
			measureRender.length = nextMeasure.numerator;
			measureRender.measureInforIndex = 0;
			measureRender.measureOffsetWidth = 0.0f;
			measureRender.measureRenderIndex = 0;
			measureRender.measureInforIndex = 0;
			measureRender.measureWidth = nextMeasure.measureWidth;
			measureRender.parseInfor = nextMeasure.parseInfor;
			measureRender.point = nextMeasure.point;
			measureRender.scaleX = nextMeasure.scaleX;
			measureRender.scaleY = nextMeasure.scaleY;
			measureRender.tempo = nextMeasure.tempo;
			measureRender.triplet = nextMeasure.triplet;
			return measureRender;
		} 
		
		#region layout.draw
		/// <summary>
		/// Lays out only the track at trackIndex. baseWidth is the maximum line width,
		/// baseNoteWidth the minimum note width, and detMargin the left margin. The lines come back
		/// through outLineRenderArr. The layout writes new widths and offsets into the track's
		/// existing beat, measure, lyrics and chord arrays, so msRender, which is returned,
		/// reflects them.
		/// </summary>
		public static MusicScoreRender layoutMusicScoreRenderToVertical(MusicScoreRender msRender,
		                                                                RenderInfor renderInfor,
		                                                                out LineRender[] outLineRenderArr, 
		                                                                bool playMode, int trackIndex){
			float baseWidth = renderInfor.baseWidth;
			float baseNoteWidth = renderInfor.baseNoteWidth;
			float detMargin = renderInfor.detMargin;
			int trackNum = msRender.trackNum;
				TrackRender trackRender = msRender.trackRenderArr [trackIndex];
				outLineRenderArr = layoutBeatsWithTrackRendere (renderInfor, trackRender, baseWidth, baseNoteWidth, detMargin, playMode);
			return msRender;
		}
		
		/// <summary>
		/// Runs in three passes. Pass one groups whole measures into lines by adding up estimated
		/// beat widths until a line would exceed maxLineWidth. Pass two takes each line, stretches
		/// its beats so the line fills the width, and sets beat, measure, height and vertical
		/// offset values. Pass three places lyrics and chords at the widths of their beats and
		/// records the range of each that falls on each line. The line array starts with one slot
		/// per measure and is trimmed to the number of lines used.
		/// </summary>
		private static LineRender[] layoutBeatsWithTrackRendere(RenderInfor renderInfor, TrackRender trackRender, 
		                                                               float maxLineWidth, 
		                                                               float minNoteWidth, float margin, bool playMode){
			MeasureRender[] measureRenderArr = trackRender.measureRenderArr;
			BeatRender[] beatRenderArr = trackRender.beatRenderArr;
			
			int totalMeasureRenderLen = measureRenderArr.Length;
			int totalBeatRenderLen = beatRenderArr.Length;
			
			LineRender[] resLineRenderArr = new LineRender[totalMeasureRenderLen];
			
			LineRender curLineRender = new LineRender();
			
			int lineIndex = 0;
			int tempMeasureCountInOneLine = 0;
			
			// Each line's estimate starts at the margin, and every beat adds its scale times
			// minNoteWidth.
			float lineWidthLimit = margin;
			
			
			for (int i = 0;i < totalBeatRenderLen;++i) {
				BeatRender beatRender = beatRenderArr[i];
				int measureRenderIndex = beatRender.measureRenderIndex;
				MeasureRender measureRender = measureRenderArr[measureRenderIndex];
				int beatInMeasureIndex = beatRender.beatInMeasureIndex;
				
				// Any first beat of a measure adds calTempoKeyWidth, which is non-zero only for
				// measure 0, and counts one more measure on the current line.
				if (beatInMeasureIndex == 0) {
					lineWidthLimit += calTempoKeyWidth(beatRender, measureRenderArr);
					tempMeasureCountInOneLine++;
				}
				
				// begin a new line
				if (i == 0) {
					
					
					// The first line always begins at beat 0. Heights start from the renderInfor
					// defaults and are raised in pass two.
					curLineRender = new LineRender();
					curLineRender.lineIndex = lineIndex;
					curLineRender.beatStartIndex = i;
					curLineRender.measureStartIndex = measureRenderIndex;
					curLineRender.beatLength = 1;
					curLineRender.measureLength = 1;
					curLineRender.lyricsStartIndex = -1;
					curLineRender.lyricsEndIndex = -1;
					curLineRender.chordHeight = 0;
					curLineRender.lyricsHeight = 0;
					curLineRender.topHeight = renderInfor.top;
					curLineRender.bottomHeight = renderInfor.bottom;
					
				}
				
				// cal beat width scale
				float beatWidthScale = calBeatWidthScale(beatRender, beatRenderArr, playMode);
				// This is only an estimate for line breaking. Pass two computes the real beat
				// widths.
				float beatRenderWidth = beatWidthScale * minNoteWidth;
				
				//beat render width scale need to be calculated here continuous
				lineWidthLimit += beatRenderWidth;
				
				// Suppose maxLineWidth is 1000 and the margin is 20, with 4 beats of 90 per
				// measure. Measures 0 and 1 bring the total to 740, and the third beat of measure
				// 2 reaches 1010. That closes the line at measure 1 (beats 0 to 7), and the next
				// line restarts at measure 2, beat 8.
				if (lineWidthLimit > maxLineWidth) {
					//the beat render width is over to the maxWidth, then new a line
					
					//fix the line render width
					if (tempMeasureCountInOneLine == 1) {
						// A line with only one measure is not split further. It is closed at its
						// own measure even though it is too wide.
						Debug.Log("只有一节还超宽了。。 measureRenderIndex=" + measureRenderIndex + " lineIndex=" + lineIndex);
					} else {
						// Otherwise the measure that overflowed moves to the next line, and the
						// line ends at the measure before it.
						--measureRenderIndex;
						measureRender = measureRenderArr[measureRenderIndex];
					}
					curLineRender.measureEndIndex = measureRenderIndex;
					curLineRender.measureLength = curLineRender.measureEndIndex - curLineRender.measureStartIndex + 1;
					
					// The line's last beat is the last beat of its last measure, so every line
					// holds whole measures.
					curLineRender.beatEndIndex = measureRender.beatOffsetLength + measureRender.length - 1;
					curLineRender.beatLength = curLineRender.beatEndIndex - curLineRender.beatStartIndex + 1;
					
					resLineRenderArr[lineIndex] = curLineRender;
					
					// If the line just closed ends at the final measure, nothing remains, and the
					// loop stops before opening an empty line.
					if (measureRenderIndex + 1 == totalMeasureRenderLen) {
						// the total music render is over.
						break;
					}
					
					lineIndex ++;
					curLineRender = new LineRender();
					curLineRender.lineIndex = lineIndex;
					curLineRender.beatStartIndex = measureRenderArr[measureRenderIndex + 1].beatOffsetLength;
					curLineRender.measureStartIndex = measureRenderIndex + 1;
					
					curLineRender.lyricsStartIndex = -1;
					curLineRender.lyricsEndIndex = -1;
					curLineRender.chordHeight = 0;
					curLineRender.lyricsHeight = 0;
					curLineRender.topHeight = renderInfor.top;
					curLineRender.bottomHeight = renderInfor.bottom;
					lineWidthLimit = margin;
					tempMeasureCountInOneLine = 0;
					
					int temp = curLineRender.beatStartIndex;
					// Rewinds the loop so the ++i in the for statement lands on the first beat of
					// the next line's first measure. That measure is then measured again from the
					// reset margin.
					i = temp - 1;
					//for continuous draw another line
				} else if ( measureRenderIndex + 1 == totalMeasureRenderLen) {
					// While the last measure fits, the current line is written on each of its
					// beats. The final write covers through the last beat of the track.
					curLineRender.measureEndIndex = measureRenderIndex;
					curLineRender.measureLength = curLineRender.measureEndIndex - curLineRender.measureStartIndex + 1;
					curLineRender.beatEndIndex = measureRender.beatOffsetLength + measureRender.length - 1;
					curLineRender.beatLength = curLineRender.beatEndIndex - curLineRender.beatStartIndex + 1;
					resLineRenderArr[lineIndex] = curLineRender;
				}
			}
			
			// Trims to the lines actually filled. lineIndex is the last used slot.
			Array.Resize(ref resLineRenderArr,lineIndex + 1);
			
			Debug.Log("lineIndex=" + lineIndex);
			int resLineIndex = resLineRenderArr.Length;
			float lineOffsetY = 0f;
			for (int i = 0; i < resLineIndex; ++i) {
				//cal total offset draw y
				curLineRender = resLineRenderArr[i];
				curLineRender.lineIndex = i;
				int beatStartIndex = curLineRender.beatStartIndex;
				int beatEndIndex = curLineRender.beatEndIndex;
				float beatTotalScale = 0.0f;
				// Walks the line's beats once to sum their width scales and to raise the line's
				// heights: 40 for lyrics, 115 for a chord fret array, 20 extra at the bottom for
				// tuplets, and 40 extra at the top for a bend, slide or hammer effect.
				for (int j = beatStartIndex; j <= beatEndIndex; ++j) {
					BeatRender tempBeatRender = beatRenderArr[j];
					MeasureRender tempMeasureRender = measureRenderArr[tempBeatRender.measureRenderIndex];
					float scale = calBeatWidthScale(tempBeatRender, beatRenderArr, playMode);
					beatTotalScale += scale;
					
					if(!string.IsNullOrEmpty(tempBeatRender.lyrics)){
						curLineRender.lyricsHeight = 40f;
					}
					if(tempBeatRender.fretArr != null){
						curLineRender.chordHeight = 115f;
					}
					
					if(tempMeasureRender.parseInfor.tupletInfor.length > 0){
						curLineRender.bottomHeight = renderInfor.bottom + 20f;
					}
					
					
					// The top check runs only while the height is still the default, so it is
					// raised at most once per line.
					if(curLineRender.topHeight == renderInfor.top){
						bool checkResult = checkTopEffect(tempBeatRender,beatRenderArr);
						if(checkResult){
							curLineRender.topHeight = renderInfor.top + 40f;
						}
					}
					curLineRender.stringNum = trackRender.stringNum;
					
				}
				
				// Only the first line reserves the extra width from beat 0 in front of its beats.
				float tempAddedWidth = 0.0f;
				if (i == 0) {
					BeatRender tempBeatRender = beatRenderArr [0];
					tempAddedWidth = calTempoKeyWidth (tempBeatRender, measureRenderArr);
				}
				// Spreads the space left on the line over the total scale. For example,
				// (1000-20-50)/18.6 = 50. The unclamped value is stored on the line, while the
				// beats use the clamped value below. If minNoteWidth is larger, the line can end
				// up wider than maxLineWidth.
				float beatBaseWidth = (maxLineWidth - margin - tempAddedWidth) / beatTotalScale;
				curLineRender.beatBaseWidth = beatBaseWidth;
				beatBaseWidth = Math.Max(beatBaseWidth, minNoteWidth);
				
				
				float curBeatOffsetWidth = margin;
				float curMeasureOffsetWidth = 0.0f;
				float curMeasureWidthTemp = 0.0f;
				for (int j = beatStartIndex; j <= beatEndIndex; ++j) {
					BeatRender tempBeatRender = beatRenderArr[j];
					MeasureRender tempMeasureRender = measureRenderArr[tempBeatRender.measureRenderIndex];
					
					// The first beat of each measure resets the measure-relative offset. The first
					// measure on a line starts at the margin, and the other measures start at 0.
					if (tempBeatRender.beatInMeasureIndex == 0) {
						if (j == beatStartIndex) {
							curMeasureOffsetWidth = margin;
						} else {
							curMeasureOffsetWidth = 0.0f;
						}
					}
					
					// Beat 0 of the track is shifted right by the same extra width that was
					// reserved for the first line.
					if (j == 0) {
						curBeatOffsetWidth = curBeatOffsetWidth + tempAddedWidth;
						curMeasureOffsetWidth = curMeasureOffsetWidth + tempAddedWidth;
					}
					
					
					
					
					float beatWidthScale = calBeatWidthScale(tempBeatRender,beatRenderArr, playMode);
					
					tempBeatRender.beatWidth = beatWidthScale * beatBaseWidth;
					
					tempBeatRender.beatOffsetWidth = curBeatOffsetWidth;
					tempBeatRender.beatOffsetMeasureWidth = curMeasureOffsetWidth;
					beatRenderArr[j] = tempBeatRender;
					curBeatOffsetWidth = curBeatOffsetWidth + tempBeatRender.beatWidth;
					curMeasureOffsetWidth = curMeasureOffsetWidth + tempBeatRender.beatWidth;
					
					int measureIndex = tempBeatRender.measureRenderIndex;
					int measureEndBeatOffLengthIndex = tempMeasureRender.beatOffsetLength + tempMeasureRender.length - 1;
					// At a measure's last beat, the measure is given its width from the running
					// beat offset inside it. Its offset is the sum of the widths of the earlier
					// measures on this line, starting at 0, so measure offsets are relative to the
					// line.
					if (j == measureEndBeatOffLengthIndex) {
						
						tempMeasureRender.measureOffsetWidth = curMeasureWidthTemp;
						tempMeasureRender.measureWidth = curMeasureOffsetWidth;
						measureRenderArr[measureIndex] = tempMeasureRender;
						curMeasureWidthTemp = curMeasureWidthTemp + tempMeasureRender.measureWidth;
					}
				}
				
				curLineRender.lineWidth = curBeatOffsetWidth + 0;
				// offsetY adds up the line heights, so each line starts directly below the
				// previous one.
				curLineRender.lineHeight = calLineHeight(curLineRender,trackRender, renderInfor);
				curLineRender.offsetY = lineOffsetY;
				lineOffsetY = lineOffsetY + curLineRender.lineHeight;
				resLineRenderArr[i] = curLineRender;
				
			}
			
			//add specitic lyrics render list of line render and fix beat render widthOffset (because there maybe both have note and lyrics)
			int totalLyricsLen = trackRender.lyricsRenderLength;
			// Lyrics are in beat order, so each line search starts from the line of the previous
			// lyric instead of from 0.
			int startLine = 0;
			
			for(int i = 0;i < totalLyricsLen;++i){
				LyricsRender tempLyrics = trackRender.lyricsRenderArr[i];
				int tempLyricsBeatIndex = tempLyrics.beatRenderIndex;
				// Lyrics take the position and width of their beat from pass two.
				tempLyrics.lyricsOffsetWidth = beatRenderArr[tempLyricsBeatIndex].beatOffsetWidth;
				tempLyrics.lyricsWidth = beatRenderArr[tempLyricsBeatIndex].beatWidth;
				
				trackRender.lyricsRenderArr[i] = tempLyrics;
				
				int tempLineIndex = lineIndexOfMeasureRenderIndex(resLineRenderArr,beatRenderArr[tempLyricsBeatIndex].measureRenderIndex,startLine);
				
				if(tempLineIndex != -1){
					// A lyric opens a line's range when it is the first lyric overall or the first
					// on a new line. Every lyric on that line then moves the range end forward.
					if(startLine != tempLineIndex || i == 0){
						resLineRenderArr[tempLineIndex].lyricsStartIndex = i;
					}
					resLineRenderArr[tempLineIndex].lyricsEndIndex = i;
					
					startLine=tempLineIndex;
				}
			}
			
			if (trackRender.chordRenderArr != null) {
				// The chord beat indexes are rewritten before the chords are placed, so the
				// placement below uses the new indexes.
				trackRender.chordRenderArr = fixChordRenderIndexOffset (trackRender.chordRenderArr);
			}
			int totalChordLen = trackRender.chordRenderLength;
			
			int startLineWithChord = 0;
			for(int i = 0;i < totalChordLen;++i){
				ChordRender chordRender = trackRender.chordRenderArr[i];
				int chordBeatIndex = chordRender.beatRenderIndex;
				// Chords take the position and width of their rewritten beat.
				chordRender.chordOffsetWidth = beatRenderArr[chordBeatIndex].beatOffsetWidth;
				chordRender.chordWidth = beatRenderArr[chordBeatIndex].beatWidth;
				trackRender.chordRenderArr[i] = chordRender;
				
				int tempLineIndex = lineIndexOfMeasureRenderIndex(resLineRenderArr,beatRenderArr[chordBeatIndex].measureRenderIndex,startLineWithChord);
				if(tempLineIndex != -1){
					// Same start and end bookkeeping as for lyrics, kept in a separate line cursor
					// for chords.
					if(startLineWithChord != tempLineIndex || i == 0){
						resLineRenderArr[tempLineIndex].chordStartIndex = i;
					}
					
					resLineRenderArr[tempLineIndex].chordEndIndex = i;
					
					startLineWithChord=tempLineIndex;
				}
			}
			
			
			return resLineRenderArr;
		}
		
		/// <summary>
		/// Changes the array in place and returns it. Working from the end, each chord after the
		/// first gets its predecessor's beat index plus 1. Going downward means each chord reads
		/// the original value of the one before it, so {3,5,9} becomes {3,4,6}. Element 0 is then
		/// moved to beat 0 when it has a fret array. The array must have at least one element.
		/// </summary>
		private static ChordRender[] fixChordRenderIndexOffset(ChordRender[] chordRenderArr){
			int chordLength = chordRenderArr.Length;
			
			for (int i = chordLength - 1; i > 0; --i) {
				chordRenderArr[i].beatRenderIndex = chordRenderArr[i - 1].beatRenderIndex + 1;
			}
			
			if (chordRenderArr [0].fretArr != null && chordRenderArr [0].beatRenderIndex != 0) {
				chordRenderArr [0].beatRenderIndex = 0;
			}
			
			return chordRenderArr;
		}
		
		/// <summary>
		/// Scans forward from lastLineIndex and returns the first line whose measure range contains
		/// measureRenderIndex. It returns -1 when no line from that point on contains it, including
		/// measures before lastLineIndex's line.
		/// </summary>
		private static int lineIndexOfMeasureRenderIndex(LineRender[] lineRenderArr, int measureRenderIndex, int lastLineIndex = 0){
			
			int totalLineRenderLen = lineRenderArr.Length;
			for (int i = lastLineIndex; i < totalLineRenderLen; ++i) {
				if (lineRenderArr[i].measureStartIndex <= measureRenderIndex && measureRenderIndex <= lineRenderArr[i].measureEndIndex) {
					return i;
				}
			}
			
			return -1;
		}
		
		
		
		private static float calLineHeight(LineRender lineRender, TrackRender trackRender, RenderInfor renderInfor){
			float hContent = trackRender.stringNum * renderInfor.spaceHeight;
			hContent += lineRender.topHeight + renderInfor.detMargin;
			hContent += lineRender.bottomHeight;
			hContent += lineRender.lyricsHeight;
			hContent += lineRender.chordHeight;
			
			// the first line has label which shows part name and tuning name
			if (lineRender.lineIndex == 0) {
				hContent += 100.0f;
			}
			
			return hContent;
		}
		
		// layout beat draw width with special effect
		private static float calBeatWidthScale(BeatRender beatRender, BeatRender[] beatRenderArr, bool playMode){
			// Returns a width multiplier for one beat. Non-empty beats, and every beat in play
			// mode, get a value by duration. Empty beats outside play mode get 2 for a whole note,
			// 1 or 1.2 for a 64th, and 1.2 otherwise. Lyrics raise the multiplier to their text
			// width outside play mode. A chord followed by another chord raises it to at least
			// 2.2. For example, a quarter note outside play mode is 1.5, and with the lyric
			// "hello" it becomes 2.
			bool hasLyrics = !string.IsNullOrEmpty (beatRender.lyrics);
			bool hasChord = beatRender.fretArr != null;
			// beatRenderIndex is used as the position in beatRenderArr to find the next beat, so
			// the two must match.
			int beatIndex = beatRender.beatRenderIndex;
			int totalBeatLen = beatRenderArr.Length;
			float res = 1.2f;
			
			// Durations not listed in the switch keep the default of 1.2.
			if (beatRender.isEmpty == 0 || playMode) {
				switch (beatRender.duration) {
				case 1://Whole
					res = playMode? 8 : 4;
					break;
				case 2://Half
					res = playMode? 4.0f : 2.5f;
					break;
				case 4://Quarter
					res = playMode? 2 : 1.5f;
					break;
				case 8://8th
				case 16://16th
				case 32://32nd
					res = playMode? 1 : 1.2f;
					break;
				case 64://64th
					res = 1;
					break;

				}
			} else {
				if (beatRender.duration == 1) {
					res = 2;
				} else if (beatRender.duration == 64) {
					res = (hasLyrics == true)? 1.2f : 1;
				}
			}
			
			// Only raises the multiplier, never lowers it. A duration scale of 4 stays 4 even for
			// a short lyric.
			if (hasLyrics && !playMode) {
				float tempFloat = calLyricsWidth (beatRender.lyrics) * 1.0f;
				res = Math.Max (res, tempFloat);
			}
			
			
			// widen when the next beat also has a chord
			if (hasChord && !playMode && (beatIndex != totalBeatLen - 1) && nextBeatHasChord(beatRenderArr[beatIndex+1])) {
				// Applies only when this is not the last beat, so beatIndex+1 stays inside the
				// array.
				float tempFloat = 2.2f;
				res = Math.Max (res, tempFloat);
			}
			
			return res;
		}
		
		/// <summary>
		/// Gives 50 only for the first beat of measure 0 when that beat has a fret array, and 0 for
		/// every other beat. The layout passes add this in front of the first line.
		/// </summary>
		private static float calTempoKeyWidth(BeatRender beatRender, MeasureRender[] measureRenderArr){
			if (beatRender.beatInMeasureIndex != 0) {
				return 0.0f;
			}
			int measureRenderIndex = beatRender.measureRenderIndex;
			
			if (measureRenderIndex == 0 && beatRender.fretArr != null) {
				return 50;
			}
			
			return 0;
		}
		
		/// <summary>
		/// Tells whether a beat needs extra room above its line. This is true when a note with
		/// index 0 has a bend type, or has a slide or hammer-on flag and the next beat has a note
		/// with the same index but a different fret. The first index-0 note with a slide or hammer
		/// flag decides the result, so later notes are not checked. Empty beats, beats without
		/// notes, and the last beat give false for the slide and hammer cases.
		/// </summary>
		private static bool checkTopEffect(BeatRender beatRender, BeatRender[] beatRenderArr){
			if (beatRender.isEmpty == 1 || beatRender.noteRenderArr == null) {
				return false;
			}
			
			int beatRenderLength = beatRenderArr.Length;
			
			NoteRender noteRenderOther;
			
			int noteRenderLength = beatRender.noteRenderArr.Length;
			for (int i = 0; i < noteRenderLength; ++i) {
				NoteRender noteRender = beatRender.noteRenderArr[i];
				if (noteRender.index == 0 && noteRender.bendRender.type != 0) {
					return true;
				}
				if (noteRender.index == 0 && noteRender.slide != 0) {
					if (beatRender.beatRenderIndex == beatRenderLength - 1) {
						return false;
					} else {
						// The next beat is found through beatRenderIndex + 1, so beat indexes must
						// equal array positions.
						if (beatRenderArr[beatRender.beatRenderIndex + 1].noteRenderArr != null) {
							int noteRenderOtherLen = beatRenderArr[beatRender.beatRenderIndex + 1].noteRenderArr.Length;
							for (int j = 0; j < noteRenderOtherLen; ++j) {
								noteRenderOther = beatRenderArr[beatRender.beatRenderIndex + 1].noteRenderArr[j];
								if (noteRender.index == noteRenderOther.index && noteRender.fret != noteRenderOther.fret) {
									return true;
								}
							}
						}
						return false;
					}
				}
				if (noteRender.index == 0 && noteRender.isHammerOnOrPullOff != 0) {
					if (beatRender.beatRenderIndex == beatRenderLength - 1) {
						return false;
					} else {
						if (beatRenderArr[beatRender.beatRenderIndex + 1].noteRenderArr != null) {
							int noteRenderOtherLen = beatRenderArr[beatRender.beatRenderIndex + 1].noteRenderArr.Length;
							for (int j = 0; j < noteRenderOtherLen; ++j) {
								noteRenderOther = beatRenderArr[beatRender.beatRenderIndex + 1].noteRenderArr[j];
								if (noteRender.index == noteRenderOther.index && noteRender.fret != noteRenderOther.fret) {
									return true;
								}
							}
						}
						return false;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// The next beat counts as having a chord only when its fret array is not null.
		/// </summary>
		private static bool nextBeatHasChord(BeatRender beatRender){
			return beatRender.fretArr != null;
		}
		
		/// <summary>
		/// Measures lyrics in units of three. Any character above 127 counts 3 and any other counts
		/// 1, and the total is divided by 3 and rounded up. "hello" gives ceil(5/3) = 2, and two
		/// characters above 127 give 6/3 = 2. A single character always gives 1.
		/// </summary>
		private static int calLyricsWidth(string lyrics){
			if(lyrics.Length == 1){
				return 1;
			}
			int realWidth = 0;
			for (int i = 0; i < lyrics.Length; ++i) {
				if (lyrics [i] > 127) {
					realWidth += 3;
				}else{
					realWidth += 1;
				}
			}
			return  (int)Math.Ceiling(realWidth / 3.0f);
		}
		#endregion
		
		#region convert msRender
		
		/// <summary>
		/// A zero pointer gives a default DurationInfor. Otherwise the struct is read in one step,
		/// with no nested pointers to follow.
		/// </summary>
		private static DurationInfor convertDurationInfor(IntPtr ptr){
			DurationInfor res = new DurationInfor ();
			
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			res = PtrConvert.PtrConvert.PtrToStructure<DurationInfor>(ptr);
			return res;
		}
		
		
		/// <summary>
		/// Reads the native tuplet header, then copies its three parallel int arrays, each with
		/// length entries. A zero pointer gives a default TupletInfor.
		/// </summary>
		private static TupletInfor convertTupletInfor(IntPtr ptr){
			TupletInfor res = new TupletInfor ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			
			ZenriRen_Internal.TupletInfor nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.TupletInfor> (ptr);
			
			int len = nativityRes.length;
			
			int[] tuplet = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.tupletArr, len);
			int[] index = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.indexArr, len);
			int[] count = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.countArr, len);

			
			res.tupletArr = tuplet;
			res.indexArr = index;
			res.countArr = count;
			res.length = len;
			
			
			return res;
		}
		
		
		
		/// <summary>
		/// Copies the status array using the native length and takes direct and dottedNum as they
		/// are. A zero pointer gives a default DrawInfor.
		/// </summary>
		private static DrawInfor convertDrawInfor(IntPtr ptr){
			DrawInfor res = new DrawInfor ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			int[] statusArr;
			int len;
			ZenriRen_Internal.DrawInfor nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.DrawInfor>(ptr);
			
			len = nativityRes.length;
			statusArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(nativityRes.statusArr, len);
			
			res.statusArr = statusArr;
			res.length = len;
			res.direct = nativityRes.direct;
			res.dottedNum = nativityRes.dottedNum;
			
			return res;
		}
		
		
		// parse infor
		private static ParseInfor convertParseInfor(IntPtr ptr){
			// Group and block arrays use their own length fields. The duration and draw arrays
			// both use length and are converted element by element through their converters. The
			// tuplet info is converted separately, and a zero pointer gives its default.
			ParseInfor res = new ParseInfor ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			int[] groupArr;
			int groupLength;
			TupletInfor tupleInfor;
			DurationInfor[] durationInforArr;
			DrawInfor[] drawInforArr;
			int length;
			int[] blockArr;
			int blockLength;

			ZenriRen_Internal.ParseInfor nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.ParseInfor>(ptr);
			
			
			groupLength = nativityRes.groupLength;
			length = nativityRes.length;
			blockLength = nativityRes.blockLength;

			groupArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(nativityRes.groupArr, groupLength);
			blockArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(nativityRes.blockArr, blockLength);

			
			// The converter is given for each element, so nested pointers inside each duration
			// entry are followed rather than copied raw.
			durationInforArr = PtrConvert.PtrConvert.convertGenericArr<DurationInfor,ZenriRen_Internal.DurationInfor> 
				(nativityRes.durationInforArr, length, convertDurationInfor);
			
			drawInforArr = PtrConvert.PtrConvert.convertGenericArr<DrawInfor,ZenriRen_Internal.DrawInfor> 
				(nativityRes.drawInforArr,length, convertDrawInfor);
			
			
			tupleInfor = convertTupletInfor(nativityRes.tupletInfor);
			
			res.groupArr = groupArr;
			res.groupLength = groupLength;
			res.tupletInfor = tupleInfor;
			res.durationInforArr = durationInforArr;
			res.drawInforArr = drawInforArr;
			res.length = length;
			
			res.blockArr = blockArr;
			res.blockLength = blockLength;
			res._refNum = nativityRes._refNum;
			
			return res;
		}
		
		
		// note render
		private static GraceRender convertGraceRender(IntPtr ptr){
			// A zero pointer gives a default GraceRender. Otherwise the native struct is read
			// directly into the managed type.
			GraceRender res = new GraceRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			res = PtrConvert.PtrConvert.PtrToStructure<GraceRender> (ptr);
			
			return res;
		}
		
		/// <summary>
		/// Same pattern as for the grace value: a default BendRender for a zero pointer, otherwise
		/// a direct read.
		/// </summary>
		private static BendRender convertBendRender(IntPtr ptr){
			BendRender res = new BendRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			res = PtrConvert.PtrConvert.PtrToStructure<BendRender> (ptr);
			
			return res;
		}
		
		
		/// <summary>
		/// Follows the note's three nested pointers, then copies the scalar fields one by one. The
		/// finger array always has 2 entries. Zero grace or bend pointers turn into default values,
		/// so bendRender is always readable. checkTopEffect depends on this when it reads
		/// bendRender.type.
		/// </summary>
		private static NoteRender convertNoteRender(IntPtr ptr){
			NoteRender res = new NoteRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			sbyte[] fingerArr;
			GraceRender graceRender;
			BendRender bendRender;
			
			ZenriRen_Internal.NoteRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.NoteRender> (ptr);
			
			fingerArr = PtrConvert.PtrConvert.convertGenericArr<sbyte,sbyte> (nativityRes.fingerArr, 2);
			
			graceRender = convertGraceRender(nativityRes.graceRender);
			
			bendRender = convertBendRender (nativityRes.bendRender);
			
			res.fingerArr = fingerArr;
			res.graceRender = graceRender;
			res.bendRender = bendRender;
			
			res.trill = nativityRes.trill;
			res.fret = nativityRes.fret;
			res.dynamic = nativityRes.dynamic;
			res.index = nativityRes.index;
			
			res.isTied = nativityRes.isTied;
			res.isLeftHandTapping = nativityRes.isLeftHandTapping;
			res.isHammerOnOrPullOff = nativityRes.isHammerOnOrPullOff;
			res.isPalmMute = nativityRes.isPalmMute;
			res.isDead = nativityRes.isDead;
			res.isStaccato = nativityRes.isStaccato;
			res.isAccented = nativityRes.isAccented;
			res.isHeavyAccented = nativityRes.isHeavyAccented;
			res.isTremoloPicking = nativityRes.isTremoloPicking;
			res.isLetRing = nativityRes.isLetRing;
			res.slide = nativityRes.slide;
			res.isGhost = nativityRes.isGhost;
			res.isLeftHandVibrato = nativityRes.isLeftHandVibrato;
			res.isWideVibrato = nativityRes.isWideVibrato;
			res.harmonic = nativityRes.harmonic;
			res.leftPoint = nativityRes.leftPoint;
			res.midPoint = nativityRes.midPoint;
			res.rightPoint = nativityRes.rightPoint;
			res.slideStatus = nativityRes.slideStatus;
			res.hammerOnOrPullOffStatus = nativityRes.hammerOnOrPullOffStatus;
			res.xStatus = nativityRes.xStatus;
			res.numbered1 = nativityRes.numbered1;
			res.isAsc1 = nativityRes.isAsc1;
			res.isDesc1 = nativityRes.isDesc1;
			res.isReset1 = nativityRes.isReset1;
			res.isHeavyAsc1 = nativityRes.isHeavyAsc1;
			res.isHeavyDesc1 = nativityRes.isHeavyDesc1;
			res.octave1 = nativityRes.octave1;
			
			res.positionIndex = nativityRes.positionIndex;
			res.direction = nativityRes.direction;
			res.numbered = nativityRes.numbered;
			res.isAsc = nativityRes.isAsc;
			res.isDesc = nativityRes.isDesc;
			res.isReset = nativityRes.isReset;
			res.isHeavyAsc = nativityRes.isHeavyAsc;
			res.isHeavyDesc = nativityRes.isHeavyDesc;
			res.octave = nativityRes.octave;
			
			return res;
		}
		
		
		// beat render
		private static BeatRender1 convertBeatRender1(IntPtr ptr) {
			// Converts a beat the same way as convertBeatRender, except that it does not follow a
			// nested grace beat. convertBeatRender uses it for its grace beat, so grace nesting
			// stops after one level. A zero pointer gives a default BeatRender1.
			BeatRender1 res = new BeatRender1 ();
			
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			
			NoteRender[] noteRenderArr;
			string lyrics;
			string chordName;
			sbyte[] fretArr;
			sbyte[] fingerArr;
			string markName;
			string rawName;
			int[] soundArr;

			int[] pitchArr;
			int[] dynamicArr;
			
			NoteRender[] noteRenderLinearArr;
			string text = string.Empty;
			
			
			int length;
			
			byte isEmpty;
			
			
			BendRender tremoloBarRender;
			
			// Fret and finger arrays are sized from the string count set by the most recent
			// convertTrackRender call.
			int stringNum = curTrackStringNum;
			
			
			ZenriRen_Internal.BeatRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.BeatRender>(ptr);
			isEmpty = nativityRes.isEmpty;
			length = nativityRes.length;
			
			lyrics = PtrConvert.PtrConvert.convertString(nativityRes.lyrics);
			
			// Plus signs and underscores in lyrics are turned into spaces. The same is done in
			// convertBeatRender, convertLyricsRender and convertMusicScoreRender.
			if (lyrics != null) {
				lyrics = lyrics.Replace("+", " ").Replace("_", " ");
			}
			
			noteRenderArr = PtrConvert.PtrConvert.convertGenericArr<NoteRender,ZenriRen_Internal.NoteRender>
				(nativityRes.noteRenderArr, length, convertNoteRender);
			
			chordName = PtrConvert.PtrConvert.convertString(nativityRes.chordName);
			fretArr = PtrConvert.PtrConvert.convertGenericArr<sbyte,sbyte>(nativityRes.fretArr, stringNum);
			fingerArr = PtrConvert.PtrConvert.convertGenericArr<sbyte,sbyte>(nativityRes.fingerArr, stringNum);
			
			
			markName = PtrConvert.PtrConvert.convertString(nativityRes.markName);
			rawName = PtrConvert.PtrConvert.convertString(nativityRes.rawName);
			
			
			// soundArr holds two ints for each note in the beat. pitchArr and dynamicArr hold one
			// each.
			soundArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(
				nativityRes.soundArr, 2*length);
			
			
			pitchArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(nativityRes.pitchArr, length);
			
			
			
			dynamicArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(nativityRes.dynamicArr, length);
			
			
			// noteRenderLinearArr is an array of pointers. Each pointer is read at i times the
			// pointer size and converted on its own, and a zero entry becomes a default
			// NoteRender.
			noteRenderLinearArr= new NoteRender[length];
			for (int i = 0; i < length; ++i) {
				IntPtr temp = PtrConvert.PtrConvert.PtrToStructure<IntPtr>(PtrConvert.PtrConvert.Add(nativityRes.noteRenderLinearArr,
				                                                           i * Marshal.SizeOf(typeof(IntPtr))));
				noteRenderLinearArr[i] = convertNoteRender(temp);
			}
			
			
			text = PtrConvert.PtrConvert.convertString(nativityRes.text);
			
			tremoloBarRender = convertBendRender (nativityRes.tremoloBarRender);
			
			
			res.noteRenderArr = noteRenderArr;
			res.chordName = chordName;
			res.fretArr = fretArr;
			res.fingerArr = fingerArr;
			res.markName = markName;
			res.rawName = rawName;
			res.lyrics = lyrics;
			
			res.soundArr = soundArr;
			res.pitchArr = pitchArr;
			res.dynamicArr = dynamicArr;
			
			res.noteRenderLinearArr = noteRenderLinearArr;
			res.isEmpty = isEmpty;
			res.length = length;
			
			res.numerator = nativityRes.numerator;
			res.denominator = nativityRes.denominator;
			res.measureInforIndex = nativityRes.measureInforIndex;
			res.measureRenderIndex = nativityRes.measureRenderIndex;
			res.beatInMeasureIndex = nativityRes.beatInMeasureIndex;
			res.beatRenderIndex = nativityRes.beatRenderIndex;
			
			
			//***该信息从底层获得
			res.upStroke = nativityRes.upStroke;
			res.downStroke = nativityRes.downStroke;
			res.upArpeggio = nativityRes.upArpeggio;
			res.downArpeggio = nativityRes.downArpeggio;
			res.isTapping = nativityRes.isTapping;
			res.isPopping = nativityRes.isPopping;
			res.isSlapping = nativityRes.isSlapping;
			res.isRasguedo = nativityRes.isRasguedo;
			res.pickStroke = nativityRes.pickStroke;
			res.tremoloBarRender = tremoloBarRender;
			res.octaveAB = nativityRes.octaveAB;
			res.isTorus = nativityRes.isTorus;
			res.isCrescendo = nativityRes.isCrescendo;
			res.isDiminendo = nativityRes.isDiminendo;
			
			//***该信息从底层获得 下面给计算
			res.chordWidth = nativityRes.chordWidth;
			res.beatTime = nativityRes.beatTime;
			res.beatOffsetTime = nativityRes.beatOffsetTime;
			res.point = nativityRes.point;
			res.beatWidth = nativityRes.beatWidth;
			res.beatOffsetWidth = nativityRes.beatOffsetWidth;
			res.beatOffsetMeasureWidth = nativityRes.beatOffsetMeasureWidth;
			
			res.leftX = nativityRes.leftX;
			res.midX = nativityRes.midX;
			res.rightX = nativityRes.rightX;
			
			res.midScaleX = nativityRes.midScaleX;
			res.marginScaleX = nativityRes.marginScaleX;
			
			
			res.status = nativityRes.status;
			res.blockStatus = nativityRes.blockStatus;
			res.chordStatus = nativityRes.chordStatus;
			
			res.zIndex = nativityRes.zIndex;
			
			res.isDotted = nativityRes.isDotted;
			res.isDoubleDotted = nativityRes.isDoubleDotted;
			res.duration = nativityRes.duration;
			res.nTuplet = nativityRes.nTuplet;
			
			res.linearType = nativityRes.linearType;
			
			res.direction = nativityRes.direction;
			res.directionValue = nativityRes.directionValue;
			
			res.maxPositionIndex = nativityRes.maxPositionIndex;
			res.minPositionIndex = nativityRes.minPositionIndex;
			res.startY = nativityRes.startY;
			res.endY = nativityRes.endY;
			
			res.groupNum = nativityRes.groupNum;
			res.text = text;
			
			res.numbered = nativityRes.numbered;
			res.isAsc = nativityRes.isAsc;
			res.isDesc = nativityRes.isDesc;
			res.octave = nativityRes.octave;
			res._isHPS = nativityRes._isHPS;
			res._isTie = nativityRes._isTie;
			res._isDead = nativityRes._isDead;
			
			return res;
		}
		
		private static BeatRender convertBeatRender(IntPtr ptr) {
			// Converts one native beat: its strings, its note arrays, the sound, pitch and dynamic
			// arrays, its tremolo bar, and its scalar fields, and finally its grace beat. A zero
			// pointer gives a default BeatRender.
			BeatRender res = new BeatRender ();
			
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			
			NoteRender[] noteRenderArr;
			string lyrics;
			string chordName;
			sbyte[] fretArr;
			sbyte[] fingerArr;
			string markName;
			string rawName;
			int[] soundArr;
			
			int[] pitchArr;
			int[] dynamicArr;
			
			NoteRender[] noteRenderLinearArr;
			string text = string.Empty;
			
			
			int length;
			
			byte isEmpty;

			
			// Uses the string count from the track being converted, which is never below 6.
			int stringNum = curTrackStringNum;
			
			
			ZenriRen_Internal.BeatRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.BeatRender>(ptr);
			isEmpty = nativityRes.isEmpty;
			length = nativityRes.length;
			
			lyrics = PtrConvert.PtrConvert.convertString(nativityRes.lyrics);
			
			if (lyrics != null) {
				lyrics = lyrics.Replace("+", " ").Replace("_", " ");
			}
			
			// Native notes are converted one by one through convertNoteRender, so their grace and
			// bend pointers are followed as well.
			noteRenderArr = PtrConvert.PtrConvert.convertGenericArr<NoteRender,ZenriRen_Internal.NoteRender>
				(nativityRes.noteRenderArr, length, convertNoteRender);
			
			chordName = PtrConvert.PtrConvert.convertString(nativityRes.chordName);
			fretArr = PtrConvert.PtrConvert.convertGenericArr<sbyte,sbyte>(nativityRes.fretArr, stringNum);
			fingerArr = PtrConvert.PtrConvert.convertGenericArr<sbyte,sbyte>(nativityRes.fingerArr, stringNum);
			
			
			markName = PtrConvert.PtrConvert.convertString(nativityRes.markName);
			rawName = PtrConvert.PtrConvert.convertString(nativityRes.rawName);
			
			
			soundArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(
				nativityRes.soundArr, 2*length);
			
			
			pitchArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(nativityRes.pitchArr, length);

			
			dynamicArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(nativityRes.dynamicArr, length);
			
			
			noteRenderLinearArr= new NoteRender[length];
			// Reads pointers one at a time, because this native field holds pointers to notes
			// rather than notes themselves.
			for (int i = 0; i < length; ++i) {
				IntPtr temp = PtrConvert.PtrConvert.PtrToStructure<IntPtr>(PtrConvert.PtrConvert.Add(nativityRes.noteRenderLinearArr,
				                                                           i * Marshal.SizeOf(typeof(IntPtr))));
				noteRenderLinearArr[i] = convertNoteRender(temp);
			}
			
			
			text = PtrConvert.PtrConvert.convertString(nativityRes.text);
			
			BendRender tremoloBarRender = convertBendRender (nativityRes.tremoloBarRender);
			
			
			res.noteRenderArr = noteRenderArr;
			res.chordName = chordName;
			res.fretArr = fretArr;
			res.fingerArr = fingerArr;
			res.markName = markName;
			res.rawName = rawName;
			res.lyrics = lyrics;
			
			res.soundArr = soundArr;
			res.pitchArr = pitchArr;
			res.dynamicArr = dynamicArr;
			
			
			res.noteRenderLinearArr = noteRenderLinearArr;
			res.isEmpty = isEmpty;
			res.length = length;
			
			res.numerator = nativityRes.numerator;
			res.denominator = nativityRes.denominator;
			res.measureInforIndex = nativityRes.measureInforIndex;
			res.measureRenderIndex = nativityRes.measureRenderIndex;
			res.beatInMeasureIndex = nativityRes.beatInMeasureIndex;
			res.beatRenderIndex = nativityRes.beatRenderIndex;
			
			
			//***该信息从底层获得
			res.upStroke = nativityRes.upStroke;
			res.downStroke = nativityRes.downStroke;
			res.upArpeggio = nativityRes.upArpeggio;
			res.downArpeggio = nativityRes.downArpeggio;
			res.isTapping = nativityRes.isTapping;
			res.isPopping = nativityRes.isPopping;
			res.isSlapping = nativityRes.isSlapping;
			res.isRasguedo = nativityRes.isRasguedo;
			res.pickStroke = nativityRes.pickStroke;
			res.tremoloBarRender = tremoloBarRender;
			res.octaveAB = nativityRes.octaveAB;
			res.isTorus = nativityRes.isTorus;
			res.isCrescendo = nativityRes.isCrescendo;
			res.isDiminendo = nativityRes.isDiminendo;
			
			//***该信息从底层获得 下面给计算
			res.chordWidth = nativityRes.chordWidth;
			res.beatTime = nativityRes.beatTime;
			res.beatOffsetTime = nativityRes.beatOffsetTime;
			res.point = nativityRes.point;
			res.beatWidth = nativityRes.beatWidth;
			res.beatOffsetWidth = nativityRes.beatOffsetWidth;
			res.beatOffsetMeasureWidth = nativityRes.beatOffsetMeasureWidth;
			
			res.leftX = nativityRes.leftX;
			res.midX = nativityRes.midX;
			res.rightX = nativityRes.rightX;
			
			res.midScaleX = nativityRes.midScaleX;
			res.marginScaleX = nativityRes.marginScaleX;
			
			
			res.status = nativityRes.status;
			res.blockStatus = nativityRes.blockStatus;
			res.chordStatus = nativityRes.chordStatus;
			
			res.zIndex = nativityRes.zIndex;
			
			res.isDotted = nativityRes.isDotted;
			res.isDoubleDotted = nativityRes.isDoubleDotted;
			res.duration = nativityRes.duration;
			res.nTuplet = nativityRes.nTuplet;
			
			res.linearType = nativityRes.linearType;
			
			res.direction = nativityRes.direction;
			res.directionValue = nativityRes.directionValue;
			
			res.maxPositionIndex = nativityRes.maxPositionIndex;
			res.minPositionIndex = nativityRes.minPositionIndex;
			res.startY = nativityRes.startY;
			res.endY = nativityRes.endY;
			
			res.groupNum = nativityRes.groupNum;
			res.text = text;
			
			res.numbered = nativityRes.numbered;
			res.isAsc = nativityRes.isAsc;
			res.isDesc = nativityRes.isDesc;
			res.octave = nativityRes.octave;
			res._isHPS = nativityRes._isHPS;
			res._isTie = nativityRes._isTie;
			res._isDead = nativityRes._isDead;

			
			// Converted through convertBeatRender1, which leaves out its own grace pointer, so
			// this recursion is only one level deep.
			IntPtr pBeatRenderGrace = nativityRes.graceRender;
			BeatRender1 graceRender = convertBeatRender1 (pBeatRenderGrace);
			res.graceRender = graceRender;
			return res;
		}
		
		private static ChordRender convertChordRender(IntPtr ptr){
			// Copies the chord's name, fret array, finger array, base fret, indexes and width
			// fields. The fret and finger arrays use the current track's string count. A zero
			// pointer gives a default ChordRender.
			ChordRender res = new ChordRender ();
			
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			string markName;
			sbyte[] fretArr;
			sbyte[] fingerArr;
			
			int stringNum = curTrackStringNum;
			
			ZenriRen_Internal.ChordRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.ChordRender> (ptr);
			
			markName = PtrConvert.PtrConvert.convertString (nativityRes.markName);
			fretArr = PtrConvert.PtrConvert.convertGenericArr<sbyte,sbyte> (nativityRes.fretArr, stringNum);
			fingerArr = PtrConvert.PtrConvert.convertGenericArr<sbyte,sbyte> (nativityRes.fingerArr, stringNum);
			
			res.markName = markName;
			res.fretArr = fretArr;
			res.fingerArr = fingerArr;
			
			res.baseFret = nativityRes.baseFret;
			res.chordRenderIndex = nativityRes.chordRenderIndex;
			res.beatRenderIndex = nativityRes.beatRenderIndex;
			res.chordOffsetWidth = nativityRes.chordOffsetWidth;
			res.chordWidth = nativityRes.chordWidth;
			
			return res;
		}
		
		private static LyricsRender convertLyricsRender(IntPtr ptr) {
			// Copies the lyric text, with plus signs and underscores turned into spaces, plus its
			// indexes and width fields. A zero pointer gives a default LyricsRender.
			LyricsRender res = new LyricsRender ();
			
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			string lyrics;
			
			ZenriRen_Internal.LyricsRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.LyricsRender> (ptr);
			
			lyrics = PtrConvert.PtrConvert.convertString(nativityRes.data);
			res.data = lyrics;
			
			if (lyrics != null) {
				res.data = lyrics.Replace("+", " ").Replace("_", " ");
			}
			
			res.lyricsRenderIndex = nativityRes.lyricsRenderIndex;
			res.beatRenderIndex = nativityRes.beatRenderIndex;
			res.lyricsOffsetWidth = nativityRes.lyricsOffsetWidth;
			res.lyricsWidth = nativityRes.lyricsWidth;
			
			return res;
		}
		
		private static MeasureRender convertMeasureRender(IntPtr ptr){
			// Copies a measure's meter, layout and game fields and converts its parse info. A zero
			// pointer gives a default MeasureRender.
			MeasureRender res = new MeasureRender ();
			
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			RALVEBEXPoint[] alterSplitPointArr;
			RALVEBEXPoint[] borderSplitPointArr;
			ParseInfor parseInfor;
			
			int numerator;
			int denominator;
			
			ZenriRen_Internal.MeasureRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.MeasureRender> (ptr);
			
			numerator = nativityRes.numerator;
			denominator = nativityRes.denominator;
			
			parseInfor = convertParseInfor(nativityRes.parseInfor);
			// The number of alter split points follows the meter: numerator 4 gives 3 points, and
			// numerator 1 gives 0. There are always exactly 2 border points.
			alterSplitPointArr = PtrConvert.PtrConvert.convertGenericArr<RALVEBEXPoint,RALVEBEXPoint> (nativityRes.alterSplitPointArr, (numerator - 1));
			borderSplitPointArr = PtrConvert.PtrConvert.convertGenericArr<RALVEBEXPoint,RALVEBEXPoint> (nativityRes.borderSplitPointArr, 2);
			
			res.numerator = numerator;
			res.denominator = denominator;
			res.alterSplitPointArr = alterSplitPointArr;
			res.borderSplitPointArr = borderSplitPointArr;
			res.parseInfor = parseInfor;
			
			res.measureInforIndex = nativityRes.measureInforIndex;
			res.measureRenderIndex = nativityRes.measureRenderIndex;
			res.tempo = nativityRes.tempo;
			res.celf = nativityRes.celf;
			
			res.point = nativityRes.point;
			res.scaleX = nativityRes.scaleX;
			res.scaleY = nativityRes.scaleY;
			res.key = nativityRes.key;
			res.triplet = nativityRes.triplet;
			
			res.length = nativityRes.length;
			res.beatOffsetLength = nativityRes.beatOffsetLength;
			res.measureWidth = nativityRes.measureWidth;
			res.measureOffsetWidth = nativityRes.measureOffsetWidth;
			
			res.isEmpty= nativityRes.isEmpty;
			res.isThrum = nativityRes.isThrum;
			res.isChordThrum = nativityRes.isChordThrum;
			res.isResolveChord = nativityRes.isResolveChord;
			res.isRhythmStrum = nativityRes.isRhythmStrum;
			
			
			res.gameValueLen = nativityRes.gameValueLen;
			// Both game value arrays share gameValueLen as their length.
			res.gameValueArr1 = PtrConvert.PtrConvert.convertGenericArr<int, int>(nativityRes.gameValueArr1, res.gameValueLen);
			res.gameValueArr2 = PtrConvert.PtrConvert.convertGenericArr<int, int>(nativityRes.gameValueArr2, res.gameValueLen);
			
			return res;
		}
		
		private static TorusRender convertTorusRender(IntPtr ptr){
			// Copies the six shared span fields: value, index, the first and last beat,
			// offsetWidth and width. The octaveAB, crescendo, let-ring, vibrato and trill
			// converters below copy the same six fields. A zero pointer gives the default value.
			TorusRender res = new TorusRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			ZenriRen_Internal.TorusRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.TorusRender> (ptr);
			
			res.value = nativityRes.value;
			res.index = nativityRes.index;
			res.beatRenderStartIndex = nativityRes.beatRenderStartIndex;
			res.beatRenderEndIndex = nativityRes.beatRenderEndIndex;
			res.offsetWidth = nativityRes.offsetWidth;
			res.width = nativityRes.width;
			
			
			return res;
		}
		
		private static OctaveABRender convertOctaveABRender(IntPtr ptr){
			// Same six span fields as convertTorusRender, here for an octaveAB span.
			OctaveABRender res = new OctaveABRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			ZenriRen_Internal.OctaveABRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.OctaveABRender> (ptr);
			
			res.value = nativityRes.value;
			res.index = nativityRes.index;
			res.beatRenderStartIndex = nativityRes.beatRenderStartIndex;
			res.beatRenderEndIndex = nativityRes.beatRenderEndIndex;
			res.offsetWidth = nativityRes.offsetWidth;
			res.width = nativityRes.width;
			
			
			
			return res;
		}
		
		private static CrescendoRender convertCrescendoRender(IntPtr ptr){
			// Same six span fields, for a crescendo span.
			CrescendoRender res = new CrescendoRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			ZenriRen_Internal.CrescendoRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.CrescendoRender> (ptr);
			
			res.value = nativityRes.value;
			res.index = nativityRes.index;
			res.beatRenderStartIndex = nativityRes.beatRenderStartIndex;
			res.beatRenderEndIndex = nativityRes.beatRenderEndIndex;
			res.offsetWidth = nativityRes.offsetWidth;
			res.width = nativityRes.width;
			
			
			
			return res;
		}
		
		private static LetRingRender convertLetRingRender(IntPtr ptr){
			// Same six span fields, for a let-ring span.
			LetRingRender res = new LetRingRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			ZenriRen_Internal.LetRingRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.LetRingRender> (ptr);
			
			res.value = nativityRes.value;
			res.index = nativityRes.index;
			res.beatRenderStartIndex = nativityRes.beatRenderStartIndex;
			res.beatRenderEndIndex = nativityRes.beatRenderEndIndex;
			res.offsetWidth = nativityRes.offsetWidth;
			res.width = nativityRes.width;
			
			
			
			return res;
		}
		
		
		private static VibratoRender convertVibratoRender(IntPtr ptr){
			// Same six span fields, for a vibrato span.
			VibratoRender res = new VibratoRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			ZenriRen_Internal.VibratoRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.VibratoRender> (ptr);
			
			res.value = nativityRes.value;
			res.index = nativityRes.index;
			res.beatRenderStartIndex = nativityRes.beatRenderStartIndex;
			res.beatRenderEndIndex = nativityRes.beatRenderEndIndex;
			res.offsetWidth = nativityRes.offsetWidth;
			res.width = nativityRes.width;
			
			
			return res;
		}
		
		private static TrillRender convertTrillRender(IntPtr ptr){
			// Same six span fields, for a trill span.
			TrillRender res = new TrillRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			ZenriRen_Internal.TrillRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.TrillRender> (ptr);
			
			res.value = nativityRes.value;
			res.index = nativityRes.index;
			res.beatRenderStartIndex = nativityRes.beatRenderStartIndex;
			res.beatRenderEndIndex = nativityRes.beatRenderEndIndex;
			res.offsetWidth = nativityRes.offsetWidth;
			res.width = nativityRes.width;
			
			return res;
		}
		
		private static TrackRender convertTrackRender(IntPtr ptr){
			// Converts one track: every element array with its width arrays, then the string data,
			// then the scalar and strum fields. The string count is stored first so the beats and
			// chords converted later size their fret and finger arrays from it. A zero pointer
			// gives a default TrackRender and leaves curTrackStringNum unchanged.
			TrackRender res = new TrackRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			BeatRender[] beatRenderArr;
			int beatRenderLength;
			float[] beatWidthArr;
			float[] beatWidthOffsetArr;
			float[] beatTimeArr;
			float[] beatTimeOffsetArr;
			
			ChordRender[] chordRenderArr;
			int chordRenderLength;
			float[] chordWidthArr;
			float[] chordWidthOffsetArr;
			
			LyricsRender[] lyricsRenderArr;
			int lyricsRenderLength;
			float[] lyricsWidthArr;
			float[] lyricsWidthOffsetArr;
			
			MeasureRender[] measureRenderArr;
			int measureRenderLength;
			float[] measureWidthArr;
			float[] measureWidthOffsetArr;
			
			OctaveABRender[] octaveABRenderArr;
			int octaveABRenderLength;
			float[] octaveABWidthArr;
			float[] octaveABWidthOffsetArr;
			
			CrescendoRender[] crescendoRenderArr;
			int crescendoRenderLength;
			float[] crescendoWidthArr;
			float[] crescendoWidthOffsetArr;
			
			LetRingRender[] letRingRenderArr;
			int letRingRenderLength;
			float[] letRingWidthArr;
			float[] letRingWidthOffsetArr;
			
			VibratoRender[] vibratoRenderArr;
			int vibratoRenderLength;
			float[] vibratoWidthArr;
			float[] vibratoWidthOffsetArr;
			
			TrillRender[] trillRenderArr;
			int trillRenderLength;
			float[] trillWidthArr;
			float[] trillWidthOffsetArr;
			
			TorusRender[] torusRenderArr;
			int torusRenderLength;
			float[] torusWidthArr;
			float[] torusWidthOffsetArr;
			
			int stringNum;
			float[] strYArr;
			float[] yArr;
			
			string name;
			byte[] tuneArr;
			int[] data1;
			
			
			ZenriRen_Internal.TrackRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.TrackRender> (ptr);
			
			
			
			stringNum = nativityRes.stringNum;
			
			// The count never goes below 6. stringNum 4 stores 6, and stringNum 7 stores 7.
			if (stringNum > 6) {
				curTrackStringNum = stringNum;
			} else {
				curTrackStringNum = 6;
			}
			
			beatRenderLength = nativityRes.beatRenderLength;
			chordRenderLength = nativityRes.chordRenderLength;
			lyricsRenderLength = nativityRes.lyricsRenderLength;
			measureRenderLength = nativityRes.measureRenderLength;
			octaveABRenderLength = nativityRes.octaveABRenderLength;
			crescendoRenderLength = nativityRes.crescendoRenderLength;
			letRingRenderLength = nativityRes.letRingRenderLength;
			vibratoRenderLength = nativityRes.vibratoRenderLength;
			trillRenderLength = nativityRes.trillRenderLength;
			torusRenderLength = nativityRes.torusRenderLength;
			
			// Beats are converted after curTrackStringNum is set above, so each beat's fret and
			// finger arrays get max(stringNum, 6) entries.
			beatRenderArr = PtrConvert.PtrConvert.convertGenericArr<BeatRender,ZenriRen_Internal.BeatRender> (nativityRes.beatRenderArr, beatRenderLength, convertBeatRender);
			chordRenderArr = PtrConvert.PtrConvert.convertGenericArr<ChordRender,ZenriRen_Internal.ChordRender> (nativityRes.chordRenderArr, chordRenderLength, convertChordRender);
			lyricsRenderArr = PtrConvert.PtrConvert.convertGenericArr<LyricsRender,ZenriRen_Internal.LyricsRender> (nativityRes.lyricsRenderArr, lyricsRenderLength, convertLyricsRender);
			measureRenderArr = PtrConvert.PtrConvert.convertGenericArr<MeasureRender,ZenriRen_Internal.MeasureRender> (nativityRes.measureRenderArr, measureRenderLength, convertMeasureRender);
			octaveABRenderArr = PtrConvert.PtrConvert.convertGenericArr<OctaveABRender,ZenriRen_Internal.OctaveABRender> (nativityRes.octaveABRenderArr, octaveABRenderLength, convertOctaveABRender);
			crescendoRenderArr = PtrConvert.PtrConvert.convertGenericArr<CrescendoRender,ZenriRen_Internal.CrescendoRender> (nativityRes.crescendoRenderArr, crescendoRenderLength, convertCrescendoRender);
			letRingRenderArr = PtrConvert.PtrConvert.convertGenericArr<LetRingRender,ZenriRen_Internal.LetRingRender> (nativityRes.letRingRenderArr, letRingRenderLength, convertLetRingRender);
			vibratoRenderArr = PtrConvert.PtrConvert.convertGenericArr<VibratoRender,ZenriRen_Internal.VibratoRender> (nativityRes.vibratoRenderArr, vibratoRenderLength, convertVibratoRender);
			trillRenderArr = PtrConvert.PtrConvert.convertGenericArr<TrillRender,ZenriRen_Internal.TrillRender> (nativityRes.trillRenderArr, trillRenderLength, convertTrillRender);
			torusRenderArr = PtrConvert.PtrConvert.convertGenericArr<TorusRender,ZenriRen_Internal.TorusRender> (nativityRes.torusRenderArr, torusRenderLength, convertTorusRender);
			
			// Each width, offset and time array is copied with its element kind's count, one entry
			// per beat, chord, lyric, measure or span.
			beatWidthArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.beatWidthArr, beatRenderLength);
			beatWidthOffsetArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.beatWidthOffsetArr, beatRenderLength);
			beatTimeArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.beatTimeArr, beatRenderLength);
			beatTimeOffsetArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.beatTimeOffsetArr, beatRenderLength);
			
			chordWidthArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.chordWidthArr, chordRenderLength);
			chordWidthOffsetArr=PtrConvert.PtrConvert.convertGenericArr<float,float> ( nativityRes.chordWidthOffsetArr, chordRenderLength);
			
			
			lyricsWidthArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.lyricsWidthArr, lyricsRenderLength);
			lyricsWidthOffsetArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.lyricsWidthOffsetArr, lyricsRenderLength);
			
			measureWidthArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.measureWidthArr, measureRenderLength);
			measureWidthOffsetArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.measureWidthOffsetArr, measureRenderLength);
			
			
			octaveABWidthArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.octaveABWidthArr, octaveABRenderLength);
			octaveABWidthOffsetArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.octaveABWidthOffsetArr, octaveABRenderLength);
			
			
			crescendoWidthArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.crescendoWidthArr, crescendoRenderLength);
			crescendoWidthOffsetArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.crescendoWidthOffsetArr, crescendoRenderLength);
			
			
			letRingWidthArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.letRingWidthArr, letRingRenderLength);
			letRingWidthOffsetArr=PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.letRingWidthOffsetArr, letRingRenderLength);
			
			vibratoWidthArr=PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.vibratoWidthArr, vibratoRenderLength);
			vibratoWidthOffsetArr=PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.vibratoWidthOffsetArr, vibratoRenderLength);
			
			trillWidthArr=PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.trillWidthArr, trillRenderLength);
			trillWidthOffsetArr = PtrConvert.PtrConvert.convertGenericArr<float, float> (nativityRes.trillWidthOffsetArr, trillRenderLength);
			
			
			torusWidthArr=PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.torusWidthArr, torusRenderLength);
			torusWidthOffsetArr=PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.torusWidthOffsetArr, torusRenderLength);
			
			// String positions and the tuning array use the track's real stringNum, not the value
			// of at least 6 stored in curTrackStringNum.
			strYArr=PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.strYArr, stringNum);
			yArr=PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.yArr, stringNum);
			
			name = PtrConvert.PtrConvert.convertString(nativityRes.name);
			tuneArr=PtrConvert.PtrConvert.convertGenericArr<byte,byte>(nativityRes.tuneArr, stringNum);
			// data1 is copied with one int per beat.
			data1 = PtrConvert.PtrConvert.convertGenericArr<int,int>(nativityRes.data1, beatRenderLength);
			
			
			
			res.beatRenderArr = beatRenderArr;
			res.beatRenderLength = beatRenderLength;
			res.beatWidthArr = beatWidthArr;
			res.beatWidthOffsetArr = beatWidthOffsetArr;
			res.beatTimeArr = beatTimeArr;
			res.beatTimeOffsetArr = beatTimeOffsetArr;
			
			res.chordRenderArr = chordRenderArr;
			res.chordRenderLength = chordRenderLength;
			res.chordWidthArr = chordWidthArr;
			res.chordWidthOffsetArr = chordWidthOffsetArr;
			
			res.lyricsRenderArr = lyricsRenderArr;
			res.lyricsRenderLength = lyricsRenderLength;
			res.lyricsWidthArr = lyricsWidthArr;
			res.lyricsWidthOffsetArr = lyricsWidthOffsetArr;
			
			res.measureRenderArr = measureRenderArr;
			res.measureRenderLength = measureRenderLength;
			res.measureWidthArr = measureWidthArr;
			res.measureWidthOffsetArr = measureWidthOffsetArr;
			
			res.octaveABRenderArr = octaveABRenderArr;
			res.octaveABRenderLength = octaveABRenderLength;
			res.octaveABWidthArr = octaveABWidthArr;
			res.octaveABWidthOffsetArr = octaveABWidthOffsetArr;
			
			res.hasOctaveAB = nativityRes.hasOctaveAB;
			
			res.crescendoRenderArr = crescendoRenderArr;
			res.crescendoRenderLength = crescendoRenderLength;
			res.crescendoWidthArr = crescendoWidthArr;
			res.crescendoWidthOffsetArr = crescendoWidthOffsetArr;
			
			res.hasCrescendo = nativityRes.hasCrescendo;
			
			res.letRingRenderArr = letRingRenderArr;
			res.letRingRenderLength = letRingRenderLength;
			res.letRingWidthArr = letRingWidthArr;
			res.letRingWidthOffsetArr = letRingWidthOffsetArr;
			
			res.hasLetRing = nativityRes.hasLetRing;
			
			res.vibratoRenderArr = vibratoRenderArr;
			res.vibratoRenderLength = vibratoRenderLength;
			res.vibratoWidthArr = vibratoWidthArr;
			res.vibratoWidthOffsetArr = vibratoWidthOffsetArr;
			
			res.hasLetVibrato = nativityRes.hasLetVibrato;
			
			res.trillRenderArr = trillRenderArr;
			res.trillRenderLength = trillRenderLength;
			res.trillWidthArr = trillWidthArr;
			res.trillWidthOffsetArr = trillWidthOffsetArr;
			
			res.hasTrill = nativityRes.hasTrill;
			
			
			res.torusRenderArr = torusRenderArr;
			res.torusRenderLength = torusRenderLength;
			res.torusWidthArr = torusWidthArr;
			res.torusWidthOffsetArr = torusWidthOffsetArr;
			
			res.hasTorus = nativityRes.hasTorus;
			
			res.strYArr = strYArr;
			res.yArr = yArr;
			
			res.name = name;
			res.tuneArr = tuneArr;
			res.data1 = data1;
			res.hasChord = nativityRes.hasChord;
			
			
			
			
			//下面是底层传值过来的
			res.majorTempo = nativityRes.majorTempo;
			res.minUnitDuration = nativityRes.minUnitDuration;
			res.totalWidth = nativityRes.totalWidth;
			
			res.instrument = nativityRes.instrument;
			res.volume= nativityRes.volume;
			res.stringNum = nativityRes.stringNum;
			res.port= nativityRes.port;
			res.channel= nativityRes.channel;
			res.channelE= nativityRes.channelE;
			res.capo= nativityRes.capo;
			res.part = nativityRes.part;
			res._adKey= nativityRes._adKey;
			res.flag1= nativityRes.flag1;
			
			
			res.thrumRatio= nativityRes.thrumRatio;
			res.resolveChordRatio= nativityRes.resolveChordRatio;
			res.rhythmStrumRatio= nativityRes.rhythmStrumRatio;
			
			res.minThrumTime= nativityRes.minThrumTime;
			res.minResolveChordTime= nativityRes.minResolveChordTime;
			res.minRhythmStrumTime= nativityRes.minRhythmStrumTime;
			
			res.avgThrumTime= nativityRes.avgThrumTime;
			res.avgResolveChordTime= nativityRes.avgResolveChordTime;
			res.avgRhythmStrumTime= nativityRes.avgRhythmStrumTime;
			
			res.thrumLen= nativityRes.thrumLen;
			// Each start and end index array shares the length field read just before it.
			res.thrumStartIndexArr=PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.thrumStartIndexArr, res.thrumLen);
			res.thrumEndIndexArr= PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.thrumEndIndexArr, res.thrumLen);
			
			
			res.resolveChordLen= nativityRes.resolveChordLen;
			res.resolveChordStartIndexArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.resolveChordStartIndexArr, res.resolveChordLen);
			res.resolveChordEndIndexArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.resolveChordEndIndexArr, res.resolveChordLen);
			
			
			res.rhythmStrumLen = nativityRes.rhythmStrumLen;
			res.rhythmStrumStartIndexArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.rhythmStrumStartIndexArr, res.rhythmStrumLen);
			res.rhythmStrumEndIndexArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.rhythmStrumEndIndexArr, res.rhythmStrumLen);
			
			res.strumRhythmLen = nativityRes.strumRhythmLen;
			res.strumRhythmRatioArr = PtrConvert.PtrConvert.convertGenericArr<float,float> (nativityRes.strumRhythmRatioArr, res.strumRhythmLen);
			res.strumRhythmCountArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.strumRhythmCountArr, res.strumRhythmLen);
			res.strumRhythmIndexArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.strumRhythmIndexArr, res.strumRhythmLen);
			res.strumRhythmBeatCountArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.strumRhythmBeatCountArr, res.strumRhythmLen);
			res.strumRhythmMinDurationArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.strumRhythmMinDurationArr, res.strumRhythmLen);
			
			return res;
		}
		
		private static MusicScoreRender convertMusicScoreRender(IntPtr ptr) {
			// Converts the score header, its index array and each track in order. Because every
			// track sets curTrackStringNum before its own beats are converted, the field holds the
			// last track's value when this returns. A zero pointer gives an empty MusicScoreRender
			// with no tracks.
			MusicScoreRender res = new MusicScoreRender ();
			
			if (ptr == IntPtr.Zero) {
				return res;
			}
			
			int[] indexArr;
			int indexLength;
			
			TrackRender[] trackRenderArr;
			int trackNum;
			
			string version;
			string title;
			string subtitle;
			string interpret;
			string album;
			string author;
			string copyright;
			string tablatureAuthor;
			string tablatureInfor;
			
			string lyrics = null;
			
			ZenriRen_Internal.MusicScoreRender nativityRes = PtrConvert.PtrConvert.PtrToStructure<ZenriRen_Internal.MusicScoreRender> (ptr);
			indexLength = nativityRes.indexLength;
			trackNum = nativityRes.trackNum;
			
			indexArr = PtrConvert.PtrConvert.convertGenericArr<int,int> (nativityRes.indexArr, indexLength);
			// Tracks are converted one after another, and the shared string count is reset at the
			// start of each.
			trackRenderArr = PtrConvert.PtrConvert.convertGenericArr<TrackRender,ZenriRen_Internal.TrackRender>
				(nativityRes.trackRenderArr, trackNum, convertTrackRender);
			
			version = PtrConvert.PtrConvert.convertString(nativityRes.version);
			title = PtrConvert.PtrConvert.convertString(nativityRes.title);
			subtitle = PtrConvert.PtrConvert.convertString(nativityRes.subtitle);
			interpret = PtrConvert.PtrConvert.convertString(nativityRes.interpret);
			album = PtrConvert.PtrConvert.convertString(nativityRes.album);
			author = PtrConvert.PtrConvert.convertString(nativityRes.author);
			copyright = PtrConvert.PtrConvert.convertString(nativityRes.copyright);
			tablatureAuthor = PtrConvert.PtrConvert.convertString(nativityRes.tablatureAuthor);
			tablatureInfor = PtrConvert.PtrConvert.convertString(nativityRes.tablatureInfor);
			
			// Score lyrics are converted only when the pointer is not zero. Otherwise res.lyrics
			// stays null.
			if (nativityRes.lyrics != IntPtr.Zero) {
				lyrics = PtrConvert.PtrConvert.convertString(nativityRes.lyrics);
				if (lyrics != null) {
					lyrics = lyrics.Replace("+", " ").Replace("_", " ");
				}
			}
			
			
			
			
			res.indexArr = indexArr;
			res.indexLength = indexLength;
			res.trackRenderArr = trackRenderArr;
			res.trackNum = trackNum;
			res.totalTime = nativityRes.totalTime;
			
			res.lyricsTrackIndex = nativityRes.lyricsTrackIndex;
			res.lyrics = lyrics;
			
			res.version = version;
			res.title = title;
			res.subtitle = subtitle;
			res.interpret = interpret;
			res.album = album;
			res.author = author;
			res.copyright = copyright;
			res.tablatureAuthor = tablatureAuthor;
			res.tablatureInfor = tablatureInfor;
			res.tempo = nativityRes.tempo;
			res.key = nativityRes.key;
			
			return res;
		}

		#endregion
		
	}
}
