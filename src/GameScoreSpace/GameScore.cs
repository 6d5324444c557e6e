/*
 * Wraps one native scoring instance behind static methods. init copies a float array into
 * unmanaged memory and creates the instance. addRule passes jagged rule tables to it, update feeds
 * it values and returns the native score, and resetData and free clear or release it. All of these
 * share gameScorePtr, which is IntPtr.Zero until init runs and again after free. After each
 * update, OnGameScoreUpdate handlers get a managed copy of the native state. CalGameLevel is
 * separate managed code that maps a right ratio and a perfect ratio to a grade string through
 * LevelRuleArr.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;

namespace GameScoreSpace
{
	public class GameScoreClass
	{
		public delegate void GameScoreUpdateEvent (GameScore gameScore);
	 	
        /// <summary>
        /// Raised only from update, and only when at least one handler is attached, so no native
        /// state is copied when nobody listens.
        /// </summary>
        public static GameScoreUpdateEvent OnGameScoreUpdate;
		/// <summary>
		/// IntPtr.Zero means the instance is not created yet or was freed; init, resetData and free
		/// all test for it.
		/// </summary>
		private static IntPtr gameScorePtr = IntPtr.Zero;
		/// <summary>
		/// Indexed by the level numbers stored in LevelRuleArr, so its nine entries cover indices 0
		/// to 8.
		/// </summary>
		public static string[] GameResultLevelStr = new string[]{ "A+", "A","B+","B", "C+","C","D" , "E", "F" };
		/// <summary>
		/// Rows are scanned top to bottom and the first whose range holds the right ratio wins.
		/// Rows with only three entries give one level whatever the perfect ratio.
		/// </summary>
		public static float[][] LevelRuleArr = new float[][]{
			//[startIndex,endIndex,levelIndex,perfectPerc,levelIndex2]
			new float[]{0.9f, 1.0f, 1 , 0.6f , 0},
			new float[]{0.8f, 0.9f, 3 , 0.6f , 2},
			new float[]{0.7f, 0.8f, 5 , 0.6f , 4},
			new float[]{0.6f, 0.7f, 6},
			new float[]{0.4f, 0.6f, 7},
			new float[]{0f,   0.4f, 8},
		};

		public static void init(float[] arr){

			// A second init keeps the existing instance and only clears its data, so the new arr
			// is ignored.
			if (gameScorePtr != IntPtr.Zero) {
				resetData ();
				return;
			}

			int length = arr.Length;
			IntPtr arrPtr;
			// Temporary buffer of 4 bytes per float, e.g. 20 bytes for five values; it is freed as
			// soon as the native init returns.
			arrPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(float)) * length);
			PtrConvert.PtrConvert.StructureToPtr (arr, arrPtr, false);
			gameScorePtr = GameScore_Internal.gameScore_init (arrPtr,length);

			Marshal.FreeHGlobal (arrPtr);
		}
		public static void addRule(float[][] arr, int priority){
			int ruleLen = arr.Length;

			// Builds an unmanaged outer array of row pointers, each pointing at its own unmanaged
			// row. The loop below frees every row before the outer array itself is freed.
			IntPtr arrPtr = PtrConvert.PtrConvert.unConvertArrArr<float> (arr,false);
			GameScore_Internal.gameScore_addRule (gameScorePtr, arrPtr, ruleLen, priority);
			for(int i=0;i<ruleLen;i++){
				// The row pointer for row i sits at byte offset i times the pointer size, e.g.
				// offset 16 for row 2 in a 64-bit process.
				IntPtr arr1 = PtrConvert.PtrConvert.PtrToStructure<IntPtr> (PtrConvert.PtrConvert.Add (arrPtr, i * Marshal.SizeOf (typeof(IntPtr))));
				Marshal.FreeHGlobal (arr1);
			}
			Marshal.FreeHGlobal (arrPtr);

		}
		public static float update(float value){
			// The score is returned whether or not any handler runs.
			float score = GameScore_Internal.gameScore_update(gameScorePtr,value);

			if (OnGameScoreUpdate != null) {
				// Copies the native struct and its arrays into managed arrays, so handlers hold a
				// snapshot that later updates do not change.
				GameScore gameScore = convertGameScore (gameScorePtr);
				OnGameScoreUpdate(gameScore);
			}
			return score;
		}

		public static void resetData(){
			if (gameScorePtr != IntPtr.Zero) {
				GameScore_Internal.gameScore_resetData (gameScorePtr);
			}
		}
		public static void free(){
			if (gameScorePtr != IntPtr.Zero) {
				GameScore_Internal.gameScore_free (gameScorePtr);
				// Setting the handle back to zero lets a later init create a new instance instead
				// of only resetting the old one.
				gameScorePtr = IntPtr.Zero;
			}

		}

		/// <summary>
		/// Round-trips a 2x2 float table through the same unmanaged layout addRule uses and reads
		/// it back row by row. Each row is freed, then the outer array.
		/// </summary>
		public static void testConvert(){
			float[][] arr = new float[2][];
			arr [0] = new float[]{ 0, 1 };
			arr [1] = new float[]{ 2, 3 };
			IntPtr arrPtr = PtrConvert.PtrConvert.unConvertArrArr<float> (arr,false);


			float[][] arr1 = new float[2][];

			for (int i = 0; i < 2; i++) {
				IntPtr arr1Ptr = PtrConvert.PtrConvert.PtrToStructure<IntPtr> (PtrConvert.PtrConvert.Add (arrPtr, i * Marshal.SizeOf (typeof(IntPtr))));
				arr1 [i] = PtrConvert.PtrConvert.convertGenericArr<float, float> (arr1Ptr, 2, null);
				Marshal.FreeHGlobal (arr1Ptr);
			}
			Marshal.FreeHGlobal (arrPtr);
			Debug.Log (arr1);
		}


		private static GameScore convertGameScore(IntPtr ptr){
			GameScore gameScore = new GameScore ();
			// With no instance, handlers receive a default GameScore whose arrays are left unset.
			if (ptr == IntPtr.Zero) {
				return gameScore;
			}
			GameScore_Internal.GameScore gameScoreInternal = PtrConvert.PtrConvert.PtrToStructure<GameScore_Internal.GameScore> (ptr);
			gameScore.statusRuleArr = PtrConvert.PtrConvert.convertGenericArr<float,float>(gameScoreInternal.statusRuleArr,gameScoreInternal.statusRuleArrLength,null);
			gameScore.statusRuleArrLength = gameScoreInternal.statusRuleArrLength;
			gameScore.continueRuleArr = PtrConvert.PtrConvert.convertGenericArr<float,float>(gameScoreInternal.continueRuleArr,gameScoreInternal.continueRuleArrLength,null);
			gameScore.continueRuleArrLength = gameScoreInternal.continueRuleArrLength;
			// The count arrays store no length of their own. statusCountArr and
			// statusExclusiveCountArr are read with statusRuleArrLength, and continueCountArr with
			// continueRuleArrLength.
			gameScore.statusCountArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(gameScoreInternal.statusCountArr,gameScoreInternal.statusRuleArrLength,null);
			gameScore.continueCountArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(gameScoreInternal.continueCountArr,gameScoreInternal.continueRuleArrLength,null);
			gameScore.involveCount = gameScoreInternal.involveCount;
			gameScore.statusExclusiveCountArr = PtrConvert.PtrConvert.convertGenericArr<int,int>(gameScoreInternal.statusExclusiveCountArr,gameScoreInternal.statusRuleArrLength,null);
			gameScore.curStatus = gameScoreInternal.curStatus;
			gameScore.statusIndex = gameScoreInternal.statusIndex;
			gameScore.curScore = gameScoreInternal.curScore;
			gameScore.curTotalScore = gameScoreInternal.curTotalScore;
			gameScore.priority = gameScoreInternal.priority;
			return gameScore;
		}


		/// <summary>
		/// levelIndex is written only when a row matches; for right outside 0..1 or NaN it keeps
		/// the caller's value, which then indexes GameResultLevelStr, so it must be 0..8 on entry.
		/// Example: right 0.85 and perfect 0.7 match the 0.8-0.9 row, and perfect reaches 0.6, so
		/// levelIndex is 2 and the result is B+; with perfect 0.5 it is 3, giving B.
		/// </summary>
		public static string CalGameLevel(float right, float perfect, ref int levelIndex){
			int len = LevelRuleArr.Length;
			string str = "F";

			for (int i = 0; i < len; i++) {
				float[] tmpArr = LevelRuleArr [i];
				float right1 = tmpArr [0];
				float right2 = tmpArr [1];
				// Both ends are inclusive, so a boundary such as 0.9 fits two rows and the earlier
				// one, 0.9-1.0, is taken.
				if (right >= right1 && right <= right2) {
					if (tmpArr.Length > 3) {
						float perfect1 = tmpArr [3];
						if (perfect >= perfect1) {
							levelIndex = (int) tmpArr [4];
						} else {
							levelIndex = (int)tmpArr [2];
						}
					} else {
						levelIndex = (int)tmpArr [2];
					}
					break;
				}
			}
			str = GameResultLevelStr[levelIndex];


			return str;
		}

	}




	
    /// <summary>
    /// P/Invoke declarations for the native scoring functions, plus the struct layouts used to read
    /// the instance's memory.
    /// </summary>
    public class GameScore_Internal
    {
		private const string PluginName="bgtandroid";

		[DllImport(PluginName, EntryPoint = "gameScore_init")]
		public static extern IntPtr gameScore_init(IntPtr arr,int length);
        
		[DllImport(PluginName, EntryPoint = "gameScore_addRule")]
		public static extern void gameScore_addRule(IntPtr gameScore,IntPtr arr,int length,int priority);
	
		[DllImport(PluginName, EntryPoint = "gameScore_update")]
		public static extern float gameScore_update(IntPtr gameScore,float value);

		[DllImport(PluginName, EntryPoint = "gameScore_resetData")]
		public static extern void gameScore_resetData(IntPtr gameScore);

        [DllImport(PluginName, EntryPoint ="createGameScoreInfor")]
		public static extern IntPtr createGameScoreInfor(IntPtr arr1,int length1,IntPtr arr2,int length2);
		[DllImport(PluginName, EntryPoint ="freeGameScoreInfor")]
		public static extern void freeGameScoreInfor(IntPtr gameScoreInfor);

		[DllImport(PluginName, EntryPoint = "gameScore_free")]
		public static extern void gameScore_free(IntPtr gameScore);

		[DllImport(PluginName, EntryPoint = "gameScroe_debug")]
		public static extern void gameScroe_debug(IntPtr gameScore);

		/// <summary>
		/// Pairs each rule array pointer with its element count.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
		public struct GameScoreInfor{
			public IntPtr statusRuleArr;                   
			public int statusRuleArrLength;
			public IntPtr continueRuleArr;                   
			public int continueRuleArrLength;                                      
		}
		/// <summary>
		/// convertGameScore reads this from gameScorePtr. Sequential layout means field order and
		/// types must match the native structure exactly, or every later field is read at a wrong
		/// offset.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)] 
		public struct GameScore{
			//input
			public IntPtr statusRuleArr;                                  
			public int statusRuleArrLength;
			public IntPtr continueRuleArr;                                  
			public int continueRuleArrLength;                                                    
			public IntPtr statusCountArr;  
			public IntPtr continueCountArr;  
			public int involveCount;                                  
			public IntPtr statusExclusiveCountArr;  
			public float curStatus;                                                        
			public int statusIndex;                                  
			//output                                            
			public float curScore;                                  
			public float curTotalScore;   
			public int priority;                                 
		}
	}
}
